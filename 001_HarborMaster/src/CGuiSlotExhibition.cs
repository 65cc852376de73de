/*
 * Shows an exhibition slot by following the horse placed in it. The setter moves the producer
 * start and finish handlers from the old horse to the new one, and either event recomputes the
 * state. A used slot is CLAIMABLE when the horse's exhibition producer can be claimed and BUSY
 * otherwise.
 */
using UnityEngine;
using static CRTypes;

[SlotType(ESlotType.EXHIBITION)]
[GuiStatePanel(0, "Locked", typeof(CSlotStatePanelLocked))]
[GuiStatePanel(1, "Free", typeof(CSlotStatePanelExhibitionFree))]
[GuiStatePanel(3, "Buy", typeof(CSlotStatePanelBuy))]
[GuiStatePanel(4, "Busy", typeof(CSlotStatePanelExhibitionBusy))]
[GuiStatePanel(7, "Claimable", typeof(CSlotStatePanelExhibitionClaimable))]
public class CGuiSlotExhibition : CGuiSlotBase {
	private CEntityHorse m_slotHorse;

	public CSlotExhibition ExhibitionSlotData { 
		get { return SlotData as CSlotExhibition; } 
	}

	public CEntityHorse SlotHorse { 
		get { 
			return m_slotHorse; 
		} 
		set {
			// Assigning the same horse is a no-op, so handlers are never attached twice; assigning
			// null only detaches.
			if( m_slotHorse != value ) {
				if( m_slotHorse != null ) {
					m_slotHorse.m_OnProducerStarted -= OnHorseProducerStarted;
					m_slotHorse.m_OnProducerFinished -= OnHorseProducerFinished;
				}
				
				if( value != null ) {
					value.m_OnProducerStarted += OnHorseProducerStarted;
					value.m_OnProducerFinished += OnHorseProducerFinished;
				}
				
				m_slotHorse = value;
			}
		} 
	}

	protected override void OnInitGuiElements() {
		CDralaviaDebug.Assert( ExhibitionSlotData != null, "m_slot must have been assigned a CSlotExhibition before call to init" );
		// Set before base initialization, because that step computes the state and a used slot
		// reads SlotHorse.
		SlotHorse = ExhibitionSlotData.Entity as CEntityHorse;
		
		base.OnInitGuiElements();
	}

	protected override void OnDeinitGuiElements() {
		base.OnDeinitGuiElements();
		
		SlotHorse = null;
	}

	protected override void OnSlotDataChanged() {
		// Rebinds the horse before the base recomputes the state, so the new entity is the one
		// examined.
		SlotHorse = ExhibitionSlotData.Entity as CEntityHorse;
		base.OnSlotDataChanged();
	}

	protected override EGuiSlotState DetermineGuiStateForUsedSlot() {
        CExhibitionProducer producer = SlotHorse.GetProducer<CExhibitionProducer>();
        if( producer.IsClaimable() ) {
            return EGuiSlotState.CLAIMABLE;	
        }
        return EGuiSlotState.BUSY;
    }

    private void OnHorseProducerStarted( CRProducerBase _producer ) {
		UpdateSlotData();
	}

    private void OnHorseProducerFinished( CRProducerBase _producer ) {
        UpdateSlotData();
    }

}
