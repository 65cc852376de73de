/*
 * Passes GUI events to an attached IGuiCallbackReceiver. When none is set, OnGuiEvent and
 * OnGuiButtonEvent hand the event to the same component on the parent object. Events therefore
 * bubble up the hierarchy until a component with a receiver handles them or a parent lacks the
 * component. OnUGuiEvent does not bubble and is dropped when no receiver is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Reflection;
using UnityEngine.UI;

[Obfuscation(Exclude = true)]
public class CGuiCallbackReceiver : MonoBehaviour
{
	private IGuiCallbackReceiver m_CallbackReceiver = null;

	public IGuiCallbackReceiver GuiCallbackReceiver
	{
		get { return m_CallbackReceiver; }
		set { m_CallbackReceiver = value; }
	}

	public void OnUGuiEvent(EventTriggerType _EventType, Selectable _Selectable)
	{
		if (m_CallbackReceiver != null)
		{
			m_CallbackReceiver.OnUGuiEvent (_EventType, _Selectable);
		}
	}

	public virtual void OnGuiEvent(string _EventName, bool _bEventStart)
	{
		if (m_CallbackReceiver != null)
		{
			m_CallbackReceiver.OnGuiEvent(_EventName, _bEventStart);
		}
		else
		{
			if(gameObject.transform != null)
			{
				if(gameObject.transform.parent != null)
				{
					if(gameObject.transform.parent.gameObject != null)
					{
						// GetComponent gives the first CGuiCallbackReceiver on the parent, or null
						// if there is none, which ends the bubbling.
						CGuiCallbackReceiver CbRecv = gameObject.transform.parent.gameObject.GetComponent<CGuiCallbackReceiver>();
						if(CbRecv != null)
						{
							CbRecv.OnGuiEvent(_EventName, _bEventStart);
						}
					}
				}
			}
		}
	}

	public virtual void OnGuiButtonEvent(CGuiButton _Button, 
	                                     CStateObjects.EState _eState, 
	                                     string _EventIdentifier) 
	{
		if (m_CallbackReceiver != null)
		{
			m_CallbackReceiver.OnGuiButtonEvent (_Button, _eState, _EventIdentifier);	
		}
		else
		{
			if(gameObject.transform != null)
			{
				if(gameObject.transform.parent != null)
				{
					if(gameObject.transform.parent.gameObject != null)
					{
						// Makes the same upward hand-off as OnGuiEvent, so a button event reaches
						// the nearest ancestor that has a receiver set.
						CGuiCallbackReceiver gcr = gameObject.transform.parent.gameObject.GetComponent<CGuiCallbackReceiver>();
						
						if(gcr != null)
						{
							gcr.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);
						}
					}
				}
			}
		}
	}
}
