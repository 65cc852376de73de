using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CCMonoBehaviour
{
    /// <summary>
    /// Sits on a horizontal ScrollRect of itemCount equally wide items. When a drag ends the list
    /// glides to the nearest item; DoSnapTo glides to a given normalized position. A drag started
    /// while bClearQuickLinkOnDragStart is set clears the quick link target (once).
    /// </summary>
    public class CDragSnapper : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        public int itemCount = 0;
        public bool bClearQuickLinkOnDragStart = false;

        /// <summary>
        /// Share of the remaining distance covered per second.
        /// </summary>
        public float m_SnapSpeed = 10.0f;

        private ScrollRect m_ScrollRect = null;
        private bool m_bSnapping = false;
        private float m_fSnapTarget = 0.0f;

        void Awake()
        {
            m_ScrollRect = GetComponent<ScrollRect>();
        }

        /// <summary>
        /// Glides the list to the horizontal normalized position _pos (0 = first, 1 = last item).
        /// </summary>
        public void DoSnapTo(float _pos)
        {
            m_fSnapTarget = Mathf.Clamp01(_pos);
            m_bSnapping = true;
        }

        public void OnBeginDrag(PointerEventData _eventData)
        {
            m_bSnapping = false;
            if (bClearQuickLinkOnDragStart)
            {
                bClearQuickLinkOnDragStart = false;
                CQuickLinkHandler.Instance.ClearTarget();
            }
        }

        public void OnEndDrag(PointerEventData _eventData)
        {
            if (m_ScrollRect == null || itemCount <= 1)
            {
                return;
            }
            // With n items, item i sits at i / (n - 1).
            float step = 1.0f / (itemCount - 1);
            DoSnapTo(Mathf.Round(m_ScrollRect.horizontalNormalizedPosition / step) * step);
        }

        void Update()
        {
            if (!m_bSnapping || m_ScrollRect == null)
            {
                return;
            }
            float pos = m_ScrollRect.horizontalNormalizedPosition;
            float next = Mathf.Lerp(pos, m_fSnapTarget, Mathf.Clamp01(m_SnapSpeed * Time.deltaTime));
            if (Mathf.Abs(next - m_fSnapTarget) < 0.001f)
            {
                next = m_fSnapTarget;
                m_bSnapping = false;
            }
            m_ScrollRect.horizontalNormalizedPosition = next;
        }
    }
}
