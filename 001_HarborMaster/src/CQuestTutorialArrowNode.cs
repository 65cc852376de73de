/*
 * Runs a tutorial step that points an arrow at a button or an entity, can block other input, and
 * waits for that target to be clicked. On the first Update that finds the On Clicked output, it
 * sets up the arrow target and the delayed highlight circle. A click reported by the target, or an
 * exec on External Trigger when that contact is connected, sets the clicked flag and asks the
 * container for another Update. That Update tears down the arrow and circle and fires On Clicked.
 * While blocking, the node acts as UI button filter and entity selection filter, letting through
 * only whitelisted names and hierarchies or what the target accepts.
 */
using Dralavia.VSL;
using Dralavia.Xml;
using EnumExtensions;
using HarborMaster;
using RailWorld;
using RailWorld.VSL;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[NodeInputContact("Block Other Buttons", typeof(CBoolContact))]
[NodeOutputContact("On Clicked", typeof(CExecContact))]
[VSLNode("Tutorial Arrow", "Tutorial/")]
[NodeOutputContact("Triggered", typeof(CBoolContact))]
public class CQuestTutorialArrowNode : CQuestTutorialNode, IUGuiButtonFilter, IEntitySelectionFilter, ITutorialCircleValueProvider
{
    /// <summary>
    /// Shared by every instance and filled once, in the first Initialize, from the comma-separated
    /// "AlwaysAllowedButtons" static string with each entry trimmed, so "Map, Shop" gives "Map" and
    /// "Shop".
    /// </summary>
    public static List<string> AlwaysAllowedButtons;
    /// <summary>
    /// Names of ancestor transforms whose descendant buttons always pass the filter; loaded once in
    /// the same way from "AlwaysAllowedHierarchies".
    /// </summary>
    public static List<string> AllowedHierarchies;

    [NodeInputContactField("Circle Time")]
    private CFloatContact m_CircleTime;
    [NodeInputContactField("Circle Width")]
    private CFloatContact m_CircleWidth;
    [NodeInputContactField("Circle Offset")]
    private CVector2Contact m_CircleOffset;
    [NodeInputContactField("Circle Radius")]
    private CFloatContact m_CircleRadius;
    [NodeInputContactField("Show Delayed Circle")]
    private CBoolContact m_ShowCircle;
    [NodeInputContactField("Move Camera On Circle")]
    private CBoolContact m_MoveCamera;

    /// <summary>
    /// When true, the per-node list parsed from AlwaysAllowedOverrides replaces the shared
    /// AlwaysAllowedButtons list in IsButtonEventAllowed.
    /// </summary>
    public bool DoOverrideAlwaysAllowedButtons = false;
    public string AlwaysAllowedOverrides = string.Empty;
    private List<string> m_AlwaysAllowedOverrides;
    private ETutorialArrowTargetType m_ArrowTargetType;
    private string m_PointerObjectName = "TutorialArrow";
    private CTutorialArrowTargetBase m_ArrowTarget;
    /// <summary>
    /// Set once the arrow and circle have been set up; External Trigger execs are ignored until
    /// then.
    /// </summary>
    private bool m_Triggered;
    /// <summary>
    /// Clicked flag; it is the only state written to the savegame.
    /// </summary>
    private bool m_bTargetClicked = false;

    [NodeInputContactField("Keep Blocked")]
    private CBoolContact m_KeepBlocked;

    [NodeInputContactField("External Trigger")]
    private CExecContact m_ExternalTrigger;

    /// <summary>
    /// A negative value means the delay has not been loaded yet; the first Initialize that finds
    /// static data reads it once for all instances.
    /// </summary>
    public static float TutorialCircleDelaySeconds = -1f;

    public ETutorialArrowTargetType ArrowTargetType
    {
        get { return m_ArrowTargetType; }
        set { m_ArrowTargetType = value; }
    }

    public string PointerObjectName
    {
        get { return m_PointerObjectName; }
        set { m_PointerObjectName = value; }
    }

    public CTutorialArrowTargetBase ArrowTarget
    {
        get { return m_ArrowTarget; }
        set { m_ArrowTarget = value; }
    }

    public bool Triggered
    {
        get { return m_Triggered; }
    }

    public bool ButtonPressed
    {
        get { return m_bTargetClicked; }
    }

