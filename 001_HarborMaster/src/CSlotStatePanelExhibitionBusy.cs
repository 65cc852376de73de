using HorseFarm.Exhibitions;
using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents a busy horse in an exhibition area.
/// ##################################################################
public class CSlotStatePanelExhibitionBusy : CSlotStatePanelBase
{
    //##################################################################
    /// <summary>
    /// \brief Backreference to the updated producer.
    /// ##################################################################
    CExhibitionProducer m_exhibitionProducer = null;


    //##################################################################
    /// <summary>
    /// \brief The text to be updated for the remaining time.
    /// ##################################################################
    Text m_timeText = null;


    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelExhibitionBusy()
    {
    }


    //##################################################################
    /// <summary>
    /// \brief Find the UI elements by their tag name and store references.
    /// ##################################################################
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        // The slot must be a CSlotExhibition; other slot types throw at this cast.
        var slot = (CSlotExhibition)ParentGuiSlot.SlotData;
        var horse = (CEntityHorse)slot.Entity;
        // The producer is dereferenced right away, so the horse must have an exhibition producer
        // with an exhibition link.
        m_exhibitionProducer = horse.GetProducer<CExhibitionProducer>();

        CExhibition exhibition = m_exhibitionProducer.ExhibitionLink.Exhibition;

        var txtName = FindElement<Text>("txt_BLDNAME", true);
        // The title shows the exhibition's name, not the horse's name.
        txtName.text = CDralaviaLocaManager.GetInstance().Get(exhibition.TitleLocaId);

        Image imgSlot = FindElement<Image>("img_Slot", true);
        imgSlot.sprite = horse.GetAndCacheRenderShot();

        var timeRect = FindTransform("icon_TIME", true);
        
        m_timeText = CUnityUtils.FindScript<Text>(timeRect.gameObject , "Text", true);
        // Set once at init, then refreshed on every update without a change check.
        m_timeText.text = m_exhibitionProducer.GetTimeRemain().GetTimeString();

        // Button to skip the wait time.
        {
            // Special: The next button is placed outside of the prefab to have a crisper rendering.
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
        base.OnUpdate();
        
        // Refresh remaining time of a factory.
        m_timeText.text = m_exhibitionProducer.GetTimeRemain().GetTimeString();
    }


    //##################################################################
    /// <summary>
    /// \brief Eventhandler for skip button-click event.
    /// ##################################################################
    void OnSkipButtonClicked()
    {
        CSlotExhibition slot = (CSlotExhibition)ParentGuiSlot.SlotData;
        CEntityHorse horse = (CEntityHorse)slot.Entity;
        // Skipping is left to the horse. This panel opens no cost dialog itself.
        horse.HandleOverjumpWishOrFinishCurrentAction();
    }
}
