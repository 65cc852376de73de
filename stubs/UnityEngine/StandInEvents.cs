// Engine control for the host and the tests (no Unity counterpart): a click or typed text delivered as Unity's event system, input module and keyboard would deliver it.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static partial class StandIn
	{
		internal static GameObject s_PointerOver;
		// The element under a held press (Press until Release): the pointer stays over it from frame to frame.
		internal static GameObject s_Pressed;

		// The screen position of an object's centre (UI in a screen-space canvas: its world position; else through the main camera).
		static Vector2 ScreenPositionOf(GameObject target)
		{
			RectTransform rt = target.transform as RectTransform;
			Vector3 world;
			if (rt != null)
			{
				Rect r = rt.rect;
				world = rt.TransformPoint(new Vector3(r.center.x, r.center.y, 0f));
				Canvas canvas = target.GetComponentInParent<Canvas>();
				if (canvas == null || canvas.rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
					return world;
				Camera cam = canvas.rootCanvas.worldCamera;
				return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : (Vector2)world;
			}
			world = target.transform.position;
			Camera main = Camera.main;
			return main != null ? (Vector2)main.WorldToScreenPoint(world) : (Vector2)world;
		}

		// A pointer click on target: enter, down, (select), up, click, exit, sent to the target or the first parent that handles each event.
		public static void Click(GameObject target)
		{
			PointerEventData data = Press(target);
			if (data != null)
				Release(data);
		}

		// The pointer pressed on target (enter, down, select) and held there, the mouse button down, until Release.
		public static PointerEventData Press(GameObject target)
		{
			if (target == null || !target.activeInHierarchy)
			{
				Debug.LogWarning("StandIn.Click: " + (target == null ? "no object" : target.name + " is inactive"));
				return null;
			}

			EventSystem es = EventSystem.current;
			PointerEventData data = new PointerEventData(es);
			data.button = PointerEventData.InputButton.Left;
			data.pointerId = -1;
			data.position = ScreenPositionOf(target);
			data.pressPosition = data.position;
			Input.MoveMouse(data.position);
			RaycastResult hit = new RaycastResult();
			hit.gameObject = target;
			hit.screenPosition = data.position;
			data.pointerCurrentRaycast = hit;
			data.pointerPressRaycast = hit;
			s_PointerOver = s_Pressed = target;
			Input.HoldMouse();
			try
			{
				data.pointerEnter = target;
				for (Transform t = target.transform; t != null; t = t.parent)
				{
					data.hovered.Add(t.gameObject);
					ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
				}

				data.eligibleForClick = true;
				data.delta = Vector2.zero;
				data.dragging = false;
				GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
				if (pressed == null)
					pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
				if (es != null)
				{
					GameObject selectable = ExecuteEvents.GetEventHandler<ISelectHandler>(target);
					if (selectable != es.currentSelectedGameObject)
						es.SetSelectedGameObject(null, data);
				}
				data.pointerPress = pressed;
				data.rawPointerPress = target;
				data.clickCount = 1;
				data.clickTime = Time.unscaledTime;
				data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
				if (data.pointerDrag != null)
					ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
			}
			catch
			{
				s_Pressed = null;
				Input.ReleaseMouseNextFrame();
				throw;
			}
			return data;
		}

		// The held pointer released where it was pressed: up, click, exit; the next frame sees the mouse button released.
		public static void Release(PointerEventData data)
		{
			GameObject target = data.rawPointerPress;
			s_Pressed = null;
			try
			{
				ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
				GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
				if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
					ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
				data.eligibleForClick = false;
				data.pointerPress = null;
				data.rawPointerPress = null;
				data.pointerDrag = null;

				foreach (GameObject h in data.hovered)
					ExecuteEvents.Execute(h, data, ExecuteEvents.pointerExitHandler);
				data.hovered.Clear();
				data.pointerEnter = null;
			}
			finally
			{
				// As after a real click, the next frame sees the mouse button released over the element.
				Input.ReleaseMouseNextFrame();
			}
		}

		static PointerEventData s_Drag;

		// The player presses on an element and drags it away (a list entry dragged out onto the farm): pointer-down
		// and the start of the drag go to the element, and the button stays held; the mouse then moves with
		// SetMouse, and EndDrag ends the drag where the button is released.
		public static void BeginDrag(GameObject target)
		{
			if (target == null || !target.activeInHierarchy)
			{
				Debug.LogWarning("StandIn.BeginDrag: " + (target == null ? "no object" : target.name + " is inactive"));
				return;
			}
			PointerEventData data = new PointerEventData(EventSystem.current);
			data.button = PointerEventData.InputButton.Left;
			data.pointerId = -1;
			data.position = ScreenPositionOf(target);
			data.pressPosition = data.position;
			Input.SetMouse(data.position, true);
			RaycastResult hit = new RaycastResult();
			hit.gameObject = target;
			hit.screenPosition = data.position;
			data.pointerCurrentRaycast = hit;
			data.pointerPressRaycast = hit;
			data.rawPointerPress = target;
			data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
			data.pointerDrag = ExecuteEvents.GetEventHandler<IBeginDragHandler>(target);
			if (data.pointerDrag != null)
			{
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
				data.dragging = true;
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
			}
			s_Drag = data;
		}

		public static void EndDrag()
		{
			PointerEventData data = s_Drag;
			s_Drag = null;
			if (data == null)
				return;
			data.position = Input.mousePosition;
			ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
			if (data.pointerDrag != null)
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
			data.dragging = false;
		}

		// Typing into a text field as a player does it on this desktop player (the game reads typed text from Input.inputString):
		// a click on the field, then the characters arrive in Input.inputString in the next frame.
		public static void Type(GameObject target, string text)
		{
			if (target != null)
				Click(target);
			Input.QueueInputString(text);
		}
	}
}
