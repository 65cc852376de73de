using UnityEngine;
using System;
using System.Collections.Generic;

using Dralavia;
using Dralavia.Xml;
using Dralavia.VSL;

using HarborMaster;


/*
 * Dialog step for a tutorial.
 * Pops up the tutorial dialog with the image, the text and the "OK" frame.
 * */
namespace HarborMaster
{
	/// <summary>
	/// Tutorial Dialog Node, shows content of input image, text and "OK" button. On confirmation executes output.
	/// </summary>
	[VSLNode("Tutorial Dialog", "Tutorial/"), NodeInputContact("Image", typeof(CImageContact)), NodeOutputContact("On Dialog Closed", typeof(CExecContact))]
	public class CQuestTutorialDialogNode : CQuestTutorialNode
	{
		private int m_DescriptionLocaId;
		private int m_TitleLocaId;
		private int m_BubbleLocaId;
		private string m_ImageName = string.Empty;
		private string m_DialogSceneName = "TutorialDialog";
		private float m_DialogDelay = 1.0f;
		private bool m_bShowInQuestBar = false;
		private CRTypes.EQuestGiver m_QuestGiver = CRTypes.EQuestGiver.NONE;
		
		private bool m_Triggered = false;
		private bool m_DialogShown = false;
		
		bool m_bCurrentlyShowingInNewsBar = false;
		private bool m_bStartTriggered = false;
		
		/// <summary>
		/// Gets or sets the dialog delay until the dialog will pop up.
		/// </summary>
		/// <value>The dialog delay.</value>
		public float DialogDelay{
			set { m_DialogDelay = value; }
			get { return m_DialogDelay; }
		}
		
		/// <summary>
		/// Gets or sets mark current node as already activated when clicking it (start node)
		/// </summary>
		/// <value><c>true</c> if start triggered; otherwise, <c>false</c>.</value>
		public bool StartTriggered
		{
			set{ m_bStartTriggered = value; }
			get{ return m_bStartTriggered; }
		}
		
		/// <summary>
		/// Gets or sets value that marks images if it should show its button inside the quest list.
		/// </summary>
		/// <value><c>true</c> if show in quest bar; otherwise, <c>false</c>.</value>
		public bool ShowInQuestBar
		{
			set{ m_bShowInQuestBar = value; }
			get{ return m_bShowInQuestBar; }
		}
		
		/// <summary>
		/// Loaclization ID of the Description Text
		/// </summary>
		/// <value>The loca descriptive identifier.</value>
		public int DescriptionLocaId
		{
			set{ m_DescriptionLocaId = value; }
			get{ return m_DescriptionLocaId; }
		}
		
		/// <summary>
		/// Loaclization ID of the Title
		/// </summary>
		/// <value>The loca identifier.</value>
		public int TitleLocaId
		{
			set{ m_TitleLocaId = value; }
			get{ return m_TitleLocaId; }
		}
		
		/// <summary>
		/// Localization ID of the Dialog Bubble Text
		/// </summary>
		/// <value>The loca identifier.</value>
		public int BubbleLocaId
		{
			set{ m_BubbleLocaId = value; }
			get{ return m_BubbleLocaId; }
		}

		/// <summary>
		/// Gets or sets the name of the image to show in the dialog.
		/// </summary>
		/// <value>The name of the image.</value>
		public string ImageName
		{
			set{ m_ImageName = value; }
			get{ return m_ImageName; }
		}
		/// <summary>
		/// Gets or sets the name of the scene to load as dialog.
		/// </summary>
		/// <value>The name of the scene to load.</value>
		public string DialogSceneName
		{
			set{ m_DialogSceneName = value; }
			get{ return m_DialogSceneName; }
		}
		
		/// <summary>
		/// Gets or sets the quest giver.
		/// </summary>
		/// <value>The quest giver.</value>
		public CRTypes.EQuestGiver QuestGiver
		{
			set{ m_QuestGiver = value; }
			get{ return m_QuestGiver; }
		}
		
		
		/// <summary>
		/// sets the internal state to "dialog shown"
		/// </summary>
		public void SetDialogShown()
		{
			m_DialogShown = true;
			// Forces another Update pass so the "On Dialog Closed" output can run without waiting
			// for other input changes.
			ParentContainer.NotifyNodeNeedsUpdate(this);
			
			// The shown flag is only written to the savegame when this node triggers saving.
			if (TriggerSaving)
			{
				ParentContainer.SetDirty();
			}
		}

		/// <summary>
		/// Method called when the timer for delayed popup of dialog expired.
		/// </summary>
		/// <param name="timer">timer that triggered this method</param>
		private void DialogDelayElapsed(CTimerManager.STimer timer)
		{
			// another dialog is still open, wait again before showing this one
			if (CLogicManager.Instance.GetLogic<CTutorialDialogLogic>() != null)
			{
				CTimerManager.Instance.AddTimer("TutorialDialogDelay", m_DialogDelay, DialogDelayElapsed);
				return;
			}
			
			// show dialog now
			ShowTutorialDialog();
		}
		
