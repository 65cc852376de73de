/*
 * Cafe building that plays a single cafe idle animation on each character in its human action
 * slots.
 */
using UnityEngine;

public class CEntityCafe : CEntityBuildingFactory
{
    public override void StartActionAnimation()
    {
        // Only slots holding a character linked to a wish (WishLinkUID of 0 or more) are animated,
        // and the return inside the lambda skips just that slot.
        m_SlotManager.ForeachSlot((CSlotBase slot) =>
        {
            if (slot is CSlotActionHuman)
            {
                CEntityCharacter character = (slot as CSlotActionHuman).Entity as CEntityCharacter;
                if (character == null || character.WishLinkUID < 0)
                {
                    return;
                }
                CAnimSetDefinition animDef = new CAnimSetDefinition();
                animDef.m_sAnimList.Add("cafe_idle");
                animDef.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE;
                character.VisualCharacter.PlayAnimationSet(animDef);
                character.ResetHirarchyToBaseCharacter();
            }
        });
    }
}
