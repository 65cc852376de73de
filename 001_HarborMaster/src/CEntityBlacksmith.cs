/*
 * Plays the single "smith_idle" animation on each horse in the blacksmith's horse action slots.
 * Slots with no character, or with a negative WishLinkUID, are skipped.
 */
using HarborMaster;
/////////////////////////
// CEntityBlacksmith //
/////////////////////////

public class CEntityBlacksmith : CEntityBuildingFactory
{
    public override void StartActionAnimation()
    {
        m_SlotManager.ForeachSlot ( (CSlotBase slot) =>
        {

            if (slot is CSlotActionHorse)
            {
                // The as-cast gives null for non-character entities, which the next check skips.
                CEntityCharacter Horse = (slot as CSlotActionHorse).Entity as CEntityCharacter;
                if (Horse == null || Horse.WishLinkUID < 0)
                    return; // nothing todo

                CAnimSetDefinition _anim = new CAnimSetDefinition();
                _anim.m_sAnimList.Add("smith_idle");
                _anim.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE;
                Horse.VisualCharacter.PlayAnimationSet(_anim);

            }
        });
    }
}