		/// <summary>
		/// Updates the node recieving any contact (input/output) value updates in case an input has changed (like image sprite input)
		/// </summary>
		public override void Update()
		{
			base.Update();
			
			// Read before the checks so the closed output can run in the same Update the dialog
			// becomes shown.
			CExecContact outExec = GetOutput("On Dialog Closed") as CExecContact;
			
			// A start-triggered node counts as already shown, so it skips the delayed popup and
			// goes straight to its output.
			if (m_bStartTriggered)
			{
				m_Triggered = true;
				m_DialogShown = true;
			}
			
			// Before the first delay timer is added, so a node restored as triggered never queues
			// a second popup; a start-triggered node never queues one.
			if (!m_Triggered)
			{
				// trigger timer for dialog pop up
				CTimerManager.Instance.AddTimer("TutorialDialogDelay", m_DialogDelay, DialogDelayElapsed);
				
				m_Triggered = true;
			}
			
			// The quest bar button is added on every Update while shown; the bar is expected to
			// handle a repeated add for the same node.
			if (m_Triggered && m_DialogShown && m_bShowInQuestBar == true)
			{
				// add text to quest news bar
				if (CGuiQuestList.CurrentInstance != null)
				{
					// add new dialog request
					CGuiQuestList.CurrentInstance.AddTutorialDialogButton(this);
				}
			}

			// The output fires on every Update once the dialog was shown, not just once, so
			// downstream nodes must tolerate repeated execution.
			if (m_Triggered && m_DialogShown)
			{
				outExec.Execute();
			}
		}

		/// <summary>
		/// Raises the bar button pressed event.
		/// </summary>
		/// <param name="_buttonData">Button data.</param>
		private void OnBarButtonPressed(System.Object _buttonData)
		{
			ShowTutorialDialog();
		}
		
		#region Dialog Showing
		/// <summary>
		/// shows the tutorial dialog logic.
		/// </summary>
		public void ShowTutorialDialog()
		{
			// check if there is any dialog active, if so abort
			if(CLogicManager.Instance.GetLogic<CTutorialDialogLogic>() != null)
				return;
			
			// Dialog shows as a logic, we will show it
			CTutorialDialogLogicParams iLogicParams = new CTutorialDialogLogicParams("Tutorial", m_TitleLocaId, m_DescriptionLocaId);
			iLogicParams.BubbleLocaId = m_BubbleLocaId;
			iLogicParams.Scene = m_DialogSceneName;
			iLogicParams.QuestGiver = m_QuestGiver;
			
			// set the image (if provided)
			CImageContact image = GetInput("Image") as CImageContact;
			// Without an image input the sprite stays null and the dialog hides its image element.
			if(image != null)
				iLogicParams.Sprite = (image as CGenericNodeContactValue<SpriteId>).Value.GetSprite(this);
			
			// The dialog logic calls SetDialogShown on this node when it ends, which closes the
			// loop back to Update.
			iLogicParams.TutDialogNode = this;
			
			// open tutorial dialog as exclusive
			CLogicManager.Instance.AddLogicExclusive<CTutorialDialogLogic>(iLogicParams);
		}
		#endregion
		
		#region Serialization
		public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
			
			XmlHelper.AddAttribute(myNode, "descLocaId",		m_DescriptionLocaId.ToString());
			XmlHelper.AddAttribute(myNode, "titleLocaId",		m_TitleLocaId.ToString());
			XmlHelper.AddAttribute(myNode, "bubbleLocaId",		m_BubbleLocaId.ToString());
			XmlHelper.AddAttribute(myNode, "questGiver",		((int)m_QuestGiver).ToString());
			XmlHelper.AddAttribute(myNode, "imageName",			m_ImageName.ToString());
			XmlHelper.AddAttribute(myNode, "dialogScene",		m_DialogSceneName.ToString());
			XmlHelper.AddAttribute(myNode, "showInQuestBar",	m_bShowInQuestBar.ToString());
			// Stored as "startMinimized" but read back into the start-triggered flag; the
			// attribute name must stay as is for existing data.
			XmlHelper.AddAttribute(myNode, "startMinimized",	m_bStartTriggered.ToString());
			XmlHelper.AddAttribute(myNode, "dialogDelay",		m_DialogDelay.ToString());
		}

		public override void DeSerialize(XmlNode myNode)
		{	
			base.DeSerialize(myNode);
			
			XmlHelper.ParseInt(myNode, "descLocaId", out m_DescriptionLocaId);
			XmlHelper.ParseInt(myNode, "titleLocaId", out m_TitleLocaId);
			XmlHelper.ParseInt(myNode, "bubbleLocaId", out m_BubbleLocaId);
			// Unlike the fields below, the image name is written even if the attribute is missing,
			// so it relies on ParseString's out value in that case.
			XmlHelper.ParseString(myNode, "imageName", out m_ImageName);

			bool bVal;
			if (XmlHelper.ParseBool(myNode, "showInQuestBar", out bVal))
				m_bShowInQuestBar = bVal;
			if (XmlHelper.ParseBool(myNode, "startMinimized", out bVal))
                m_bStartTriggered = bVal;
			
			string strVal;
			if (XmlHelper.ParseString(myNode, "dialogScene", out strVal))
				m_DialogSceneName = strVal;
			
			int iVal;
			if (XmlHelper.ParseInt(myNode, "questGiver", out iVal))
				m_QuestGiver = (CRTypes.EQuestGiver)iVal;
			
			float fVal;
			if (XmlHelper.ParseFloat(myNode, "dialogDelay", out fVal))
				m_DialogDelay = fVal;
		}
		#endregion
		
		#region VSL Serialization
		public override void SerializeToSavegame(IVSLSerializable serialized)
		{
			// Only the shown state is saved; whether the timer was already pending is lost, so an
			// unshown dialog pops up again after loading.
			serialized.Set("t", m_DialogShown);
		}

		public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
		{
			// Both flags come from the one saved bool; a saved "shown" node never restarts its
			// delay timer after loading.
			m_Triggered = m_DialogShown = serialized.GetBool("t");
		}
		
		public override bool HasSavegameSerialization{
			get{ return true; }
		}
		#endregion
	}
}
