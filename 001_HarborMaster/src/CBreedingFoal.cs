/*
 * Presents the single foal picked on the chance screen, lets the player name it, and then either
 * keeps it by dropping it into the breed house or sells it for resources. OnParams builds a
 * temporary horse entity from breed list entry 0, along with a disabled visual copy that
 * InitGuiObjects places under the pos_horse marker. OnStart then wires up the name input and seeds
 * it with a random name. OnUpdate caps the name at 13 characters and moves OPENING to OPEN once
 * the panel animation stops, at which point the info panel animator takes over. OnEnd removes the
 * entity from the entity list unless the OK path has already spawned it and cleared m_Foal, and it
 * destroys the visual copy in every case.
 */
using UnityEngine;
using UnityEngine.UI;


using HarborMaster.KPI;

public class CBreedingFoal : CGuiLogicBaseScreenSpaceCamera
{
	public enum eASSIGN_STATE
	{
		STATE_CLOSED,
		STATE_OPENING,
		STATE_OPEN,
		STATE_CLOSING
	};

	
	private Canvas m_Canvas;
	private eASSIGN_STATE m_eState = eASSIGN_STATE.STATE_CLOSED;
	private string m_szCurAnim = string.Empty;

	private RectTransform m_Pannel;
	private Animation m_PannelAnimation;

	private GameObject m_InfoFoal;
	/// <summary>
	/// Kept disabled until STATE_OPEN so that it does not run alongside the panel start animation.
	/// </summary>
	private Animator m_InfoFoalAnimator;

	private Text m_textHorseName;
	/// <summary>
	/// True while keyboard name input has been requested; while it is set, btn_close is ignored and
	/// btn_DisableInput is shown.
	/// </summary>
	private bool m_bHorseNameInputEnabled = false;
	private Button m_Btn_DisableInput;

	private CGuiTextInput m_textHoseNameInput;

	/// <summary>
	/// Receives the object filled in by CBreedingChance, which holds one foal and the chosen level.
	/// </summary>
	private CBreedingChanceParams m_Params = new CBreedingChanceParams();

	/// <summary>
	/// Tracks which of the OnIn / OnOut triggers btn_InOut fires next; it starts as true, so the
	/// first press fires OnIn.
	/// </summary>
	private bool m_bIsOut = true;
	
	private CGuiHorseInfoElement m_HorseInfos = new CGuiHorseInfoElement();

	/// <summary>
	/// Set to null once OK hands the foal to the breed house, so that OnEnd no longer removes it.
	/// </summary>
	private CEntityHorse m_Foal = null;
	/// <summary>
	/// Disabled instance of the foal's visual, shown in the GUI and destroyed in OnEnd.
	/// </summary>
	private CVisualCharacter m_FoalVisTemp;

	/// <summary>
	/// Indexed like m_ChoosedLevel: only the entry equal to that level is shown.
	/// </summary>
	private GameObject[] m_Stars = new GameObject[3];
	private GameObject[] m_Rays = new GameObject[3];

	private Image m_NameFemale;
	private Image m_NameMale;
	private Image m_LeisteFemale;
	private Image m_LeisteMale;

	/// <summary>
	/// Both ring images are switched to image number m_ChoosedLevel.
	/// </summary>
	private CUGuiImageSwitcher[] m_Rings = new CUGuiImageSwitcher[2];

	/// <summary>
	/// Characters stripped from both ends of the entered name.
	/// </summary>
	private char[] trimChars = new char[] {'|', ' ', '\r', '\n', '\t'}; 
	
	/// <summary>
	/// Saved when SELL is pressed, so the callback pays out the same resources the dialog showed.
	/// </summary>
	private CanSellHorseResultInfo m_canSellResultInfo;

