using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Goes with the screen that CLogic gives the blank root of a scene that cannot be found. Such a scene
/// holds no elements when the screen wires its Selectables at its start; its elements are blank objects
/// made when they are first looked up. Selectables that come later are wired as the screen wires its own, but
/// for those the game has wired itself (copies it makes, or ones that carry its EventTrigger already, as the list
/// entries it makes), which get only the screen's pointer-down and begin-drag triggers that they lack. An element
/// with no handler of its own that is pressed is a button of the screen (a toggle where it lies under the object
/// of a ToggleGroup), which takes the press and is clicked on the release. The screen reports each Selectable's
/// pointer-down and the start of a drag (a list entry dragged out onto the farm) to the logic, as the screens of
/// the game's scenes do.
/// </summary>
public class CUGuiBlankScreen : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private CUGuiScreen m_Screen;
	private HashSet<Selectable> m_Wired = new HashSet<Selectable>();
	private Selectable m_Pressed;

	void Awake()
	{
		m_Screen = GetComponent<CUGuiScreen>();
		m_Screen.EventFlags |= EUGuiEvents.Down | EUGuiEvents.BeginDrag;
	}

	void Start()
	{
		foreach (Selectable selectable in GetComponentsInChildren<Selectable>(true))
		{
			m_Wired.Add(selectable);
		}
	}

	void LateUpdate()
	{
		if (m_Screen.GuiCallbackReceiver != null)
		{
			CUnityUtils.ForEachComponent<Selectable>(gameObject, _Selectable => Wire(_Selectable, IsCopy(_Selectable.transform) || Array.Exists(_Selectable.GetComponents<Component>(), _C => _C is EventTrigger)));
		}
	}

	/// <summary>
	/// A copy that the game makes (Instantiate) is wired by the game itself, as in a loaded scene, whose screen
	/// wires only the elements the scene holds at its start.
	/// </summary>
	private bool IsCopy(Transform _Element)
	{
		for (Transform t = _Element; t != null && t != transform; t = t.parent)
		{
			if (t.name.EndsWith("(Clone)"))
			{
				return true;
			}
		}
		return false;
	}

	private void Wire(Selectable _Selectable, bool _bWiredByGame)
	{
		if (m_Wired.Add(_Selectable))
		{
			if (!_bWiredByGame)
			{
				m_Screen.SetupCallbackReceiver(_Selectable);
				return;
			}
			// The events of the game's own EventTrigger are reported once, by the game.
			EUGuiEvents missing = EUGuiEvents.Down | EUGuiEvents.BeginDrag;
			foreach (Component component in _Selectable.GetComponents<Component>())
			{
				EventTrigger trigger = component as EventTrigger;
				if (trigger != null && trigger.triggers != null)
				{
					foreach (EventTrigger.Entry entry in trigger.triggers)
					{
						missing &= ~(EUGuiEvents)(1 << (int)entry.eventID);
					}
				}
			}
			m_Screen.AddTriggerEvents(_Selectable, missing);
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
