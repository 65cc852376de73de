/*
 * Open training building that trains speed and jump and gives each linked horse a training clip
 * and a riding instructor. The rider is created once per horse and attached at the skSPINE_B
 * transform. The horse's index among linked horses picks both the clip and the start frame offset.
 */
using UnityEngine;


public class CEntityTrainingOpen : CEntityTraining
{
    override public void StartActionAnimation()
    {
        int idx = 0;

        // Shared by every iteration and overwritten for each horse before it is used.
        float fTimeStep = 0.0f;
        m_SlotManager.ForeachSlot(delegate (CSlotBase slot)
                {
                    if (slot is CSlotActionHorse)
                    {
                        CEntityCharacter horse = (slot as CSlotActionHorse).Entity as CEntityCharacter;
                        if (horse == null || horse.WishLinkUID < 0)
                            return;

                        CAnimSetDefinition set = new CAnimSetDefinition();

                        // The first two horses play training_1 at offsets 0 and 0.5. Later horses
                        // play training_3 with step 1/(4·idx), so idx·step is always 0.25: idx 2
                        // gives 2 × 0.125, and idx 3 gives 3 × 1/12.
                        if (idx <= 1)
                        {
                            set.m_sAnimList.Add("training_1");
                            fTimeStep = 0.5f;
                        }
                        else {

                            set.m_sAnimList.Add("training_3");
                            fTimeStep = 1.0f / (4.0f * 1.0f * idx);
                        }

                        set.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE;

                        horse.VisualCharacter.PlayAnimationSet(set);
                        horse.VisualCharacter.SetCurAnimationFrameNormalized(idx * fTimeStep);

                        if (horse.TmpLinkedNonSaveGameChar == null)
                        {
                            horse.TmpLinkedNonSaveGameChar = (GameObject.Instantiate(Resources.Load("staff_riding_instructor")) as GameObject).GetComponent<CVisualCharacter>();
                            if (horse.TmpLinkedNonSaveGameChar != null)
                            {
                                Transform hasPack = CUnityUtils.FindScript<Transform>(horse.VisualCharacter.gameObject, "skSPINE_B", true);
                                horse.TmpLinkedNonSaveGameChar.transform.SetParent(hasPack, true);
                                horse.TmpLinkedNonSaveGameChar.transform.localRotation = Quaternion.identity;
                                horse.TmpLinkedNonSaveGameChar.transform.localPosition = Vector3.zero;
                                // The rider starts with its horse's clip and offset. On later
                                // calls a rider that already exists is not re-animated here.
                                horse.TmpLinkedNonSaveGameChar.PlayAnimationSet(set);
                                horse.TmpLinkedNonSaveGameChar.SetCurAnimationFrameNormalized(idx * fTimeStep);
                            }
                        }

                        ++idx;
                    }
                }
            );
    }

    /// <summary>
    /// Indices other than 0 and 1 yield NONE.
    /// </summary>
    override public CRTypes.EHorseProperty  GetTrainableAttrib(int _idx)
    {
        switch( _idx )
        {
            case 0: return CRTypes.EHorseProperty.MAIN_ATTRIB_SPEED;
            case 1: return CRTypes.EHorseProperty.MAIN_ATTRIB_JUMP;
            default: return CRTypes.EHorseProperty.NONE;
        }
    }

}
