// Stand-in for UnityEngine.UI.ScrollRect: holds its scroll position and raises onValueChanged; no content is laid out or dragged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		[Serializable]
		public partial class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] float m_ScrollSensitivity = 1f;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		[SerializeField] Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

		protected ScrollRect()
		{
		}

		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// Scenes are not written, so no content is laid out: the scroll position is held as set (it starts at the top left)
		// and a change raises onValueChanged.
		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set
			{
				if (value == m_NormalizedPosition)
					return;
				m_NormalizedPosition = value;
				m_OnValueChanged.Invoke(m_NormalizedPosition);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
		}

		// A drag moves no content (there is none to move).
		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
		}

		internal override void AfterClone(Component original)
		{
			m_OnValueChanged = new ScrollRectEvent();
		}
	}
}
