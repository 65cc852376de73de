/// <summary>
/// Entity which is used by EntityManager to create new entity instances.
/// Represents a building entity, which is a part of the working field.
/// </summary>
public class CEntityRestaurant : CEntityBuildingFactory
{
   public override void StartActionAnimation()
   {
      m_SlotManager.ForeachSlot((slot) =>
      {
         if (slot is CSlotActionHuman)
         {
            CEntityCharacter desinatedCharacter = (slot as CSlotActionHuman).Entity as CEntityCharacter;
            // Characters without a wish link (UID below zero) are skipped.
            if (desinatedCharacter == null || desinatedCharacter.WishLinkUID < 0)
            {
               return;
            }

            CAnimSetDefinition animSetDef = new CAnimSetDefinition()
            {
               m_sAnimList = { "restaurant_idle" },
               m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE,
            };
            desinatedCharacter.VisualCharacter.PlayAnimationSet(animSetDef);
            // The character is reset to its base hierarchy, undoing any reparenting onto a horse.
            desinatedCharacter.ResetHirarchyToBaseCharacter();
         }
      });

   }
}
