/*
 * Pooled overhead progress element tied to a producer. OnPoolGet resets it, hides text and bar,
 * activates the object and sets Owner. The Owner setter points the CIsoPositionSyncer at the
 * producer's visual. OnPoolRepool clears the owner and syncer, sets the bar to zero immediately,
 * hides it again and deactivates the object, while OnPoolDestroy destroys the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class CInsceneProducerProgress : CInsceneTimeProgress, IPooledItem
{
    /// <summary>
    /// While true, the next SetPercentage jumps the bar straight to its value instead of tweening
    /// from the old one.
    /// </summary>
    protected bool m_bFirstValueChange = true;

    CRProducerBase m_Owner;


    public CInsceneProducerProgress()
    {
    }

    public CRProducerBase Owner
    {
        get { return m_Owner; }
        set 
        {
            // The syncer is retargeted only for a new non-null owner; null is still stored, and
            // the syncer keeps its previous visual.
            if (value != null && value != m_Owner)
            {
                CVisual vis = value.OwnerVisual;
                if (vis != null)
                {
                    CIsoPositionSyncer vPosSyncer = GetComponent<CIsoPositionSyncer>();
                    if (vPosSyncer != null)
                    {
                        vPosSyncer.SyncToVisual = vis;
                    }
                }
                else
                    CDralaviaDebug.LogError("CInsceneProducerProgressBar vis null!!!!!!!!!!!");
            }

            m_Owner = value;
        }
    }

    public virtual void OnPoolGet(object _Param)
    {
        m_bFirstValueChange = true;
        SetTextAndBarInitialHided();

        gameObject.SetActive(true);

        Owner = _Param as CRProducerBase;
    }

    public virtual void OnPoolRepool()
    {
        m_Owner = null;

        CIsoPositionSyncer vPosSyncer = GetComponent<CIsoPositionSyncer>();
        if (vPosSyncer != null)
        {
            vPosSyncer.SyncToVisual = null;
        }

        SetPercentage(0, true);

        // Reset after SetPercentage(0, true), which would otherwise have cleared the flag, so the
        // first value after reuse also jumps.
        m_bFirstValueChange = true;
        SetTextAndBarInitialHided();

        gameObject.SetActive(false);
    }

    public virtual void OnPoolDestroy()
    {
        GameObject.Destroy(gameObject);
    }



}
