/*
 * Shows one news item as a modal dialog. OnParams takes the CNewsDialogParams, and OnLoad switches
 * to the scene named by the news data. OnStart locks the camera, selection and quest list buttons,
 * then fills in the title, message, background colour and confirm-button text; the image appears
 * only when its async load returns. OnUpdate waits a few frames before sizing the scroll content
 * to the message, then scrolls while an arrow is held. Button releases close the dialog, BtnOk can
 * also open payment, and OnEnd marks the news read and undoes the locks.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;
using HarborMaster;

class CNewsDialog : CGuiLogicBase
{
	//////////////////////////////////////////////////////////////////////////
	CNewsDialogParams m_NewsParams;
	//////////////////////////////////////////////////////////////////////////
	Text m_TBTitle;
	Text m_TBMessage;
	Image m_NewsImage;
	Button m_BtnScrollUp;
	Button m_BtnScrollDown;
	ScrollRect m_ScrollRect;
	RectTransform m_ScrollContent;
	//////////////////////////////////////////////////////////////////////////
	bool m_bScrollUp;
	/// <summary>
	/// Set together with m_bScrollUp while BtnUp or BtnDown is held; cleared by any PointerUp
	/// event, or when that arrow hides at the end of its range.
	/// </summary>
	bool m_bScrollDown;

	/// <summary>
	/// Starts true; SetupTextbox replaces it with whether the message is taller than the scroll
	/// area.
	/// </summary>
	bool m_bShowScrollButtons = true;
	/// <summary>
	/// Number of updates OnUpdate counts down before SetupTextbox runs; scrolling and arrow
	/// visibility wait until it reaches zero.
	/// </summary>
	int m_textboxSetupDelay = 5;

	//////////////////////////////////////////////////////////////////////////
	public CNewsDialog()
	{
	   // Default scene, which OnLoad replaces with the scene stored in the news data.
	   Scene = "NewsDialog";
	}
	//////////////////////////////////////////////////////////////////////////
	public override void OnParams( CLogicParams _Params )
	{
		base.OnParams( _Params );

		m_NewsParams = _Params as CNewsDialogParams;
	}

	//////////////////////////////////////////////////////////////////////////
	public override void OnLoad()
	{
		// Must come before base.OnLoad so the base loads the scene chosen for this item;
		// ShowNewsPopup may have set a text-only or full-screen variant.
		Scene = m_NewsParams.m_NewsData.DialogScene;
		base.OnLoad();
	}

	//////////////////////////////////////////////////////////////////////////
	public override void OnStart()
	{
		base.OnStart();

		//Disable QuestListButton while the dialog is open
		CGuiQuestList.CurrentInstance.EnableQuestListButtons(false);

		// Camera scroll and zoom and selection input stay off while the dialog is open; OnEnd
		// switches them back on.
		CCamera2DSmooth.Instance.ActivatedScrolling = false;
		CCamera2DSmooth.Instance.ActivatedZoom = false;
		CSelectionManager.Instance.LockInput();

		//Get Button..	
		m_NewsImage = FindElement<Image>("NewsImage");
		if (m_NewsImage != null)
		{
			// Stays hidden until OnImage receives a texture, so an item with no picture, or a
			// failed load, shows no image.
			m_NewsImage.gameObject.SetActive(false);
		}

		//Load Picture
		if (!m_NewsParams.m_NewsData.Picture.IsEmpty)
		{
			m_NewsParams.m_NewsData.Picture.GetPictureAsync(OnImage);
		}

		//setTitle
		m_TBTitle = FindElement<Text>("TbTitle");
		if (m_TBTitle != null)
		{
			m_TBTitle.text = m_NewsParams.m_NewsData.Topic;
		}

		//setMessage
		m_TBMessage = FindElement<Text>("Text_middle");
		if (m_TBMessage != null)
		{
			m_TBMessage.text = m_NewsParams.m_NewsData.Message;
		}

		m_BtnScrollUp = FindElement<Button>("BtnUp");
		if (m_BtnScrollUp != null)
		{
			// Both arrows start hidden; OnUpdate sets their visibility once the textbox is set up.
			m_BtnScrollUp.gameObject.SetActive(false);
		}

		m_BtnScrollDown = FindElement<Button>("BtnDown");
		if (m_BtnScrollDown != null)
		{
			m_BtnScrollDown.gameObject.SetActive(false);
		}

		m_ScrollContent = FindTransform("Content");
		m_ScrollRect = FindElement<ScrollRect>("ScrollElements");
		
		var backgroundColorElement = FindElement<Image>("BackgroundColor");
		if(backgroundColorElement != null)
		{
			backgroundColorElement.color = m_NewsParams.m_NewsData.BackgroundColor;
		}

		var confirmButton = FindTransform("BtnOk");
		if(confirmButton != null)
		{
			Text confirmButtonText = FindElement<Text>("TbBtnOk");
			if(confirmButtonText != null)
            {
				// The label matches the action BtnOk triggers in OnUGuiButtonReleased; an unknown
				// action logs an error and leaves the label unchanged.
				switch(m_NewsParams.m_NewsData.ConfirmAction)
                {
					case ENewsConfirmAction.Close:
						confirmButtonText.text = CDralaviaLocaManager.GetInstance().Get(51); //TEXT_BUTTON_OK
						break;

					case ENewsConfirmAction.Payment:
						confirmButtonText.text = CDralaviaLocaManager.GetInstance().Get(90); //TEXT_BUTTON_PAYMENT
						break;

					default:
						CDralaviaDebug.LogError("Unhandled ConfirmAction: " + m_NewsParams.m_NewsData.ConfirmAction);
						break;
                }
            }
        }
	}

	//////////////////////////////////////////////////////////////////////////
	public override void OnUpdate()
	{
		base.OnUpdate();

		if (m_ScrollRect != null)
		{
			// During the first five updates only the countdown runs. The update that brings it to
			// zero calls SetupTextbox, and scrolling starts on the next update.
			if (m_textboxSetupDelay > 0)
			{
				m_textboxSetupDelay--;
				if (m_textboxSetupDelay == 0)
				{
					SetupTextbox();
				}
				return;
			}

			// ScrollRect's normalized position runs from 1 at the top to 0 at the bottom. Moving
			// by DeltaTime per update crosses the whole content in about one second, whatever its
			// length; for example, 0.50 with a 0.02 s frame becomes 0.48. If both flags are set,
			// down wins.
			if (m_bScrollDown)
			{
				if (m_ScrollRect.verticalNormalizedPosition > 0.0f)
				{
					float pos = Mathf.Clamp(m_ScrollRect.verticalNormalizedPosition - CUtils.DeltaTime * 1.0f, 0.0f, 1.0f);
					m_ScrollRect.verticalNormalizedPosition = pos;
				}
			}
			else if (m_bScrollUp)
			{
				if (m_ScrollRect.verticalNormalizedPosition < 1.0f)
				{
					float pos = Mathf.Clamp(m_ScrollRect.verticalNormalizedPosition + CUtils.DeltaTime * 1.0f, 0.0f, 1.0f);
					m_ScrollRect.verticalNormalizedPosition = pos;
				}
			}

			// An arrow shows only when the message overflows and the view is not yet at that end.
			// Hiding it also clears its flag, so a held button stops scrolling at the edge.
			bool scrollUpVisible = m_bShowScrollButtons && m_ScrollRect.verticalNormalizedPosition < 1.0f;
			m_BtnScrollUp.gameObject.SetActive(scrollUpVisible);
			if (!scrollUpVisible)
			{
				m_bScrollUp = false;
			}
			
			bool scrollDownVisible = m_bShowScrollButtons && m_ScrollRect.verticalNormalizedPosition > 0.0f;
			m_BtnScrollDown.gameObject.SetActive(scrollDownVisible);
			if (!scrollDownVisible)
			{
				m_bScrollDown = false;
			}
		}
	}

	//////////////////////////////////////////////////////////////////////////
	private void SetupTextbox()
	{
		// The content height is set to the text's preferred height. Example: a 600-unit message in
		// a 400-unit scroll area keeps the arrows enabled, while a 300-unit message disables them.
		float messageHeight = m_TBMessage.preferredHeight;
		m_ScrollContent.sizeDelta = new Vector2(m_ScrollContent.sizeDelta.x, messageHeight);

		// Show scroll buttons only when necessary
		m_bShowScrollButtons = messageHeight > m_ScrollRect.GetComponent<RectTransform>().sizeDelta.y;
	}

	//////////////////////////////////////////////////////////////////////////
	public override void OnEnd()
	{
		if (m_NewsParams != null && m_NewsParams.m_NewsData != null)
		{
			// Marks the item read before teardown; this runs only when both the params and the
			// news data exist.
			m_NewsParams.m_NewsData.SetRead();
		}
		base.OnEnd();
		
		CGuiQuestList.CurrentInstance.EnableQuestListButtons(true);

		CCamera2DSmooth.Instance.ActivatedScrolling = true;
		CCamera2DSmooth.Instance.ActivatedZoom = true;
		CSelectionManager.Instance.UnlockInput();
	}

	//////////////////////////////////////////////////////////////////////////
	public void OnImage( Texture _Texture, bool _bSuccess )
	{
		if (_Texture != null)
		{
			// Builds a sprite over the full texture with its pivot at the bottom-left corner, and
			// only then shows the image; a null texture leaves it hidden.
			m_NewsImage.sprite = Sprite.Create( ( Texture2D )_Texture, new Rect( 0, 0, _Texture.width, _Texture.height ), new Vector2( 0, 0 ) );
			m_NewsImage.gameObject.SetActive(true);
		}
	}

	//////////////////////////////////////////////////////////////////////////
	public override void OnUGuiButtonPressed( Selectable _Button, string _EventIdentifier )
	{
		base.OnUGuiButtonPressed( _Button, _EventIdentifier );

		// Pressing an arrow starts continuous scrolling in OnUpdate; the release arrives through
		// OnUGuiButtonEvent.
		if (_EventIdentifier == "BtnUp")
		{
			m_bScrollUp = true;
		}
		else if (_EventIdentifier == "BtnDown")
		{
			m_bScrollDown = true;
		}
	}

	//////////////////////////////////////////////////////////////////////////
	public override void OnUGuiButtonEvent( EventTriggerType _EventType, Selectable _Button, string _Identifier )
	{
		base.OnUGuiButtonEvent( _EventType, _Button, _Identifier );

		// A PointerUp from any button stops both scroll directions.
		if (_EventType == EventTriggerType.PointerUp)
		{
			m_bScrollUp = false;
			m_bScrollDown = false;
		}
	}

	//////////////////////////////////////////////////////////////////////////
	public override void OnUGuiButtonReleased( Selectable _Button, string _EventIdentifier )
	{
		base.OnUGuiButtonReleased( _Button, _EventIdentifier );

		if( _EventIdentifier == "BtnClose" )
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
		else if (_EventIdentifier == "BtnOk")
		{
			// The dialog is removed first and the confirm action runs afterwards; Close needs
			// nothing beyond the removal.
			CLogicManager.Instance.RemoveLogic(this);

			switch (m_NewsParams.m_NewsData.ConfirmAction)
			{
				case ENewsConfirmAction.Payment:
					CExternalInterfaceManager.Instance.OpenPayment();
					break;
			}
		}
	}
}

/// <summary>
/// Carries the logic identifier and the news item to CNewsDialog.OnParams.
/// </summary>
class CNewsDialogParams : CLogicParams
{
	public CNewsData m_NewsData;
	public CNewsDialogParams(string _Identifier, CNewsData _NewsData ) 
	{ 
		m_Identifier = _Identifier; 
		m_NewsData = _NewsData;
	}
}
