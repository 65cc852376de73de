/*
 * Trash obstacle in the excavatable category. It shows a stone-breaking particle effect while a
 * trash collect producer or a foreign excavation producer is running.
 */
using System.Reflection;
using HarborMaster;

// A garbage of stuff that we will represent by a stack of trash

[Obfuscation(Exclude = true)]
public class CEntityTrash : CEntityExacavatable
{
    public override EExcavatableCategory Category { get { return EExcavatableCategory.Trash; } }

    internal override void OnProducerStateChanged(CRProducerBase aProducer, CRProducerBase.EState _stateLeft, CRProducerBase.EState _stateEntered)
    {
        base.OnProducerStateChanged(aProducer, _stateLeft, _stateEntered);

        // Leaving RUNNING removes the effect and entering RUNNING adds it, so the effect is shown
        // only during the running state. Other producers get only the base handling.
        if (aProducer is CTrashCollectProducer || aProducer is CForeignExcavationProducer)
        {
            switch (_stateLeft)
            {
                case CRProducerBase.EState.RUNNING:
                    Visual.RemoveParticle("steinabbau");
                    break;
            }
            switch (_stateEntered)
            {
                case CRProducerBase.EState.RUNNING:
                    Visual.AddParticle("steinabbau", "Effects/Steinabbau", CVisual.EAttachPosition.PARTICLE_POSITION);
                    break;
            }
        }
    }
}
