using System;
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

/// <summary>
/// Sidebar view for Premium Packages.
/// 
/// Will add given icon resources to the Sidebar.
/// </summary>
public class CPremiumPackagesBar : CGuiLogicComponent
{
    /// <summary>
    /// Sort priority of tags within one category: a lower index sorts first. Unknown tags take the
    /// "&lt;TAG_NOT_IN_LIST&gt;" slot, and empty tags take "&lt;WITHOUT_TAG&gt;".
    /// </summary>
    private static List<string> sm_ButtonSortOrder = new List<string>()
    {
        // buttons tagged with "first_purchase" will always be first in the list
        "first_purchase",
        "Werb_01",
        "Werb_02",
        "Werb_03",
        "Werb_04",
        "Werb_05",
        // specifies where buttons with a tag not specified in this list should sort itself in
        // in this case, they're between the Werb-tagged ones and untagged buttons.
        "<TAG_NOT_IN_LIST>",
        // untagged buttons, e.g. the ones leading to packages, sort in here
        "<WITHOUT_TAG>",
        "News_01",
        "News_02",
        "News_03",
        "News_04",
        "News_05",
    };

    public CPremiumPackagesBar()
    {
    }

    #region GuiLogic
    /// <summary>
    /// Gui element initialization
    /// </summary>
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        m_ListContent = FindTransform("Content");

        m_ScrollRect = FindElement<ScrollRect>("ScrollElements");
        // A sensitivity of 0 disables mouse-wheel scrolling of the bar.
        m_ScrollRect.scrollSensitivity = 0;

        m_ButtonTemplate = FindTransform("TutorialQuest");
        m_ButtonTemplate.gameObject.SetActive(false);


        // Stores the scroll view's designed height as the maximum it may grow to.
        ResizeList();

