/*
 * Tutorial GUI logic that exposes itself as a static singleton for its lifetime. It looks up arrow
 * behaviours under its scene by object name and can clear all tutorial hints at once. Enabled
 * shows or hides the whole hint layer by toggling the Root object.
 */
using UnityEngine;

public class CTutorialGUI : CGuiLogicBase
{

    private static CTutorialGUI s_Instance;

    private CCMonoBehaviour.CTutorialArrowBehaviour m_tutorialArrow;

    private GameObject m_Root;

    /// <summary>
    /// Names of the arrow objects that DisableAllTutorialHints clears, each looked up through
    /// FindTransform.
    /// </summary>
    private readonly string[] TutorialArrows = new[] { 
        "TutorialArrow",   // normal UI arrow
        "TutorialFinger"
    };

    public CTutorialGUI() : base()
    {
        Scene = "TutorialGUI";
        // The singleton is set on construction and cleared in OnEnd.
        s_Instance = this;
        IsPopup = false;
    }

    public static CTutorialGUI Instance { get { return s_Instance; } }

    public override void OnStart()
    {
        base.OnStart();
        m_Root = FindTransform("Root").gameObject;
    }

    public override void OnEnd()
    {
        base.OnEnd();
        s_Instance = null;
    }


    public CCMonoBehaviour.CTutorialArrowBehaviour GetTutorialArrow(string _gameObjectName)
    {
        // Root is looked up again here, so m_Root is set whenever any arrow has been fetched.
        m_Root = FindTransform("Root").gameObject;
        RectTransform _rt = FindTransform(_gameObjectName);
        CDralaviaDebug.Assert(_rt != null, "TutorialArrow Pointer '" + _gameObjectName + "' missing.");
        m_tutorialArrow = _rt.GetComponent<CCMonoBehaviour.CTutorialArrowBehaviour>();

        return m_tutorialArrow;
    }


    public void DisableAllTutorialHints()
    {
        foreach(string _arrowName in TutorialArrows)
        {
            // Each call also overwrites m_tutorialArrow, so it ends up holding the last arrow in
            // the list.
            CCMonoBehaviour.CTutorialArrowBehaviour _arrowBehavior = GetTutorialArrow(_arrowName);
            if (_arrowBehavior)
            {
                if (_arrowBehavior.ArrowTarget != null && _arrowBehavior.ArrowTarget.Owner != null)
                {
                    _arrowBehavior.ArrowTarget.Owner.DisableArrowAndFilters();   //required because else the ConditionEval does not stop
                }
                // The arrow is detached from its target even when the target had no owner.
                _arrowBehavior.ArrowTarget = null;
            }
        }

        // Besides the arrows, the circle highlight fades out and drops its provider and arrow
        // references.
        RailWorld.CTutorialCircleBehaviour.Instance.FadeOutCircle();
        RailWorld.CTutorialCircleBehaviour.Instance.Provider = null;
        RailWorld.CTutorialCircleBehaviour.Instance.ArrowBehavior = null;
    }


    public bool Enabled
    {
        get
        {
            return m_Root.activeSelf;
        }
        set
        {
            // SetActive is only called when the state actually changes.
            if(value != Enabled)
            {
                m_Root.SetActive(value);
            }
        }
    }
}
