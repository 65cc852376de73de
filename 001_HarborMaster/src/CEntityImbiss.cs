
/// <summary>
/// Plays a single-mode diner_idle set for every character in a human action slot whose wish link
/// UID is non-negative, then resets its hierarchy to the base character. Empty or unlinked slots
/// are skipped.
/// </summary>
public class CEntityImbiss : CEntityBuildingFactory
{
	public override void StartActionAnimation()
	{
		m_SlotManager.ForeachSlot(delegate(CSlotBase slot) {
			if( slot is CSlotActionHuman)
			{
				CEntityCharacter charEnt = (slot as CSlotActionHuman).Entity as CEntityCharacter;
				if(charEnt == null || charEnt.WishLinkUID < 0)
					return;
				
				CAnimSetDefinition anim = new CAnimSetDefinition();
				anim.m_sAnimList.Add ("diner_idle");
				anim.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE;
				charEnt.VisualCharacter.PlayAnimationSet(anim);
				charEnt.ResetHirarchyToBaseCharacter();
			}
		});
	}
}
