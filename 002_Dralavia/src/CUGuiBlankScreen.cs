using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Stand-in for the screens of the game's scenes, which are not written (the scene files would wire their
/// elements). Goes with the screen that CLogic gives the blank root of a scene that cannot be found. Such a scene
/// holds no elements when the screen wires its Selectables at its start; its elements are blank objects
/// made when they are first looked up. Selectables that come later are wired as the screen wires its own (the
/// click not again where one carries an EventTrigger already: the game has wired it, as the list entries it makes),
/// and an element with no handler of its own that is pressed is a button of the screen (a toggle where it lies
/// under the object of a ToggleGroup), which takes the press and is clicked on the release. Each Selectable
/// also reports its pointer-down and the start of a drag (a list entry dragged out onto the farm) to the logic,
/// as the screens of the game's scenes do.
/// </summary>
public class CUGuiBlankScreen : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private CUGuiScreen m_Screen;
	private HashSet<Selectable> m_Wired = new HashSet<Selectable>();
	private Selectable m_Pressed;

	void Awake()
	{
		m_Screen = GetComponent<CUGuiScreen>();
	}

	void Start()
	{
		foreach (Selectable selectable in GetComponentsInChildren<Selectable>(true))
		{
			m_Wired.Add(selectable);
			m_Screen.AddTriggerEvents(selectable, EUGuiEvents.Down | EUGuiEvents.BeginDrag);
		}
	}

	void LateUpdate()
	{
		if (m_Screen.GuiCallbackReceiver != null)
		{
			CUnityUtils.ForEachComponent<Selectable>(gameObject, _Selectable => Wire(_Selectable, Array.Exists(_Selectable.GetComponents<Component>(), _C => _C is EventTrigger)));
		}
	}

	private void Wire(Selectable _Selectable, bool _bWiredByGame)
	{
		if (m_Wired.Add(_Selectable))
		{
			if (!_bWiredByGame)
			{
				m_Screen.SetupCallbackReceiver(_Selectable);
			}
			m_Screen.AddTriggerEvents(_Selectable, EUGuiEvents.Down | EUGuiEvents.BeginDrag);
		}
	}

	/// <summary>
	/// A press on an element that handles none itself: the element becomes the screen's Selectable, which
	/// takes the press, and the release clicks it.
	/// </summary>
	public void OnPointerDown(PointerEventData _EventData)
	{
		GameObject element = _EventData.pointerPressRaycast.gameObject;
		if (element == null || element == gameObject)
		{
			return;
		}
		// An element under the object of a ToggleGroup is a toggle of that group; any other is a button.
		Transform parent = element.transform.parent;
		bool inGroup = Array.Exists(FindObjectsOfType<ToggleGroup>(), _Group => _Group.transform == parent);
		m_Pressed = inGroup ? (Selectable)element.AddComponent<Toggle>() : element.AddComponent<Button>();
		Wire(m_Pressed, false);
		ExecuteEvents.Execute(element, _EventData, ExecuteEvents.pointerDownHandler);
	}

	public void OnPointerUp(PointerEventData _EventData)
	{
		Selectable pressed = m_Pressed;
		m_Pressed = null;
		if (pressed != null)
		{
			ExecuteEvents.Execute(pressed.gameObject, _EventData, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.Execute(pressed.gameObject, _EventData, ExecuteEvents.pointerClickHandler);
		}
	}
}
