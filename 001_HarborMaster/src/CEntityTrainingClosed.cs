/*
 * Closed training building that trains endurance and skills and plays the riding idle clip on each
 * linked horse, with staggered start frames. A riding instructor is loaded from resources once per
 * horse and attached to the horse's skeleton. The rider plays the same clip at the same offset as
 * its horse.
 */
using UnityEngine;


public class CEntityTrainingClosed : CEntityTraining
{
    override public void StartActionAnimation()
    {
        int idx = 0;

        int numActiveSlots = m_SlotManager.GetNumUsedSlots(CRTypes.ESlotType.ACTIONHORSE);
        // The offsets spread 0.3 of the clip across the used slots. With 3 slots the step is 0.1,
        // giving starts at 0, 0.1 and 0.2; the 1.0 fallback only avoids dividing by zero.
        float fTimeStep = (numActiveSlots > 0) ? 0.3f / numActiveSlots : 1.0f;

        m_SlotManager.ForeachSlot(delegate (CSlotBase slot)
            {
                if (slot is CSlotActionHorse)
                {
                    CEntityCharacter horse = (slot as CSlotActionHorse).Entity as CEntityCharacter;
                    if (horse == null || horse.WishLinkUID < 0)
                        return;

                    CAnimSetDefinition set = new CAnimSetDefinition();
                    set.m_sAnimList.Add("riding_idle");

                    set.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE;
                    horse.VisualCharacter.PlayAnimationSet( null );
                    horse.VisualCharacter.PlayAnimationSet( set );
                    horse.VisualCharacter.SetCurAnimationFrameNormalized( (float)idx * fTimeStep );

                    if (horse.TmpLinkedNonSaveGameChar == null)
                    {
                        // The rider is stored on the horse and reused on later calls, so it is set
                        // up only once. It is parented to the skSPINE_B transform with zero local
                        // position and rotation.
                        horse.TmpLinkedNonSaveGameChar = (GameObject.Instantiate(Resources.Load("staff_riding_instructor")) as GameObject).GetComponent<CVisualCharacter>();
                        if (horse.TmpLinkedNonSaveGameChar != null)
                        {
                            Transform hasPack = CUnityUtils.FindScript<Transform>( horse.VisualCharacter.gameObject, "skSPINE_B", true);
                            horse.TmpLinkedNonSaveGameChar.transform.SetParent(hasPack, true);
                            horse.TmpLinkedNonSaveGameChar.transform.localRotation = Quaternion.identity;
                            horse.TmpLinkedNonSaveGameChar.transform.localPosition = Vector3.zero;
                            horse.TmpLinkedNonSaveGameChar.PlayAnimationSet(set);
                            horse.TmpLinkedNonSaveGameChar.SetCurAnimationFrameNormalized(idx * fTimeStep);
                        }
                    }

                    // Only horses that passed the checks advance the index.
                    ++idx;
                }
            }
        );
    }

    override public CRTypes.EHorseProperty  GetTrainableAttrib(int _idx)   
    {
        switch( _idx )
        {
            case 0: return CRTypes.EHorseProperty.MAIN_ATTRIB_ENDURANCE;
            case 1: return CRTypes.EHorseProperty.MAIN_ATTRIB_SKILLS;
            default: return CRTypes.EHorseProperty.NONE;
        }
    }

}
