/// <summary>
/// Entity which is used by EntityManager to create new entity instances.
/// Represents a building entity, which is a part of the working field.
/// </summary>
public class CEntityRidingSchool : CEntityBuildingFactory
{
   /// <summary>
   /// For each action-human slot, a character with a non-negative wish link UID is matched to the
   /// horse of that wish link. The return statements skip only the current slot, not the remaining
   /// ones.
   /// </summary>
   public override void StartActionAnimation()
   {
      m_SlotManager.ForeachSlot((slot) =>
      {
         if (slot is CSlotActionHuman)
         {
            CEntityCharacter desinatedCharacter = (slot as CSlotActionHuman).Entity as CEntityCharacter;
            if (desinatedCharacter == null || desinatedCharacter.WishLinkUID < 0)
            {
               return;
            }
            
            // A missing wish link or horse leaves that character's animation and hierarchy
            // unchanged.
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
               m_sAnimList = { "learning_idle_1" },
               m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.RANDOM_LOOP,
            };
            desinatedCharacter.VisualCharacter.PlayAnimationSet(animSetDef);
            // The rider is reparented under the skSPINE_B object of the horse's visual. Both play
            // the same learning_idle_1 set in RANDOM_LOOP mode.
            desinatedCharacter.ChangeHirarchyTo(horse.VisualCharacter.gameObject, "skSPINE_B");

            horse.VisualCharacter.PlayAnimationSet(animSetDef);
         }
      });

   }
}
