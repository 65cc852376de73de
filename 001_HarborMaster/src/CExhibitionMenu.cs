/*
 * Runs the exhibition popup. On start it locks camera scrolling, zoom and selection input, builds
 * the list and details panels, fills the list with the active exhibitions and selects the first
 * one so the details panel shows it. While open it follows the exhibition manager's add, remove
 * and state-change events, and OnEnd undoes the camera, input, mode and subscription changes. The
 * finish button builds or reuses setup data for the displayed exhibition and opens the overview
 * menu. When that menu closes, the manager drops hidden exhibitions and this menu's canvas is
 * shown again.
 */
using UnityEngine;
using UnityEngine.UI;

using HorseFarm;
using HorseFarm.Exhibitions;


//----------------------------------------------------------------------------
public class CExhibitionMenu : CGuiLogicBaseScreenSpaceCamera
{
	//------------------------------------------------------------------------
	public static CExhibitionMenu CurrentInstance;

	/// <summary>
	/// This is null if OnParams received another parameter type; its loadingPoint becomes the
	/// building of each new exhibition link.
	/// </summary>
	public CExhibitionMenuParams m_Params = null;
	
	CExhibitionListComponent	m_exhibitionListComponent = null;
	CExhibitionDetailsComponent m_exhibitionDetailsComponent = null;

	/// <summary>
	/// Kept between overview visits and reused while the same exhibition is chosen; it is destroyed
	/// when replaced or when the menu ends.
	/// </summary>
	CExhibitionSetupData m_SetupData = null;
	public CExhibitionSetupData SetupData { get { return m_SetupData; } }
	
	//------------------------------------------------------------------------
	public CExhibitionMenu()
	{
		// Setup scene
		Scene = "EventMenu";
		
		// Make this a popup
		IsPopup = true;
	}
	//------------------------------------------------------------------------
	public override void OnParams(CLogicParams _Params)
	{
		// Stored through as before the base call, so a mismatched type leaves it null instead of
		// throwing.
		m_Params = _Params as CExhibitionMenuParams;
		
		base.OnParams(_Params);
	}
	//------------------------------------------------------------------------
	public override void OnStart()
	{
		base.OnStart();

        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.SHOW_EVENTMENU);
		
		// Static handle for other code, cleared again in OnEnd.
		CurrentInstance	= this;
		
		// Deactivate camera scrolling while in this menu
		CCamera2DSmooth.Instance.ActivatedScrolling = false;
		CCamera2DSmooth.Instance.ActivatedZoom		= false;
		
		// Lock input
		CSelectionManager.Instance.LockInput();

		m_exhibitionListComponent = new CExhibitionListComponent();
		m_exhibitionListComponent.Init(this, FindTransform("Panel_Questbar"));
		// Subscribed before the SelectExhibitionButton(0) call below, so the details panel
		// receives the first exhibition.
		m_exhibitionListComponent.DelegateExhibitionSelected += OnExhibitionSelectedFromList;
		AddGuiComponent(m_exhibitionListComponent);

		m_exhibitionDetailsComponent = new CExhibitionDetailsComponent();
		m_exhibitionDetailsComponent.Init(this, FindTransform("Panel_QuestInfo"));
		AddGuiComponent(m_exhibitionDetailsComponent);

		// Register for changes.
		CExhibitionManager.Instance.DelegateExhibitionAdded += OnExhibitionAdded;
		// These manager subscriptions are removed in OnEnd because the manager is a shared
		// instance and would otherwise keep calling a closed menu.
		CExhibitionManager.Instance.DelegateExhibitionRemoved += OnExhibitionRemoved;
		CExhibitionManager.Instance.DelegateExhibitionStateChanged += OnExhibitionStateChanged;

		// Populate with current state.
		foreach (var exhib in CExhibitionManager.Instance.ActiveExhibitionsList)
		{
			// Only ACTIVE exhibitions are listed at start, while later additions reported by the
			// manager are listed without this check.
			if (exhib.State == CExhibition.EState.ACTIVE)
			{
				m_exhibitionListComponent.AddExhibitionButton(exhib);
			}
		}
		
