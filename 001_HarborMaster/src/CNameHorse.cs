/*
 * Runs a popup where the player names a horse. OnParams takes the CNameHorseParams and clones the
 * horse's visual. OnStart finds the UI, fills in a random name and starts the opening animation.
 * OnUpdate limits the name and drives the state machine each frame. Button events lead to an error
 * dialog, the buy chain or a direct close. Closing always takes two steps: a button or the buy
 * callback sets STATE_CLOSING, and the next OnUpdate moves to STATE_CLOSED, removes this logic and
 * passes m_BuyForwardResult to the parent horse shop, if there is one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CRDataModel;

public class CNameHorse : CGuiLogicBaseScreenSpaceCamera
{
	// CLogic State
	//============================================================
	public enum eASSIGN_STATE
	{
		STATE_CLOSED = 0,
		STATE_OPENING,
		STATE_OPEN,
		STATE_CLOSING,
	}
	
	// Members
	//============================================================
	private Canvas	 	m_Canvas = null;
	/// <summary>
	/// Only ChangeState writes this. It starts CLOSED so that ChangeState's same-state check does
	/// not skip the OPENING change made in OnStart.
	/// </summary>
	private eASSIGN_STATE 		m_eState 		= eASSIGN_STATE.STATE_CLOSED;
	
	private string		m_szCurAnim	 	= System.String.Empty;
	
	private CNameHorseParams m_Params = new CNameHorseParams();
	
	private RectTransform			m_Pannel = null;
	private Animation				m_PannelAnimation = null;

	/// <summary>
	/// Tracks which trigger btn_InOut fires next: while true, the next press fires OnIn and sets
	/// this to false.
	/// </summary>
	private bool						m_bIsOut			= true;
	private	GameObject					m_InfoFoal		= null;
	private Animator					m_InfoFoalAnimator = null;
	private CGuiHorseInfoElement		m_HorseInfos = new CGuiHorseInfoElement();

	
	// inputting the name
	private Text m_textHorseName = null;
	
	private bool m_bHorseNameInputEnabled = false;
	private Button m_Btn_DisableInput = null;
	private Selectable m_Btn_Ok = null;
		
	// gender specific images
	private Image m_NameFemale = null;
	private Image m_NameMale = null;
	private Image m_LeisteFemale = null;
	private Image m_LeisteMale = null;
	
	// text input
	private CGuiTextInput m_textHoseNameInput = null;
	
	// pos for foal
	private CVisualCharacter m_HorseVisTmp = null;
	
	/// <summary>
	/// DoDestroy hands this to the parent shop. BuyChainResultCallback sets it, and so does the
	/// btn_close branch that is reached while name input is enabled.
	/// </summary>
	private CDialogResult m_BuyForwardResult;

	/// <summary>
	/// Characters stripped from both ends of the name before it is checked or stored; a name made
	/// only of these, such as " | ", trims to empty.
	/// </summary>
	private readonly char[] trimChars = new char[] { '|', ' ', '\r', '\n', '\t' };
	
	// Construction
	//============================================================
	public CNameHorse()
		: base()
	{
		Scene = "NameHorse";
		IsPopup = true;
	}
	
	// Methods
	//============================================================
	public override void OnParams (CLogicParams _Params)
	{
		base.OnParams (_Params);
		
		// A params object of another type makes m_Params null, so the check below then throws
		// NullReferenceException rather than GameConfigException.
		m_Params = _Params as CNameHorseParams;
		
		if (m_Params.objHorse == null) {
			throw new GameConfigException ("Naming horse has no Horse given.");
		}
			
		// Instantiate the visual character
		m_HorseVisTmp = m_Params.objHorse.VisualCharacter.InstantiateDisabled ();
		m_HorseVisTmp.ApplyGuiEventBreedingDragSettings ();
	}
	
	/// <summary>
	/// Called from OnUpdate right after the switch to CLOSED. It removes this logic and, when a
	/// parent shop was given, reports the stored result to it.
	/// </summary>
	private void DoDestroy()
	{
		CDralaviaDebug.LogError("REMOVING NAME");
		CLogicManager.Instance.RemoveLogic(this);
		if (m_Params.parentHorseShop != null) {
			m_Params.parentHorseShop.FinishedNameInput(m_BuyForwardResult);
		}
	}
	
	public override void OnStart ()
	{
		CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.HORSE_SHOP);
		CInputManager.Instance.EnableZoom = false;
		CInputManager.Instance.EnableScrolling = false;
		m_Canvas = GuiScreens[0].gameObject.GetComponent<Canvas>();
		// InitGuiObjects relies on OnParams having run, because it parents m_HorseVisTmp and reads
		// m_Params.objHorse.
		InitGuiObjects();
		
		ChangeState(eASSIGN_STATE.STATE_OPENING);
		m_Btn_Ok = CUnityUtils.FindScript<Selectable> (GuiScreens[0].gameObject, "btnOK");
		
		// InitGuiObjects hid all four gender images, so after these two checks exactly one image
		// of each female/male pair is active.
		if (m_Params.objHorse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE))
			m_NameFemale.gameObject.SetActive(true);
		else
			m_NameMale.gameObject.SetActive(true);
		
		if (m_Params.objHorse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE))
			m_LeisteFemale.gameObject.SetActive(true);
		else
			m_LeisteMale.gameObject.SetActive(true);
		
		base.OnStart();
	}
	
	public override void OnEnd ()
	{
		// Destroys the visual cloned in OnParams so it does not outlive the popup.
		if (m_HorseVisTmp != null)
			GameObject.DestroyImmediate (m_HorseVisTmp.gameObject);
		m_HorseVisTmp = null;
		
		CInputManager.Instance.EnableZoom = true;
		// Disabling input also hides the disable-input button and trims the stored name.
		SetHorseNameTextInputEnabled(false);
		
		base.OnEnd ();
	}
	
	private void InitGuiObjects()
	{
		// Find root panel
		m_Pannel  = FindTransform ("Panel", true);
		m_PannelAnimation = m_Pannel.GetComponent<Animation>();
		m_InfoFoal = FindTransform("info_Foal", true).gameObject;
		m_InfoFoalAnimator = m_InfoFoal.GetComponent<Animator>();
		// The animator stays off until ChangeState reaches STATE_OPEN, and both triggers are
		// cleared so that no stale trigger fires when it starts.
		m_InfoFoalAnimator.enabled = false;
		m_InfoFoalAnimator.ResetTrigger("OnOut");
		m_InfoFoalAnimator.ResetTrigger("OnIn");
		m_bIsOut = true;


		m_HorseInfos.InitializeData(this, "Data", true);
		m_HorseInfos.InitializeName(FindElement<Text>("txt_HORSENAME", true));
		m_HorseInfos.DoDrop(m_Params.objHorse);

		var btn_InputName = FindTransform("btn_InputName", true).gameObject;
		m_textHorseName = CUnityUtils.FindScript<Text>(btn_InputName, "txt_HORSENAME", true);
		
		var TextInputForm		= new CGuiTextInputForm(m_textHorseName);
		m_textHoseNameInput		= new CGuiTextInput(TextInputForm, false);
		// Generate and apply random name

		m_textHoseNameInput.SetInputText (m_textHorseName, CStaticDataManager.Instance.GetHorseNameTable().GetRandomHorseName( m_Params.objHorse.GetHorseLevel(), m_Params.objHorse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE)));
		
		m_Btn_DisableInput = FindElement<Button> ("btn_DisableInput", true);
		m_Btn_DisableInput.gameObject.SetActive(false);
		
		Image kImage = FindElement<Image>("pos_horse", true);
		kImage.enabled = false;
		// The hidden pos_horse image only supplies a position: the visual sits at its origin,
		// scaled by 65 on each axis.
		m_HorseVisTmp.transform.parent = kImage.transform;
		m_HorseVisTmp.transform.localPosition = Vector3.zero;
		m_HorseVisTmp.transform.localScale = new Vector3(65f, 65f, 65f);
		
		m_HorseVisTmp.transform.rotation = Quaternion.identity;
		m_HorseVisTmp.transform.localRotation =  Quaternion.EulerAngles(new Vector3(0,-2.355f,0));

		m_NameFemale = FindElement<Image>("Name_female", true);
		m_NameFemale.gameObject.SetActive(false);

		m_NameMale = FindElement<Image>("Name_male", true);
		m_NameMale.gameObject.SetActive(false);

		m_LeisteFemale = FindElement<Image>("Leiste_female", true);
		m_LeisteFemale.gameObject.SetActive(false);

		m_LeisteMale = FindElement<Image>("Leiste_male", true);
		m_LeisteMale.gameObject.SetActive(false);
	}
	
	public void Show()
	{
		ChangeState(eASSIGN_STATE.STATE_OPENING);
	}
	
	private void ChangeState(eASSIGN_STATE _state)
	{
		// Same-state calls are ignored, so calling Show while already opening does not restart the
		// clip.
		if (m_eState == _state)
			return;
		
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
			// Once the opening clip has ended, the panel Animation is switched off and the foal
			// info Animator takes over for the in/out triggers.
			m_PannelAnimation.enabled = false;
			m_InfoFoalAnimator.enabled = true;
			break;
			
		default:
			break;
		}
		
		m_eState = _state;
	}
	
	public override void OnUpdate ()
	{
		base.OnUpdate ();
		
		m_textHoseNameInput.Update();
		
		// Enforces a 13-character limit each frame, after the input's Update, so a 15-character
		// name ABCDEFGHIJKLMNO becomes ABCDEFGHIJKLM.
		if (m_textHorseName.text.Length > 13)
		{
			m_textHoseNameInput.SetInputText (m_textHorseName, m_textHorseName.text.Substring(0, 13));
		}

		var name = m_textHorseName.text.Trim(trimChars);
		// OK is clickable only while the trimmed name is non-empty.
		m_Btn_Ok.interactable = !string.IsNullOrEmpty(name);
		
		switch (m_eState)
		{
		// CLOSING lasts a single update: the next frame switches to CLOSED and tears the popup
		// down.
		case eASSIGN_STATE.STATE_CLOSING:
			ChangeState(eASSIGN_STATE.STATE_CLOSED);
			DoDestroy();
			break;
			
		case eASSIGN_STATE.STATE_OPENING:
			// Waits until the clip started in ChangeState has finished before entering STATE_OPEN.
			if (!m_PannelAnimation.IsPlaying(m_szCurAnim))
				ChangeState(eASSIGN_STATE.STATE_OPEN);
			break;
			
		case eASSIGN_STATE.STATE_CLOSED:
			break;
		case eASSIGN_STATE.STATE_OPEN:
			break;
		}
	}
	
	public void SetHorseNameTextInputEnabled(bool _bEnabled)
	{
		m_bHorseNameInputEnabled = _bEnabled;
		
		// The disable-input button is visible only while input is enabled.
		m_Btn_DisableInput.gameObject.SetActive(m_bHorseNameInputEnabled);
		
		if (_bEnabled)
		{
		    var currentName = this.m_textHorseName.text.Trim(trimChars);
            var keyboard = new CKeyboardInputLogicParams();
            keyboard.KeyboardType = KeyboardType.Alphabetic;
            keyboard.ResultCallback += this.OnKeyboardClosed;
            keyboard.InfoText = CDralaviaLocaManager.GetInstance().Get(5001);
            // Opens the on-screen keyboard as a separate logic; its text comes back through
            // OnKeyboardClosed.
            CLogicManager.Instance.AddLogic<CKeyboardInputLogic>(keyboard);
        }
		else
		{
			// Store name
			m_textHorseName.text = m_textHorseName.text.Trim(trimChars);
		}
	}

    public void OnKeyboardClosed(CKeyboardInputLogicResult Result)
    {
        // Cancelling keeps the current name. Accepted text is stored as it is; OnUpdate later cuts
        // it to 13 characters, and it is trimmed when input is disabled.
        if (Result.OkPressed)
        {
            this.m_textHorseName.text = Result.Text;
        }
    }

	public override void OnUGuiButtonReleased (Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonReleased (_Button, _EventIdentifier);
		
		HandleButtonInput(_Button, _EventIdentifier);
	}
	
	private void HandleButtonInput (Selectable _Button, string _EventIdentifier)
	{
		
		// While name input is enabled, btn_close skips this branch and reaches the later btn_close
		// branch, which also disables input and records a failed result.
		if ((_EventIdentifier == "btn_close") && (!m_bHorseNameInputEnabled))
		{
			ChangeState(eASSIGN_STATE.STATE_CLOSING);
		}
		else if(_EventIdentifier == "btn_InOut")
		{
			SetHorseNameTextInputEnabled(false);
			
			if(m_bIsOut)
			{
				// Clearing the opposite trigger stops a trigger still pending from the previous
				// press from firing after this one.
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
		else if (_EventIdentifier == "btnOK")
		{
			
			// Disabling input first trims the name, so whitespace-only text is empty in the check
			// below and leads to the INVALID_NAME error.
			SetHorseNameTextInputEnabled(false);
			
			CAudioManager.Instance.Play("sfx_horse_name");
			
			if (string.IsNullOrEmpty(m_textHorseName.text))
			{
				// Name was not set, exclamation dialog
				CQuickLinkHandler.Instance.ProcessIngameError(new CIngameError(CRDataModel.EIngameError.INVALID_NAME));
			}
			else
			{   //name is ok
				m_Params.objHorse.SetName( m_textHorseName.text);
				m_Params.objHorse.dirty = true;
				
				if (m_Params.performBuyAfterNaming)
				{
					// The buy chain reports back through BuyChainResultCallback, which stores the
					// result and starts closing.
					CDialogHelper.HandleBuyChain(
						CDialogHelper.eBUYCHAIN_PREASK_METHOD.RC_ASK,
						803111,
						m_Params.constDesc.m_RequiredLevel,
						m_Params.horseCostTable,
						m_Params.constDesc.resourceReward,
						BuyChainResultCallback
					);
				}
				else
				{
					// Without a purchase, a result built with true goes straight to the callback,
					// so closing follows the same path as after buying.
					CDialogParams DialogParams = new CDialogParams("dummy");
					CDialogResult dummy = new CDialogResult(DialogParams, true);
					BuyChainResultCallback(dummy);
				}
			}
			
		}
		else if (_EventIdentifier == "btn_close")
		{
			SetHorseNameTextInputEnabled(false);
			m_BuyForwardResult = new CDialogResult (null, false);
			ChangeState(eASSIGN_STATE.STATE_CLOSING);
		}
		else if (_EventIdentifier == "btn_InputName")
		{
			// Ignored while keyboard input is active; otherwise the name Text becomes the
			// CGuiTextInput's target.
			if (m_bHorseNameInputEnabled)
				return;
			
			m_textHoseNameInput.ChangeInputObject(m_textHorseName);
		}
		else if (_EventIdentifier == "btn_DisableInput")
		{
			if (m_bHorseNameInputEnabled)
			{
				SetHorseNameTextInputEnabled(false);
			}
		}
	}
	
	/// <summary>
	/// Shared end point for buying and for plain naming; DoDestroy later forwards the stored result
	/// to the shop.
	/// </summary>
	void BuyChainResultCallback(CDialogResult result)
	{
		m_BuyForwardResult = result;
		ChangeState(eASSIGN_STATE.STATE_CLOSING);
	}
	
}
