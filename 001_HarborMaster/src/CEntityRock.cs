/*
 * Marks a rock as an obstacle that can be excavated. A particle effect follows the running phase
 * of its excavation producers: the effect is added when such a producer enters RUNNING and removed
 * when it leaves RUNNING.
 */
using System.Reflection;

using HarborMaster;

[System.Reflection.ObfuscationAttribute( Exclude = true )] 
public class CEntityRock : CEntityExacavatable
{
  public CEntityRock() {
    // Every rock starts with this base flag set.
    m_bWithoutForgeinProducer = true; 
  }

  public override EExcavatableCategory Category 
  { 
    get { return EExcavatableCategory.Obstacles; }
  }

  internal override void OnProducerStateChanged( CRProducerBase aProducer, CRProducerBase.EState _stateLeft, CRProducerBase.EState _stateEntered ) {
    base.OnProducerStateChanged( aProducer, _stateLeft, _stateEntered );
    if( aProducer is CExcavationProducer || aProducer is CForeignExcavationProducer ) {
      // The leaving state is handled before the entering one. A RUNNING-to-RUNNING change would
      // therefore remove the effect and then add it again, rather than stacking two copies.
      switch( _stateLeft ) {
        case CRProducerBase.EState.RUNNING: 
          Visual.RemoveParticle( "steinabbau" ); 
          break;
      }
      switch( _stateEntered ) {
        case CRProducerBase.EState.RUNNING: 
          Visual.AddParticle( "steinabbau", "Effects/Steinabbau", CVisual.EAttachPosition.PARTICLE_POSITION ); 
          break;
      }
    }
  }
}
