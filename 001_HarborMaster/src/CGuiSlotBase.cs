/*
 * Base for building slot widgets. It binds one CSlotBase and its index, listens for data changes,
 * and turns the used, bought and buyable flags into a slot state, leaving used slots to
 * subclasses. Every recomputation also asks the parent slot list to relayout.
 */
using UnityEngine;
using static CRTypes;

public abstract class CGuiSlotBase : CGuiLogicComponentWithStatePanels {
    private CSlotBase m_slotData;
    private bool m_bDoQuicklinkBuySlot;
    private bool m_bDoQuicklinkOverjumpAction;

    /// <summary>
    /// -1 marks an unset index; initialization asserts that it was assigned.
    /// </summary>
    private int m_slotIdx = -1;

    public bool QuicklinkBuySlot {
        get { return m_bDoQuicklinkBuySlot; }
        set { m_bDoQuicklinkBuySlot = value; }
    }

    public bool QuicklinkOverjumpAction {
        get { return m_bDoQuicklinkOverjumpAction; }
        set { m_bDoQuicklinkOverjumpAction = value; }
    }

	public CBuildingInfoComponentSlotsBase ParentComponent {
		// Yields null for any other parent type; UpdateSlotData needs a real
		// CBuildingInfoComponentSlotsBase parent here.
		get { return Parent as CBuildingInfoComponentSlotsBase; }
	}

    public int SlotIdx {
        get { return m_slotIdx; }
        set { m_slotIdx = value; }
    }

    public CSlotBase SlotData {
        get { return m_slotData; }
        set { m_slotData = value; }
    }

    protected override void OnInitGuiElements() {
        CDralaviaDebug.Assert( m_slotData != null, "m_slot must have been assigned a CSlotBase before call to init" );
        CDralaviaDebug.Assert( m_slotIdx != -1, "m_slotIdx must have been set before call to init" );

        base.OnInitGuiElements();

        // Subscribed after base initialization and paired with the removal in OnDeinitGuiElements.
        m_slotData.DataChanged += OnSlotDataChanged;
        GuiState = (int)DetermineGuiState();
    }

    protected override void OnDeinitGuiElements() {
        base.OnDeinitGuiElements();

        m_slotData.DataChanged -= OnSlotDataChanged;
    }

    /**
	 * Evaluates the state this slot has depending on its current stats
	 * @returns The state this slot is currently supposed to be in
	 */

	private EGuiSlotState DetermineGuiState() {
		if( SlotData.IsUsed ) {
            return DetermineGuiStateForUsedSlot();
		}

        // Unbought slots split on IsBuyable: not buyable gives LOCKED and buyable gives BUY. A
        // bought, unused slot ends up FREE.
        if( !SlotData.Bought && !SlotData.IsBuyable ) {
            return EGuiSlotState.LOCKED;
        }

		if( !SlotData.Bought ) {
            // we rely on bought flag
			return EGuiSlotState.BUY;
		}

		return EGuiSlotState.FREE;
	}

    protected virtual EGuiSlotState DetermineGuiStateForUsedSlot() {
        return EGuiSlotState.READY;
    }

	protected virtual void OnSlotDataChanged() {
        UpdateSlotData();
	}

	public void UpdateSlotData() {
		GuiState = (int)DetermineGuiState();
		// The parent relayouts after every recomputation, including ones where the state did not
		// change.
		ParentComponent.LayoutSlotList(false);
	}

}
