/*
 * Starts a single-play souvenir idle animation on each character in a human action slot that has a
 * wish link, then resets that character's hierarchy to its base character.
 */
using HarborMaster;

public class CEntitySouveniershop : CEntityBuildingFactory
{
  public override void StartActionAnimation() {
    m_SlotManager.ForeachSlot( _slot => {
      if( _slot is CSlotActionHuman ) {
        CEntityCharacter character = (_slot as CSlotActionHuman).Entity as CEntityCharacter;
        // Skips empty slots and characters whose wish link uid is negative.
        if( character == null || character.WishLinkUID < 0 )
          return;
        // animations.
        CAnimSetDefinition animSet = new CAnimSetDefinition();
        animSet.m_sAnimList.Add( "souvenir_idle" );
        animSet.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE;
        character.VisualCharacter.PlayAnimationSet( animSet );
        character.ResetHirarchyToBaseCharacter();
      }
    });
  }
}
