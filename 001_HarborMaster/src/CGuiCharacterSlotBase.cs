using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Class to represent a characer in a character slot.
/// </summary>
public abstract class CGuiCharacterSlotBase : CGuiSlotBase
{
	private CEntityCharacter		m_slotCharacter;

	protected CCharacterWish		m_lastWish					= CCharacterWish.EmptyWish();

	// m_slot inherited from CGuiSlotBase and must reference a CSlotEntityBase derivate which has a CEntityCharacter assigned
	public CSlotEntityBase EntitySlotData
	{
		get { return SlotData as CSlotEntityBase; }
	}

	public CEntityCharacter SlotCharacter
	{
		get{ return m_slotCharacter; }
		
		// Moves the wish and action handlers from the old character to the new one, so a slot
		// never listens to a character it no longer shows. Assigning null unsubscribes.
		set
		{		
			// Check we have any registered Events
			// Deregister from old and register to new character
			if (m_slotCharacter != value)
			{
				if (m_slotCharacter != null)
				{
					m_slotCharacter.m_OnBuildingWishActionStarted -= OnEntityBuildingWishActionStarted;
					m_slotCharacter.m_OnBuildingWishActionClaimed -= OnEntityBuildingWishActionClaimed;
					m_slotCharacter.m_OnWishChanged -= OnEntityWishChanged;
				}	
	
				if (value != null)
				{
					value.m_OnBuildingWishActionStarted += OnEntityBuildingWishActionStarted;
					value.m_OnBuildingWishActionClaimed += OnEntityBuildingWishActionClaimed;
					value.m_OnWishChanged += OnEntityWishChanged;
				}
				
				m_slotCharacter = value;
			}
		}
	}
	
	protected override void OnInitGuiElements()
	{
		CDralaviaDebug.Assert(!(EntitySlotData == null), "m_slot must have been assigned a CSlotEntityBase before call to init");
		
		// The character is assigned before base init, so handlers and the cached wish exist when
		// the base class builds its elements.
		SlotCharacter = EntitySlotData.Entity as CEntityCharacter;

		if (SlotCharacter != null)
		{
			m_lastWish	= SlotCharacter.GetCharWishClone;
		}

		base.OnInitGuiElements();
	}
	
	protected override void OnDeinitGuiElements()
	{
		base.OnDeinitGuiElements();
		
		// Clearing the character detaches the event handlers after deinit.
		SlotCharacter = null;
	}
	
	public CBuildingActionProducer GetCurrentBuildingWishProducer()
	{
		// Throws if no character is assigned.
		return SlotCharacter.GetCurrentBuildingWishProducer();
	}
	
	protected override void OnSlotDataChanged()
	{
		SlotCharacter = EntitySlotData.Entity as CEntityCharacter;

		if (SlotCharacter != null)
		{
			m_lastWish	= SlotCharacter.GetCharWishClone;
		}
		else
		{
			m_lastWish	= CCharacterWish.EmptyWish();
		}
		
		base.OnSlotDataChanged();
	}
	
	private void OnEntityBuildingWishActionStarted( CBuildingActionProducer _producer )
	{
		// we have to notify our parents that their data changed
		UpdateSlotData();
	}
	
	private void OnEntityBuildingWishActionClaimed( CBuildingActionProducer _producer )
	{
		// we have to notify our parents that their data changed
		UpdateSlotData();
	}

	private void OnEntityWishChanged ( CCharacterWish _wish )
	{
		// The wish is cloned so the cached copy does not change when the character later modifies
		// its own.
		m_lastWish = _wish.Clone();
		UpdateSlotData();
	}
}
