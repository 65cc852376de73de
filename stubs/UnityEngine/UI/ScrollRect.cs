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
		[SerializeField] MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] float m_Elasticity = 0.1f;
		[SerializeField] bool m_Inertia = true;
		[SerializeField] float m_DecelerationRate = 0.135f;
		[SerializeField] float m_ScrollSensitivity = 1f;
		[SerializeField] RectTransform m_Viewport;
		[SerializeField] Scrollbar m_HorizontalScrollbar;
		[SerializeField] Scrollbar m_VerticalScrollbar;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		Vector2 m_PointerStartLocalCursor;
		Vector2 m_ContentStartPosition;
		bool m_Dragging;

		protected ScrollRect()
		{
		}

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
		public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
		public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
		public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
		public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public Scrollbar horizontalScrollbar { get { return m_HorizontalScrollbar; } set { m_HorizontalScrollbar = value; } }
		public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public Vector2 velocity { get; set; }
		public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }
		public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
		public float horizontalScrollbarSpacing { get; set; }
		public float verticalScrollbarSpacing { get; set; }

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

		public virtual void StopMovement()
		{
			velocity = Vector2.zero;
		}

		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive() || m_Content == null)
				return;
			Vector2 delta = data.scrollDelta;
			delta.y *= -1f;
			if (m_Vertical && !m_Horizontal && Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
				delta.y = delta.x;
			if (m_Horizontal && !m_Vertical && Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
				delta.x = delta.y;
			Vector2 position = m_Content.anchoredPosition;
			position += delta * m_ScrollSensitivity;
			if (!m_Horizontal)
				position.x = m_Content.anchoredPosition.x;
			if (!m_Vertical)
				position.y = m_Content.anchoredPosition.y;
			SetContentAnchoredPosition(position);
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

	public partial class Scrollbar : Selectable
	{
		public enum Direction
		{
			LeftToRight = 0,
			RightToLeft = 1,
			BottomToTop = 2,
			TopToBottom = 3
		}

		[Serializable]
		public partial class ScrollEvent : UnityEvent<float>
		{
		}

		[SerializeField] RectTransform m_HandleRect;
		[SerializeField] Direction m_Direction = Direction.LeftToRight;
		[SerializeField] float m_Value;
		[SerializeField] float m_Size = 0.2f;
		[SerializeField] int m_NumberOfSteps;
		[SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

		protected Scrollbar()
		{
		}

		public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
		public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
		public int numberOfSteps { get { return m_NumberOfSteps; } set { m_NumberOfSteps = value; } }
		public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public float value
		{
			get
			{
				float v = m_Value;
				if (m_NumberOfSteps > 1)
					v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
				return v;
			}
			set
			{
				float v = Mathf.Clamp01(value);
				if (m_Value == v)
					return;
				m_Value = v;
				m_OnValueChanged.Invoke(this.value);
			}
		}

		internal override void AfterClone(Component original)
		{
			base.AfterClone(original);
			m_OnValueChanged = new ScrollEvent();
		}
	}

	public partial class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction
		{
			LeftToRight = 0,
			RightToLeft = 1,
			BottomToTop = 2,
			TopToBottom = 3
		}

		[Serializable]
		public partial class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField] RectTransform m_FillRect;
		[SerializeField] RectTransform m_HandleRect;
		[SerializeField] Direction m_Direction = Direction.LeftToRight;
		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] protected float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		protected Slider()
		{
		}

		public RectTransform fillRect { get { return m_FillRect; } set { m_FillRect = value; } }
		public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
		public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, true); } }
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public virtual float value
		{
			get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value, true); }
		}

		public float normalizedValue
		{
			get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
			set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		}

		protected virtual void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_WholeNumbers)
				v = Mathf.Round(v);
			if (m_Value == v)
				return;
			m_Value = v;
			if (sendCallback)
				m_OnValueChanged.Invoke(v);
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
		}

		internal override void AfterClone(Component original)
		{
			base.AfterClone(original);
			m_OnValueChanged = new SliderEvent();
		}
	}
}
