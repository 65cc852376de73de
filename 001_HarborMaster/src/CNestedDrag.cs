/*
 * Sits on a button inside a ScrollRect. At drag start it decides whether the drag goes to the
 * parent scroll view or is reported to a CUGuiScreen as a button drag event. OnDrag and OnEndDrag
 * reuse that choice from m_RouteToParent, which is cleared when the drag ends. m_HideOnScroll is
 * hidden during a drag, except when the drag starts on a non-interactable button.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CNestedDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler
{
	public bool m_DisableButtonDrag = false;
	
	public CUGuiScreen m_SendBtnEventTo;
	public Button m_Button;
	public ScrollRect m_ParentScrollRect;
	public GameObject m_HideOnScroll;

	private bool m_RouteToParent = false;
	
	public bool m_AlwaysSendDragEvent = false;
	
	public virtual void OnInitializePotentialDrag(PointerEventData eventData)
	{
		CUGuiEventHandlers.initializePotentialDrag(m_ParentScrollRect, eventData);
	}
	
	public virtual void OnBeginDrag(PointerEventData eventData)
	{
		// if Parent-Scroll register horizontal drags
		if( (m_ParentScrollRect.horizontal) && ( ( System.Math.Abs(eventData.delta.x) > System.Math.Abs(eventData.delta.y) ) ) )
		{
			m_RouteToParent = true;
		}
		// if Parent-Scroll register vertical drags
		else if( ( (m_ParentScrollRect.vertical) && ( System.Math.Abs(eventData.delta.x) < System.Math.Abs(eventData.delta.y/2.0f) ) ) || (eventData.delta.x <= 0.0f) )
		{
			m_RouteToParent = true;
		} else {
			m_RouteToParent = false;
		}
		
		// m_DisableButtonDrag sends every drag to the parent; with m_AlwaysSendDragEvent the
		// button is notified as well.
		if ((m_RouteToParent || m_DisableButtonDrag) && (m_ParentScrollRect != null))
		{
			CUGuiEventHandlers.beginDragHandler(m_ParentScrollRect, eventData);
			
			if (m_AlwaysSendDragEvent && m_Button.interactable && CUGuiEventHandlers.IsEventAllowed(EventTriggerType.BeginDrag, m_Button, eventData))
				m_SendBtnEventTo.OnUGuiEvent(EventTriggerType.BeginDrag, m_Button);
		}
		else if(!m_DisableButtonDrag && m_Button != null && m_SendBtnEventTo != null)
		{
			if (m_Button.interactable)
			{
				if (CUGuiEventHandlers.IsEventAllowed(EventTriggerType.BeginDrag, m_Button, eventData))
					m_SendBtnEventTo.OnUGuiEvent(EventTriggerType.BeginDrag, m_Button);
			}
			else
			{
				// A drag starting on a non-interactable button only begins the parent drag and
				// returns before m_HideOnScroll is hidden.
				if (m_ParentScrollRect != null)
					CUGuiEventHandlers.beginDragHandler(m_ParentScrollRect, eventData);
				return;
			}
		}
		
		if (m_HideOnScroll != null)
			m_HideOnScroll.SetActive(false);
	}
	
	public virtual void OnDrag(PointerEventData eventData)
	{
		if (m_RouteToParent)
		{
			if ((m_ParentScrollRect != null))
			{
				CUGuiEventHandlers.dragHandler(m_ParentScrollRect, eventData);
			}
		}
		
		// Button drag events are sent only with m_AlwaysSendDragEvent, whichever way the drag is
		// routed.
		if (m_AlwaysSendDragEvent && m_Button.interactable && CUGuiEventHandlers.IsEventAllowed(EventTriggerType.Drag, m_Button, eventData))
			m_SendBtnEventTo.OnUGuiEvent(EventTriggerType.Drag, m_Button);
	}
	
	public virtual void OnEndDrag(PointerEventData eventData)
	{
		if (m_RouteToParent)
		{
			if ((m_ParentScrollRect != null))
			{
				CUGuiEventHandlers.endDragHandler(m_ParentScrollRect, eventData);
			}
		}
		
		if (m_AlwaysSendDragEvent && m_Button.interactable && CUGuiEventHandlers.IsEventAllowed(EventTriggerType.EndDrag, m_Button, eventData))
			m_SendBtnEventTo.OnUGuiEvent(EventTriggerType.EndDrag, m_Button);
		
		m_RouteToParent = false;
		
		if (m_HideOnScroll != null)
			m_HideOnScroll.SetActive(true);
	}
}
