/// <summary>
/// Entity which is used by EntityManager to create new entity instances.
/// Represents a building entity, which is a part of the working field.
/// </summary>
public class CEntityRidingStation : CEntityBuildingFactory
{
   public override void StartActionAnimation()
   {
      int iIndex = 0;
      int iNumHorses = m_SlotManager.GetNumUsedSlots(CRTypes.ESlotType.ACTIONHORSE);
      // Spreads start frames over the first 30 percent of the animation. With 3 used ACTIONHORSE
      // slots the step is 0.1, so the pairs start at 0, 0.1 and 0.2. With none, the step is 1.
      float fTimeStep = iNumHorses > 0 ? (0.3f / (float)iNumHorses) : 1f;
      m_SlotManager.ForeachSlot((slot) =>
      {
         // A slot is skipped by returning from the lambda when its character has no wish link UID,
         // wish link or horse. A skipped slot does not advance iIndex.
         if (slot is CSlotActionHuman)
         {
            CEntityCharacter desinatedCharacter = (slot as CSlotActionHuman).Entity as CEntityCharacter;
            if (desinatedCharacter == null || desinatedCharacter.WishLinkUID < 0)
            {
               return;
            }

            CWishLink wishLink = CCharacterManager.Instance.GetWishlinkByUID(desinatedCharacter.WishLinkUID);
            if (wishLink == null)
            {
               return;
            }

            CEntityCharacter horse = CCharacterManager.Instance.GetCharacter(wishLink.HorseId);
            if (horse == null)
            {
               return;
            }

            CAnimSetDefinition animSetDef = new CAnimSetDefinition()
            {
               m_sAnimList = { "riding_idle" },
               m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.RANDOM_LOOP,
            };

            desinatedCharacter.VisualCharacter.PlayAnimationSet(animSetDef);
            // The frame is set after PlayAnimationSet. Rider and horse get the same offset, so
            // they stay in step.
            desinatedCharacter.VisualCharacter.SetCurAnimationFrameNormalized(iIndex * fTimeStep);
            // The rider is parented under the skSPINE_B object of the horse's visual.
            desinatedCharacter.ChangeHirarchyTo(horse.VisualCharacter.gameObject, "skSPINE_B");

            horse.VisualCharacter.PlayAnimationSet(animSetDef);
            horse.VisualCharacter.SetCurAnimationFrameNormalized(iIndex * fTimeStep);
            iIndex++;
         }
      });
   }
}
