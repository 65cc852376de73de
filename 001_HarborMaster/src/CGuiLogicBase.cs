/*
 * Base for UI logic screens. It adds popup sound and queue bookkeeping, a static set of logics
 * closable in one call, claim-icon animations and child CGuiLogicComponents. OnUpdate queues
 * finished claim icons, applies pending component removals and rebuilds a snapshot of the
 * components, which PostUpdate and the input handlers then iterate. Components added or removed
 * during a frame are therefore picked up at the next OnUpdate. Queued claim icons are destroyed in
 * PostUpdate. After RemoveAfterClaimIconsFinished, input no longer reaches components, and the
 * logic removes itself once no unmarked claim icon remains.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HorseFarm;

// - = CLASS =================================================================================
public class CGuiLogicBase : CLogicUGui , ILogicQuestParameters
{
    /// <summary>
    /// Logics that OnCloseAllQuicklinkCloseable closes in one call; OnEnd also takes a logic out of
    /// this list.
    /// </summary>
    static List<CGuiLogicBase> ms_QuickLinkCloseable = new List<CGuiLogicBase>();

    /// <summary>
    /// Popup sound used by every logic that has no SfxPopup of its own. The per-instance value
    /// #NONE# silences it.
    /// </summary>
    public static string SfxPopupDefault = string.Empty;
    public string SfxPopup = string.Empty;

    #region QuickLinks

    public static void AddToQuicklinkCloseable(CGuiLogicBase _lgc)
    {
        if (_lgc == null)
            return;

        if (ms_QuickLinkCloseable.Contains(_lgc))
            return;

        ms_QuickLinkCloseable.Add(_lgc);
    }

    public static void RemoveFromQuicklinkCloseable(CGuiLogicBase _lgc)
    {
        if (_lgc == null)
            return;

        ms_QuickLinkCloseable.Remove(_lgc);
    }

    /// <summary>
    /// Each pass takes the first entry and removes it before asking the manager to remove the
    /// logic, so the list shrinks even if OnEnd does not run.
    /// </summary>
    public static void OnCloseAllQuicklinkCloseable()
    {
        while (ms_QuickLinkCloseable.Count > 0)
        {
            CGuiLogicBase lgc = ms_QuickLinkCloseable[0];
            ms_QuickLinkCloseable.Remove(lgc);
            CLogicManager.Instance.RemoveLogicAfter(lgc);
            CLogicManager.Instance.RemoveLogic(lgc);
        }
    }

    #endregion

    public List<string> GetQuestParameters()
    {
        return m_QuestParameters;
    }

    public bool IsPopup
    {
        get { return m_IsPopup; }
        set { m_IsPopup = value; }
    }

    public RectTransform RootElementClaimIcons
    {
        get { return m_RootElementClaimIcons; }
        set { m_RootElementClaimIcons = value; }
    }

    public List<CClaimIcon2> ClaimIcons
    {
        get { return m_ClaimIcons; }
    }
	
	protected void AddClaimIcon(CClaimIcon2 _icon)
	{
		if (m_ClaimIcons.Contains(_icon))
		{
			return;
		}
		
		m_ClaimIcons.Add(_icon);
	}

    protected void RemoveClaimIcon(CClaimIcon2 _ClaimIcon)
    {
        // The list is created on first use and reset to null after PostUpdate handles it.
        if(m_claimIconsToRemove == null)
        {
            m_claimIconsToRemove = new List<CClaimIcon2>();
        }
        m_claimIconsToRemove.Add(_ClaimIcon);
    }

    /// <summary>
    /// Destroys the queued icons' game objects. NotifyAllIconsRemoved fires only when a batch
    /// leaves the list empty.
    /// </summary>
    private void HandleClaimIconsRemoving()
    {
        if (m_claimIconsToRemove != null)
        {
            for (int n = 0; n < m_claimIconsToRemove.Count; n++)
            {
                m_ClaimIcons.Remove(m_claimIconsToRemove[n]);
                Destroy(m_claimIconsToRemove[n].gameObject);
            }

            if (m_ClaimIcons.Count == 0)
            {
                NotifyAllIconsRemoved();
            }
            m_claimIconsToRemove = null;
        }
    }

    protected virtual void NotifyAllIconsRemoved()
    {
    }

    public override void PostUpdate()
    {
        base.PostUpdate();

        // Runs after the base PostUpdate, so icons queued in this frame's OnUpdate are destroyed
        // in the same frame.
        HandleClaimIconsRemoving();

        foreach (CGuiLogicComponent component in m_componentsClone)
        {
            if (component.Active)
            {
                component.OnPostUpdate();
            }
        }
    }

    public void PopUp(string _RootElementName)
	{
    }
	
	// --------------------------------------------------------------------------------------
	
	public void PopOut(string _rootElementName)
	{
    }
	
	// --------------------------------------------------------------------------------------
	
	public void UnDim(string _dimElementName)
	{
    }
		
	//-------------------------------------------------------------------------------------------
	
	public void SpawnClaimIcon(CResourceItemData _ItemData, Vector3 _position, System.Action<CClaimIcon2> _claimAnimation)
	{
		// The claim icons need a parent, and the item data decides which icon is created.
		CDralaviaDebug.Assert(m_RootElementClaimIcons != null, "m_RootElementClaimIcons must be set!");
        CDralaviaDebug.Assert(_ItemData != null, "_ItemData is null!");

        CClaimIcon2 claimIcon = CGuiFactory._CreateClaimIcon(_ItemData, null);
            
       // Save original scale. It will be changed after reparenting because the parent node has a different scale.
		Vector3 initialScale = claimIcon.transform.localScale;
		
		// Parents the icon without keeping its world position, then places it at the requested
		// world position.
		claimIcon.transform.SetParent(m_RootElementClaimIcons.transform, false);
		claimIcon.transform.position = _position;
		
		if (_claimAnimation != null)
		{
			claimIcon.claimAnimationCallback = _claimAnimation;
		}
		
		claimIcon.Claim(false);
        claimIcon.transform.localScale = initialScale;

        // Added without the duplicate check that AddClaimIcon does.
        m_ClaimIcons.Add(claimIcon);
    }
	
	// --------------------------------------------------------------------------------------
	
	public void RemoveAfterClaimIconsFinished()
	{
		// From now on input is ignored, and OnUpdate removes the logic once no unmarked claim icon
		// remains.
		m_bWaitForClaimIconsAndRemove = true;
	}

	// - OVERRIDES =-------------------------------------------------------------------------

	public override void OnStart()
    {
        // Popups report to the queue manager and play their sound before the base OnStart runs.
        if (IsPopup)
        {
            CLogicQueueManager.Instance.PopupLogicActivated();

            // #### Play sound effect ####
            if (!string.IsNullOrEmpty (SfxPopup)) // explicit
            {
                if (SfxPopup != "#NONE#") 
                {
                    CAudioManager.Instance.Play (SfxPopup); // play
                }
            }
            else if (!string.IsNullOrEmpty (SfxPopupDefault)) // default
            {
                CAudioManager.Instance.Play (SfxPopupDefault); // play
            }
        }
		
		base.OnStart ();
    }

    public override void OnEnd()
    {
        ms_QuickLinkCloseable.Remove(this);
        base.OnEnd();

        // Reports deactivation only for a started popup, matching the activation in OnStart.
        if (m_bStarted && IsPopup && CLogicQueueManager.Instance != null)
        {
            CLogicQueueManager.Instance.PopupLogicDeactivated();
        }
		
		// Components set to AutoDeinit are deinitialised; the others are only detached from this
		// logic.
		foreach (CGuiLogicComponent component in m_components)
		{
			if (component.AutoDeinit)
			{
				component.Deinit();
			}
			else
			{
				component.GuiLogic = null;
			}
		}
    }

    public void AddGuiComponent(CGuiLogicComponent _component)
    {
        _component.GuiLogic = this;
        m_components.Add(_component);
    }
	
	// - PRIVATE/PROTECTED = --------------------------------------------------------------------

	public void RemoveGuiComponent(CGuiLogicComponent _component)
	{
		// The component is deinitialised at once, but its removal from the list waits for OnUpdate
		// because the list may be in use.
		if (_component.AutoDeinit)
		{
			_component.Deinit();
		}
		
		// Do not call OnEnd more than once on the component when the gui logic ends.
		// Handle the component as parentless
		_component.Parent = null;
		m_componentsToRemove.Add(_component);
	}

    public override void OnUpdate()
	{
        base.OnUpdate();

        bool hasIcons = m_ClaimIcons.Count > 0;
        bool NoClaimicon = true;

        for (int n = 0; n < m_ClaimIcons.Count; n++)
        {
            CClaimIcon2 icon = m_ClaimIcons[n];
            if (icon.MarkedForRemoval)
            {
                RemoveClaimIcon(icon);
            }
            // RemoveClaimIcon only queues the icon, so it is still in the list here and counts as
            // marked.
            if (!m_ClaimIcons[n].MarkedForRemoval)
            {
                NoClaimicon = false;
            }
        }

        if (NoClaimicon)
        {
            // Runs when icons existed and all are marked, or when the logic waits to close and no
            // icon is left to wait for; an empty list alone never fires it.
            if (hasIcons || m_bWaitForClaimIconsAndRemove)
            {
                OnAllClaimIconAnimationsFinished();

                if (m_bWaitForClaimIconsAndRemove)
                {
                    CLogicManager.Instance.RemoveLogic(this);
                }
            }
        }

        // Applies removals queued by RemoveGuiComponent before the snapshot is rebuilt.
        if (m_componentsToRemove.Count > 0)
        {
            foreach (CGuiLogicComponent component in m_componentsToRemove)
            {
                component.GuiLogic = null;
                m_components.Remove(component);
            }

            m_componentsToRemove.Clear();
        }

		// The snapshot lets components be added or removed while handlers iterate it.
		m_componentsClone.Clear();
		
		foreach (CGuiLogicComponent c in m_components)
		{
			m_componentsClone.Add(c);
		}

        foreach (CGuiLogicComponent component in m_componentsClone)
        {
            if (component.Active)
            {
                component.Update();
            }
        }
	}
	
	// --------------------------------------------------------------------------------------

    protected virtual void OnAllClaimIconAnimationsFinished()
    {
    }

	public override void OnUGuiButtonPressed(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonPressed(_Button, _EventIdentifier);

        // Once the logic is waiting to close, input events still reach the base class but not the
        // components.
        if (m_bWaitForClaimIconsAndRemove)
        {
            return;
        }

        foreach (CGuiLogicComponent component in m_componentsClone)
        {
            if (component.Active)
            {
                component.OnUGuiButtonPressed(_Button, _EventIdentifier);
            }
        }
    }
	
	// --------------------------------------------------------------------------------------
	
	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        if (m_bWaitForClaimIconsAndRemove)
        {
            return;
        }

        foreach (CGuiLogicComponent component in m_componentsClone)
        {
            if (component.Active)
            {
                component.OnUGuiButtonReleased(_Button, _EventIdentifier);
            }
        }
    }
	
	// --------------------------------------------------------------------------------------
	
	public override void OnUGuiButtonEvent(EventTriggerType _EventType, Selectable _Button, string _Identifier)
    {
        base.OnUGuiButtonEvent(_EventType, _Button, _Identifier);

        if (m_bWaitForClaimIconsAndRemove)
        {
            return;
        }

        foreach (CGuiLogicComponent component in m_componentsClone)
        {
            if (component.Active)
            {
                component.OnUGuiButtonEvent(_EventType, _Button, _Identifier);
            }
        }
    }
	
	// --------------------------------------------------------------------------------------
	
	public override void OnUGuiEvent(EventTriggerType _EventType, Selectable _Button)
    {
        base.OnUGuiEvent(_EventType, _Button);

        if (m_bWaitForClaimIconsAndRemove)
        {
            return;
        }

        foreach (CGuiLogicComponent component in m_componentsClone)
        {
            if (component.Active)
            {
				component.OnUGuiEvent(_EventType, _Button);
            }
        }
    }
	
	// --------------------------------------------------------------------------------------

    public override void OnChildLogicRemoved(CLogicResult _Result)
    {
        base.OnChildLogicRemoved(_Result);

        // Forwards the child's result to this logic's parent as well.
        CLogic parentLogic = CLogicManager.Instance.GetParentLogic(this);
        if (parentLogic != null)
        {
            parentLogic.OnChildLogicRemoved(_Result);
        }
    }

    // - PRIVATE/PROTECTED = -----------------------------------------------------------------
    RectTransform				m_RootElementClaimIcons         = null;
	List<CClaimIcon2>			m_claimIconsToRemove			= null;
	bool						m_bWaitForClaimIconsAndRemove	= false;

    private List<string> m_QuestParameters = new List<string>(4);
    private List<CGuiLogicComponent> m_components = new List<CGuiLogicComponent>(4);
	private List<CGuiLogicComponent> m_componentsClone = new List<CGuiLogicComponent>(4);
	private List<CGuiLogicComponent> m_componentsToRemove = new List<CGuiLogicComponent>(4);
    /// <summary>
    /// Logics count as popups unless told otherwise, which drives the sound and queue calls in
    /// OnStart and OnEnd.
    /// </summary>
    private bool						m_IsPopup                       = true;
	private List<CClaimIcon2>			m_ClaimIcons					= new List<CClaimIcon2>();
}