        m_bListDirty = true;
    }

    private void ResizeList()
    {
        RectTransform _scrollTransform = m_ScrollRect.GetComponent<RectTransform>();

        m_fScrollRectMaxHeight = _scrollTransform.sizeDelta.y;
    }

    #endregion

    public void Clear()
    {
        RemoveAllButtons();
    }

    public void AddButton(CPremiumPackagesBarButtonData _data)
    {
        CPremiumPackagesBarButton button = CreateButton(_data);
        GuiLogic.AddGuiComponent(button);
        button.Parent = this;
        m_Buttons.Add(button);
        
        button.RootElement.SetParent(m_ListContent, false);

        // Layout is deferred to the next OnUpdate, so several adds or removes lead to one sort and
        // one relayout.
        m_bListDirty = true;
    }

    // simple list, no fancy lookup
    private List<CPremiumPackagesBarButton> FindButtons(EPremiumPackagesBarButtonCategory _filterCategory)
    {
        List<CPremiumPackagesBarButton> buttons = new List<CPremiumPackagesBarButton>();

        for (int i = 0; i < m_Buttons.Count; ++i)
        {
            CPremiumPackagesBarButton button = m_Buttons[i];
            if (button.Data.CategoryId == _filterCategory)
            {
                buttons.Add(button);
            }
        }

        return buttons;
    }

    public void RemoveAllButtons(EPremiumPackagesBarButtonCategory _filterCategory)
    {
        // A copy is iterated because RemoveButton removes from m_Buttons.
        List<CPremiumPackagesBarButton> buttons = FindButtons(_filterCategory);

        foreach (var button in buttons)
        {
            RemoveButton(button);
        }
    }

    public void RemoveAllButtons(EPremiumPackagesBarButtonCategory _filterCategory, string _tag)
    {
        List<CPremiumPackagesBarButton> buttons = FindButtons(_filterCategory);

        foreach (var button in buttons)
        {
            // An empty or null tag removes every button in the category.
            if (!string.IsNullOrEmpty(_tag) && button.Data.Tag != _tag)
                continue;

            RemoveButton(button);
        }
    }

    private void RemoveAllButtons()
    {
        // Iterates backwards so removing an entry does not skip the next one.
        for(int i = m_Buttons.Count - 1; i >= 0; --i)
        {
            CPremiumPackagesBarButton button = m_Buttons[ i ];
            RemoveButton(button);
        }
    }

    private void RemoveButton(CPremiumPackagesBarButton _button)
    {
        GuiLogic.RemoveGuiComponent(_button);
        m_Buttons.Remove(_button);
        m_bListDirty = true;
        UnityEngine.GameObject.Destroy(_button.RootElement.gameObject);
    }

    /// <summary>
    /// Helper function to create a button based on _Data and the button template.
    /// </summary>
    private CPremiumPackagesBarButton CreateButton(CPremiumPackagesBarButtonData _data)
    {
        var buttonGo = (GameObject)UnityEngine.Object.Instantiate(m_ButtonTemplate.gameObject, new Vector3(-3000, 0, 0), new Quaternion());
        CDralaviaDebug.Assert(buttonGo != null, "CPremiumPackagesBarButton template could not be instantiated.");
        var buttonContainerRoot = buttonGo.GetComponent<RectTransform>();
        CDralaviaDebug.Assert(buttonContainerRoot != null, "CPremiumPackagesBarButton Template missing a RectTransform component.");
        buttonGo.SetActive(true);

        CPremiumPackagesBarButton button = new CPremiumPackagesBarButton(_data);
        button.Init(this.GuiLogic, buttonContainerRoot);
        return button;
    }

    /// <summary>
    /// Update method.
    /// 
    /// Lays out list when dirty.
    /// </summary>
    public override void OnUpdate()
    {
        if (m_bListDirty)
            LayoutList();
    }

    /// <summary>
    /// List layout function.
    /// </summary>
    private void LayoutList()
    {
        m_Buttons.Sort(this.SortButtons);
        const float fXOffset = 0f;

        float fButtonY = m_ButtonTemplate.GetComponent<RectTransform>().sizeDelta.y;

        for (int i = 0; i < m_Buttons.Count; ++i)
        {
            CPremiumPackagesBarButton button = m_Buttons[i];

            button.RootElement.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            // Y falls with the index. Example: with a template height of 80, the third button sits
            // at y -160.
            button.RootElement.localPosition = new Vector3(fXOffset, -i * fButtonY, m_ButtonTemplate.transform.localPosition.z);
        }
        float allButtonHeight = m_Buttons.Count * fButtonY;

        // Resize Content
        RectTransform contentRoot = m_ListContent.GetComponent<RectTransform>();
        contentRoot.sizeDelta = new Vector2(contentRoot.sizeDelta.x, allButtonHeight);

        RectTransform scrollRoot = m_ScrollRect.GetComponent<RectTransform>();
        // The scroll view fits the content until it reaches its designed height. Example: a
        // maximum of 300 with 5 buttons of 80 gives 300, and the rest scrolls.
        scrollRoot.sizeDelta = new Vector2(scrollRoot.sizeDelta.x, (allButtonHeight > m_fScrollRectMaxHeight) ? m_fScrollRectMaxHeight :  allButtonHeight);

        m_bListDirty = false;
    }

    private int GetButtonSortIdxByTag(string _tag)
    {
        if (string.IsNullOrEmpty(_tag))
        {
            return sm_ButtonSortOrder.IndexOf("<WITHOUT_TAG>");
        }

        int idx = sm_ButtonSortOrder.IndexOf(_tag);
        if (idx == -1)
        {
            idx = sm_ButtonSortOrder.IndexOf("<TAG_NOT_IN_LIST>");
        }

        return idx;
    }

    private int SortButtons(CPremiumPackagesBarButton _a, CPremiumPackagesBarButton _b)
    {
        // Sorting is first by category in enum order, so INFOPAGE_LINKS comes before
        // ITEM_PACKAGES, then by tag priority.
        int categorieSort = _a.Data.CategoryId - _b.Data.CategoryId;
        if (categorieSort != 0)
        {
            return categorieSort;
        }

        int idxA = this.GetButtonSortIdxByTag(_a.Data.Tag);
        int idxB = this.GetButtonSortIdxByTag(_b.Data.Tag);
        return idxA - idxB;
    }


    #region Private Members
    /// <summary>
    /// The template used for list buttons.
    /// </summary>
    private RectTransform m_ButtonTemplate;

    /// <summary>
    /// The Scroll Rect for the button list.
    /// </summary>
    private ScrollRect m_ScrollRect;

    /// <summary>
    /// The list content root of the scroll rect.
    /// </summary>
    private RectTransform m_ListContent;

    /// <summary>
    /// List Dirty Flag.
    /// 
    /// When set will trigger list layouting in next update cycle.
    /// </summary>
    private bool m_bListDirty;

    private List<CPremiumPackagesBarButton> m_Buttons = new List<CPremiumPackagesBarButton>();

    private float m_fScrollRectMaxHeight;
    #endregion
}
