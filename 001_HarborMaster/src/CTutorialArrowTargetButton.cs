/*
 * Makes a tutorial arrow point at a UI Selectable found by name. Until that object is found,
 * Update searches for it each frame with GameObject.Find, or, when FindRelaxed is set, under every
 * CUGuiScreen. Once found, it hooks onClick and the EventTrigger entries chosen by EventFlags so
 * that clicks reach HandleArrowTargetClicked. Each frame it places the arrow at the button,
 * projecting to screen space for camera-space canvases. While bound, it blocks selection changes
 * and limits button events to its own button and entity selection to the current one. Name, event
 * flags and the relaxed flag round-trip through XML.
 */
using UnityEngine;
using Dralavia.Xml;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using HarborMaster;

public class CTutorialArrowTargetButton : CTutorialArrowTargetBase
{
	public string Name = string.Empty;
	Canvas m_TargetCanvas = null;
	public bool FindRelaxed = false;
	Selectable m_Button = null;
	/// <summary>
	/// Bit i selects EventTriggerType value i, and IGNORE_ONCLICK suppresses the onClick hook.
	/// </summary>
	EUGuiEvents m_EventFlags = 0;

	public CTutorialArrowTargetButton()
	{
	}
	public override ETutorialArrowTargetType TargetType { get { return ETutorialArrowTargetType.UI_BUTTON; } }
	public Selectable Button { get { return m_Button;  } set { m_Button = value; } }
	public EUGuiEvents EventFlags { get { return m_EventFlags; } set { m_EventFlags = value; } }

	public override bool IsAnyPopupLogicAbove()
	{
		// Until the button is found, no popup counts as covering it.
		if (Button == null)
		{
			return false;
		}
		return CMiscUtils.IsAnyPopupLogicAbove(Button.transform);
	}
	
	public override void Serialize(XmlNode myNode)
	{
		base.Serialize(myNode);
		
		XmlHelper.AddAttribute(myNode, "name", Name);
		// Flags are stored as their integer value and cast back in Deserialize.
		XmlHelper.AddAttribute(myNode, "events", ((int)EventFlags).ToString());
		XmlHelper.AddAttribute(myNode, "relaxed", FindRelaxed.ToString());
	}
	public override void Deserialize(XmlNode myNode)
	{
		base.Deserialize(myNode);
		
		XmlHelper.ParseString(myNode, "name", out Name );
		int EventType = 0;
		XmlHelper.ParseInt(myNode, "events", out EventType);
		EventFlags = (EUGuiEvents)EventType;

		bool bFindRelaxed = false;
		if (XmlHelper.ParseBool(myNode, "relaxed", out bFindRelaxed))
		{
			FindRelaxed = bFindRelaxed;
		}
    }
    public override void InitArrow(CQuestTutorialArrowNode _Owner)
    {
        base.InitArrow(_Owner);
        // Selection stays blocked while the arrow is shown. It is unblocked on deinit or when the
        // button's onClick fires.
        CSelectionManager.Instance.IsSelectionChangeAllowed = false;
	}
	public override void DeinitArrow(CQuestTutorialArrowNode _Owner)
    { 
		// This runs before the owner check, so selection is unblocked even for a call with another
		// owner.
		CSelectionManager.Instance.IsSelectionChangeAllowed = true;
		
        if (m_Owner != _Owner)
        {
            return;
        }
        base.DeinitArrow(_Owner);
        // Detaches the onClick listener added in Update, and clearing Button makes a later binding
        // search again.
        if (Button != null && Button is UnityEngine.UI.Button)
        {
            (Button as Button).onClick.RemoveListener(OnButtonClicked);
        }
        Button = null;
    }

