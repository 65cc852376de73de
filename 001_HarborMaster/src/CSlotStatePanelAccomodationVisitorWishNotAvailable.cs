using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents a visitor with a not available wish in the accommodation.
/// ##################################################################
public class CSlotStatePanelAccomodationVisitorWishNotAvailable : CSlotStatePanelBase
{
    //##################################################################
    /// <summary>
    /// \brief Backreference to the visitor in this slot.
    /// ##################################################################
    private CEntityHuman m_human;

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
    /// \brief Stores the last wish type to prevent unnecessary updates.
    /// ##################################################################
    private int m_lastWishId = -1;


    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelAccomodationVisitorWishNotAvailable()
    {
    }


    //##################################################################
    /// <summary>
    /// \brief Find the UI elements by their tag name and store references.
    /// ##################################################################
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        var slot = (CSlotEntityBase)ParentGuiSlot.SlotData;
        // m_human is cached here, and the click handlers use it, so they act on the visitor that
        // was present at init.
        m_human = (CEntityHuman)slot.Entity;
        

        Image imgSlot = FindElement<Image>("img_Slot", true);
        imgSlot.sprite = CPortraitSpriteInfo.Instance.GetSpriteByName(m_human.DescriptionContainer.CharacterDescription.m_PrefabName);

        m_iconProduct = FindElement<Image>("icon_Product", true);
        m_iconBuilding = FindElement<Image>("icon_Service", true);
        // m_lastWishId stays -1 here, so the first OnUpdate redraws the same wish once more.
        SetWishIcon(m_human.WishId);

        Button btn = FindElement<Button>("btn_Wish", true);
        btn.onClick.AddListener(OnWishButtonClicked);
    }


    //##################################################################
    /// <summary>
    /// \brief Sets the wish icon according to the wish type.
    /// 
    /// \param _wishId The id of the wish to be showed.
    /// ##################################################################
    void SetWishIcon(int _wishId)
    {
        string iconName = CCharacterWishManager.Instance.GetIconNameCore(_wishId);

        // Only production and building wishes get an icon here; there is no birthday case.
        if (CCharacterWishManager.Instance.IsWishProductionCore(_wishId))
        {
            // PRODUCTION WISH
            m_iconProduct.sprite = CWishSpriteInfo.Instance.GetSpriteByName(iconName);
            // Each branch leaves exactly one icon active, or none.
            m_iconProduct.gameObject.SetActive(true);
            m_iconBuilding.gameObject.SetActive(false);
        }
        else if (CCharacterWishManager.Instance.IsWishBuildingCore(_wishId))
        {
            // BUILDING WISH
            m_iconBuilding.sprite = CWishSpriteInfo.Instance.GetSpriteByName(iconName);
            m_iconProduct.gameObject.SetActive(false);
            m_iconBuilding.gameObject.SetActive(true);
        }
        else
        {
            // Any other wish id hides both icons.
            m_iconProduct.gameObject.SetActive(false);
            m_iconBuilding.gameObject.SetActive(false);
        }
    }


    //##################################################################
    /// <summary>
    /// \brief Called periodically if updating is enabled.
    /// 
    /// Change UI element according to the wish type.
    /// ##################################################################
    public override void OnUpdate()
    {
        base.OnUpdate();
        
        if(m_lastWishId != m_human.WishId)
        {
            // Store the id before redrawing so the redraw happens once per change.
            m_lastWishId = m_human.WishId;
            SetWishIcon(m_human.WishId);
        }
    }


    //##################################################################
    /// <summary>
    /// \brief Eventhandler for button-click event.
    /// ##################################################################
    void OnWishButtonClicked()
    {
        CSlotEntityBase slot = (CSlotEntityBase)ParentGuiSlot.SlotData;

        // A grantable wish is checked first. A special human-with-horse wish also closes the menu
        // and goes to the same callback, even when it is not grantable.
        if (m_human.IsCurrentWishGrantable())
        {
            ParentGuiSlot.ParentComponent.buildingInfoMenu.CloseSelf(AfterCloseHandleWishAvailable);
        }
        else if(m_human.IsWishSpecialHumanWithHorse)
        {
            ParentGuiSlot.ParentComponent.buildingInfoMenu.CloseSelf(AfterCloseHandleWishAvailable);
        }
        else
        {
            m_human.HandleWishNotAvailable();
        }
    }


    //##################################################################
    /// <summary>
    /// \brief Eventhandler for closing the wish menu.
    /// ##################################################################
    void AfterCloseHandleWishAvailable()
    {
        CSlotEntityBase slot = (CSlotEntityBase)ParentGuiSlot.SlotData;

        // After the close only grantability decides, so a special horse wish that is not grantable
        // ends in HandleWishNotAvailable.
        if (m_human.IsCurrentWishGrantable())
        {
            m_human.HandleWishAvailable(false);
        }
        else
        {
            m_human.HandleWishNotAvailable();
        }
    }
}
