

/// <summary>
/// Plays a single-mode animation set that holds only hospital_idle. It does this for every
/// character in a horse action slot whose wish link UID is non-negative. Empty slots and unlinked
/// occupants are left as they are.
/// </summary>
public class CEntityHospital : CEntityBuildingFactory
{
	public override void StartActionAnimation()
	{
		m_SlotManager.ForeachSlot(delegate(CSlotBase slot) {
			if( slot is CSlotActionHorse)
			{
				CEntityCharacter charEnt = (slot as CSlotActionHorse).Entity as CEntityCharacter;
				if(charEnt == null || charEnt.WishLinkUID < 0)
					return;

				CAnimSetDefinition anim = new CAnimSetDefinition();
				anim.m_sAnimList.Add ("hospital_idle");
				anim.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE;
				charEnt.VisualCharacter.PlayAnimationSet(anim);
			}
		});
	}
}