    public override void Initialize(int id, string name)
    {
        base.Initialize(id, name);

        if (m_ExternalTrigger != null)
        {
            // External Trigger can only complete the step after Update has shown the arrow.
            m_ExternalTrigger.OnExec += () =>
            {
                if (m_Triggered)
                {
                    SetClicked();
                }
            };
        }

        // The null check makes the load happen once per process; if static data is not available
        // at that moment, the list stays empty and is not reloaded, because it is no longer null.
        if (AlwaysAllowedButtons == null)
        {
            AlwaysAllowedButtons = new List<string>();
            if (CStaticDataManager.Instance != null)
            {
                string buttons = CStaticDataManager.Instance.GetString("AlwaysAllowedButtons");
                string[] split = buttons.Split(',');
                foreach (string item in split)
                {
                    AlwaysAllowedButtons.Add(item.Trim());
                }
            }
        }

        if (AllowedHierarchies == null)
        {
            AllowedHierarchies = new List<string>();
            if (CStaticDataManager.Instance != null)
            {
                string hierarchies = CStaticDataManager.Instance.GetString("AlwaysAllowedHierarchies");
                string[] split = hierarchies.Split(',');
                foreach (string item in split)
                {
                    AllowedHierarchies.Add(item.Trim());
                }
            }
        }

        if (TutorialCircleDelaySeconds < 0f && CStaticDataManager.Instance != null)
        {
            TutorialCircleDelaySeconds = CStaticDataManager.Instance.GetFloat("TutorialCircleAutoAppearDelay");
        }

        // IsButtonEventAllowed reads this list whenever the flag is true, but the list is only
        // built here, so the flag must already hold its final value (for example from DeSerialize)
        // when Initialize runs.
        if (DoOverrideAlwaysAllowedButtons)
        {
            m_AlwaysAllowedOverrides = new List<string>();
            string[] split = AlwaysAllowedOverrides.Split(',');
            foreach (string item in split)
            {
                m_AlwaysAllowedOverrides.Add(item.Trim());
            }
        }
    }

    public override void Update()
    {
        base.Update();
        CBoolContact triggerInput = GetInput("Trigger") as CBoolContact;
        CBoolContact triggeredOutput = GetOutput("Triggered") as CBoolContact;
        CExecContact clickedOutput = GetOutput("On Clicked") as CExecContact;

        // The node does nothing unless an On Clicked output contact is returned.
        if (clickedOutput != null)
        {
            // First pass only: m_Triggered keeps later Updates from setting up the arrow and
            // circle again.
            if (m_Triggered == false)
            {
                m_Triggered = true;
                InitArrow();
                InitCircle();
            }

            // Completion path, reached after SetClicked has requested an Update: it sets
            // Triggered, removes the arrow, filters and circle, and then fires On Clicked.
            if (m_Triggered == true && m_bTargetClicked)
            {
                triggeredOutput.Value = true;

                DeinitArrow();
                DeInitCircle();

                clickedOutput.Execute();
            }
        }
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // Arrow, filters and circle are removed here too, so they are also cleared when the node
        // finishes before being clicked.
        DeinitArrow();
        DeInitCircle();
    }

    public void DisableArrowAndFilters()
    {
        DeinitArrow();
        DeInitCircle();
    }

    /// <summary>
    /// Records the click and asks the parent container to update this node, so Update can complete
    /// the step; the container is only marked dirty for saving when TriggerSaving is set.
    /// </summary>
    private void SetClicked()
    {
        m_bTargetClicked = true;
        ParentContainer.NotifyNodeNeedsUpdate(this);
        if (TriggerSaving)
        {
            ParentContainer.SetDirty();
        }
    }


    /// <summary>
    /// Click callback from the arrow target. It is ignored when External Trigger has connections,
    /// so that contact alone decides when the step completes.
    /// </summary>
    void OnTargetClicked()
    {
        if (m_ExternalTrigger == null || m_ExternalTrigger.Connections.Count == 0)
        {
            SetClicked();
        }
    }

