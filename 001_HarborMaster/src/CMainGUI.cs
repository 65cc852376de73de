using System;
using System.Collections.Generic;
using UnityEngine;
using HarborMaster;

using UnityEngine.UI;

public class CMainGUI : CGuiLogicBase
{
	[Flags]
	internal enum EGuiFilter
	{
		NONE		= 0,
		MAIN_LEFT	= 1<<0,
		MAIN_RIGHT	= 1<<1,
		BOTTOM_LEFT	= 1<<2,
		BOTTOM_RIGHT= 1<<3,
		ALL		    = 0x7fffFFFF,
		
		NUM_VALUES= 4,
	};
		
	Text m_TxtDebugGuiHandlerState			= null;
		
	Transform[]	m_FilterRoots				= new Transform[4];
	static string[] m_FilterRootNames		= new string[] { "PanelMain_Left", "PanelMain_Right", "PanelBottom_Left", "PanelBottom_Right" };

	bool				m_bVisitBarEnabled	= true;
	bool				m_bVisitModeEnabled	= false;
	private Button      m_btnShop           = null;
    private Button      m_btnAchievements   = null;
    private GameObject  m_newAchievment     = null;

	private  CTweenedTextfield m_TxtRC = null;
	private  CTweenedTextfield m_TxtVC = null;


	CUGuiProgressBarRangesTweened	m_ProgressBarXP = null;
	CUGuiProgressBarRangesTweened	m_ProgressBarFP	= null;

	Text						m_TBLevel		= null;
	Text						m_TBFPLevel		= null;

	RectTransform				m_OverheadUiIso			= null;
	RectTransform				m_panelBottomRoot_Left	= null;
	RectTransform				m_panelBottomRoot_Right	= null;
	bool						m_bMouseOverGui			= false;
	bool						m_bOptionsOpen			= false;
	RectTransform				m_rootElementClaimFront	= null;
	CForeignHarborGUI			m_ForeignHarborGUI		= null;

	private CProfileMenuComponent	m_profileMenu		= null;
	private CPremiumPackagesBar		m_premiumPackagesBar = null;
	private Image					m_profilePic		= null;
	private Button					m_profileButton		= null;
	private Toggle					m_toggleFullscreen	= null;

	AnimationState				m_BlendAnimationState	= null;
	Animation					m_BlendAnimation		= null;

	bool						m_cheatInputEnabled		= false;
	RectTransform				m_cheatPanel			= null;
	Text						m_cheatText				= null;
	CGuiTextInput				m_cheatTextInput		= null;

	Dictionary<CRTypes.EResourceType, ITweenedGuiValue>	m_TweenedResourceValues	= new Dictionary<CRTypes.EResourceType, ITweenedGuiValue>();
	Dictionary<int, CBuildingHUDSlots>					m_BuildingHUDSlots		= new Dictionary<int, CBuildingHUDSlots>();

	string						m_cheatLastText			= "enter cheat";
	
	static CMainGUI m_Instance = null;
	static int m_OldScreenWidth = -1;
	static int m_OldScreenHeight = -1;

	static public CMainGUI Instance
	{
		get
		{
			return m_Instance;
		}
	}

	public RectTransform OverheadUiIso
	{
		get { return m_OverheadUiIso; }
	}

	public bool MouseOverGui
	{
		get
		{
			return m_bMouseOverGui;
		}
	}

    public CProfileMenuComponent ProfileMenu
    {
        get { return m_profileMenu; }
    }

    public CPremiumPackagesBar PremiumPackagesBar
    {
        get { return m_premiumPackagesBar; }
    }

	public CMainGUI()
	{
		Scene = "MainGUI";		
		IsPopup = false;
	}

