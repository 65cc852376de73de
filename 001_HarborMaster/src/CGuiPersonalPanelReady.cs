/*
 * Panel for an occupied personal slot. At element init it takes the entity from its parent
 * element, fills in the portrait and localized name, finds the lifetime producer and hooks up the
 * buy-time button. Each update shows the remaining lifetime and shows that button only when
 * rebuying costs something. A click opens a buy dialog, and an OK result asks the entity to rebuy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

class CGuiPersonalPanelReady : CGuiLogicComponent
{
	// Personal Lifetime Text
	private CPersonalLifetimeProducer m_personalLifetimeProducer;
	private Text m_timeText;
	private Button m_buyTimeButton;

	CGuiPersonalElement entitySlot				= null;
	CEntityPersonal personal					= null;

	protected override void OnInitGuiElements()
	{
		base.OnInitGuiElements();

		// The cast expects a CGuiPersonalElement parent with an entity set; the element picks
		// READY only when an entity is assigned.
		entitySlot				= (CGuiPersonalElement) this.Parent;
		personal				= entitySlot.EntityPersonal;
		
		Image spriteImage		= FindElement<Image>("img_Slot", true);
		spriteImage.sprite		= CPortraitSpriteInfo.Instance.GetSpriteByName(personal.DescriptionContainer.CharacterDescription.m_PrefabName);
		RectTransform icon_time = FindTransform("icon_TIME", true);
		m_timeText				= CUnityUtils.FindScript<Text>(icon_time.gameObject, "Text", true);

		// Setup name text
		Text bldName			= FindElement<Text>("txt_BLDNAME", true);
		bldName.text			= CDralaviaLocaManager.GetInstance().Get(personal.DescriptionContainer.CharacterDescription.m_LocaId);

		// Setup personal lifetime producer and buy equip button
		m_personalLifetimeProducer = personal.GetProducer<CPersonalLifetimeProducer>();
		m_buyTimeButton = FindElement<Button>("btn_BuyTime", true);
		m_buyTimeButton.onClick.AddListener(OnBuyTimeButtonClicked);

		return;
	}

	
	public override void OnUpdate()
	{
		base.OnUpdate();

		// Update time
		STimeSpan timeRemain = new STimeSpan(0);
		if (m_personalLifetimeProducer.IsRunning)
		{
			timeRemain = m_personalLifetimeProducer.GetTimeRemain();
		}
		// Days are folded into hours, so 1 day 3 h 5 min 9 s shows as 27:05:09; a producer that is
		// not running shows 00:00:00.
		m_timeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeRemain.Hours() + timeRemain.Days()*24, timeRemain.Minutes(), timeRemain.Seconds());

		// Show/Hide buy equip based on cost
		CPersonalRebuyData rebuyData = personal.GetRebuyData(false);
		// Cost is the RC row plus the VC row of the rebuy data; the button is shown only when that
		// sum is above zero.
		int cost = rebuyData.m_Cost.GetRowValueByTypeOrNull(CRTypes.EResourceType.RC)
								   + rebuyData.m_Cost.GetRowValueByTypeOrNull(CRTypes.EResourceType.VC);
		if (cost > 0)
		{
			m_buyTimeButton.gameObject.SetActive(true);
		}
		else
		{
			m_buyTimeButton.gameObject.SetActive(false);
		}
	}

	private void OnBuyTimeButtonClicked()
	{
		// show popup if they want to buy personal
		CPersonalRebuyData rebuyData = personal.GetRebuyData(false);

		CPersonalBuyRequestDialogParams buyDialogParams = new CPersonalBuyRequestDialogParams("BuyPersonalTime");
		buyDialogParams.m_RebuyData = rebuyData;
		buyDialogParams.DelegateDialogResult += OnBuyRequestDialogResult;
		CLogicManager.Instance.AddLogic<CPersonalBuyRequestDialog>(buyDialogParams);
	}

	private void OnBuyRequestDialogResult( CDialogResult _result )
	{
		if( _result.m_bOk )
		{
			CPersonalBuyRequestDialogParams dialogParams = (CPersonalBuyRequestDialogParams)_result.m_DialogParams;
			// The entity is read from the parent again when the result arrives, not taken from the
			// field filled at init.
			CGuiPersonalElement m_SuperParent = (CGuiPersonalElement)Parent;
			CEntityPersonal personal = m_SuperParent.EntityPersonal;
			personal.TryRebuyPersonal(dialogParams.m_RebuyData);
		}
	}
}