    /// <summary>
    /// Subscribes to the target's click delegate. When Block Other Buttons is true, it also
    /// registers this node as a UI button filter and a selection filter, so IsButtonEventAllowed
    /// and EntityAllowed decide which input passes.
    /// </summary>
    private void InitArrow()
    {
        if(m_ArrowTarget != null)
        {
            m_ArrowTarget.InitArrow(this);
            m_ArrowTarget.delegateTargetClicked += OnTargetClicked;
        }

        CBoolContact blockInput = GetInput("Block Other Buttons") as CBoolContact;
        if(blockInput != null && blockInput.Value)
        {
            CUGuiEventHandlers.AddButtonFilter(this);
            CSelectionManager.Instance.AddSelectionFilter(this);
        }
    }

    /// <summary>
    /// Delayed-circle timer callback. If the target is still unclicked, it computes a radius, moves
    /// the camera to the target if allowed, and animates the circle at Position; a radius left at
    /// -1 means no circle is drawn.
    /// </summary>
    void OnTimerFinished(CTimerManager.STimer Timer)
    {
        if (!m_bTargetClicked)
        {
            float fRadius = -1;

            if (ArrowTargetType == ETutorialArrowTargetType.BUTTON)
            {
                CTutorialArrowTargetButton targetButton = m_ArrowTarget as CTutorialArrowTargetButton;
                if (targetButton == null || targetButton.Button == null)
                {
                    // The button is not available yet, so the callback retries every second under
                    // the same timer name until the button exists or the target has been clicked.
                    CTimerManager.Instance.AddTimer("DelayedCircle", 1f, OnTimerFinished);
                    return;
                }
                // A button tied to a world object has a position syncer among its ancestors; the
                // camera goes to the syncer's ground x/z, or to the visual's claim position when
                // there is one.
                CIsoPositionSyncer syncer = GetPositionSyncerOrNull(targetButton);
                if (syncer != null)
                {
                    Vector2 v2Target = new Vector2(syncer.SyncToPosition.x, syncer.SyncToPosition.z);
                    if (syncer.SyncToVisual != null)
                    {
                        v2Target = new Vector2(syncer.SyncToVisual.GetClaimPosition().x, syncer.SyncToVisual.GetClaimPosition().z);
                    }
                    // The camera moves unless the Move Camera contact exists and is false.
                    if (m_MoveCamera == null || m_MoveCamera.Value)
                    {
                        CCamera2DSmooth.Instance.MovePositionTo(v2Target, 1f);
                    }
                }

                Rect rect = targetButton.Button.GetComponent<RectTransform>().rect;
                // The radius is the scaled diagonal of the button rect, sqrt((h·s)² + (w·s)²); a
                // 30×40 rect at scale 2 gives sqrt(60² + 80²) = 100.
                fRadius = Mathf.Sqrt(rect.height * CTutorialCircleBehaviour.Instance.ScaleFactor * rect.height * CTutorialCircleBehaviour.Instance.ScaleFactor + rect.width * CTutorialCircleBehaviour.Instance.ScaleFactor * rect.width * CTutorialCircleBehaviour.Instance.ScaleFactor);
            }
            else if (m_ArrowTargetType == ETutorialArrowTargetType.ENTITY && m_CircleRadius != null)
            {
                // Entity targets need the Circle Radius input, otherwise the radius stays -1; here
                // the target's arrow behaviour is also handed to the circle.
                fRadius = m_CircleRadius.Value;
                CTutorialCircleBehaviour.Instance.ArrowBehavior = m_ArrowTarget.ArrowBehaviour;
                CTutorialArrowTargetEntity entityTarget = m_ArrowTarget as CTutorialArrowTargetEntity;
                CIsoPositionSyncer syncer = m_ArrowTarget.ArrowBehaviour.PosSyncer;
                Vector2 v2Target = new Vector2(syncer.SyncToPosition.x, syncer.SyncToPosition.z);
                if (syncer.SyncToVisual != null)
                {
                    v2Target = new Vector2(syncer.SyncToVisual.GetClaimPosition().x, syncer.SyncToVisual.GetClaimPosition().z);
                }
                if (m_MoveCamera == null || m_MoveCamera.Value)
                {
                    CCamera2DSmooth.Instance.MovePositionTo(v2Target, 1f);
                }
            }

            if (fRadius != -1)
            {
                CTutorialCircleBehaviour.Instance.AnimateTutorialCircle(Position, fRadius, m_CircleWidth.Value, m_CircleTime.Value);
            }
        }
    }


