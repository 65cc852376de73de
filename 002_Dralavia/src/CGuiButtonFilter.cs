/*
 * Keeps a list of button filters in order from highest to lowest priority. A button is allowed
 * only when every filter allows it. Because AddFilter sorts after each insert, ButtonAllowed asks
 * the higher-priority filters first and stops at the first refusal. With no filters, every button
 * is allowed.
 */
using System;
using System.Collections.Generic;

public class CGuiButtonFilter
{
	public CGuiButtonFilter()
	{
	}

	public int GetNumFilters()
	{
		if (m_FilterList != null)
		{
			return m_FilterList.Count;
		}

		return 0;
	}

	private struct FilterEntry
	{
		public int Priority;
		public IGuiButtonFilter Filter;
	}

	public bool ButtonAllowed(CGuiButton _Button)
	{
		// Uses STATE_OVER as the target state.
		return ButtonAllowed(_Button, CStateObjects.EState.STATE_OVER);
	}

	public bool ButtonAllowed(CGuiButton _Button, CStateObjects.EState _TargetState)
	{
		if (m_FilterList != null)
		{
			for (int i = 0; i < m_FilterList.Count; i++)
			{
				if (!m_FilterList[i].Filter.ButtonAllowed(_Button, _TargetState))
				{
					return false;
				}
			}
		}

		return true;
	}

	public void AddFilter(IGuiButtonFilter _Filter, int _Priority)
	{
		if (m_FilterList == null)
		{
			m_FilterList = new List<FilterEntry>(4);
		}

		FilterEntry NewEntry = new FilterEntry();

		NewEntry.Priority = _Priority;
		NewEntry.Filter = _Filter;

		m_FilterList.Add(NewEntry);
		// Keeps the list in descending priority, so adding 1 and then 5 gives [5, 1]. List.Sort is
		// unstable, so filters with equal priority have no fixed order.
		m_FilterList.Sort(SortFilters);
	}

	public bool RemoveFilter(IGuiButtonFilter _Filter)
	{
		if (m_FilterList != null)
		{
			for (int i = 0; i < m_FilterList.Count; i++)
			{
				// Removes only the first matching entry, and the same filter can be added more
				// than once.
				if (m_FilterList[i].Filter == _Filter)
				{
					m_FilterList.RemoveAt(i);
					return true;
				}
			}
		}

		return false;
	}

	private static int SortFilters(FilterEntry _l, FilterEntry _r)
	{
		if (_l.Priority < _r.Priority) return 1;
		if (_l.Priority > _r.Priority) return -1;

		return 0;
	}

	private List<FilterEntry> m_FilterList = null;
};
