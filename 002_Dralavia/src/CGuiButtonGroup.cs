/*
 * Holds a list of buttons and tracks which one is selected. Select clears the flag on the previous
 * pick before setting it on the new one. AddButton refuses depths above MaxDepth and buttons
 * already in the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGuiButtonGroup : CGuiElement
{
	public CGuiButtonGroup()
		: base()
	{
		m_Buttons.Capacity = 8;
	}

	public void Select(CGuiButton _Button)
	{
		if (m_SelectedButton != null)
		{
			m_SelectedButton.Selected = false;
		}

		m_SelectedButton = _Button;
		// _Button must not be null, since its flag is set right after the previous one is cleared.
		m_SelectedButton.Selected = true;
	}

	public CGuiButton GetSelected()
	{
		return m_SelectedButton;
	}

	public bool AddButton(CGuiButton _Button, int _iDepth)
	{
		if (_iDepth > m_iMaxDepth)
		{
			return false;
		}

		// The duplicate check compares buttons with ==, so a button can be added only once.
		foreach (CGuiButton b in Buttons)
		{
			if (b == _Button)
				return false;
		}

		Buttons.Add(_Button);

		return true;
	}

	public List<CGuiButton> Buttons
	{
		get
		{
			return m_Buttons;
		}
		set
		{
			m_Buttons = value;
		}
	}

	public int MaxDepth
	{
		get
		{
			return m_iMaxDepth;
		}
		set
		{
			m_iMaxDepth = value;
		}
	}

	private CGuiButton m_SelectedButton = null;
	private List<CGuiButton> m_Buttons = new List<CGuiButton>();
	[SerializeField]
	private int m_iMaxDepth = 5;
}