	public override void OnStart()
	{		
		base.OnStart();

		RectTransform cheatContainer = FindTransform( "CheatContainer", true );
		cheatContainer.gameObject.SetActive( false );
		m_cheatText = (Text)FindElement<Text>( "tb_CHEAT", true );
		CGuiTextInputForm form = new CGuiTextInputForm( m_cheatText );
		m_cheatTextInput = new CGuiTextInput( form );
		m_cheatTextInput.SetInputText( m_cheatText, "" );

		CDralaviaDebug.Log( "Starting MainGui" );
		m_panelBottomRoot_Left = FindTransform( "PanelBottom_Left", true );
		m_panelBottomRoot_Right = FindTransform( "PanelBottom_Right", true );
		m_OverheadUiIso = FindTransform( "OverheadUI_Iso", true );
		m_rootElementClaimFront = FindTransform( "RootClaimIconsFront", true );

		RectTransform BlendEffect = FindTransform( "BlendEffect" );
		m_BlendAnimation = BlendEffect.GetComponent<Animation>();
		CDralaviaDebug.Assert( m_BlendAnimation != null );
		m_BlendAnimationState = m_BlendAnimation[ "MainGUI" ];
		CDralaviaDebug.Assert( m_BlendAnimationState != null );
		m_BlendAnimationState.enabled = false;
		
		SetupTextfields();
		SetupProgressBars();
		SetupTweenedResourceElements();
		CRWAudioHelper.Instance.PlayCityAtmo();

		m_btnShop = FindElement<Button>("BuildingShop");
		CDralaviaDebug.Assert( m_btnShop != null );
        UpdateNewShopUnlocksAvailableFlag();

        m_btnAchievements = FindElement<Button>("Achievement");
        m_newAchievment = FindTransform("icon_new_ achievment", true).gameObject;
        m_newAchievment.SetActive(false);
		CDralaviaDebug.Assert( m_btnAchievements != null );
        m_btnAchievements.gameObject.SetActive(!CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideAchievement"));

        RectTransform portrait = FindTransform("Portrait", true);
        m_profilePic = CUnityUtils.FindScript<Image>(portrait.gameObject,"Avatar", true );
        CPreferencesManager.Instance.ProfilePicChanged += OnProfilePicChanged;
        m_profileMenu = new CProfileMenuComponent();
        m_profileMenu.Init(this, FindTransform("Panel_Profile", true), true, false);
        AddGuiComponent(m_profileMenu);

        m_premiumPackagesBar = new CPremiumPackagesBar();
        m_premiumPackagesBar.Init(this, FindTransform("Panel_Packbar", true), false, true);
        AddGuiComponent(m_premiumPackagesBar);

        m_toggleFullscreen = FindElement<Toggle>( "BtnScreen", true );
        #if UNITY_ANDROID || UNITY_IOS
        m_toggleFullscreen.gameObject.SetActive(false);
        Button btnFeedback = FindElement<Button>("BtnFeedback", true);
        btnFeedback.gameObject.SetActive(false);
        #endif //~UNITY_IOS || UNITY_ANDROID
        
		GameObject mainCameraObj = GameObject.Find("Main Camera");
		CHorseFarmCamera.GridCam = mainCameraObj.GetComponent<Camera>();
		CHorseFarmCamera.CurrentCam = CHorseFarmCamera.GridCam;
		CHorseFarmCamera.SetCameraFadeValue(0f);

		GameObject debugs = FindTransform("Debugs").gameObject;
		debugs.SetActive(false);

		m_Instance = this;
		m_toggleFullscreen.isOn = IsFullscreenEnabled();


        CQuestTriggers.Instance.TriggerReceivers += OnGenericTrigger;
        CAchievementManager.Instance.OnAchievementCompleted += OnAchievementDone;
	}

	private void OnToggleFullscreenChanged( bool _value )
	{
		if ( _value != CMainGUI.Instance.IsFullscreenEnabled() ) {
			CMainGUI.Instance.SetFullscreenEnabled( _value );
		}
	}

    public void SetNewAchievementIcon(bool enable)
    {
        m_newAchievment.SetActive(enable);
    }

    private void OnProfilePicChanged(int _picId)
    {
        SetProfilePic(_picId);
    }

    public void SetProfilePic(int _picId)
    {
        m_profilePic.sprite = CProfilePicSpriteInfo.GetInstance().GetProfilePicSprite(_picId);
    }

    private void OnGenericTrigger(string _TriggerName, float _Value)
    {
        if (_TriggerName == "ShowGUI\\DisableProfil" && m_profileButton != null)
        {
            m_profileButton.interactable = !CQuestTriggers.Instance.CheckTriggered("ShowGUI\\DisableProfil");
        }
        if (_TriggerName == "ShowGUI\\HideSleepingFactoryIcon")
        {
            List<CEntityBuildingFactory> factories = CEntityManager.Instance.GetAllEntitiesOfType<CEntityBuildingFactory>();
            for (int i = 0; i < factories.Count; ++i )
            {
                factories[i].UpdateInactiveHandling();
            }
        }
        if (_TriggerName == "ShowGUI\\HideAchievement")
        {
            bool showAchievementButton = !CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideAchievement");
            m_btnAchievements.gameObject.SetActive(showAchievementButton);
        }
    }

	public void OnPostDeserializedGameDone()
	{
		Instance.SyncResourceTextFields();
		CGuiFriendList.Instance.RestoreQuestTriggerVisibility();
		UpdateNewShopUnlocksAvailableFlag();
	}

	void SetupTextfields()
	{
		m_TxtRC = new CTweenedTextfield( FindElement<Text>( "TxtRC", true ) );
		m_TxtVC = new CTweenedTextfield( FindElement<Text>( "TxtVC", true ) );
		m_TxtVC.TextElement.text = CPlayerManager.Instance.VC.ToString();
		m_TxtRC.TextElement.text = CPlayerManager.Instance.RC.ToString();
	}

	void SetupProgressBars()
	{
		RectTransform rootXP = null;		
		rootXP = FindTransform( "XPContainer" );
		m_ProgressBarXP = SetupTweenedRangesBar( rootXP, null );
		m_ProgressBarXP.SetRanges( CStaticDataManager.Instance.GetXPLevelTable().GetValuesAsArray() );
        m_ProgressBarXP.OnAnimStepFinished += OnProgressBarXPAnimStepFinished;
		
		RectTransform rootFP = null;		
		rootFP = FindTransform( "FPContainer" );
		m_ProgressBarFP = SetupTweenedRangesBar( rootFP, null );
		m_ProgressBarFP.SetRanges( CStaticDataManager.Instance.GetFPLevelTable().GetValuesAsArray() );
		m_ProgressBarFP.OnAnimStepFinished += OnProgressBarFPAnimStepFinished;
		
		// by default, do not display the fp bar (friendship level progress bar), due to visit mode being disabled.
		SetLevelFPBarVisible( true );

		RectTransform rootLevel = FindTransform( "LevelIcon", true );
		m_TBLevel = CUnityUtils.FindScript<Text>( rootLevel.gameObject, "Txt", true );

		RectTransform rootFPLevel = FindTransform( "icon_FriendsLevel", true );
		m_TBFPLevel = CUnityUtils.FindScript<Text>( rootFPLevel.gameObject, "tb_FriendsLevel", true );
	}

    private void OnProgressBarXPAnimStepFinished(double _fCurValue, CUGuiProgressBarRangesTweened.eNotify _notify)
    {
        CLevelTable levelTable = CStaticDataManager.Instance.GetXPLevelTable();
        int playerLevel = levelTable.GetLevelByXP((int)System.Math.Floor(_fCurValue));
        m_TBLevel.text = playerLevel.ToString();
    }

    private void OnProgressBarFPAnimStepFinished(double _fCurValue, CUGuiProgressBarRangesTweened.eNotify _notify)
    {
        CLevelTableBasic levelTable = CStaticDataManager.Instance.GetFPLevelTable();
        int playerLevel = levelTable.GetLevelByXP((int)System.Math.Floor(_fCurValue));
        m_TBFPLevel.text = playerLevel.ToString();
    }

	public void SetMainGuiButtonsInteractable( bool bActive )
	{
		const int allActive = (int)EGuiFilter.ALL;
		SetMainGuiButtonsInteractable( bActive ? allActive : 0 );
	}

	public void SetMainGuiButtonsInteractable( int flag )
	{
		if ( m_FilterRoots != null ) {
			int index = 0;
			foreach ( string element in m_FilterRootNames ) {
				bool isActive = ( flag & (1<<index) ) > 0;
                if ((1 << index) == (int)EGuiFilter.BOTTOM_RIGHT)
                {
                    CGuiFriendList.Instance.SetToggleButtonVisible(isActive);
                }
				index++;
				CUGuiFadeHelper fadeHelper = CUnityUtils.FindScript<CUGuiFadeHelper>( GuiScreens[0].gameObject, element );
				if ( fadeHelper != null ) {
					fadeHelper.Alpha0 = ( !isActive ) ? 0f : 1f;
					fadeHelper.AdjustRaycast = true;
				}
			}
		}

	}

	CUGuiProgressBarRangesTweened SetupTweenedRangesBar( RectTransform rootElem, System.Func<double, string> _GetText )
	{
		CDralaviaDebug.Assert(rootElem != null);

		Image progress = CUnityUtils.FindScript<Image>(rootElem.gameObject, "Fill", true );
		Text text = CUnityUtils.FindScript<Text>(rootElem.gameObject, "Txt", false);

		return new CUGuiProgressBarRangesTweened( progress, text, rootElem, _GetText );
	}

	void SetupTweenedResourceElements()
	{
		m_TweenedResourceValues[ CRTypes.EResourceType.RC ] = m_TxtRC;
		m_TweenedResourceValues[ CRTypes.EResourceType.VC ] = m_TxtVC;
		m_TweenedResourceValues[ CRTypes.EResourceType.XP ] = m_ProgressBarXP;
		m_TweenedResourceValues[ CRTypes.EResourceType.FP ] = m_ProgressBarFP;
		
		foreach ( CRTypes.EResourceType resType in m_TweenedResourceValues.Keys ) {
			m_TweenedResourceValues[ resType ].DelegateTweeningComplete += OnAdjustResourcesTweenComplete;
			m_TweenedResourceValues[ resType ].AdjustValue( 0.0d, false, true );
		}

	}
	
	public void Reset()
	{
	}

	public override void OnEnd()
	{
        CQuestTriggers.Instance.TriggerReceivers -= OnGenericTrigger;
        CPreferencesManager.Instance.ProfilePicChanged -= OnProfilePicChanged;
        CAchievementManager.Instance.OnAchievementCompleted -= OnAchievementDone;

		foreach ( ITweenedGuiValue value in m_TweenedResourceValues.Values ) {
			value.StopTweening();
		}

		CRProducerBase.ClearProgressBarPools();
        base.OnEnd();        
        m_Instance = null;
	}

	void UpdateClaimIcons()
	{
		for ( int i = 0; i < ClaimIcons.Count; ++i ) {
			CClaimIcon2 icon = ClaimIcons[i];
			if ( icon.MarkedForRemoval ) {
				RemoveClaimIcon( icon );
			}
			else if ( icon.Claimed ) {
				if ( icon.transform.parent == m_OverheadUiIso ) {
					icon.transform.SetParent( m_rootElementClaimFront.transform, false );
				}
			}
		}
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();

		foreach ( ITweenedGuiValue value in m_TweenedResourceValues.Values ) {
			value.Update();
		}

		if ( m_cheatInputEnabled ) {
			m_cheatTextInput.Update();
			string currentInput = m_cheatTextInput.GetInputText( m_cheatText, true );
			if ( m_cheatLastText != currentInput ) {
				m_cheatLastText = currentInput;
			}
		}
        
	}

    public void SendFeedback()
    {        
        string paymentId = Dralavia.Plugins.Alvario.CSollafenManager.Instance.GetSollafenConfig().paymentGameId;
        CExternalInterfaceManager.Instance.OpenUrl(CDralaviaLocaManager.GetInstance().Get(80336) + paymentId);
    }  

	protected override void NotifyAllIconsRemoved()
	{
		SyncResourceTextFields();
	}
	
	public override void PostUpdate()
	{
		UpdateClaimIcons();
		base.PostUpdate();
	}

	public override void OnUGuiButtonReleased( Selectable _Button, string _EventIdentifier )
	{

		// if a loading screen is active the MainUi is currently quitting and all callbacks should be ignored.
		if ( CLoadingScreen.currentInstance != null && CLoadingScreen.currentInstance.Enabled ) {
			return;
		}
		
		base.OnUGuiButtonReleased( _Button, _EventIdentifier );
		CDralaviaDebug.Log( "BtnReleased: " + _EventIdentifier );
		
		
		if ( _EventIdentifier == "ZoomDec" )
		{	CInputManager.Instance.Zoom( false ); }
		else if ( _EventIdentifier == "ZoomInc" )
		{	CInputManager.Instance.Zoom( true ); }
		else if ( _EventIdentifier == "StreetBuilder" ) {
			CLogicManager.Instance.AddLogic<CStreetBuilder>();
		}

		else if ( _EventIdentifier == "BuildingShop" || _EventIdentifier == "icon Shop" ) {
			CCombinedGuiParams param = new CCombinedGuiParams();
			param.InitOpenBuildingShop( -1 );
			CCombinedGui.OpenCombinedGui(param);
		}

		else if ( _EventIdentifier == "PlusVC" ) {
			CLogicParams param = new CLogicParams();
			param.m_Identifier = "TradeRCToVC";
			CTradeRCToVCDialog dialog = CLogicManager.Instance.AddLogic<CTradeRCToVCDialog>( param );
		}
		else if ( _EventIdentifier == "PlusRC" ) {
			CExternalInterfaceManager.Instance.OpenPayment();
		}
		else if ( _EventIdentifier == "Achievement" ) {
			CLogicManager.Instance.AddLogic<CAchievementAndCollectionMenu>();
		}
        else if (_EventIdentifier == "BtnFeedback") {
            SendFeedback();
        }

        else if (_EventIdentifier == "Portrait")
        {
            ProfileMenu.Active = !ProfileMenu.Active;
            CTutorialGUI tGui = CLogicManager.Instance.GetLogic<CTutorialGUI>();
            if (tGui != null)
                tGui.Enabled = !ProfileMenu.Active;
        }

		else if ( _EventIdentifier == "FriendsButton" ) {
		}

		else if ( _EventIdentifier == "Einstellungen" ) {
            CLocalGameDataBase.TriggerSaveGameNow();
		}

		else if( _EventIdentifier == "tb_CHEAT" || _EventIdentifier == "btn_CHEAT" ) {
		}
		
		else if ( HandleOverheadButtonReleased( _Button ) ) { }
		
        _EventIdentifier = _EventIdentifier.Replace("Impressum_", string.Empty);
        if (_EventIdentifier == "AGB")
        {
            Dralavia.Plugins.Alvario.CSollafenConfig config = Dralavia.Plugins.Alvario.CSollafenManager.Instance.GetSollafenConfig();
            CExternalInterfaceManager.Instance.OpenUrl(config.urlTos);
        }
        else if (_EventIdentifier == "Privacy")
        {
            Dralavia.Plugins.Alvario.CSollafenConfig config = Dralavia.Plugins.Alvario.CSollafenManager.Instance.GetSollafenConfig();
            CExternalInterfaceManager.Instance.OpenUrl(config.urlPrivacy);
        }
        else if (_EventIdentifier == "Imprint")
        {
            Dralavia.Plugins.Alvario.CSollafenConfig config = Dralavia.Plugins.Alvario.CSollafenManager.Instance.GetSollafenConfig();
            CExternalInterfaceManager.Instance.OpenUrl(config.urlImprint);
        }
        else if (_EventIdentifier == "Help")
        {
            string paymentId = Dralavia.Plugins.Alvario.CSollafenManager.Instance.GetSollafenConfig().paymentGameId;
            CExternalInterfaceManager.Instance.OpenUrl(CDralaviaLocaManager.GetInstance().Get(80336) + paymentId);
        }

	}

	public void SetCheatTextInputEnabled(bool _bEnabled)
	{
		m_cheatInputEnabled = _bEnabled;
		
		if(_bEnabled)
		{
			m_cheatTextInput.SetInputText(m_cheatText, m_cheatLastText);
			m_cheatTextInput.ChangeInputObject(m_cheatText);
		}
		else
		{
			m_cheatTextInput.SetInputText(m_cheatText, ""); // make sure textbox text is cleared
			CInputManager.Instance.CloseKeyboard();
		}
	}

	public override void OnUGuiButtonEvent( UnityEngine.EventSystems.EventTriggerType _EventType, Selectable _Button, string _Identifier )
	{
		base.OnUGuiButtonEvent( _EventType, _Button, _Identifier );
	}

	public void ClaimAllClaimIcons()
	{
		CDralaviaDebug.LogError( "Implement ClaimAllClaimIcons()!" );
	}

	public void SetFullscreenEnabled( bool _bEnabled )
	{
		if ( m_OldScreenHeight < 0 ) {
			CDralaviaDebug.LogWarning( "Switching to fullscreen => storing default resolution: " + Screen.width + "x" + Screen.height );
			m_OldScreenWidth = Screen.width;
			m_OldScreenHeight = Screen.height;
		}

		if ( m_OldScreenWidth > 0 ) {
			#if !UNITY_WEBPLAYER
			if ( !_bEnabled ) {
				CDralaviaDebug.LogWarning( "Switching to windowed => " + m_OldScreenWidth + "x" + m_OldScreenHeight );
				Screen.SetResolution( m_OldScreenWidth, m_OldScreenHeight, false );
			}
			else {
				CDralaviaDebug.LogWarning( "Switching to fullscreen => " + Screen.currentResolution.width + "x" + Screen.currentResolution.height );
				Resolution res = Screen.currentResolution;
				Screen.SetResolution( res.width, Screen.currentResolution.height, _bEnabled );
			}
			#endif //~UNITY_WEBPLAYER
		}
	}

	public bool IsFullscreenEnabled()
	{
		return Screen.fullScreen;
	}

	private bool HandleOverheadButtonReleased( Selectable _Button )
	{
		CIsoPositionSyncer positionSyncer = _Button.GetComponent<CIsoPositionSyncer>();
		if ( positionSyncer == null ) {
			Transform parentTrans = _Button.GetComponent<Transform>().parent;
			if ( parentTrans != null ) {
				positionSyncer = parentTrans.GetComponent<CIsoPositionSyncer>();
			}
		}

		if ( positionSyncer != null && positionSyncer.SyncToVisual != null ) {
			COverheadElement overhead = _Button.GetComponentInParent<COverheadElement>();
			positionSyncer.SyncToVisual.OnOverheadButtonPressed( overhead.ElementId, _Button );
			return true;
		}
		
		return false;
	}
	
	private bool HandleClaimIconReleased( CGuiButton _Button )
	{		
		CClaimIcon2 claimIcon = _Button.GetComponent<CClaimIcon2>();
		if ( claimIcon != null ) {
			claimIcon.Claim( false );
			return true;
		}
		
		return false;
	}

	private void OnScroll()
	{
	}

	private void OnSelection( CEntityStationary _Stationary )
	{
	}
	
	private void OnResolutionChanged()
	{		
		float baseMinOrthoSize = CStaticDataManager.Instance.GetInt( "MinOrthoSize" );
		float baseMaxOrthoSize = CStaticDataManager.Instance.GetInt( "MaxOrthoSize" );
		float currentOrthoSize = CCamera2DSmooth.Instance.OrthoSizeTargetValue;

		  baseMaxOrthoSize = baseMaxOrthoSize * CGuiManager.Instance.TargetGuiScalingFactor.x;
		currentOrthoSize = currentOrthoSize * CGuiManager.Instance.TargetGuiScalingFactor.x;
		
		CCamera2DSmooth.Instance.SetManualOrthoSize( baseMinOrthoSize, baseMaxOrthoSize );
		CCamera2DSmooth.Instance.OrthoSizeTargetValue = currentOrthoSize;
	}
	
	private void CheckGuiElements()
	{
		m_bMouseOverGui = false;

		if ( CSelectionManager.IsPointerOverGameObject() ) {
			m_bMouseOverGui = true;
		}
	}

	public void ShowTradeRCToVCDialog()
	{
		CLogicParams param = new CLogicParams();
		param.m_Identifier = "TradeRCToVC";
		CTradeRCToVCDialog dialog = CLogicManager.Instance.AddLogicExclusive<CTradeRCToVCDialog>( param );
	}
		
	internal void OnLevelUp( int _Level )
	{
		UpdateNewShopUnlocksAvailableFlag();

		if ( CStaticDataManager.Instance.GetHorseParamManager() != null ) {
			CStaticDataManager.Instance.GetHorseParamManager().ForceNewHorseShop = true;
		}
	}
	
	internal void OnFriendshipLevelUp( int _Level )
	{
		m_TBFPLevel.text = _Level.ToString();
	}
		
	public void UpdateNewShopUnlocksAvailableFlag()
	{
		bool anyCategoryHasUnlocks = false;
		List<string> shopCategories = CSingleton<CShopDataCache>.GetInstance().FetchAllShopCategoryIdsWithPrefix( CCombinedGuiBuildingShopComponent.CategoriesPrefix );
		foreach ( string category in shopCategories ) {
			if ( CSingleton<CShopDataCache>.GetInstance().HasCategoryNewUnlocks( category ) ) {
				anyCategoryHasUnlocks = true;
				break;
			}
		}
		
		RectTransform newIconSourceTrans = CUnityUtils.FindScript<RectTransform>( m_btnShop.gameObject, "Icon_NEW", true );
		newIconSourceTrans.gameObject.SetActive( anyCategoryHasUnlocks );
	}

	private void ClearNewShopUnlocksAvailableFlag()
	{
		RectTransform newIconSourceTrans = CUnityUtils.FindScript<RectTransform>( m_btnShop.gameObject, "Icon_NEW", true );
		newIconSourceTrans.gameObject.SetActive( false );
	}

	public void SetLevelFPBarVisible( bool _visible )
	{
		m_bVisitBarEnabled = _visible;
		m_ProgressBarFP.GetRootElement().gameObject.SetActive( m_bVisitBarEnabled && m_bVisitModeEnabled );

        if(CForeignHarborGUI.currentInstance != null)
            CForeignHarborGUI.currentInstance.SetVisible( m_bVisitBarEnabled && m_bVisitModeEnabled);
	}
	
	public void ShowNumHelpActions( int _curNumHelpActions, int _maxNumHelpActions )
	{
	}

	public void SyncResourceTextFields( bool _immediately )
	{
		if ( !_immediately && HasRunningAdjustResourceTweeners() ) return;
		
		foreach ( KeyValuePair<CRTypes.EResourceType,ITweenedGuiValue> value in m_TweenedResourceValues ) {
			int amount = CPlayerManager.Instance.GetResourceAmount( value.Key );
			value.Value.AdjustValue( amount, false, false );
		}
		
		for ( int i = 0; i < ClaimIcons.Count; ++i ) {
			CClaimIcon2 icon = ClaimIcons[i];
			icon.MarkForRemoval();
		}
	}

	public void SyncResourceTextFields()
	{
		SyncResourceTextFields( false );
	}

	public RectTransform GetResourceGuiElement( CRTypes.EResourceType _type )
	{
		if ( m_TweenedResourceValues.ContainsKey( _type ) ) {
			return m_TweenedResourceValues[ _type ].GetRootElement();
		}
		return null;
	}
	
	public void AdjustResourceAmount( CRTypes.EResourceType _Type, int aValue )
	{
		if ( !m_TweenedResourceValues.ContainsKey( _Type ) ) {
			CDralaviaDebug.LogWarning( "We have no gui element for resource " + _Type );
			return;
		}

		m_TweenedResourceValues[ _Type ].AdjustValue( aValue, true );
	}
	
	private void OnAdjustResourcesTweenComplete( ITweenedGuiValue _guiValue )
	{
		if ( ClaimIcons.Count == 0 && !HasRunningAdjustResourceTweeners() ) {
			SyncResourceTextFields();
		}
	}
	
	private bool HasRunningAdjustResourceTweeners()
	{
		foreach ( ITweenedGuiValue value in m_TweenedResourceValues.Values ) {
			if ( value.IsTweening() ) { return true; }
		}
		return false;
	}

	private void InitSettingsButtons()
	{
	}
		
	public CBuildingHUDSlots AddBuildingHUDSlots( CBuildingHUDSlotsParam _param )
	{
		if ( m_BuildingHUDSlots.ContainsKey( _param.m_DestinationBuilding.uid ) ) {
			RemoveBuildingHUDSlots( _param.m_DestinationBuilding );
		}
	
		CBuildingHUDSlots instance = CLogicManager.Instance.AddLogic<CBuildingHUDSlots>( _param );
		m_BuildingHUDSlots[ _param.m_DestinationBuilding.uid ] = instance;
		return instance;
	}
	
	public void RemoveBuildingHUDSlots( CEntityStationaryWithSlots _building )
	{
		if ( m_BuildingHUDSlots.ContainsKey( _building.uid ) ) {
			m_BuildingHUDSlots[ _building.uid ].RemoveSelf();
			m_BuildingHUDSlots.Remove( _building.uid );
		}
	}
	
	public void RemoveAllBuildingHUDSlots()
	{
		foreach ( CBuildingHUDSlots slots in m_BuildingHUDSlots.Values ) {
			slots.RemoveSelf();
		}
		m_BuildingHUDSlots = new Dictionary<int, CBuildingHUDSlots>();
	}
	
	public CInsceneTimeProgress CreateOverheadTimeProgress( string _PrefabName, ISyncTarget _SyncVisual )
	{
		CInsceneTimeProgress clone = CGuiFactory._CreateOverheadElement<CInsceneTimeProgress>( _PrefabName, _SyncVisual );
		AddOverheadElement( clone );
		return clone;
	}

	public COverheadElement CreateOverheadElement( string _ElementPrefab, ISyncTarget _SyncVisual, string _ElementId )
	{
		COverheadElement clone = CGuiFactory._CreateOverheadElement<COverheadElement>( _ElementPrefab, _SyncVisual );
		clone.ElementId = _ElementId;
		AddOverheadElement( clone );
		return clone;
	}

    internal CClaimIcon2 CreateClaimIcon( CResourceItemData itemData, Vector3 _SyncPos, CEntity _Owner )
	{
        CClaimIcon2 clone = CGuiFactory._CreateClaimIcon( itemData, _Owner );
        CIsoPositionSyncer posSyncer = clone.GetComponent<CIsoPositionSyncer>();
		posSyncer.SyncToPosition = _SyncPos;
		posSyncer.SyncEnabled = true;
		posSyncer.Sync();

		AddOverheadElement( clone );
		clone.PlayJumpAnim();
		AddClaimIcon( clone );

		return clone;
	}
	
	internal void AddOverheadElement( COverheadElement _Element )
	{
		_Element.OnAddToGui( GuiScreens[0] );
		_Element.transform.SetParent( m_OverheadUiIso, false );
	}

	internal void SetOverheadElementsVisible( bool p )
	{
		if ( m_OverheadUiIso != null ) {
			m_OverheadUiIso.gameObject.SetActive( p );
		}
	}

	internal void SetVisitModeEnabled( bool _bEnabled )
	{
		CGuiFriendList.Instance.Hide();
		m_panelBottomRoot_Left.gameObject.SetActive( !_bEnabled );
		m_bVisitModeEnabled = _bEnabled;
		SetLevelFPBarVisible( m_bVisitBarEnabled );

		CForeignHarborGUI foreignHarborGUI = CLogicManager.Instance.GetLogic<CForeignHarborGUI>();
		foreignHarborGUI.SetVisible( _bEnabled );

        bool showAchievementButton = !CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideAchievement");
        m_btnAchievements.gameObject.SetActive(showAchievementButton && !_bEnabled);
	}
	
	private Transform GetFilterRoot( int _FilterRootId )
	{
		if ( m_FilterRoots[_FilterRootId] == null ) {
			m_FilterRoots[_FilterRootId] = FindTransform( m_FilterRootNames[_FilterRootId] );
		}
		return m_FilterRoots[_FilterRootId];
	}

	internal void ApplyGuiFilter( CMainGUI.EGuiFilter _GuiFilter )
	{
		for ( int i=0; i<(int)EGuiFilter.NUM_VALUES; i++ ) {
			Transform root = GetFilterRoot(i);
			if ( root != null && ((int)_GuiFilter & (1<<i) ) != 0 ) {
				root.gameObject.SetActive( true );
			}
			else {
				root.gameObject.SetActive( false );
			}
		}
	}		
			
	internal void UpdateFadeComponents( float _Fade )
	{
		foreach ( CUGuiFadeHelper helper in CUGuiFadeHelper.FadeHelpers ) {
			helper.Alpha3 = _Fade;
		}
	}

    public void OnAchievementDone(CAchievement _ach)
    {
        CMessageHUDObject message = new CMessageHUDObject();
        message.Style = MessageHUDStyle.MessageBox;
        message.Type = MessageHUDType.QUEUED;
        message.DisplayTime = 5f;

        String AchieveTitle = CDralaviaLocaManager.GetInstance().Get(_ach.TitleLocaId);

        message.Message = CDralaviaLocaManager.GetInstance().Get(45, AchieveTitle);
        CMessageHUD.Instance.DisplayMessage( message );

    }
}
