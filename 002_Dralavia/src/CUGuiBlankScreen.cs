using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Goes with the screen that CLogic gives the blank root of a scene that cannot be found. Such a scene
/// holds no elements when the screen wires its Selectables at its start; its elements are blank objects
/// made when they are first looked up. Selectables that come later are wired as the screen wires its own,
/// and a click on an element with no handler of its own is a click on a button of the screen.
/// </summary>
public class CUGuiBlankScreen : MonoBehaviour, IPointerClickHandler
{
	private CUGuiScreen m_Screen;
	private HashSet<Selectable> m_Wired = new HashSet<Selectable>();

	void Awake()
	{
		m_Screen = GetComponent<CUGuiScreen>();
	}

	void Start()
	{
		m_Wired.UnionWith(GetComponentsInChildren<Selectable>(true));
	}

	void LateUpdate()
	{
		if (m_Screen.GuiCallbackReceiver != null)
		{
			CUnityUtils.ForEachComponent<Selectable>(gameObject, Wire);
		}
	}

	private void Wire(Selectable _Selectable)
	{
		if (m_Wired.Add(_Selectable))
		{
			m_Screen.SetupCallbackReceiver(_Selectable);
		}
	}

	public void OnPointerClick(PointerEventData _EventData)
	{
		if (_EventData.rawPointerPress != gameObject)
		{
			Button button = _EventData.rawPointerPress.AddComponent<Button>();
			Wire(button);
			button.OnPointerClick(_EventData);
		}
	}
}