    public override void Update(CIsoPositionSyncer _Syncer)
    {
        // The search repeats every frame until found, so buttons created later are still picked
        // up.
        if (Button == null)
        {
			GameObject go = null;
			if (FindRelaxed)
			{
				go = FindGameObjectInScreensRelaxed(Name);
			}
			else
			{
				go = GameObject.Find(Name);
			}

            if (go != null)
            {
                // The first Selectable on the object or its children becomes the target.
                Button = go.GetComponentInChildren<Selectable>();
                CDralaviaDebug.Assert(Button != null, "Button ArrowTarget must be a UI Selectable!");
                if (Button is UnityEngine.UI.Button)
                {
					if ((m_EventFlags & EUGuiEvents.IGNORE_ONCLICK) == 0)
					{
						(Button as Button).onClick.AddListener(OnButtonClicked);
					}
                }
                // The parent Canvas decides below whether the position needs projecting to screen
                // space.
                m_TargetCanvas = CUnityUtils.FindScriptInParent<Canvas>(Button.gameObject);
                if (m_EventFlags != EUGuiEvents.NONE)
                {
                    EventTrigger et = Button.GetComponent<EventTrigger>();
                    if (et == null)
                    {
                        et = Button.gameObject.AddComponent<EventTrigger>();
                    }
                    CDralaviaDebug.Assert(et != null);

                    // Example: flags with bits 0 and 4 set add two entries, for EventTriggerType
                    // values 0 and 4, each reporting a click.
                    int max = System.Enum.GetNames(typeof(EventTriggerType)).Length;
                    for (int i = 0; i <= max; i++)
                    {
                        if ((m_EventFlags & (EUGuiEvents)(1 << i)) != EUGuiEvents.NONE)
                        {
                            EventTrigger.Entry enter1 = new EventTrigger.Entry();
                            enter1.eventID = (EventTriggerType)i;
                            enter1.callback.AddListener(
                                (eventData) =>
                                {
                                    // Each loop pass declares its own entry, so each callback
                                    // reports its own event id.
                                    OnUGuiEvent(enter1.eventID, Button);
                                }
                            );
                            if (et.triggers == null)
                            {
                                et.triggers = new List<EventTrigger.Entry>();
                            }
                            et.triggers.Add(enter1);
                        }
                    }
                }
            }
        }

        // Update the arrow.
        m_bArrowVisible = Button != null && Button.gameObject.activeInHierarchy;
        // Visibility, set just above, needs the button active in the hierarchy, and the arrow
        // follows its transform.
        if (Button != null)
        {
            m_ArrowPosition = Button.transform.position;
            if (m_TargetCanvas != null && m_TargetCanvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                // In a ScreenSpaceCamera canvas the transform position is in world space, so it is
                // projected through the canvas camera. Other modes use it unchanged.
                m_ArrowPosition = m_TargetCanvas.worldCamera.WorldToScreenPoint(m_ArrowPosition);
            }
        }
        base.Update(_Syncer);
    }

	private GameObject FindGameObjectInScreensRelaxed(string _buttonName)
	{
		CUGuiScreen[] screens = Object.FindObjectsOfType<CUGuiScreen> ();

		foreach (CUGuiScreen screen in screens)
		{
			// The first screen whose search returns an object wins.
			GameObject res = CUnityUtils.FindGameObjectRelaxedMustActive (screen.gameObject, _buttonName);
			if (res != null)
				return res;
		}

		return null;
	}

    private void OnUGuiEvent(EventTriggerType _EventType, Selectable _Button)
    {
        HandleArrowTargetClicked();
    }
    private void OnButtonClicked()
    {
        // A click also lifts the selection block set in InitArrow.
        CSelectionManager.Instance.IsSelectionChangeAllowed = true;
        HandleArrowTargetClicked();	
	}
	
	public override bool IsButtonEventAllowed(EventTriggerType EventType, MonoBehaviour Button)
	{
		// Besides the target button, any CNestedDrag or EventTrigger passes, so those components
		// keep receiving events.
		bool buttonMatch = m_Button == Button || (Button is CNestedDrag) || (Button is EventTrigger);
		
		return buttonMatch;
	}

	public override string GetButtonFilterDebugInfo()
	{
		return "CTutorialArrowTargetButton: " + ((this.Button != null) ? this.Button.name : "None");
	}

	public override string GetSelectionFilterDebugInfo()
	{
		return "CTutorialArrowTargetButton: [None]";
	}

	public override bool EntityAllowed(CEntity selected, bool release)
	{
		// Only the already selected entity passes, which together with the InitArrow block keeps
		// the selection fixed.
		return selected == CSelectionManager.Instance.SelectedEntity;
	}
}
