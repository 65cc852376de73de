using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Goes with the screen that CLogic gives the blank root of a scene that cannot be found. Such a scene
/// holds no elements when the screen wires its Selectables at its start; its elements are blank objects
/// made when they are first looked up. Selectables that come later (not copies the game makes) are wired
/// as the screen wires its own, and an element with no handler of its own that is pressed is a button of
/// the screen (a toggle where it lies under the object of a ToggleGroup), which takes the press and is
/// clicked on the release. The screen reports each Selectable's pointer-down and the start of a drag (a list
/// entry dragged out onto the farm) to the logic, as the screens of the game's scenes do.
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
			CUnityUtils.ForEachComponent<Selectable>(gameObject, _Selectable => { if (!IsCopy(_Selectable.transform)) Wire(_Selectable); });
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

	private void Wire(Selectable _Selectable)
	{
		if (m_Wired.Add(_Selectable))
		{
			m_Screen.SetupCallbackReceiver(_Selectable);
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
		Wire(m_Pressed);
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