    /// <summary>
    /// Only when Show Delayed Circle is true: the node becomes the circle's value provider and
    /// starts the "DelayedCircle" timer with the shared delay.
    /// </summary>
    void InitCircle()
    {
        if (m_ShowCircle != null && m_ShowCircle.Value)
        {
            CTutorialCircleBehaviour.Instance.Provider = this;
            CTimerManager.Instance.AddTimer("DelayedCircle", TutorialCircleDelaySeconds, OnTimerFinished);
        }
    }

    /// <summary>
    /// Walks from the button's own transform up to the root and returns the first
    /// CIsoPositionSyncer found, or null when there is none.
    /// </summary>
    CIsoPositionSyncer GetPositionSyncerOrNull(CTutorialArrowTargetButton targetButton)
    {
        if(targetButton != null && targetButton.Button != null)
        {
            for(Transform trans = targetButton.Button.transform; trans != null ; trans = trans.parent)
            {
                CIsoPositionSyncer syncer = trans.GetComponent<CIsoPositionSyncer>();
                if(syncer != null)
                {
                    return syncer;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same condition as InitCircle; the circle fades out over Circle Time, then the
    /// provider and arrow behaviour are cleared.
    /// </summary>
    void DeInitCircle()
    {
        if (m_ShowCircle != null && m_ShowCircle.Value)
        {
            CTutorialCircleBehaviour.Instance.FadeOutCircle(m_CircleTime.Value); CTutorialCircleBehaviour.Instance.Provider = null;
            CTutorialCircleBehaviour.Instance.ArrowBehavior = null;
        }
    }
    


    /// <summary>
    /// Unsubscribes from the click delegate. The filters are removed unless Keep Blocked is true,
    /// in which case blocking continues after this node.
    /// </summary>
    private void DeinitArrow()
    {
        if(m_ArrowTarget != null)
        {
            m_ArrowTarget.DeinitArrow(this);
            m_ArrowTarget.delegateTargetClicked -= OnTargetClicked;
        }

        if(m_KeepBlocked == null || !m_KeepBlocked.Value)
        {
            CUGuiEventHandlers.RemoveButtonFilter(this);
            CSelectionManager.Instance.RemoveSelectionFilter(this);
        }
    }


    /// <summary>
    /// Settings are written as attributes and the target as a child element, named allowedEntity or
    /// allowedButton after the target's own TargetType; m_ArrowTarget must be set.
    /// </summary>
    public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        base.Serialize(myNode, serializedContacts, useReflection);

        XmlHelper.AddAttribute(myNode, "arrowTargetType", m_ArrowTargetType.ToString());
        XmlHelper.AddAttribute(myNode, "pointerName", m_PointerObjectName.ToString());

        XmlHelper.AddAttribute(myNode, "doOverrideAlwaysAllowed", DoOverrideAlwaysAllowedButtons.ToString());
        XmlHelper.AddAttribute(myNode, "alwaysAllowedOverrides", AlwaysAllowedOverrides.ToString());


        if (m_ArrowTarget.TargetType == ETutorialArrowTargetType.ENTITY)
        {
            XmlElement entElem = new XmlElement(myNode);
            entElem.Name = "allowedEntity";
            m_ArrowTarget.Serialize(entElem);
            myNode.AddChild(entElem);
        }
        else if (m_ArrowTarget.TargetType == ETutorialArrowTargetType.BUTTON)
        {
            XmlElement entElem = new XmlElement(myNode);
            entElem.Name = "allowedButton";
            m_ArrowTarget.Serialize(entElem);
            myNode.AddChild(entElem);
        }
    }

    /// <summary>
    /// Attributes that are missing keep their current values; the first allowedButton or
    /// allowedEntity child creates the target, and the loop stops there.
    /// </summary>
    public override void DeSerialize(XmlNode myNode)
    {
        base.DeSerialize(myNode);

        string str;
        if (XmlHelper.ParseString(myNode, "arrowTargetType", out str))
        {
            m_ArrowTargetType = str.ToEnum<ETutorialArrowTargetType>();
        }

        if (XmlHelper.ParseString(myNode, "pointerName", out str))
        {
            m_PointerObjectName = str;
        }

        bool b;
        if (XmlHelper.ParseBool(myNode, "doOverrideAlwaysAllowed", out b))
        {
            DoOverrideAlwaysAllowedButtons = b;
        }

        if (XmlHelper.ParseString(myNode, "alwaysAllowedOverrides", out str))
        {
            AlwaysAllowedOverrides = str;
        }

        foreach(XmlNode child in myNode.ChildNodes)
        {
            if(child.Name == "allowedButton")
            {
                m_ArrowTarget = new CTutorialArrowTargetButton();
                m_ArrowTarget.Deserialize(child);
                break;
            }
            else if (child.Name == "allowedEntity")
            {
                m_ArrowTarget = new CTutorialArrowTargetEntity();
                m_ArrowTarget.Deserialize(child);
                break;
            }
        }
    }


    public override void SerializeToSavegame(IVSLSerializable serialized)
    {
        serialized.Set("t", m_bTargetClicked);
    }

    public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
    {
        // Restoring the flag also sets m_Triggered. A clicked node therefore goes straight to
        // completion on its next Update without showing the arrow, while an unclicked one sets the
        // arrow up again.
        m_Triggered = m_bTargetClicked = serialized.GetBool("t");
    }

    public override bool HasSavegameSerialization
    {
        get { return true; }
    }

    /// <summary>
    /// The shared list or the override list is checked first, then the target; a
    /// CInTutorialAllowedButton component always wins.
    /// </summary>
    public bool IsButtonEventAllowed(EventTriggerType EventType, MonoBehaviour Button)
    {
        List<string> list = AlwaysAllowedButtons;
        if(DoOverrideAlwaysAllowedButtons)
        {
            list = m_AlwaysAllowedOverrides;
        }

        bool bAllowed = false;
        // A button passes if its name is in the active list, if an ancestor is in
        // AllowedHierarchies, or if it is named "Impressum"; otherwise the target decides, and
        // with no target every button passes.
        if (list.Contains((Button as MonoBehaviour).name)
            || IsInAllowedMenu(Button as UIBehaviour)
            || Button.name == "Impressum")
        {
            bAllowed = true;
        }
        else if(m_ArrowTarget != null)
        {
            bAllowed = m_ArrowTarget.IsButtonEventAllowed(EventType, Button);
        }
        else
        {
            bAllowed = true;
        }

        // always allow buttons marked as allowed during the tutorial
        if (Button.GetComponent<CInTutorialAllowedButton>() != null)
        {
            bAllowed = true;
        }

        return bAllowed;
    }

    public string GetButtonFilterDebugInfo()
    {
        // Debug text is prefixed with the quest name, or with "-" when the container has no quest.
        CQuest quest = (ParentContainer as CRailWorldNodeContainer).Quest;
        return (quest != null ? quest.name : "-")
            + ": " + m_ArrowTarget.GetButtonFilterDebugInfo();
    }

    public string GetSelectionFilterDebugInfo()
    {
        CQuest quest = (ParentContainer as CRailWorldNodeContainer).Quest;
        return (quest != null ? quest.name : "-")
            + ": " + m_ArrowTarget.GetSelectionFilterDebugInfo();
    }

    /// <summary>
    /// Entity selection is delegated to the target; with no target every entity is allowed.
    /// </summary>
    public bool EntityAllowed(CEntity selected, bool release)
    {
        if(m_ArrowTarget != null)
        {
            return m_ArrowTarget.EntityAllowed(selected, release);
        }
        return true;
    }

    /// <summary>
    /// The walk starts at the parent, so the button's own name is not matched against the
    /// hierarchies; a null button returns false.
    /// </summary>
    private bool IsInAllowedMenu(UIBehaviour Button)
    {
        if(Button == null)
        {
            return false;
        }

        Transform trans = Button.transform.parent;

        while (trans)
        {
            if (AllowedHierarchies.Contains(trans.name))
            {
                return true;
            }

            trans = trans.parent;
        }

        return false;
    }

    /// <summary>
    /// The target's arrow position plus Circle Offset in x/y, scaled by the circle scale factor; an
    /// offset of (10,5) at scale 2 adds (20,10,0).
    /// </summary>
    public Vector3 Position
    {
        get
        {
            return m_ArrowTarget.ArrowPosition
                + (m_CircleOffset == null ? Vector3.zero : new Vector3(m_CircleOffset.Value.x, m_CircleOffset.Value.y, 0) * CTutorialCircleBehaviour.Instance.ScaleFactor);
        }
    }
}
