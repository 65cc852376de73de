using UnityEngine;

using Dralavia;

using HarborMaster;
using UnityEngine.UI;

namespace HarborMaster
{
	/// <summary>
	/// Logic implementation for a simple Tutorial Dialog with an optional image, description and "Ok" button.
	/// Generally there should be no need to change this class apart bug and feature adjustments if this dialog 
	/// should be replaced with a certain different version! (e.g. sub class, parent class, adjust .prefab)
	/// </summary>
	public class CTutorialDialogLogic : CDialog
	{
		/// <summary>
		/// The tut parameters.
		/// </summary>
		CTutorialDialogLogicParams m_TutParams;
		
		public override void OnParams (CLogicParams _Params)
		{
			base.OnParams(_Params);
			
			m_TutParams = _Params as CTutorialDialogLogicParams;
		}
		
		public override void OnLoad ()
		{
			// Must be set before base.OnLoad so the base dialog loads the scene this tutorial
			// chose.
			base.Scene = m_TutParams.Scene;
			base.OnLoad();
		}

		public override void OnStart()
		{
			base.OnStart();

			// lock screen
			var cam2D = CCamera2DSmooth.Instance;
			// Zoom, scrolling and selection are locked while open and must be restored in OnEnd,
			// or the game stays frozen.
			cam2D.ActivatedZoom = false;
			cam2D.ActivatedScrolling = false;
			CSelectionManager.Instance.LockInput();
		
			// check if image is sent along
			Image infoGraph = FindElement("img_Info") as Image;
			if(infoGraph != null)
			{
				if(m_TutParams.Sprite != null)
				{
					infoGraph.gameObject.SetActive(true);
					infoGraph.sprite = m_TutParams.Sprite;
				}
				else
				{
					infoGraph.gameObject.SetActive(false);
				}
			}
			
			// The portrait element is taken as required, so the scene must contain it.
			Image characterIdle = FindElement<Image>("imgCharacter", true);
			
			if(m_TutParams.QuestGiver != CRTypes.EQuestGiver.NONE)
			{
				// The portrait shows only when a quest giver is set; NONE hides it.
				characterIdle.sprite = CPortraitSpriteInfo.Instance.GetPortraitSprite(m_TutParams.QuestGiver);
			}
			else
			{
				characterIdle.gameObject.SetActive(false);
			}
		}
		
		public override void OnEnd ()
		{
			base.OnEnd();

			// unlock screen
			var cam2D = CCamera2DSmooth.Instance;
			cam2D.ActivatedZoom = true;
			cam2D.ActivatedScrolling = true;
			CSelectionManager.Instance.UnlockInput();

			// Dialogs not started from a node skip the shown callback.
			if (m_TutParams.TutDialogNode != null)
			{
				m_TutParams.TutDialogNode.SetDialogShown();
			}
		}
	}
	
	/// <summary>
	/// parameters for tutorial dialog logic
	/// </summary>
	public class CTutorialDialogLogicParams : CDialogParams
	{
		public int BubbleLocaId = 0;
		public Sprite Sprite = null;
			
		public string Scene = "TutorialDialog";
		public CRTypes.EQuestGiver QuestGiver = CRTypes.EQuestGiver.NONE;

		/// <summary>
		/// The tut dialog node class that triggered this logic. Reacting to dialog close.
		/// </summary>
		public CQuestTutorialDialogNode TutDialogNode = null;
		
		public CTutorialDialogLogicParams(string identifier, int title, int description) : base(identifier, title, description)
		{
		}
	}
}
