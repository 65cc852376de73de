/*
 * Shows a popup with one horse's training outcome. It first displays the pre-training level,
 * attribute value and gain, and after a short delay it switches to the new value. OnParams rejects
 * parameters without a horse. OnStart fills the static parts, shows only the trained attribute's
 * row and places the level progress bar at the pre-training average. Once the delay counted in
 * OnUpdate ends, InitPostValues animates the bar to the current average, and each animation step
 * calls OnAnimStepFinished, which updates the level label and plays level-up effects. The close
 * buttons stop the upgrade sounds and remove the dialog.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

class CTrainingDialog : CGuiLogicBase
{
	CTrainingDialogParams m_Params;

	Text m_TxtLevel;
	Animation m_LevelUpAnim;
	
	Text m_TxtAttrib;
	Text m_TxtAdd;
	
	/// <summary>
	/// Seconds before InitPostValues replaces the pre-training values, counted down in OnUpdate.
	/// </summary>
	float m_fShowPreDelay = 2f;

	CUGuiProgressBarRangesTweened m_ProgressBar;

	public CTrainingDialog()
	{
		Scene = "TrainingDialog";
		this.IsPopup = true;
	}

	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
		m_Params = _Params as CTrainingDialogParams;
		// A missing horse aborts with GameConfigException, since OnStart reads the name, thumbnail
		// and properties from it.
		if (m_Params.horse == null)
		{
			throw new GameConfigException("Invalid CTrainingDialogParams params (horse is NULL)!");
		}
	}
	
	public override void OnStart()
	{
		CAudioManager.Instance.Play("sfx_hud_popup_training");
		base.OnStart();
		Text txtName = FindElement<Text>("txt_BLDNAME",true);
		txtName.text = m_Params.horse.GetName();

		Image imgHorse = FindElement<Image>("img_Horse",true);
		imgHorse.sprite = m_Params.horse.GetThumbnail();

		m_TxtLevel = FindElement<Text>("txt_LVL",true);
		m_TxtLevel.text = m_Params.preLevel.ToString();
		m_LevelUpAnim = FindTransform("BG_LVL",true).gameObject.GetComponent<Animation>();
		// ClampForever makes the level-up animation hold its last frame after playing.
		m_LevelUpAnim.clip.wrapMode = WrapMode.ClampForever;

		// Rows are named Attrib_1 to Attrib_N, so index i maps to Attrib_(i+1). Only the trained
		// attribute's row stays active.
		for (int i = 0; i < CHorseParamManager.GetNumAttributes(); ++i)
		{
			GameObject skill = FindTransform("Attrib_" + (i + 1)).gameObject;
			Text attVal = CUnityUtils.FindScript<Text>(skill, "txt_SKILL", true);
			GameObject priSquare = CUnityUtils.FindScript<Image>(skill, "Square_HauptAttribute", true).gameObject;
			if (i == CHorseParamManager.GetAttributeIdx(m_Params.trainedType))
			{
				skill.SetActive(true);
				priSquare.SetActive(m_Params.horse.CheckPropertyFlag(m_Params.trainedType));
				attVal.text = ((int)m_Params.preValue).ToString();
				m_TxtAttrib = attVal;
			}
			else
			{
				skill.SetActive(false);
			}
		}
		m_TxtAdd = FindElement<Text>("txt",true);
		// Gain is the current value minus preValue, truncated. Example: preValue 12.4 and current
		// 15.9 give (int)3.5 = 3.
		m_TxtAdd.text = ((int)(m_Params.horse.GetProperty().GetAttributeValue(m_Params.trainedType) - m_Params.preValue)).ToString();

		m_ProgressBar = SetupBar( 
			        FindTransform("Fillbar"), 
			        null, 
			        null); 

		// The bar starts at the pre-training average, and the move to the new average happens
		// later in InitPostValues.
		m_ProgressBar.SetRanges(CStaticDataManager.Instance.GetHorseLevelTable().GetValuesAsArray());
		m_ProgressBar.AdjustValue(m_Params.preAverage, false, true); 
		m_ProgressBar.OnAnimStepFinished += OnAnimStepFinished;

	}

	/// <summary>
	/// The level label follows the bar: the current value is floored and looked up in the level
	/// table, so the label rises as the bar crosses range boundaries.
	/// </summary>
	private void OnAnimStepFinished(double _fCurValue, CUGuiProgressBarRangesTweened.eNotify _notify)
	{
		int newLevel = CStaticDataManager.Instance.GetHorseLevelTable().GetLevelByXP((int)Math.Floor(_fCurValue));
		m_TxtLevel.text = newLevel.ToString();
		
		switch(_notify)
		{
		case CUGuiProgressBarRangesTweened.eNotify.NOTHING:
			break;
		case CUGuiProgressBarRangesTweened.eNotify.FINISHED:
			// Stops the sound started in InitPostValues once the bar's animation ends.
			CAudioManager.Instance.Stop("sfx_upgrade_start");
			break;
			
		case CUGuiProgressBarRangesTweened.eNotify.LEVEL_UP:
			// Unity's implicit bool check skips a missing or destroyed Animation.
			if (m_LevelUpAnim)
			{
				m_LevelUpAnim.Play();
			}
			CAudioManager.Instance.Play("sfx_horse_levelup");

			break;
		}
	}

	/// <summary>
	/// Builds the tweened bar around the Fill image under rootElem. The Txt child is looked up only
	/// when both a text callback and a Text are passed, and OnStart passes neither.
	/// </summary>
	private CUGuiProgressBarRangesTweened SetupBar(RectTransform rootElem,
	                                Func <double, string> _GetText,
	                                Text _text)
	                                
	                                
	{ 
		CDralaviaDebug.Assert( rootElem!=null );  
		// elemek megkeresese, kotelezo resz 
		Image fillImage = CUnityUtils.FindScript<Image>( rootElem.gameObject, "Fill" ); 
		CDralaviaDebug.Assert( fillImage!=null ); 
		// txt beallitasa CUGuiProgressBarRanges objektumon belul keletkezik 
		if ( _GetText != null ) 
		{ 
			if ( _text != null ) 
			{ 
				Text txtElem = CUnityUtils.FindScript<Text>( rootElem.gameObject, "Txt"); 
				CDralaviaDebug.Assert( txtElem!=null );  
				return new CUGuiProgressBarRangesTweened(fillImage, txtElem, rootElem, _GetText); 
			} 
			return new CUGuiProgressBarRangesTweened(fillImage, _text, rootElem, _GetText); 
		} 
		return new CUGuiProgressBarRangesTweened(fillImage, _text, rootElem, _GetText);  
	} 
	
	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);
		HandleButtonInput(_Button, _EventIdentifier);
	}
	
	protected void HandleButtonInput(Selectable _Button, string _EventIdentifier)
	{
		
		if(_EventIdentifier == "BtnClose" || _EventIdentifier == "BtnExit" || _EventIdentifier == "ScreenDarkener")
		{
			// Both upgrade sounds are stopped before removal so they do not keep playing after the
			// dialog closes.
			CAudioManager.Instance.Stop("sfx_upgrade_level");
			CAudioManager.Instance.Stop("sfx_upgrade_start");
			CLogicManager.Instance.RemoveLogic(this);
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		if (m_ProgressBar != null)
		{
			m_ProgressBar.Update();
		}

		if (m_fShowPreDelay > 0f)
		{
			m_fShowPreDelay -= Time.deltaTime;
			// Example: at 60 fps the 2-second delay ends after about 120 frames. The value is then
			// pinned at 0, so InitPostValues runs once.
			if (m_fShowPreDelay <= 0f)
			{
				m_fShowPreDelay = 0f;
				InitPostValues();
			}
		}
	}

	/// <summary>
	/// Shows the new attribute value, hides the gain text and starts the bar animation whose steps
	/// drive OnAnimStepFinished.
	/// </summary>
	private void InitPostValues() 
	{ 
		m_TxtAttrib.text = ((int)m_Params.horse.GetProperty().GetAttributeValue(m_Params.trainedType)).ToString();
		m_TxtAdd.gameObject.SetActive(false);

		CAudioManager.Instance.Play("sfx_upgrade_start");
		m_ProgressBar.AdjustValue(m_Params.horse.GetProperty().GetAttributeAvarage(), false, false); 
	}
}
