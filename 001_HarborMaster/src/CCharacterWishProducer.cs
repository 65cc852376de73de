using UnityEngine;

/// <summary>
/// Times a character's wish: started with the wish delay while waiting for the next wish and with
/// the wish time while a wish is shown. The character reads its state each update and moves it on
/// (ready, running, finished), so the producer neither claims nor spawns anything itself.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude = true)]
public class CCharacterWishProducer : CRProducerBase
{
    public CCharacterWishProducer()
        : base()
    {
    }

    public override void Init(CEntity _Owner)
    {
        // Waits in READY until the character starts it.
        m_StartMode = CRProducerBase.EStartMode.READY;

        // A finished wish stays FINISHED until the character reacts to it.
        m_bAutoClaim = false;

        // The wish overhead shows the progress, not a producer bar.
        m_bUseProgressBar = false;

        base.Init(_Owner);
    }
}
