// General logic for logics with gui

using UnityEngine;
using System.Collections.Generic;
using CommonUnity;
using UnityEngine.UI;
using UnityEngine.EventSystems;


// Class for logics containing gui elements
public class CLogicGui : CLogic, IGuiCallbackReceiver
{
	/// <summary>
	/// m_bScreenInit starts false. CLogicManager reports STARTED and STOP for a logic only after
	/// this flag becomes true, and it refuses to remove the logic until then.
	/// </summary>
	public CLogicGui()
	{
		m_bScreenInit = false;
	}

	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
	}
	
	public override void OnStart()
	{
		base.OnStart();
	}

	/// <summary>
	/// Runs the base update first. Then each non-null screen gets its ScreenUpdate in list order,
	/// timed under the key "ScreenU:" plus the screen's name.
	/// </summary>
	public override void OnUpdate()
	{
		base.OnUpdate();
		foreach(CGuiScreen cGuiScreen in m_GuiScreens)
		{
			if(cGuiScreen != null)
			{
				CDralaviaStopWatch.Start("ScreenU:" + cGuiScreen.name);
	
				cGuiScreen.ScreenUpdate();
				
				CDralaviaStopWatch.StopNoResetNoOutput("ScreenU:" + cGuiScreen.name);
			}
		}
	}
	/// <summary>
	/// Unlike OnUpdate, this does not call the base method. It only runs ScreenPostUpdate on each
	/// non-null screen, timed under "ScreenPU:" plus the name.
	/// </summary>
	public override void PostUpdate()
	{
		foreach(CGuiScreen cGuiScreen in m_GuiScreens)
		{
			if(cGuiScreen != null)
			{
				CDralaviaStopWatch.Start("ScreenPU:" + cGuiScreen.name);
				
				cGuiScreen.ScreenPostUpdate();
				
				CDralaviaStopWatch.StopNoResetNoOutput("ScreenPU:" + cGuiScreen.name);
			}
		}
	}

	/// <summary>
	/// Each live screen is ended and its GameObject destroyed. The list keeps its entries
	/// afterwards, and AddScreen later purges the ones that compare equal to null.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
		foreach(CGuiScreen cGuiScreen in GuiScreens)
		{
			if(cGuiScreen != null && cGuiScreen.gameObject != null)
			{
				cGuiScreen.OnEnd();
				MonoBehaviour.Destroy(cGuiScreen.gameObject);
			}
		}
	}

	public virtual void OnGuiEvent(string _EventName, bool _bEventBegin)
	{
	}

	public virtual void OnUGuiEvent(EventTriggerType _EventType, Selectable _Selectable)
	{
	}

	/// <summary>
	/// _eState is compared with the button's current State, so only transitions count. Moving into
	/// pressed fires OnGuiButtonPressed. Leaving pressed fires OnGuiButtonReleased only while the
	/// pointer is still over the button, so letting go elsewhere produces no release.
	/// </summary>
	public virtual void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
	{
		if(_eState == CStateObjects.EState.STATE_PRESSED && _Button.State != CStateObjects.EState.STATE_PRESSED)
		{
			OnGuiButtonPressed(_Button, _EventIdentifier);
		}
		else if(_eState != CStateObjects.EState.STATE_PRESSED && _Button.State == CStateObjects.EState.STATE_PRESSED)
		{
			if(_Button.GetMouseOver())
			{				
				OnGuiButtonReleased(_Button, _EventIdentifier);
			}
		}
	}

	public virtual void OnGuiButtonPressed(CGuiButton _Button, string _EventIdentifier)
	{
	}

	public virtual void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
	}
	
	/// <summary>
	/// Screens are searched in list order and the first GameObject found with that name wins. The
	/// result is null when no screen holds it, or when the object has no CGuiElement.
	/// </summary>
	public CGuiElement FindElement(string _ElementName)
	{
		foreach(CGuiScreen cGuiScreen in GuiScreens)
		{
			if(cGuiScreen != null)
			{
				GameObject goElement = CUnityUtils.FindGameObject(cGuiScreen.gameObject, _ElementName);
				if(goElement != null)
				{
					return goElement.GetComponent<CGuiElement>();
				}
			}
		}
		return null;
	}

	public List<T> FindElements<T>() where T : CGuiElement
	{
		// Only the first non-null screen is searched. Elements of later screens are never
		// returned, and the result is null when no screen exists.
		foreach(CGuiScreen cGuiScreen in GuiScreens)
		{
			if(cGuiScreen != null)
			{
				// Return the first list of elements we find
				return CUnityUtils.FindScripts<T>(cGuiScreen.gameObject, null);
			}
		}
		return null;
	}
	
	
	// Setter and getter
	public string GuiScene { get { return Scene; } set { Scene = value; } }
	public List<CGuiScreen> GuiScreens { get { return m_GuiScreens; } set { m_GuiScreens = value; } }
	
	
	// Add the screen to internal list
	internal void AddScreen(CGuiScreen _GuiScreen)
	{
		while(GuiScreens.Remove(null));
		// The loop before this line removes every null entry one at a time until Remove returns
		// false. This keeps the list from growing with screens that are gone.
		GuiScreens.Add(_GuiScreen);
	}

	public void AddCameraTargetDepth(string _ScreenName, int _TargetDepth)
	{
		if(m_TargetGuiCameraDepth == null)
		{
			m_TargetGuiCameraDepth = new Dictionary<string, int>();
		}
		// Dictionary.Add throws if the same screen name is registered twice.
		m_TargetGuiCameraDepth.Add(_ScreenName, _TargetDepth);
	}

	/// <summary>
	/// Looks the depth up by the screen's GameObject name. Only a screen with a registered depth
	/// gets its camera depth set and its camera handed to CameraCombinerHandler. Without a
	/// registration, or with no map at all, the camera is left as it is.
	/// </summary>
	internal void SetDepthForScreen(CGuiScreen _GuiScreen)
	{
		if(m_TargetGuiCameraDepth != null)
		{
			int iDepth = 0;
			
			if(m_TargetGuiCameraDepth.TryGetValue(_GuiScreen.name, out iDepth))
			{
				_GuiScreen.GuiCamera.depth = iDepth;
				CameraCombinerHandler.RegisterCamera(_GuiScreen.GuiCamera);
			}
		}
	}


	
	/// <summary>
	/// Maps screen names to GUI camera depths. It is created on the first AddCameraTargetDepth call
	/// and stays null until then.
	/// </summary>
	protected Dictionary<string, int> m_TargetGuiCameraDepth;
	
	// Gui screens for this logic
	private List<CGuiScreen> m_GuiScreens = new List<CGuiScreen>();

}
