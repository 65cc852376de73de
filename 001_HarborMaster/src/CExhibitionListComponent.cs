/*
 * Shows one cloned button per exhibition in a scrolling list, keeps that list sorted and stacked,
 * and reports which exhibition the player picks. OnInitGuiElements finds the content area, the
 * scroll view and two hidden button templates. AddExhibitionButton and RemoveExhibitionButton
 * clone or destroy a template and mark the list dirty, and the next OnUpdate re-sorts and
 * re-positions every entry in one pass. Clicks and index-based selection both end in the private
 * SelectExhibitionButton, which remembers the current button, fires DelegateExhibitionSelected
 * with its exhibition and tells the button to show itself selected.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using HorseFarm.Exhibitions;


//----------------------------------------------------------------------------
/// <summary>
/// List of buttons/entries for each available exhibition.
/// </summary>
//----------------------------------------------------------------------------
public class CExhibitionListComponent : CGuiLogicComponent
{
	/// <summary>
	/// Handlers receive the exhibition of the newly selected button, and it fires only when the
	/// selection actually changes.
	/// </summary>
	public CDralaviaGenericDelegate< System.Action<CExhibition> >	DelegateExhibitionSelected	= new CDralaviaGenericDelegate< System.Action<CExhibition> >();

	RectTransform m_exhibitionButtonTemplate = null;
	RectTransform m_timedExhibitionButtonTemplate = null;

	ScrollRect m_questScrollRect = null;
	RectTransform m_questListContent = null;

	List<CExhibitionListButton> 	m_exhibitionListButtons = new List<CExhibitionListButton>();
	CExhibitionListButton			m_curSelectedExhibitionButton = null;

    /// <summary>
    /// Set by add and remove, so several changes before the next update lead to a single sort and
    /// layout in OnUpdate.
    /// </summary>
    bool m_bQuestListDirty = false;
	
	//------------------------------------------------------------------------
	protected override void OnInitGuiElements()
	{
		m_questListContent = FindTransform("Content");
		
		m_questScrollRect = FindElement<ScrollRect>("ScrollElements");
        // Zero sensitivity stops the mouse wheel from scrolling the list, while dragging still
        // works.
        m_questScrollRect.scrollSensitivity = 0.0f;

		m_exhibitionButtonTemplate = FindTransform("NormalEvent");
		// The templates stay hidden and serve only as sources for clones; each clone is activated
		// in AddExhibitionButton.
		m_exhibitionButtonTemplate.gameObject.SetActive(false);

		m_timedExhibitionButtonTemplate = FindTransform("TimedEvent");
		m_timedExhibitionButtonTemplate.gameObject.SetActive(false);
	}
    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();
    }

    //------------------------------------------------------------------------
    public int NumExhibitionListButtons
    {
        get { return m_exhibitionListButtons.Count; }
    }
    //------------------------------------------------------------------------
    public CExhibitionListButton GetExhibitionListButton(int _idx)
    {
        return m_exhibitionListButtons[_idx];
    }
	//------------------------------------------------------------------------
	public void AddExhibitionButton(CExhibition _exhib)
	{
		CExhibitionListButton button = CreateExhibitionListButton(_exhib);

		// Passing false keeps the clone's local values, so its off-screen spawn position carries
		// over until SortAndLayoutExhibitionList sets the real localPosition.
		button.RootElement.SetParent(m_questListContent.transform, false);
		button.RootElement.gameObject.SetActive(true);
		GuiLogic.AddGuiComponent(button);
		m_exhibitionListButtons.Add(button);

		button.DelegateClicked += OnExhibitionListButtonClicked;

        m_bQuestListDirty = true;
	}
	//------------------------------------------------------------------------
	public void RemoveExhibitionButton(CExhibition _exhib)
	{
		var button = FindExhibitionListButton(_exhib);
		// An exhibition without a button is ignored, so a second removal of the same exhibition
		// does nothing.
		if (button == null)
		{
			return;
		}
		
		button.DelegateClicked -= OnExhibitionListButtonClicked;
		m_exhibitionListButtons.Remove(button);
		
		// This runs after the button has left the list, so index 0 is the next remaining entry; if
		// the list is now empty, SelectExhibitionButton logs a warning and the current selection
		// is left unchanged.
		if (m_curSelectedExhibitionButton == button)
		{
			SelectExhibitionButton(0);
		}
		
        m_bQuestListDirty = true;

		// Detached and deactivated before GameObject.Destroy, which only takes effect at the end
		// of the frame, so the entry disappears from the list at once.
		button.RootElement.SetParent(null);
		button.RootElement.gameObject.SetActive(false);
		GuiLogic.RemoveGuiComponent(button);
		
		GameObject.Destroy(button.RootElement.gameObject);
	}
	//------------------------------------------------------------------------
	CExhibitionListButton FindExhibitionListButton(CExhibition _exhib)
	{
		for (int k=0; k<m_exhibitionListButtons.Count; ++k)
		{
			CExhibitionListButton button = m_exhibitionListButtons[k];
			if (button.Exhibition == _exhib)
			{
				return button;
			}
		}
		
		return null;
	}
	//------------------------------------------------------------------------
	CExhibitionListButton CreateExhibitionListButton(CExhibition _exhib)
	{
		// Time-limited exhibitions use the TimedEvent template and all others use the NormalEvent
		// one.
		RectTransform template;
		if (_exhib.IsTimeLimited)
		{
			template = m_timedExhibitionButtonTemplate;
		}
		else
		{
			template = m_exhibitionButtonTemplate;
		}
		
		// Instantiate the template.
		GameObject gameObject = (GameObject)GameObject.Instantiate(template.gameObject, new Vector3(-3000.0f, 0.0f, 0.0f), new Quaternion());
		// The clone above is spawned at x = -3000, away from the visible list, and keeps that
		// position until the layout pass moves it.
		CDralaviaDebug.Assert(gameObject != null, "ExhibitionButton template could not be instantiated.");
		
		RectTransform xform = gameObject.GetComponent<RectTransform>();
		CDralaviaDebug.Assert(xform != null, "ExhibitionButton Template missing a RectTransform component.");
		
		// Now create a CExhibitionListButton, basically take over on the logic side by inheriting from CGuiLogicComponent.
		CExhibitionListButton button = new CExhibitionListButton(_exhib);
		button.Parent = this;
		button.Init(GuiLogic, xform);
		// Names the clone after the exhibition uid; for example, uid 12 gives EventButton_12.
		button.RootElement.name = "EventButton_" + _exhib.uid;
		
		return button;
	}
    //------------------------------------------------------------------------
    public override void OnUpdate()
    {
        // Layout is deferred to this point so that any number of adds and removes between updates
        // costs only one sort.
        if (m_bQuestListDirty)
        {
            SortAndLayoutExhibitionList();
            m_bQuestListDirty = false;
        }
    }
    //------------------------------------------------------------------------
    public void SortAndLayoutExhibitionList()
    {
        // Sort the quest list.
        SortInternal();

        // Place the entries.
        float spacingY = m_exhibitionButtonTemplate.GetComponent<RectTransform>().sizeDelta.y;

        // Every entry, timed or not, is spaced by the NormalEvent template's height and stacked
        // downwards. With a height of 80, index 0 sits at y = 0, index 1 at -80 and index 2 at
        // -160, and each keeps the template's z.
        for (int k=0; k<m_exhibitionListButtons.Count; ++k)
        {
            CExhibitionListButton button = m_exhibitionListButtons[k];
            button.RootElement.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            button.RootElement.localPosition = new Vector3(0.0f, k * -spacingY, m_exhibitionButtonTemplate.transform.localPosition.z);
        }

        // Resize the content view to fit the list.
        float contentHeight = ((float)m_exhibitionListButtons.Count) * spacingY;

        // The content is sized to the entry count times the spacing, so 3 entries of 80 give 240,
        // and the ScrollRect scrolls exactly through the stack.
        RectTransform content = m_questListContent.GetComponent<RectTransform>();
        content.sizeDelta = new Vector2(content.sizeDelta.x, contentHeight);


        // The flag is cleared here too, so a direct call, such as the menu's call on start,
        // prevents a second layout in the next OnUpdate.
        m_bQuestListDirty = false;
    }
    //------------------------------------------------------------------------
    void SortInternal()
    {
        m_exhibitionListButtons.Sort(SortExhibitionList);
    }
    //------------------------------------------------------------------------
    int SortExhibitionList(CExhibitionListButton _a, CExhibitionListButton _b)
    {
		// Each boolean becomes 0 or 1, so entries without a time limit are ordered ahead of
		// time-limited ones.
		int res = Convert.ToInt32(_a.Exhibition.IsTimeLimited) - Convert.ToInt32(_b.Exhibition.IsTimeLimited);
		
		if (res != 0)
        {
            return res;
        }

		// The operands are swapped here, so new exhibitions come before ones that are not new.
		res = Convert.ToInt32(_b.Exhibition.IsNew) - Convert.ToInt32(_a.Exhibition.IsNew);
        if (res != 0)
        {
            return res;
        }


        // Ties fall back to ascending uid, so uid 3 comes before uid 7.
        return _a.Exhibition.uid - _b.Exhibition.uid;
    }
	//------------------------------------------------------------------------
	void OnExhibitionListButtonClicked(CExhibitionListButton _button)
	{
		SelectExhibitionButton(_button);
	}
	//------------------------------------------------------------------------
	public void SelectExhibitionButton(int _idx)
	{
		// Only the upper bound is checked; an index past the end logs a warning and leaves the
		// selection as it is.
		if (_idx < m_exhibitionListButtons.Count)
		{
			CExhibitionListButton button = m_exhibitionListButtons[_idx];
            SelectExhibitionButton(button);
		}
		else
		{
			CDralaviaDebug.LogWarning("Cannot select exhibition button " + _idx);
		}
	}
	//------------------------------------------------------------------------
	void SelectExhibitionButton(CExhibitionListButton _button)
	{
		// Reselecting the current button does nothing, so the delegate and Select run only on a
		// real change.
		if (_button == m_curSelectedExhibitionButton)
        {
            return;
        }

		m_curSelectedExhibitionButton = _button;
	
		// Valid is checked so that a delegate with no handlers is never invoked.
		if (DelegateExhibitionSelected != null && DelegateExhibitionSelected.Valid)
		{
			DelegateExhibitionSelected.Invoke(_button.Exhibition);
		}
		
		// After listeners are notified, the new button is asked to take its selected look and
		// refresh.
		_button.Select();
		_button.UpdateState();
	}
}