	//---------------------------------------------------------------------------------------------------------//
	public CBreedingFoal () 
	{
		Scene = "BreedingFoal";
		IsPopup = true;
	}
	//---------------------------------------------------------------------------------------------------------//	
	public  override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);

		m_Params = _Params as CBreedingChanceParams;
		// Needs at least one breed list entry; only entry 0 is used.
		if( m_Params.m_BreedList.Count < 1)
		{
			throw new GameConfigException("Breeding Foal result is NULL");
		}

		CEntityDescriptionCharacter desc = CDescriptionRegistry.Instance.GetHorseDescriptionByType (m_Params.m_BreedList[0].mdlType);

		if( desc == null)
		{
			throw new GameConfigException("Cant fetch Character description for Breeded horse: " + m_Params.m_BreedList[0].mdlType);
		}

		m_Foal = CEntityFactory.Instance.CreateCharacterTemporary( desc, null ) as CEntityHorse;

		// Properties go in first, then the outfit, and only then is the visual copied, so the copy
		// shows this outfit.
		m_Foal.InitProperties( m_Params.m_BreedList[0].property );
		
		m_Foal.SetOutfit (m_Params.m_BreedList[0].outfit);
		m_Foal.VisualCharacter.name = "Foal";


		m_Foal.ReageTo (0);


		// Takes a disabled copy of the visual and applies the breeding drag settings to it;
		// InitGuiObjects positions this copy.
		m_FoalVisTemp = m_Foal.VisualCharacter.InstantiateDisabled();
		m_FoalVisTemp.ApplyGuiEventBreedingDragSettings();
	}
	//---------------------------------------------------------------------------------------------------------//
	void DoDestroy()
	{
		if( m_Params.m_ParentLogic != null)
		{
			CDralaviaDebug.LogError("Destroy WithParent");
			CLogicManager.Instance.RemoveLogicAfter(m_Params.m_ParentLogic);
			CLogicManager.Instance.RemoveLogic(m_Params.m_ParentLogic);
		}
		else 
		{
			CDralaviaDebug.LogError("Destroy only Me");
			CLogicManager.Instance.RemoveLogic(this);
		}
	}
	//---------------------------------------------------------------------------------------------------------//	
	public override void OnStart ()
	{
		CInputManager.Instance.EnableZoom = false;
		
		// Get Canvas //
		m_Canvas = GuiScreens[0].gameObject.GetComponent<Canvas>();
		
		CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_BREEDING_HORSES);
		
		// Init Gui //
		InitGuiObjects();
		ChangeState(eASSIGN_STATE.STATE_OPENING);
		
		// The parent, when present, is cast to CBreeding and its GUI is hidden while the foal is
		// shown.
		if( m_Params.m_ParentLogic != null)
		{
			(m_Params.m_ParentLogic as CBreeding).HideGui();
		}

		CAudioManager.Instance.Play ("sfx_horse_breed_3");

		GameObject inputName = FindTransform ("btn_InputName", true).gameObject;
		// Replaces the text found in InitGuiObjects with the one under btn_InputName, so the input
		// and the later reads use this object.
		m_textHorseName = CUnityUtils.FindScript<Text> (inputName, "txt_HORSENAME", true);

		CGuiTextInputForm input = new CGuiTextInputForm( m_textHorseName );
		m_textHoseNameInput = new CGuiTextInput( input, false );
		// The suggested name depends on the foal's level and its female flag.
		m_textHoseNameInput.SetInputText( m_textHorseName, CStaticDataManager.Instance.GetHorseNameTable().GetRandomHorseName (m_Foal.Level, m_Foal.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE)));

		base.OnStart ();
	}
	//---------------------------------------------------------------------------------------------------------//	
	public override void OnEnd ()
	{
		if( m_Foal != null )
		{
			CEntityManager.Instance.RemoveFromEntityList(m_Foal);
		}
		


		m_Foal = null;

		if( m_FoalVisTemp != null)
		{
			GameObject.DestroyImmediate(m_FoalVisTemp.gameObject);
		}

		m_FoalVisTemp = null;

		CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);
		
		
		CInputManager.Instance.EnableZoom = true;

		// Trims the name and hides btn_DisableInput on the way out.
		SetHorseNameTextInputEnabled(false);
		
		// End //
		base.OnEnd ();
	}
	//---------------------------------------------------------------------------------------------------------//	
	private void InitGuiObjects()
	{
		m_Pannel = FindTransform("Panel", true);
		m_PannelAnimation = m_Pannel.GetComponent<Animation>();

		m_InfoFoal = FindTransform("info_Foal", true).gameObject;
		m_InfoFoalAnimator = m_InfoFoal.GetComponent<Animator>();
		m_InfoFoalAnimator.enabled = false;

		// Animator triggers are cleared while the animator is disabled, so nothing stale fires
		// when STATE_OPEN enables it.
		m_InfoFoalAnimator.ResetTrigger("OnOut");
		m_InfoFoalAnimator.ResetTrigger("OnIn");
		
		m_bIsOut = true;

		m_HorseInfos.InitializeData (this, "Data", true);
		m_HorseInfos.InitializeName (FindElement<Text>("txt_HORSENAME", true));
		// Fills the info panel from the temporary foal entity.
		m_HorseInfos.DoDrop (m_Foal);

		m_textHorseName = FindElement <Text>("txt_HORSENAME", true);


		// set name emblem
		
		m_NameFemale = FindElement <Image>("Name_female", true);
		m_NameFemale.gameObject.SetActive(false);
		
		m_NameMale = FindElement <Image>("Name_male", true);
		m_NameMale.gameObject.SetActive(false);
		
		// set name leiste
		
		m_LeisteFemale = FindElement <Image>("Leiste_female", true);
		m_LeisteFemale.gameObject.SetActive(false);
		
		m_LeisteMale = FindElement <Image>("Leiste_male", true);
		m_LeisteMale.gameObject.SetActive(false);
		
		
		// Exactly one name emblem and one bar are shown: the female ones when IS_FEMALE is set,
		// otherwise the male ones.
		if( m_Foal.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE))
		{
			m_NameFemale.gameObject.SetActive(true);
		}
		else 
		{
			m_NameMale.gameObject.SetActive(true);
		}
		
		
		if( m_Foal.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE))
		{
			m_LeisteFemale.gameObject.SetActive(true);
		}
		else 
		{
			m_LeisteMale.gameObject.SetActive(true);
		}

		m_Btn_DisableInput = FindElement <Button>("btn_DisableInput", true);
		m_Btn_DisableInput.gameObject.SetActive(false);

		m_Stars[0] = FindTransform("Bronze", true).gameObject;
		m_Stars[1] = FindTransform("Silber", true).gameObject;
		m_Stars[2] = FindTransform("Gold", true).gameObject;

		m_Rays[0] = FindTransform("Bronze_Rays", true).gameObject;
		m_Rays[1] = FindTransform("Silber_Rays", true).gameObject;
		m_Rays[2] = FindTransform("Gold_Rays", true).gameObject;

		m_Rings[0] = FindElement<Image> ("CrownRight", true).GetComponent<CUGuiImageSwitcher>();
		m_Rings[1] = FindElement<Image> ("CrownLeft", true).GetComponent<CUGuiImageSwitcher>();


		for (int i=0; i< m_Stars.Length; ++i) 
		{
			// For example, with m_ChoosedLevel 1 only m_Stars[1] (Silber) and, below, m_Rays[1]
			// are active.
			m_Stars[i].SetActive (i == m_Params.m_ChoosedLevel);
		}

		for (int i=0; i< m_Rays.Length; ++i) 
		{
			m_Rays[i].SetActive (i == m_Params.m_ChoosedLevel);
		}

		for (int i=0; i< m_Rings.Length; ++i) 
		{
			m_Rings[i].SwitchImage (m_Params.m_ChoosedLevel);
		}


		Image imgHorsePos = FindElement<Image> ("pos_horse", true);
		// The marker image is hidden; only its transform is used as the anchor for the foal
		// visual.
		imgHorsePos.enabled = false;
		
		// set position
		m_FoalVisTemp.transform.parent = imgHorsePos.transform;
		m_FoalVisTemp.transform.localPosition = Vector3.zero;
		m_FoalVisTemp.transform.localScale = new Vector3(65.0F, 65.0F, 65.0f);
		m_FoalVisTemp.transform.rotation = Quaternion.identity;
		// Quaternion.EulerAngles takes radians, so this Y value is a turn in radians applied as
		// the local rotation.
		m_FoalVisTemp.transform.localRotation = Quaternion.EulerAngles(new Vector3(0.0f, -2.355f, 0.0f));
	}
	//---------------------------------------------------------------------------------------------------------//	
	public void Show()
	{
		ChangeState(eASSIGN_STATE.STATE_OPENING);
	}
	//---------------------------------------------------------------------------------------------------------//	
	private void ChangeState(eASSIGN_STATE _state)
	{
		// Re-entering the current state is ignored, so Show does not restart the start animation
		// while opening.
		if (m_eState == _state) 
		{
			return;
		}
		
		switch (_state)
		{
		case eASSIGN_STATE.STATE_CLOSING:
			break;
			
		case eASSIGN_STATE.STATE_CLOSED:
			break;
			
		case eASSIGN_STATE.STATE_OPENING:
			m_szCurAnim = "BreedingFoal_Start";
            m_PannelAnimation.Play(m_szCurAnim);
			break;
			
		case eASSIGN_STATE.STATE_OPEN:
			// Hands animation control from the panel's start animation to the info panel animator.
			m_PannelAnimation.enabled = false;
			m_InfoFoalAnimator.enabled = true;
			break;
		}
		
		m_eState = _state;
	}
	//---------------------------------------------------------------------------------------------------------//	

	public override void OnUpdate ()
	{
		base.OnUpdate ();

		// Input
		m_textHoseNameInput.Update ();

		// A name longer than 13 characters is cut back; for example, 15 typed characters keep only
		// the first 13.
		if (m_textHorseName.text.Length > 13) 
		{
			m_textHoseNameInput.SetInputText( m_textHorseName, m_textHorseName.text.Substring( 0, 13));
		}

		string szHorseName = m_textHorseName.text.Trim(trimChars);
	
		switch (m_eState)
		{
		case eASSIGN_STATE.STATE_CLOSING:
			ChangeState(eASSIGN_STATE.STATE_CLOSED);
			DoDestroy();
			break;
		case eASSIGN_STATE.STATE_OPENING:
			// Opening finishes when the start animation stops; the state then becomes open.
			if( !m_PannelAnimation.IsPlaying(m_szCurAnim))
			{
				ChangeState(eASSIGN_STATE.STATE_OPEN);
			}
			break;
		case eASSIGN_STATE.STATE_CLOSED:
			break;
		case eASSIGN_STATE.STATE_OPEN:
			break;
		}

	}

	
	//---------------------------------------------------------------------------------------------------------//	
	public void SetHorseNameTextInputEnabled(bool _bEnabled)
	{
		m_bHorseNameInputEnabled = _bEnabled;
		// The disable button is visible exactly while input is enabled.
		m_Btn_DisableInput.gameObject.SetActive(m_bHorseNameInputEnabled);

		if( _bEnabled)
		{
			string toSet = m_textHorseName.text.Trim(trimChars);
			
			CKeyboardInputLogicParams Params = new CKeyboardInputLogicParams();
			Params.KeyboardType = KeyboardType.Alphabetic;
			// The keyboard logic reports back through OnKeyboardClosed; the info text comes from
			// loca entry 5001.
			Params.ResultCallback += OnKeyboardClosed;
			Params.InfoText = CDralaviaLocaManager.GetInstance().Get(5001);
			
			CLogicManager.Instance.AddLogic<CKeyboardInputLogic>( Params );
		}
		else
		{
			// Disabling always trims the current name in place.
			m_textHorseName.text = m_textHorseName.text.Trim(trimChars);
			return;
		}
	}
	//---------------------------------------------------------------------------------------------------------//	
	public void OnKeyboardClosed(CKeyboardInputLogicResult Result)
	{
		// A cancelled keyboard keeps the previous name.
		if (Result.OkPressed) 
		{
			m_textHorseName.text = Result.Text;
		} 
	}
	
	
	//---------------------------------------------------------------------------------------------------------//	
	public override void OnUGuiButtonReleased (Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);

		HandleButtonInput (_Button, _EventIdentifier);
		
	}
	//---------------------------------------------------------------------------------------------------------//	
	
	// Button Input //
	private void HandleButtonInput(Selectable _Button, string _EventIdentifier)
	{
		
		// Closing is blocked while name input is enabled.
		if (_EventIdentifier == "btn_close" && m_bHorseNameInputEnabled == false) 
		{
			ChangeState(eASSIGN_STATE.STATE_CLOSING);
		}
		else if (_EventIdentifier == "btn_InOut")
		{
			SetHorseNameTextInputEnabled(false);
			// Each press fires one trigger and resets the other, so only one trigger is ever
			// pending.
			if( m_bIsOut)
			{
				m_InfoFoalAnimator.ResetTrigger("OnOut");
				m_InfoFoalAnimator.SetTrigger("OnIn");
				m_bIsOut = false;
			}
			else 
			{
				m_InfoFoalAnimator.SetTrigger("OnOut");
				m_InfoFoalAnimator.ResetTrigger("OnIn");
				m_bIsOut = true;
			}
		}
		else if( _EventIdentifier == "btnOK")
		{
			// The name is trimmed before the empty check, so a name of only spaces becomes "" and
			// raises the invalid-name error while the screen stays open.
			SetHorseNameTextInputEnabled(false);
			CAudioManager.Instance.Play ("sfx_horse_name");
			if( string.IsNullOrEmpty ( m_textHorseName.text ) )
				CQuickLinkHandler.Instance.ProcessIngameError( new CIngameError( EIngameError.INVALID_NAME ) );
			else
			{
				m_Foal.SetName (m_textHorseName.text);
				
				// Makes the temporary foal a spawned character and drops it into the breed house;
				// m_Foal is then cleared so OnEnd leaves it in place.
				CEntityFactory.Instance.SpawnTemporaryCharacter(m_Foal);
				
				m_Foal.ProcessBreedhouseDrop (m_Params.m_BreedHouse);
				
				m_Foal = null;
				
				ChangeState (eASSIGN_STATE.STATE_CLOSING);
			}
		} 
		else if (_EventIdentifier == "btnSELL") 
		{
			SetHorseNameTextInputEnabled(false);
			// While this quest trigger is set, selling is refused with a three-second error
			// message (loca 40105).
			if( CQuestTriggers.Instance.CheckTriggered("ShowGUI\\DisableHorseSell") )
			{
				CMessageHUDObject msgObj = new CMessageHUDObject();
					msgObj.Style = MessageHUDStyle.MessageBoxError;
					msgObj.Type = MessageHUDType.INSTANT;
					msgObj.DisplayTime = 3.0f;
					msgObj.Message = CDralaviaLocaManager.GetInstance().Get(40105);	
				
				CMessageHUD.Instance.DisplayMessage(msgObj);
			}
			else if (m_eState == eASSIGN_STATE.STATE_OPEN && m_Foal != null) 
			{
				m_canSellResultInfo = m_Foal.CanSell();
				// Results other than CAN_SELL do nothing here.
				if( m_canSellResultInfo.result == CanSellHorseResultInfo.Result.CAN_SELL)
				{
					CDialogHelper.ShowSellDialog(m_canSellResultInfo.gainedResources, OnSellRequestDialogResult);
					CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.BUYSELL_BREEDING_HORSE);
				}

			}
		} 
		else if( _EventIdentifier == "btn_InputName" && !m_bHorseNameInputEnabled)
		{
			m_textHoseNameInput.ChangeInputObject( m_textHorseName );
		}
		else if( _EventIdentifier == "btn_DisableInput" && m_bHorseNameInputEnabled)
		{
			SetHorseNameTextInputEnabled(false);
		}
	}



	// Sell Callback //
	private void OnSellRequestDialogResult(CDialogResult _result)
	{
		// The GUI mode is restored for both outcomes; only a confirmed sale pays out and closes
		// the screen.
		CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_BREEDING_HORSES);
		
		if( _result.m_bOk )
		{
			CPlayerManager.Instance.GainResources( m_canSellResultInfo.gainedResources, new CResourceKPI( EKPIReason.REASON_BREEDING, -1, -1 ) );
			ChangeState (eASSIGN_STATE.STATE_CLOSING);
		}
	}
	//---------------------------------------------------------------------------------------------------------//	

}
