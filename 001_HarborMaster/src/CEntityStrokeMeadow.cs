/*
 * Starts the petting animation at this factory building. For each human action slot, the human's
 * wish link names a horse, and the human and that horse play the same randomly looping set of
 * three petting clips. A slot is skipped if it has no character, a negative link id, a link that
 * cannot be found or a horse that cannot be found.
 */
using UnityEngine;

public class CEntityStrokeMeadow : CEntityBuildingFactory
{
    override public void StartActionAnimation()
    {
        m_SlotManager.ForeachSlot(delegate (CSlotBase slot)
        {
            if (slot is CSlotActionHuman)
            {
                CEntityCharacter human = (slot as CSlotActionHuman).Entity as CEntityCharacter;
                if (human == null || human.WishLinkUID < 0)
                    return;

                CWishLink link = CCharacterManager.Instance.GetWishlinkByUID(human.WishLinkUID);
                if (link == null)
                    return;

                CEntityCharacter horse = CCharacterManager.Instance.GetCharacter(link.HorseId);
                if (horse == null)
                    return;

                CAnimSetDefinition set = new CAnimSetDefinition();
                set.m_sAnimList.Add("petting_work_1");
                set.m_sAnimList.Add("petting_work_2");
                set.m_sAnimList.Add("petting_work_3");
                set.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.RANDOM_LOOP;

                human.VisualCharacter.PlayAnimationSet(set);
                human.ResetHirarchyToBaseCharacter();

                horse.VisualCharacter.PlayAnimationSet(set);
            }
        });
    }
}
