/*
 * Shows one personal slot as either a FREE or a READY panel. The slot index must be set before the
 * GUI elements initialize. Init then creates the state panels and picks READY when a personal
 * entity is assigned, FREE otherwise. Assigning EntityPersonal moves the producer-finished
 * subscription from the old entity to the new one, and deinit removes it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[GuiStatePanelAttribute((int)EGuiSlotState.FREE, "Free", typeof(CGuiPersonalPanelFree))]
[GuiStatePanelAttribute((int)EGuiSlotState.READY, "Ready", typeof(CGuiPersonalPanelReady))]
public class CGuiPersonalElement : CGuiLogicComponentWithStatePanels
{
	private CEntityPersonal			m_entityPersonal	= null;
	private int                     m_slotIdx			= -1;

	public CBuildingInfoComponentPersonal ParentComponent
	{
		get
		{
			return Parent as CBuildingInfoComponentPersonal;
		}
	}

	public int SlotIdx
	{
		get
		{
			return m_slotIdx;
		}
		set
		{
			m_slotIdx = value;
		}
	}

	public CEntityPersonal EntityPersonal
	{
		set
		{
			// Changing the entity does not pick a new state panel; the state is chosen only during
			// element init.
			if (m_entityPersonal != value)
			{
				if (m_entityPersonal != null)
				{
					m_entityPersonal.m_OnProducerFinished -= OnPersonalProducerFinished;
				}
				if (value != null)
				{
					value.m_OnProducerFinished += OnPersonalProducerFinished;
				}
				m_entityPersonal = value;
			}
		}
		get
		{
			return m_entityPersonal;
		}
	}

	protected override void OnInitGuiElements()
	{
		CDralaviaDebug.Assert(m_slotIdx != -1, "m_slotIdx must have been set before call to init");

		base.OnInitGuiElements();
		// Runs after the base call so the state panels exist when the state is set.
		GuiState = (int) DetermineGuiState();
	}

	protected override void OnDeinitGuiElements()
	{
		base.OnDeinitGuiElements();
		if (m_entityPersonal != null)
		{
			m_entityPersonal.m_OnProducerFinished -= OnPersonalProducerFinished;
		}
	}

	private EGuiSlotState DetermineGuiState()
	{
		if (m_entityPersonal != null)
        {
            return EGuiSlotState.READY;
        }

        return EGuiSlotState.FREE;
	}

	protected virtual void OnPersonalProducerFinished(CRProducerBase _producer)
	{
	}

	
}
