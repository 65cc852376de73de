/*
 * Base for tutorial arrow targets. InitArrow binds a target to its owning arrow node, fetches the
 * arrow behaviour by the owner's pointer name and registers for logic add and remove events.
 * DeinitArrow hides the arrow and unregisters, but only for the same owner. Subclasses set
 * m_bArrowVisible and m_ArrowPosition and decide IsAnyPopupLogicAbove. OnLogicAction keeps the
 * popup-cover flag current, and Update shows the arrow only when it is visible and not covered. By
 * default every button event and entity passes the filters, and position, scale, rotation and
 * border projection are stored as XML attributes.
 */
using UnityEngine;
using Dralavia.Xml;
using HarborMaster;
using HarborMaster.KPI;
using UnityEngine.EventSystems;

public abstract class CTutorialArrowTargetBase : ILogicManagerListener, IUGuiButtonFilter, IEntitySelectionFilter
{
    public Vector3 LocalPosition;
    public Vector3 LocalScale = Vector3.one;
    public Vector3 LocalRotation;
    public bool DoScreenBorderProjection = true;
    public CCMonoBehaviour.CTutorialArrowBehaviour ArrowBehaviour;
    private bool m_bTargetClicked;
    public CDralaviaGenericDelegate<System.Action> delegateTargetClicked;
    /// <summary>
    /// True while a popup logic covers the target. It is raised on logic add and cleared on logic
    /// remove.
    /// </summary>
    private bool m_bPopupOverlaysArrow;
    protected bool m_bArrowVisible;
    protected Vector3 m_ArrowPosition;
    protected CQuestTutorialArrowNode m_Owner;

    public bool TargetClicked
    {
        get
        {
            return m_bTargetClicked;
        }
    }
    public Vector3 ArrowPosition
    {
        get
        {
            return m_ArrowPosition;
        }
    }
    public abstract ETutorialArrowTargetType TargetType
    {
        get;
    }
    public CQuestTutorialArrowNode Owner
    {
        get
        {
            return m_Owner;
        }
        set
        {
            m_Owner = value;
        }
    }

    static private Vector3 s_PositionCorrection = Vector3.one;
    /// <summary>
    /// Shared by every instance, so the resolution callback is subscribed at most once.
    /// </summary>
    static private bool s_ChangeResolutionCallbackRegistered = false;
    static private void OnResolutionChanged()
    {

    }

    public virtual void InitArrow(CQuestTutorialArrowNode _Owner)
    {
        // Registration waits until CGuiManager exists, so a later InitArrow tries again.
        if (!s_ChangeResolutionCallbackRegistered && CGuiManager.Instance != null)
        {
            CGuiManager.Instance.OnResolutionChanged += OnResolutionChanged;
            s_ChangeResolutionCallbackRegistered = true;
        }

        // A target serves one owner at a time, and the assert expects DeinitArrow to have cleared
        // m_Owner first.
        CDralaviaDebug.Assert(m_Owner == null, "m_Owner != null");
        m_Owner = _Owner;

        ArrowBehaviour = CTutorialGUI.Instance.GetTutorialArrow(_Owner.PointerObjectName);
        Animation anim = ArrowBehaviour.GetComponentInChildren<Animation>();
        if (anim != null)
            anim.Play();
        ArrowBehaviour.ArrowTarget = this;
        // The initial popup state hides the arrow if a popup already covers its target.
        m_bPopupOverlaysArrow = IsAnyPopupLogicAbove();

        CLogicManager.Instance.AddListener(this);
    }

    public virtual void DeinitArrow(CQuestTutorialArrowNode _Owner)
    {
        // A different owner leaves the current binding untouched.
        if (_Owner != m_Owner)
        {
            return;
        }
        m_bArrowVisible = false;
        if (ArrowBehaviour != null)
        {
            ArrowBehaviour.UpdateArrowVisibility(false);
            ArrowBehaviour.ArrowTarget = null;
        }

        CDralaviaDebug.LogError("DeInitArrow");
        m_Owner = null;

        CLogicManager.Instance.RemoveListener(this);
    }

    public virtual void Update(CIsoPositionSyncer _Syncer)
    {
        // By default the arrow visibility depend on whether IsAnyPopupLogicAbove() returns false or not.
        ArrowBehaviour.UpdateArrowVisibility(m_bArrowVisible && !m_bPopupOverlaysArrow);
    }
    protected void HandleArrowTargetClicked()
    {
        // This class never resets the flag, so it stays true after the first click.
        m_bTargetClicked = true;
        if (delegateTargetClicked != null && delegateTargetClicked.Valid)
        {
            delegateTargetClicked.Invoke();
        }
    }
    public abstract bool IsAnyPopupLogicAbove();

    public void OnLogicAction(CLogic _Logic, CLogicManager.EAction _Action)
    {
        // ADD can only raise the flag and REMOVE can only clear it, each after re-checking
        // IsAnyPopupLogicAbove. Other actions leave it unchanged.
        if (_Action == CLogicManager.EAction.ADD)
        {
            if (IsAnyPopupLogicAbove())
            {
                m_bPopupOverlaysArrow = true;
            }
        }
        else if (_Action == CLogicManager.EAction.REMOVE)
        {
            if (!IsAnyPopupLogicAbove())
            {
                m_bPopupOverlaysArrow = false;
            }
        }
    }
    public virtual void Serialize(XmlNode myNode)
    {
        XmlHelper.AddAttribute(myNode, "localPos", LocalPosition.ToString());
        XmlHelper.AddAttribute(myNode, "localScale", LocalScale.ToString());
        XmlHelper.AddAttribute(myNode, "localRotation", LocalRotation.ToString());
        XmlHelper.AddAttribute(myNode, "screenBorderProjection", DoScreenBorderProjection.ToString());
    }
    public virtual void Deserialize(XmlNode myNode)
    {
        XmlHelper.ParseVector3(myNode, "localPos", out LocalPosition);
        XmlHelper.ParseVector3(myNode, "localScale", out LocalScale);
        XmlHelper.ParseVector3(myNode, "localRotation", out LocalRotation);
        bool doScreenBorderProjection = false;
        // Border projection changes only when the attribute parses, and otherwise keeps its
        // current value, true by default.
        if (XmlHelper.ParseBool(myNode, "screenBorderProjection", out doScreenBorderProjection))
        {
            DoScreenBorderProjection = doScreenBorderProjection;
        }
    }
	/// <summary>
	/// Permissive defaults that subclasses narrow to their own target.
	/// </summary>
	public virtual bool IsButtonEventAllowed(EventTriggerType EventType, MonoBehaviour Button)
	{
		return true;
	}

	public virtual string GetButtonFilterDebugInfo()
	{
		return "CQuestTutorialArrowNode: [None]";
	}

	public virtual string GetSelectionFilterDebugInfo()
	{
		return "CTutorialArrowTargetBase: [None]";
	}

	public virtual bool EntityAllowed(CEntity selected, bool release)
	{
		return true;
	}
}
