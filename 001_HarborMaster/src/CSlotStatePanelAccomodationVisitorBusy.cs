using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents an occupied slot of a busy visitor in the accommodation.
/// ##################################################################
public class CSlotStatePanelAccomodationVisitorBusy : CSlotStatePanelBase
{
    //##################################################################
    /// <summary>
    /// \brief Backreference to the updated producer.
    /// ##################################################################
    CBuildingActionProducer m_buildingActionProducer = null;


    //##################################################################
    /// <summary>
    /// \brief The text to be updated for the remaining time.
    /// ##################################################################
    Text m_timeText = null;


    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelAccomodationVisitorBusy()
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
        // The entity must be a human; any other entity throws at this cast.
        var human = (CEntityHuman)slot.Entity;

        Image imgSlot = FindElement<Image>("img_Slot", true);
        // The slot image and the product image both show the visitor portrait, looked up by the
        // character's prefab name.
        imgSlot.sprite = CPortraitSpriteInfo.Instance.GetSpriteByName(human.DescriptionContainer.CharacterDescription.m_PrefabName);

        Image imgProductSlot = FindElement<Image>("img_ProductSlot", true);
        imgProductSlot.sprite = CPortraitSpriteInfo.Instance.GetSpriteByName(human.DescriptionContainer.CharacterDescription.m_PrefabName);


        // The producer comes from the character slot, so ParentGuiSlot must be a
        // CGuiCharacterSlotBase or this cast throws.
        m_buildingActionProducer = ((CGuiCharacterSlotBase)ParentGuiSlot).GetCurrentBuildingWishProducer();
        // Init and every OnUpdate read the remaining time from this producer, so it must be
        // present.
        CDralaviaDebug.Assert(m_buildingActionProducer != null, "m_buildingActionProducer should not be null");

        var timeRect = FindTransform("icon_TIME", true);

        // The time text is a child named "Text" under the icon_TIME transform.
        m_timeText = CUnityUtils.FindScript<Text>(timeRect.gameObject, "Text", true);
        m_timeText.text = m_buildingActionProducer.GetTimeRemain().GetTimeString();

        // Button to skip the wait time.
        {
            Button btnBreeding = FindElement<Button>("BtnRCskip", true);
            btnBreeding.onClick.AddListener(OnSkipButtonClicked);
        }
    }


    //##################################################################
    /// <summary>
    /// \brief Update remaining time.
    /// ##################################################################
    public override void OnUpdate()
    {
        // The remaining-time string is rebuilt on every update, with no change check.
        base.OnUpdate();

        // Refresh remaining time of a factory.
        m_timeText.text = m_buildingActionProducer.GetTimeRemain().GetTimeString();
    }


    //##################################################################
    /// <summary>
    /// \brief Eventhandler for skip button-click event.
    /// ##################################################################
    void OnSkipButtonClicked()
    {
        CSlotEntityBase slot = (CSlotEntityBase)ParentGuiSlot.SlotData;
        CEntityHuman human = (CEntityHuman)slot.Entity;
        // Skipping is left to the visitor entity. This panel runs no cost check and opens no
        // dialog itself.
        human.HandleOverjumpWishOrFinishCurrentAction();
    }
}
