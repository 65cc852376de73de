/*
 * A quest-list entry for a tutorial dialog node, showing the quest giver's portrait and,
 * optionally, a speech bubble with localized text. TutDialogNode must be set before Init, which
 * asserts on it and binds the quest, child transforms, buttons and portrait. SpeechBubble must be
 * assigned before Init, when the node has a bubble text, and before the first Update, because both
 * use it. Each Update moves the bubble to its anchor and shows it only if bubbles are enabled and
 * the clip point lies within the parent scroll rect's vertical span. Pressing the button marks the
 * entry SEEN, which stops the info icon animation, and opens the tutorial dialog.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Dralavia.Utils;

using CCMonoBehaviour;

using HarborMaster;
using HarborMaster.Gui;

using RailWorld.VSL;

namespace CCMonoBehaviour
{
	[dralaviaCreateWrapper]
	public class CTutorialDialogButton : CQuestListButtonBase
	{
		#region [ Member Variables ]

		public const float SPEECH_BUBBLE_TEXT_UPDATE_INTERVAL = 1.0f;
		public const float SPEECH_BUBBLE_OPTICAL_PADDING = 60.0f;

		private EState m_state = EState.NONE;

		private CQuestTutorialDialogNode m_tutDialogNode;

		private Transform m_bubbleClipPosition;
		private Transform m_bubbleAnchorPosition;
		/// <summary>
		/// Owned by this entry: Deinit detaches and destroys its GameObject.
		/// </summary>
		private RectTransform m_speechBubble;
		private Text m_speechBubbleText;
		/// <summary>
		/// Set only in Init, when BubbleLocaId is positive; while false, Update keeps the bubble
		/// inactive.
		/// </summary>
		private bool m_bBubbleEnabled;
		private float m_secondsUntilNextBubbleTextUpdate;
		private RectTransform m_rectTransPortrait;
		
		#endregion [ Member Variables ]

		#region [ Properties ]

		public enum EState
		{
			NONE = -1,
			NEW = 0,
			SEEN = 1,
		}

		public CQuestTutorialDialogNode TutDialogNode
		{
			get { return m_tutDialogNode; }
			set { m_tutDialogNode = value; }
		}

		public RectTransform SpeechBubble
		{
			get { return m_speechBubble; }
			set
			{
				m_speechBubble = value;
				// The setter also resolves the bubble's Text child, so SetBubbleText can only work
				// after a bubble has been assigned.
				m_speechBubbleText = CUnityUtils.FindScript<UnityEngine.UI.Text>( m_speechBubble.gameObject, "Text", true );
			}
		}

		#endregion [ Properties ]

		#region [ Methods ]

		public override void Init()
		{
			base.Init();

			ButtonType = EQuestListButtonType.TUTORIAL_DIALOG;

			// Data binding
			CDralaviaDebug.Assert( TutDialogNode != null, "TutDialogNode must have been set!" );
			// The quest comes from the node's parent container, cast to CRailWorldNodeContainer.
			Quest = ((CRailWorldNodeContainer)TutDialogNode.ParentContainer).Quest;

			RootTransform = gameObject.GetComponent<RectTransform>();
			CDralaviaDebug.Assert( RootTransform, "QuestButton needs a RectTransform component" );

			m_bubbleClipPosition = CUnityUtils.FindScript<UnityEngine.Transform>( gameObject, "BubbleClipPosition", true );
			m_bubbleAnchorPosition = CUnityUtils.FindScript<UnityEngine.Transform>( gameObject, "BubbleAnchorPosition", true );

			Buttons = CUnityUtils.FindScripts<Button>( gameObject, "Button" );
			Image portrait = CUnityUtils.FindScript<Image>( gameObject, "Image", true );
			portrait.sprite = CPortraitSpriteInfo.Instance.GetSmallPortraitSprite(TutDialogNode.QuestGiver);
			m_rectTransPortrait = portrait.rectTransform;

			// A loca id of zero or less leaves the bubble disabled, without looking up any text.
			if(TutDialogNode.BubbleLocaId > 0)
			{
				m_bBubbleEnabled = true;
				string sBubbleText = CDralaviaLocaManager.GetInstance().Get(TutDialogNode.BubbleLocaId);
				SetBubbleText(sBubbleText);
			}

			// Goes through the state setter; NEW has no side effect, while the initial NONE is
			// never set by the setter.
			state = EState.NEW;
		}

		public override void Deinit()
		{
			if(m_speechBubble != null)
			{
				// Destroy only takes effect at the end of the frame, so detaching and deactivating
				// take the bubble out of the layout and out of view at once.
				m_speechBubble.transform.SetParent(null);
				m_speechBubble.gameObject.SetActive(false);
				UnityEngine.GameObject.Destroy(m_speechBubble.gameObject);
			}
		}

		private void SetBubbleText(string _text)
		{
			if(String.IsNullOrEmpty(_text))
			{
				m_speechBubble.gameObject.SetActive(false);
				return;
			}

			m_speechBubbleText.text = _text;
			// The bubble width is kept and its height fits the text. Example: a preferred text
			// height of 120 gives a bubble height of 180.
			float finalTextHeight = m_speechBubbleText.preferredHeight + SPEECH_BUBBLE_OPTICAL_PADDING;
			m_speechBubble.sizeDelta = new Vector2(m_speechBubble.sizeDelta.x, finalTextHeight);

			m_speechBubble.gameObject.SetActive(true);
		}

		private EState state
		{
			get { return m_state; }
			set
			{
				m_state = value;

				switch( m_state )
				{
					case EState.NEW:
					break;

					case EState.SEEN:
					{
						// HACK: Stop blinking animation, which causes flickering
						Animator anim = CUnityUtils.FindScript<Animator>( Buttons[0].gameObject, "icon_INFO" );
						if( anim != null )
						{
							anim.StopPlayback();
							anim.enabled = false;
						}
					}
					break;
				}
			}
		}

		public void Update()
		{
			// The bubble is repositioned every frame because the entry moves when the list
			// scrolls.
			m_speechBubble.transform.position = m_bubbleAnchorPosition.position;
			m_speechBubble.gameObject.SetActive(m_bBubbleEnabled);
			if(!m_bBubbleEnabled)
				return;

			bool bIsMouthVisible = IsMouthVisibleInScrollRect();
			m_speechBubble.gameObject.SetActive(bIsMouthVisible);
			if(!bIsMouthVisible)
				return;
		}
		
		private bool IsMouthVisibleInScrollRect()
		{			
			var vertScrollbar = ParentScrollRect.GetComponent<RectTransform>();
			Vector3 vScrollViewTopLeft = vertScrollbar.TransformPoint(vertScrollbar.rect.min);
			Vector3 vScrollViewBottomRight = vertScrollbar.TransformPoint(vertScrollbar.rect.max); 
			
			// rect.min and rect.max become the world positions of the lower and upper corners; the
			// result is true only when the clip point's y lies strictly between them, and x is not
			// checked.
			return vScrollViewTopLeft.y < m_bubbleClipPosition.position.y && vScrollViewBottomRight.y > m_bubbleClipPosition.position.y;
		}

		private bool IsVisibleInScrollRect()
		{			
			var vertScrollbar = ParentScrollRect.GetComponent<RectTransform>();
			Vector3 vScrollViewTopLeft = vertScrollbar.TransformPoint(vertScrollbar.rect.min);
			Vector3 vScrollViewBottomRight = vertScrollbar.TransformPoint(vertScrollbar.rect.max); 

			Vector3 vPortraitTopLeft = m_rectTransPortrait.TransformPoint(m_rectTransPortrait.rect.min);
			Vector3 vPortraitBottomRight = m_rectTransPortrait.TransformPoint(m_rectTransPortrait.rect.max); 

			// The portrait counts as visible when either of its corners has a y strictly inside
			// the scroll view's span.
			return (vScrollViewTopLeft.y < vPortraitTopLeft.y && vScrollViewBottomRight.y > vPortraitTopLeft.y) ||
				(vScrollViewTopLeft.y < vPortraitBottomRight.y && vScrollViewBottomRight.y > vPortraitBottomRight.y);
		}

		public override void HandleButtonPressed()
		{
			// The entry is marked SEEN before the dialog opens, so the icon animation stops even
			// if opening the dialog changes the list.
			state = EState.SEEN;
			TutDialogNode.ShowTutorialDialog();
		}

		#endregion [ Methods ]
	}
}
