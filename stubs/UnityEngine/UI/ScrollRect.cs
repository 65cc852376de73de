// Stand-in for UnityEngine.UI.ScrollRect, Scrollbar and Slider: hold their positions/values and raise onValueChanged; drags move the content by the drag delta.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
	{
		public enum MovementType
		{
			Unrestricted = 0,
			Elastic = 1,
			Clamped = 2
		}

		public enum ScrollbarVisibility
		{
			Permanent = 0,
			AutoHide = 1,
			AutoHideAndExpandViewport = 2
		}

		[Serializable]
		public partial class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] float m_ScrollSensitivity = 1f;
		[SerializeField] RectTransform m_Viewport;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		Vector2 m_PointerStartLocalCursor;
		Vector2 m_ContentStartPosition;
		bool m_Dragging;

		protected ScrollRect()
		{
		}
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public Vector2 velocity { get; set; }

		protected RectTransform viewRect
		{
			get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
		}

		Bounds ContentBoundsInView()
		{
			if (m_Content == null)
				return new Bounds();
			Vector3[] corners = new Vector3[4];
			m_Content.GetWorldCorners(corners);
			Matrix4x4 toView = viewRect.worldToLocalMatrix;
			Bounds b = new Bounds(toView.MultiplyPoint3x4(corners[0]), Vector3.zero);
			for (int i = 1; i < 4; i++)
				b.Encapsulate(toView.MultiplyPoint3x4(corners[i]));
			return b;
		}

		float GetNormalized(int axis)
		{
			Bounds content = ContentBoundsInView();
			Rect view = viewRect.rect;
			float viewMin = axis == 0 ? view.xMin : view.yMin;
			float viewSize = axis == 0 ? view.width : view.height;
			float contentMin = content.min[axis];
			float contentSize = content.size[axis];
			if (contentSize <= viewSize)
				return viewMin > contentMin ? 1f : 0f;
			return (viewMin - contentMin) / (contentSize - viewSize);
		}

		void SetNormalized(float value, int axis)
		{
			if (m_Content == null)
				return;
			Bounds content = ContentBoundsInView();
			Rect view = viewRect.rect;
			float viewMin = axis == 0 ? view.xMin : view.yMin;
			float viewSize = axis == 0 ? view.width : view.height;
			float hidden = content.size[axis] - viewSize;
			float contentMin = viewMin - value * hidden;
			float delta = contentMin - content.min[axis];
			if (Mathf.Abs(delta) <= 0.01f)
				return;
			Vector3 local = m_Content.localPosition;
			local[axis] += delta;
			m_Content.localPosition = local;
			m_OnValueChanged.Invoke(normalizedPosition);
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				SetNormalized(value.x, 0);
				SetNormalized(value.y, 1);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return GetNormalized(0); }
			set { SetNormalized(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return GetNormalized(1); }
			set { SetNormalized(value, 1); }
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
				return;
			m_PointerStartLocalCursor = eventData.position;
			m_ContentStartPosition = m_Content.anchoredPosition;
			m_Dragging = true;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			m_Dragging = false;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
				return;
			Vector2 delta = eventData.position - m_PointerStartLocalCursor;
			Vector2 position = m_ContentStartPosition + delta;
			if (!m_Horizontal)
				position.x = m_Content.anchoredPosition.x;
			if (!m_Vertical)
				position.y = m_Content.anchoredPosition.y;
			SetContentAnchoredPosition(position);
		}

		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			if (position != m_Content.anchoredPosition)
			{
				m_Content.anchoredPosition = position;
				m_OnValueChanged.Invoke(normalizedPosition);
			}
		}

		protected virtual void LateUpdate()
		{
		}

		internal override void AfterClone(Component original)
		{
			m_OnValueChanged = new ScrollRectEvent();
		}
	}
}
