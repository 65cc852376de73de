using HorseFarm.Exhibitions;
using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents a finished exhibition horse in an exhibition area.
/// ##################################################################
public class CSlotStatePanelExhibitionClaimable : CSlotStatePanelBase
{
    //##################################################################
    /// <summary>
    /// \brief Backreference to the updated producer.
    /// ##################################################################
    CExhibitionProducer m_exhibitionProducer = null;


    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelExhibitionClaimable()
    {
    }


    //##################################################################
    /// <summary>
    /// \brief Find the UI elements by their tag name and store references.
    /// ##################################################################
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();
        
        var slot = (CSlotExhibition)ParentGuiSlot.SlotData;
        var horse = (CEntityHorse)slot.Entity;
        // Kept for the claim button; it must exist because the exhibition title is read from it
        // right away.
        m_exhibitionProducer = horse.GetProducer<CExhibitionProducer>();

        CExhibition exhibition = m_exhibitionProducer.ExhibitionLink.Exhibition;

        var txtName = FindElement<Text>("txt_BLDNAME", true);
        // The title shows the exhibition's name, not the horse's name.
        txtName.text = CDralaviaLocaManager.GetInstance().Get(exhibition.TitleLocaId);

        Image imgSlot = FindElement<Image>("img_Slot", true);
        imgSlot.sprite = horse.GetAndCacheRenderShot();

        Button btn = FindElement<Button>("btn_claim", true);
        btn.onClick.AddListener(OnClaimButtonClicked);
    }

    void OnClaimButtonClicked()
    {
        // Claiming goes through the producer's TryClaim; this panel does not refresh itself after
        // the call.
        m_exhibitionProducer.TryClaim();
    }
}
