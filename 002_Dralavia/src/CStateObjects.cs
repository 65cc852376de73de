using System;
using UnityEngine;

/// <summary>
/// The objects a button shows in each of its states, indexed by state. The state order matches
/// the order of CGuiButton's state scales (disabled, normal, over, pressed, alert).
/// </summary>
[Serializable]
public class CStateObjects
{
	public enum EState
	{
		STATE_DISABLED = 0,
		STATE_NORMAL,
		STATE_OVER,
		STATE_PRESSED,
		STATE_ALERT,
		PARAM_0,
		PARAM_1,
		/// <summary>
		/// The button is switched off altogether, beyond disabled.
		/// </summary>
		STATE_DEACTIVATED,
		STATE_EOL
	}

	public GameObject[] m_Objects = new GameObject[(int)EState.STATE_EOL];

	public GameObject this[EState _eState]
	{
		get { return m_Objects[(int)_eState]; }
		set { m_Objects[(int)_eState] = value; }
	}
}