		// Laid out right away instead of waiting for OnUpdate, so index 0 below is the first entry
		// in sorted order.
		m_exhibitionListComponent.SortAndLayoutExhibitionList();
		m_exhibitionListComponent.SelectExhibitionButton(0);
	}
	//------------------------------------------------------------------------
	public override void OnEnd()
	{
		base.OnEnd();

		// Setup data exists only once the finish button has been used.
		if (m_SetupData != null)
		{
			m_SetupData.ClearAndDestroy();
		}

		CurrentInstance			= null;
		
		// Reactivate camera scrolling
		CCamera2DSmooth.Instance.ActivatedScrolling = true;
		CCamera2DSmooth.Instance.ActivatedZoom		= true;
		
		// Unlock input
		CSelectionManager.Instance.UnlockInput();

		// Unregister all changes.
		CExhibitionManager.Instance.DelegateExhibitionAdded -= OnExhibitionAdded;
		CExhibitionManager.Instance.DelegateExhibitionRemoved -= OnExhibitionRemoved;
		CExhibitionManager.Instance.DelegateExhibitionStateChanged -= OnExhibitionStateChanged;

        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);
	}
	//------------------------------------------------------------------------
	void OnExhibitionAdded(CExhibition _exhib)
	{
		m_exhibitionListComponent.AddExhibitionButton(_exhib);
	}
	//------------------------------------------------------------------------
	void OnExhibitionRemoved(CExhibition _exhib)
	{
		m_exhibitionListComponent.RemoveExhibitionButton(_exhib);
	}
	//------------------------------------------------------------------------
	void OnExhibitionStateChanged(CExhibition _exhib, CExhibition.EState _newState)
	{
		// Only a change to HIDDEN removes the entry; every other state leaves it listed.
		if (_newState == CExhibition.EState.HIDDEN)
		{
			m_exhibitionListComponent.RemoveExhibitionButton(_exhib);
		}
	}
	//------------------------------------------------------------------------
	void OnExhibitionSelectedFromList(CExhibition _exhib)
	{
		m_exhibitionDetailsComponent.ChangeDisplayedExhibition(_exhib);
	}

	//------------------------------------------------------------------------
	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);
		
		if (_EventIdentifier == "btn_close")
		{
			CloseSelf();
		}
		else if (_EventIdentifier == "btn_Finish")
		{
			// Setup opens for whichever exhibition the details panel currently shows.
			StartExhibitionSetup(m_exhibitionDetailsComponent.DisplayedExhibition);
		}	
	}
	//------------------------------------------------------------------------
	void StartExhibitionSetup(CExhibition _exhib)
	{
		// A new link and new setup data are built only when none exist or a different exhibition
		// is chosen, and the old data is cleared first so that only one set exists at a time.
		if (m_SetupData == null || m_SetupData.ExhibitionLink.Exhibition != _exhib)
		{
			if (m_SetupData != null)
			{
				m_SetupData.ClearAndDestroy();
			}

			CExhibitionLink link = new CExhibitionLink();
			link.Exhibition = _exhib;
			link.Building = m_Params.loadingPoint;
			m_SetupData = new CExhibitionSetupData(link);
		}

		CExhibitionOverviewMenuParams menuParams = new CExhibitionOverviewMenuParams(m_SetupData);
		// The closed callback brings this menu back through Show.
		menuParams.delegateOverviewMenuClosed += OnOverviewMenuClosed;
		CLogicManager.Instance.AddLogic<CExhibitionOverviewMenu>(menuParams);
	}
	//------------------------------------------------------------------------
	void OnOverviewMenuClosed()
	{
        // Reload the menu to see if the state has changed because of the clock.
        CExhibitionManager.Instance.TryAbortHiddenExhibitions();

		// Re-enables the canvas, because the menu logic stayed alive the whole time.
		Show();
	}
	//------------------------------------------------------------------------
	public void Show()
	{
		// Show and Hide only toggle the canvas, so the menu keeps its state and subscriptions.
		ScreenSpaceCanvas.enabled = true;
	}
	//------------------------------------------------------------------------
	public void Hide()
	{
		ScreenSpaceCanvas.enabled = false;
	}
	//------------------------------------------------------------------------
	public void CloseSelf()
	{
		// Closing goes through the logic manager rather than only disabling the canvas.
		CLogicManager.Instance.RemoveLogic(this);
	}
}
