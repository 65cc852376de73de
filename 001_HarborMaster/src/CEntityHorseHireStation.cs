

/// <summary>
/// Hides the visuals of guests busy at this station together with their horses. It walks every
/// human action slot and follows the occupant's wish link UID to the wish link, then to the horse
/// character. Both visuals are deactivated only when every lookup succeeds. An empty slot, a
/// negative UID, a missing link or a missing horse skips just that slot.
/// </summary>
public class CEntityHorseHireStation : CEntityBuildingFactory
{
	public override void StartActionAnimation()
	{
		m_SlotManager.ForeachSlot(delegate(CSlotBase slot) {
			if( slot is CSlotActionHuman)
			{
				CEntityCharacter charEnt = (slot as CSlotActionHuman).Entity as CEntityCharacter;
				if(charEnt == null || charEnt.WishLinkUID < 0)
					return;

				// get linked wish link
				CWishLink wishLink = CCharacterManager.Instance.GetWishlinkByUID(charEnt.WishLinkUID);
				if(wishLink == null)
					return;
				// get horse entity of the link
				CEntityCharacter horseEnt = CCharacterManager.Instance.GetCharacter(wishLink.HorseId);
				if (horseEnt == null)
					return;
				horseEnt.VisualCharacter.gameObject.SetActive(false);
				charEnt.VisualCharacter.gameObject.SetActive(false);
			}
		});
	}
}
