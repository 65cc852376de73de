using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Holoville.HOTween;

/// <summary>
/// A resource icon that pops up where resources were produced or paid out. The resources are
/// credited when the icon is made; the icon shows them and is claimed by a click or on its own
/// after its claim time. A claimed icon plays its claim animation (by default it flies to the
/// resource's HUD counter) and is then marked for removal; its GUI logic destroys it.
/// </summary>
public class CClaimIcon2 : COverheadElement, IPointerClickHandler
{
    /// <summary>
    /// Replaces the default fly-to-HUD animation; it must call OnClaimAnimationComplete when done.
    /// </summary>
    public Action<CClaimIcon2> claimAnimationCallback = null;

    private const float FLY_DURATION = 1.0f;
    private const float JUMP_DURATION = 0.3f;

    private CResourceItemData m_ItemData = null;
    private bool m_bClaimed = false;
    private bool m_bMarkedForRemoval = false;

    /// <summary>
    /// Seconds until the icon claims itself; by default it waits for a click.
    /// </summary>
    private float m_fClaimTime = float.MaxValue;
    private float m_fTimeAlive = 0.0f;

    public CResourceItemData ItemData
    {
        get { return m_ItemData; }
        set { m_ItemData = value; }
    }

    public bool Claimed
    {
        get { return m_bClaimed; }
    }

    public bool MarkedForRemoval
    {
        get { return m_bMarkedForRemoval; }
    }

    public void SetIconClaimTime(float _fSeconds)
    {
        m_fClaimTime = _fSeconds;
    }

    public void MarkForRemoval()
    {
        m_bMarkedForRemoval = true;
    }

    /// <summary>
    /// The icon grows in from nothing to its size.
    /// </summary>
    public void PlayJumpAnim()
    {
        Vector3 scale = transform.localScale;
        transform.localScale = Vector3.zero;
        HOTween.To(transform, JUMP_DURATION, new TweenParms()
            .Prop("localScale", scale)
            .Ease(EaseType.EaseOutQuad));
    }

    /// <summary>
    /// Claims the icon once. With _bImmediately it is removed without an animation.
    /// </summary>
    public void Claim(bool _bImmediately)
    {
        if (m_bClaimed)
        {
            return;
        }
        m_bClaimed = true;

        // The icon leaves the spot it was synced to.
        CIsoPositionSyncer syncer = GetComponent<CIsoPositionSyncer>();
        if (syncer != null)
        {
            syncer.SyncEnabled = false;
        }

        if (_bImmediately)
        {
            MarkForRemoval();
        }
        else if (claimAnimationCallback != null)
        {
            claimAnimationCallback(this);
        }
        else
        {
            RectTransform target = null;
            if (m_ItemData != null && CMainGUI.Instance != null)
            {
                target = CMainGUI.Instance.GetResourceGuiElement(m_ItemData.type);
            }
            if (target != null)
            {
                HOTween.To(transform, FLY_DURATION, new TweenParms()
                    .Prop("position", target.position)
                    .Ease(EaseType.EaseInExpo)
                    .OnComplete(OnClaimAnimationComplete));
            }
            else
            {
                OnClaimAnimationComplete();
            }
        }
    }

    public void OnClaimAnimationComplete()
    {
        MarkForRemoval();
    }

    public void OnPointerClick(PointerEventData _eventData)
    {
        Claim(false);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (!m_bClaimed)
        {
            m_fTimeAlive += Time.deltaTime;
            if (m_fTimeAlive >= m_fClaimTime)
            {
                Claim(false);
            }
        }
    }
}
