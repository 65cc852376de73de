/// <summary>
/// Plays the single therapy idle clip on each horse in a horse action slot of this factory
/// building. Empty slots and horses whose wish link id is negative are skipped.
/// </summary>
public class CEntityTherapyCenter : CEntityBuildingFactory
{
    override public void StartActionAnimation()
    {
        m_SlotManager.ForeachSlot(delegate (CSlotBase slot)
        {
            if (slot is CSlotActionHorse)
            {
                CEntityCharacter horse = (slot as CSlotActionHorse).Entity as CEntityCharacter;
                if (horse == null || horse.WishLinkUID < 0)
                    return;

                CAnimSetDefinition set = new CAnimSetDefinition();
                set.m_sAnimList.Add("therapy_idle");
                set.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE;

                horse.VisualCharacter.PlayAnimationSet(set);
            }
        });
    }
}
