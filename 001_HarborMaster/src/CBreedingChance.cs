/*
 * Shows three candidate foals from the breed list and picks one, either by a random roll played as
 * a panel animation or by a paid direct buy, then hands the params on to a CBreedingFoal logic.
 * OnParams must run before OnStart, because InitGuiObjects reads the first three breed list
 * entries for the info panels and thumbnails. ChangeState does the one-time work when a state is
 * entered, and OnUpdate polls the panel animation each frame to move on. Both the roll and the buy
 * callback end in STATE_OPENFOAL, which trims the shared list to the chosen foal.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using HarborMaster.KPI;

/// <summary>
/// Shared between the chance screen and the foal screen: the chance screen cuts m_BreedList down to
/// the chosen entry and sets m_ChoosedLevel before passing this same object to CBreedingFoal.
/// </summary>
public class CBreedingChanceParams : CLogicParams 
{
	/// <summary>
	/// When set, DoDestroy removes this parent and the logics after it instead of only the current
	/// screen.
	/// </summary>
	public CLogic m_ParentLogic;
	public List<CBreededHorse> m_BreedList;
	public CEntityBreedhouse m_BreedHouse;


	/// <summary>
	/// Index (0 to 2) of the chosen foal; the foal screen uses it to pick which star, rays and ring
	/// image to show.
	/// </summary>
	public int m_ChoosedLevel;
	
};

public class CBreedingChance : CGuiLogicBaseScreenSpaceCamera
{
	public enum eASSIGN_STATE
	{
		STATE_CLOSED,
		STATE_OPEN,
		STATE_RANDOM_INIT,
		STATE_RANDOM,
		STATE_CLOSING,
		STATE_OPENFOAL,
	};

	private Canvas m_Canvas;
	private eASSIGN_STATE m_eState = eASSIGN_STATE.STATE_CLOSED;
	/// <summary>
	/// Name of the panel animation last started; OnUpdate compares against it to see when the start
	/// or roll animation has finished.
	/// </summary>
	private string m_szCurAnim = string.Empty;

	private RectTransform m_Pannel;
	private Animation m_PannelAnimation;
	private Button m_RandomButton;


	/// <summary>
	/// Replaced in OnParams; the `as` cast yields null for params of another type.
	/// </summary>
	private CBreedingChanceParams m_Params = new CBreedingChanceParams();
	/// <summary>
	/// Sprites requested from the render shot helper, kept so that OnEnd can hand each one back
	/// with FreeShot.
	/// </summary>
	private List<Sprite> m_ThumbnailList = new List<Sprite>();

	/// <summary>
	/// Three fixed slots, so the breed list needs at least three entries; slot i-1 is bound to the
	/// panel object Fohlen_i.
	/// </summary>
	private CGuiHorseInfoElement[] m_HorseInfos = 
	{
		new CGuiHorseInfoElement(),
		new CGuiHorseInfoElement(),
		new CGuiHorseInfoElement()
	};

	/// <summary>
	/// One direct-buy button per slot; a pressed button's array index becomes the chosen foal
	/// index.
	/// </summary>
	private Button[] m_DirectBuys = new Button[3];

	/// <summary>
	/// -1 means no foal is chosen yet; the roll or a buy press sets it before STATE_OPENFOAL reads
	/// it.
	/// </summary>
	private int m_iChoosedFoalIdx = -1;
	
	public CBreedingChance () 
	{
		Scene = "BreedingChance";
		IsPopup = true;
	}
	
	public  override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
		m_Params = _Params as CBreedingChanceParams;
	}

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
	
	public override void OnStart ()
	{
		// Zoom stays off while this popup is up and is turned back on in OnEnd.
		CInputManager.Instance.EnableZoom = false;
		
		// Get Canvas //
		m_Canvas = GuiScreens[0].gameObject.GetComponent<Canvas>();
		
		CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_BREEDING_HORSES);
		
		// Init Gui //
		InitGuiObjects();
		ChangeState(eASSIGN_STATE.STATE_OPEN);

		CAudioManager.Instance.Play ("sfx_horse_breed_1");
		
		base.OnStart ();
	}
	
	public override void OnEnd ()
	{
		foreach (Sprite sp in m_ThumbnailList)
		{
			CGameLogic.currentInstance.HorseRenderShotHelper.FreeShot( sp );
		}

		m_ThumbnailList.Clear();

		CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);
		
		
		CInputManager.Instance.EnableZoom = true;
		
		// End //
		base.OnEnd ();
	}
	
	private void InitGuiObjects()
	{
		m_Pannel = FindTransform("Panel", true);
		m_PannelAnimation = m_Pannel.GetComponent<Animation>();

		m_RandomButton = FindElement<Button>("btn_Random", true);
		// Hidden until the start animation finishes; OnUpdate then shows it together with the buy
		// buttons.
		m_RandomButton.gameObject.SetActive(false);


		for (int i = 1; i <= m_HorseInfos.Length; ++i)
		{
			GameObject foal = FindTransform ("Fohlen_" + i, true).gameObject;

			GameObject data = CUnityUtils.FindScript<RectTransform> (foal, "Data", true).gameObject;

			m_HorseInfos[i-1].InitializeData (this, data, true);
			m_HorseInfos[i-1].DoUpdateBreedingInfo (m_Params.m_BreedList[i-1].outfit.m_HorseType, m_Params.m_BreedList[i-1].property);

			m_DirectBuys [i - 1] = CUnityUtils.FindScript<Button> (foal, "btn_BuyParts", true);
			m_DirectBuys [i - 1].gameObject.SetActive (false);

			Image thumb = CUnityUtils.FindScript<Image> (foal, "Thumb_Foal", true);

			// When no sprite comes back, the thumbnail keeps its existing image and nothing is
			// stored for release.
			Sprite sp = CGameLogic.currentInstance.HorseRenderShotHelper.RequestShot (m_Params.m_BreedList[i-1].mdlType, m_Params.m_BreedList[i-1].outfit);

			if( sp != null )
			{
				m_ThumbnailList.Add( sp );

				thumb.sprite = sp;
			}
		}
	}
	
	public void Show()
	{
		ChangeState(eASSIGN_STATE.STATE_OPEN);
	}
	
	//---------------------------------------------------------------------------------------------------------//
	
	private void ChangeState(eASSIGN_STATE _state)
	{
		// Entering the current state again does nothing, so calling Show while already open does
		// not restart the start animation.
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
			
		case eASSIGN_STATE.STATE_OPEN:
			m_szCurAnim = "BreedingChoose_Start";
            m_PannelAnimation.Play(m_szCurAnim);
			break;

		case eASSIGN_STATE.STATE_RANDOM_INIT:
		{
			if( m_szCurAnim == "BreedingChoose_Start")
			{
				// Jumps the start animation to its end so that the roll in STATE_RANDOM starts
				// without waiting for it.
				m_PannelAnimation[m_szCurAnim].time = m_PannelAnimation[m_szCurAnim].length;
			}

			CAudioManager.Instance.Play ("sfx_horse_breed_2");
		}
		break;

		case eASSIGN_STATE.STATE_RANDOM:
			{
				// STATE_RANDOM_INIT changes the animation time but not m_szCurAnim, so this still
				// holds when coming from there and the roll runs.
				if( m_szCurAnim == "BreedingChoose_Start")
				{
					m_PannelAnimation.Stop();

					// While this quest trigger is set the roll is skipped and index 2 is always
					// chosen.
					if (CQuestTriggers.Instance.CheckTriggered ("ShowGUI\\FirstBreed")) 
					{
						m_iChoosedFoalIdx = 2;
					}
					else 
					{
						m_iChoosedFoalIdx = CStaticDataManager.Instance.GetHorseParamManager().GetBreedingParameters().GetRandomChoose();
					}

					// For example, index 2 plays "BreedingChoose_Random_3"; OnUpdate waits for it
					// to stop before opening the foal.
					m_szCurAnim = "BreedingChoose_Random_"+ (m_iChoosedFoalIdx+1);
					CDralaviaDebug.LogError ("PLAY CHOOSE-Anim: " + m_szCurAnim+"1");
					m_PannelAnimation.Play(m_szCurAnim);
		
				}
			}
		break;

		
		case eASSIGN_STATE.STATE_OPENFOAL:
			{
				SetRootCanvasGroupInteractable (false);

				// Without a parent this screen removes itself here, and the steps below still run.
				if( m_Params.m_ParentLogic == null)
				{
					DoDestroy ();
				}

				// only show the Foal we got
				CBreededHorse tmp = m_Params.m_BreedList[m_iChoosedFoalIdx];
				// Leaves a single entry, because CBreedingFoal.OnParams reads only index 0.
				m_Params.m_BreedList.Clear();

				m_Params.m_BreedList.Add(tmp);

				//add informations about this foal

				m_Params.m_ChoosedLevel = m_iChoosedFoalIdx;


				switch( m_iChoosedFoalIdx)
				{
				case 0: 
						CAudioManager.Instance.Play ("sfx_horse_breed_bronze");
					break;
				case 1: 
						CAudioManager.Instance.Play ("sfx_horse_breed_gold");
					break;
				case 2: 
						CAudioManager.Instance.Play ("sfx_horse_breed_silver");
					break;
				}

				// add next Logic
				CLogicManager.Instance.AddLogic<CBreedingFoal>(m_Params);
			}
		break;
		
		}
		
		// The state is stored only after the entry work, so the early return above compares
		// against the previous state.
		m_eState = _state;
	}
	

	public override void OnUpdate ()
	{
		base.OnUpdate ();


		switch (m_eState)
		{
		// A close request is handled here one frame later: the state moves to closed, then the
		// screen (or its parent chain) is removed.
		case eASSIGN_STATE.STATE_CLOSING:
			ChangeState(eASSIGN_STATE.STATE_CLOSED);
			DoDestroy();
			break;
		case eASSIGN_STATE.STATE_OPEN:

			// Once the start animation has stopped, the roll and buy buttons become available.
			if( m_szCurAnim == "BreedingChoose_Start" && !m_PannelAnimation.IsPlaying(m_szCurAnim))
			{
				m_RandomButton.gameObject.SetActive(true);
				foreach( var button in m_DirectBuys)
				{
					button.gameObject.SetActive(true);
				}
			}

			break;
		case eASSIGN_STATE.STATE_CLOSED:
			break;
		
		case eASSIGN_STATE.STATE_OPENFOAL:
			break;
		// STATE_RANDOM_INIT lasts a single frame before the roll starts.
		case eASSIGN_STATE.STATE_RANDOM_INIT:
			if( string.IsNullOrEmpty(m_szCurAnim))
			{
				DoDestroy();	
			}
			else 
			{
				ChangeState(eASSIGN_STATE.STATE_RANDOM);
			}
			break;
		case eASSIGN_STATE.STATE_RANDOM:
			if( string.IsNullOrEmpty(m_szCurAnim))
			{
				DoDestroy();	
			}
			else if( !m_PannelAnimation.IsPlaying(m_szCurAnim))
			{	
				ChangeState(eASSIGN_STATE.STATE_OPENFOAL);
			}
			break;
		}
	}

	// Input //
	public override void OnUGuiButtonReleased (Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);
		HandleButtonInput (_Button, _EventIdentifier);


	}
	
	// Button Input //
	private void HandleButtonInput(Selectable _Button, string _EventIdentifier)
	{
		if (_EventIdentifier == "btn_close") 
		{
			ChangeState(eASSIGN_STATE.STATE_CLOSING);
		} 
		else if( _EventIdentifier == "btn_Random")
		{
			// The roll is accepted only from STATE_OPEN, so repeated presses during a roll are
			// ignored.
			if( m_eState == eASSIGN_STATE.STATE_OPEN)
			{
				ChangeState(eASSIGN_STATE.STATE_RANDOM_INIT);
			}
		}
		else if( _EventIdentifier == "btn_BuyParts")
		{
			for( int i = 0; i < m_DirectBuys.Length; ++i)
			{
				// Matches the pressed button by reference to find its slot; buying is allowed only
				// while open.
				if(_Button != null && _Button == m_DirectBuys[i] && m_eState == eASSIGN_STATE.STATE_OPEN)
				{
					m_iChoosedFoalIdx = i;

					CResourceTable cost = CStaticDataManager.Instance.GetHorseParamManager().GetBreedingParameters().GetDirectBuyCost(m_Params.m_BreedList[i].property);
					// The dialog result comes back in BuyChainResultCallback, which also restores
					// the GUI mode set on the next line.
					CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.RC_ASK, /*buy text info*/803102, -1, cost, null, BuyChainResultCallback);
					CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.BUYSELL_BREEDING_HORSE);
				}
			}

		}
	}

	// Buy Chain Callback
	
	private void BuyChainResultCallback( CDialogResult result )
	{
		if( result.m_bOk == true)
		{
			CDralaviaDebug.Log ("DIRECT BUY SUCCESS");
			
			CResourceKPI kpi = new CResourceKPI(EKPIReason.REASON_BREEDING, -1, -1);
			
			// Charges the cost table carried in the dialog params, tagged with the breeding KPI
			// reason.
			CPlayerManager.Instance.ConsumeResources( (result.m_DialogParams as CBuyDialogParams).m_CostTable, kpi );
			
			ChangeState(eASSIGN_STATE.STATE_OPENFOAL);
		}
		else 
		{
			CDralaviaDebug.Log ("DIRECT BUY FAILED OR ABBORT");
			// A cancelled or failed buy clears the choice so that the screen stays open for
			// another pick.
			m_iChoosedFoalIdx = -1;
		}

		CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_BREEDING_HORSES);
	}
	
}
