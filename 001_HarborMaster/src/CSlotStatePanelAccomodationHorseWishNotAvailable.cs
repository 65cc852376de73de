using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents a horse with no available wishLink in the accommodation.
/// ##################################################################
public class CSlotStatePanelAccomodationHorseWishNotAvailable : CSlotStatePanelBase
{
    //##################################################################
    /// <summary>
    /// \brief Backreference to the horse in this slot.
    /// ##################################################################
    private CEntityHorse m_horse;

    //##################################################################
    /// <summary>
    /// \brief UI element to show the product wish icon.
    /// ##################################################################
    private Image m_iconProduct;

    //##################################################################
    /// <summary>
    /// \brief UI element to show the building wish icon.
    /// ##################################################################
    private Image m_iconBuilding;

    //##################################################################
    /// <summary>
    /// \brief UI element to show the birthday icon.
    /// ##################################################################
    private Image m_iconBirthday;

    //##################################################################
    /// <summary>
    /// \brief Stores the last wish type to prevent unnecessary updates.
    /// ##################################################################
    private int m_lastWishId = -1;


    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelAccomodationHorseWishNotAvailable()
    {
    }


    //##################################################################
    /// <summary>
    /// \brief Find the UI elements by their tag name and store references.
    /// ##################################################################
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        // Only the base slot type is needed, but the entity must still be a horse or this cast
        // throws.
        var slot = (CSlotEntityBase)ParentGuiSlot.SlotData;
        m_horse = (CEntityHorse)slot.Entity;
        

        Image imgSlot = FindElement<Image>("img_Slot", true);
        imgSlot.sprite = m_horse.GetAndCacheRenderShot();
        Text txtName = FindElement<Text>("txt_BLDNAME", true);
        txtName.text = m_horse.GetName();

        m_iconProduct = FindElement<Image>("icon_Product", true);
        m_iconBuilding = FindElement<Image>("icon_Service", true);
        m_iconBirthday = FindElement<Image>("icon_Birthday", true);
        // Show the current wish at once. m_lastWishId stays -1 here, so the first OnUpdate calls
        // SetWishIcon again with the same id.
        SetWishIcon(m_horse.WishId);

        Button btn = FindElement<Button>("btn_Wish", true);
        btn.onClick.AddListener(OnWishButtonClicked);
    }


    //##################################################################
    /// <summary>
    /// \brief Sets the wish icon according to the wish type.
    ///
    /// Core and bonus wishes are not considered to be showed here!
    /// 
    /// \param _wishId The id of the wish to be showed.
    /// ##################################################################
    void SetWishIcon(int _wishId)
    {
        // The icon name is fetched before the type checks, so it is looked up even when no icon
        // ends up visible.
        string iconName = CCharacterWishManager.Instance.GetIconNameCore(_wishId);

        // Birthday is tested only inside the production branch. If the birthday id did not count
        // as a production wish, the birthday icon would never show.
        if (CCharacterWishManager.Instance.IsWishProductionCore(_wishId))
        {
            // Special case birthday.
            if(_wishId == CCharacterWish.iBirthdayWishId)
            {
                // Birthday uses its own fixed icon, so no sprite is assigned, and the return skips
                // the production setup.
                m_iconProduct.gameObject.SetActive(false);
                m_iconBuilding.gameObject.SetActive(false);
                m_iconBirthday.gameObject.SetActive(true);
                return;
            }

            // PRODUCTION WISH
            m_iconProduct.sprite = CWishSpriteInfo.Instance.GetSpriteByName(iconName);
            // In every branch exactly one icon is active, or none. Keep all three SetActive calls
            // in step when an icon is added.
            m_iconProduct.gameObject.SetActive(true);
            m_iconBuilding.gameObject.SetActive(false);
            m_iconBirthday.gameObject.SetActive(false);
        }
        else if (CCharacterWishManager.Instance.IsWishBuildingCore(_wishId))
        {
            // BUILDING WISH
            m_iconBuilding.sprite = CWishSpriteInfo.Instance.GetSpriteByName(iconName);
            m_iconProduct.gameObject.SetActive(false);
            m_iconBuilding.gameObject.SetActive(true);
            m_iconBirthday.gameObject.SetActive(false);
        }
        else
        {
            // Any wish id that is neither production nor building hides all three icons.
            m_iconProduct.gameObject.SetActive(false);
            m_iconBuilding.gameObject.SetActive(false);
            m_iconBirthday.gameObject.SetActive(false);
        }
    }


    //##################################################################
    /// <summary>
    /// \brief Called periodically if updating is enabled.
    /// ##################################################################
    public override void OnUpdate()
    {
        base.OnUpdate();

        // Change UI element according to the wish type.
        if (m_lastWishId != m_horse.WishId)
        {
            // Store the id before redrawing so the icon is rebuilt once per change, not on every
            // update.
            m_lastWishId = m_horse.WishId;
            SetWishIcon(m_horse.WishId);
        }
    }


    //##################################################################
    /// <summary>
    /// \brief eventhandler for button-click event.
    /// ##################################################################
    void OnWishButtonClicked()
    {
        // Slot and horse are read again at click time instead of using m_horse, so the click acts
        // on the slot's current entity.
        CSlotEntityBase slot = (CSlotEntityBase)ParentGuiSlot.SlotData;
        CEntityHorse horse = (CEntityHorse)slot.Entity;

        // A grantable wish closes the menu first and is handled in the close callback. Otherwise
        // the not-available handling runs at once, with the menu still open.
        if (horse.IsCurrentWishGrantable())
        {
            ParentGuiSlot.ParentComponent.buildingInfoMenu.CloseSelf(AfterCloseHandleWishAvailable);
        }
        else
        {
            horse.HandleWishNotAvailable();
        }
    }


    //##################################################################
    /// <summary>
    /// \brief Eventhandler for closing the menu: grants the wish if possible.
    /// ##################################################################
    void AfterCloseHandleWishAvailable()
    {
        CSlotEntityBase slot = (CSlotEntityBase)ParentGuiSlot.SlotData;
        CEntityHorse horse = (CEntityHorse)slot.Entity;

        // Grantability is checked again because state may differ by the time the close callback
        // runs.
        if (horse.IsCurrentWishGrantable())
        {
            horse.HandleWishAvailable(false);
        }
        else
        {
            horse.HandleWishNotAvailable();
        }
    }
}
