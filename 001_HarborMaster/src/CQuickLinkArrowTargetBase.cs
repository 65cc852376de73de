/*
 * Abstract base for a target that a quick-link arrow points at. The arrow is shown only while the
 * subclass marks it visible and no popup covers it. Init keeps the arrow behaviour, reads the
 * current popup state and registers as a logic-manager listener, so popups opening and closing
 * update the covered flag; DeInit hides the arrow and unregisters. Subclasses set visibility and
 * position in their Update override before calling the base Update. They call
 * HandleArrowTargetClicked to notify delegateTargetClicked.
 */
using UnityEngine;

public abstract class CQuickLinkArrowTargetBase : ILogicManagerListener
{
  private static Vector3 s_PositionCorrection = Vector3.one;
  /// <summary>
  /// Shared by all instances, so the resolution callback is registered only once, and only after
  /// CGuiManager exists.
  /// </summary>
  private static bool s_ChangeResolutionCallbackRegistered = false;
  public Vector3 LocalPosition = new Vector3();
  public Vector3 LocalScale = Vector3.one;
  public Vector3 LocalRotation = new Vector3();
  public CDralaviaGenericDelegate<System.Action> delegateTargetClicked;
  private CCMonoBehaviour.CQuickLinkArrowBehaviour ArrowBehaviour;
  private bool m_bPopupOverlaysArrow;
  protected bool m_bArrowVisible;
  protected Vector3 m_ArrowPosition;
  protected float m_fOffsetRotate;

  public Vector3 ArrowPosition
  {
    get
    {
      return this.m_ArrowPosition;
    }
  }

  public float ArrowOffsetRotation
  {
    get
    {
      return this.m_fOffsetRotate;
    }
  }

  private static void OnResolutionChanged()
  {
  }

  public virtual void Init(CCMonoBehaviour.CQuickLinkArrowBehaviour _arrow)
  {
    // With a null arrow the target stays uninitialised and is not registered as a listener.
    if ((Object) _arrow == (Object) null)
      return;
    if (!CQuickLinkArrowTargetBase.s_ChangeResolutionCallbackRegistered && CGuiManager.Instance != null)
    {
      CGuiManager.Instance.OnResolutionChanged += new System.Action(CQuickLinkArrowTargetBase.OnResolutionChanged);
      CQuickLinkArrowTargetBase.s_ChangeResolutionCallbackRegistered = true;
    }
    this.ArrowBehaviour = _arrow;
    // The popup state is read now, so an arrow created under an open popup starts hidden.
    this.m_bPopupOverlaysArrow = this.IsAnyPopupLogicAbove();
    CLogicManager.Instance.AddListener((ILogicManagerListener) this);
  }

  public virtual void DeInit()
  {
    this.m_bArrowVisible = false;
    CLogicManager.Instance.RemoveListener((ILogicManagerListener) this);
  }

  public virtual void Update(CIsoPositionSyncer _Syncer)
  {
    // Depends on Init having stored a non-null arrow behaviour.
    this.ArrowBehaviour.UpdateArrowVisibility(this.m_bArrowVisible && !this.m_bPopupOverlaysArrow);
  }

  protected void HandleArrowTargetClicked()
  {
    // Nothing happens when no delegate is set or it reports itself invalid.
    if (this.delegateTargetClicked == null || !this.delegateTargetClicked.Valid)
      return;
    this.delegateTargetClicked.Invoke();
  }

  public void OnLogicAction(CLogic _Logic, CLogicManager.EAction _Action)
  {
    // An OPEN marks the arrow covered only if a popup is now above it. A CLOSE uncovers it only
    // once no popup remains, so closing one of two popups keeps it hidden. Other actions are
    // ignored.
    if (_Action == CLogicManager.EAction.OPEN)
    {
      if (!this.IsAnyPopupLogicAbove())
        return;
      this.m_bPopupOverlaysArrow = true;
    }
    else
    {
      if (_Action != CLogicManager.EAction.CLOSE || this.IsAnyPopupLogicAbove())
        return;
      this.m_bPopupOverlaysArrow = false;
    }
  }

  public abstract EQuickLinkArrowTargetType TargetType { get; }

  public abstract bool IsAnyPopupLogicAbove();
}
