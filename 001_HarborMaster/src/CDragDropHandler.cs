/*
 * Lets draggable UI elements inside a ScrollRect pass drag events on to the nearest ancestor
 * ScrollRect, so the list still scrolls while an item is dragged. Each drag handler forwards the
 * event first, then returns early if dragging is disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CDragDropHandler : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    private RectTransform m_Parent;
    private ScrollRect m_ContainingScrollRect;
    private bool m_IsDraggable = true;

    /// <summary>
    /// Searches upward from the parent, not the element itself, and caches the first ScrollRect
    /// found. If none is found, it stays null and the search runs again on the next access.
    /// </summary>
    public ScrollRect ContainingScrollRect
    {
        get
        {
            if (m_ContainingScrollRect == null)
            {
                Transform iter = this.transform.parent;
                ScrollRect scrollRect = null;
                while (iter != null)
                {
                    scrollRect = iter.GetComponent<ScrollRect>();
                    if (scrollRect != null)
                    {
                        m_ContainingScrollRect = scrollRect;
                        // Setting scrollSensitivity to zero turns off mouse-wheel scrolling on
                        // that ScrollRect once it has been found this way.
                        m_ContainingScrollRect.scrollSensitivity = 0f;
                        break;
                    }
                    iter = iter.parent;
                }
            }
            return m_ContainingScrollRect;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        var scrollRect = ContainingScrollRect;
        if (scrollRect != null)
        {
            // Forwarding happens before the m_IsDraggable check, so the list scrolls even when the
            // item is not draggable.
            scrollRect.OnBeginDrag(eventData);
        }
        if (!m_IsDraggable) return;

        CDralaviaDebug.Log("OnBeginDrag:Do something");
    }

    public void OnDrag(PointerEventData eventData)
    {
        var scrollRect = ContainingScrollRect;
        if (scrollRect != null)
        {
            scrollRect.OnDrag(eventData);
        }
        if (!m_IsDraggable) return;
        CDralaviaDebug.Log("OnDrag: Do something");
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        var scrollRect = ContainingScrollRect;
        if (scrollRect != null)
        {
            scrollRect.OnEndDrag(eventData);
        }
        if (!m_IsDraggable) return;
        CDralaviaDebug.Log("OnEnd: Do something");
    }
}
