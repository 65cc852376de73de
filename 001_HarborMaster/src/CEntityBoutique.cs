/*
 * Plays the single "boutique_idle" animation on each human in the boutique's human action slots.
 * Slots with no character, or whose character has a negative WishLinkUID, are skipped.
 */
using HarborMaster;
/////////////////
// CEntityBoutique //
/////////////////

public class CEntityBoutique : CEntityBuildingFactory
{
    public override void StartActionAnimation()
    {
        m_SlotManager.ForeachSlot ( (CSlotBase slot) =>
        {

            if (slot is CSlotActionHuman)
            {
                CEntityCharacter Human = (slot as CSlotActionHuman).Entity as CEntityCharacter;
                if (Human == null || Human.WishLinkUID < 0)
                    return; // nothing todo

                CAnimSetDefinition _anim = new CAnimSetDefinition();
                _anim.m_sAnimList.Add("boutique_idle");
                _anim.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE;
                Human.VisualCharacter.PlayAnimationSet(_anim);
                // Called right after the animation set starts, for each human that was not
                // skipped.
                Human.ResetHirarchyToBaseCharacter();

            }
        });
    }
}
