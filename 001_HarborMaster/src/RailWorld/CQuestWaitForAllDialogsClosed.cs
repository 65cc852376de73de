/*
 * Fires On All Dialogs Closed once no popup GUI logic is active, queued or in creation. Update
 * checks at once; if something is open, it registers with the logic manager and the
 * popup-deactivated delegate, and each logic release or popup deactivation checks again.
 * TriggerAllDialogsClosed unsubscribes from both before firing, and OnFinished unsubscribes too.
 * The Additional Logics input lets further GUI logic types count as dialogs.
 */
using System;
using System.Collections.Generic;
using Dralavia.Xml;
using Dralavia.VSL;
using UnityEngine;

namespace RailWorld
{
	[VSLNodeAttribute("Wait for All Dialogs Closed", "Tutorial/")]
	[NodeOutputContactAttribute("On All Dialogs Closed", typeof(CExecContact))]
	public class CQuestWaitForAllDialogsClosed : CVSLNode, ILogicManagerListener
	{
		List<System.Type> additionalLogics = new List<Type>();

		[NodeInputContactFieldAttribute("Additional Logics")]
		protected CStringContact m_InputAdditionalLogics;
		private bool m_bListeningForEvents = false;
		private CExecContact m_OnAllDialogsClosed;

		public CQuestWaitForAllDialogsClosed() : base()
		{
		}

		public override void Initialize(int id, string name)
		{
			base.Initialize(id, name);

			m_OnAllDialogsClosed = GetOutput("On All Dialogs Closed") as CExecContact;
		}

		public override void OnVSLStarted (bool _isNew)
		{
			base.OnVSLStarted (_isNew);

			if ((m_InputAdditionalLogics != null) && (m_InputAdditionalLogics.Value != null))
			{
				// Additional Logics is a semicolon-separated list of type names resolved with
				// Type.GetType, so "A;B" adds two entries; it is read when the script starts, not
				// on each check.
				string[] lines = m_InputAdditionalLogics.Value.Split(new char[]{';'});
				foreach(string typeString in lines)
				{
					System.Type type = System.Type.GetType(typeString);
					additionalLogics.Add(type);
				}
			}
		}
		public override void OnFinished()
		{
			base.OnFinished ();

			CLogicManager.Instance.RemoveListener(this);
			CLogicQueueManager.Instance.delegatePopupLogicDeactivated -= OnPopupLogicDeactivated;
		}

		public override void Update()
		{
			base.Update();

			if (!IsAnyPopupLogicOpen())
			{
				TriggerAllDialogsClosed();
			}
			else
			{
				// The flag stops repeated updates from subscribing the same handlers again while a
				// dialog stays open.
				if (!m_bListeningForEvents)
				{
					m_bListeningForEvents = true;
					CLogicManager.Instance.AddListener(this);
					CLogicQueueManager.Instance.delegatePopupLogicDeactivated += OnPopupLogicDeactivated;
				}
			}
		}

		private bool IsAnyPopupLogicOpen()
		{
			if (CLogicQueueManager.Instance.IsAnyPopupLogicActive())
			{
				return true;
			}

			if (CLogicQueueManager.Instance.IsAnyLogicQueued())
			{
				return true;
			}

			// A GUI logic still in creation counts as open, so the output waits for it as well.
			if (CLogicManager.Instance.IsLogicInCreation<CGuiLogicBase>())
			{
				return true;
			}

			List<CGuiLogicBase> logics = CLogicManager.Instance.GetLogics<CGuiLogicBase>();
			foreach (CGuiLogicBase logic in logics) 
			{
				if (logic.IsPopup)
				{
					return true;
				}
				// Besides popups, any open logic whose exact runtime type is in the list counts;
				// types are compared with ==, so subclasses of a listed type do not match.
				foreach(Type logicType in additionalLogics)
				{
					if (logic.GetType() == logicType)
                    {
                        return true;
                    }
				}
			}			

			return false;
		}

		private void TriggerAllDialogsClosed()
		{
			CLogicManager.Instance.RemoveListener(this);
			CLogicQueueManager.Instance.delegatePopupLogicDeactivated -= OnPopupLogicDeactivated;
			m_bListeningForEvents = false;
			CDralaviaDebug.Assert(m_OnAllDialogsClosed != null, "On All Dialogs Closed output is missing on node " + ID);
			m_OnAllDialogsClosed.Execute();
		}

		public void OnLogicAction(CLogic _Logic, CLogicManager.EAction _Action)
		{
			if (_Action == CLogicManager.EAction.eReleasing)
			{
				if (!IsAnyPopupLogicOpen())
				{
					TriggerAllDialogsClosed();
				}
			}
		}

		private void OnPopupLogicDeactivated()
		{
			if (!IsAnyPopupLogicOpen())
			{
				TriggerAllDialogsClosed();
			}
		}

		public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
		}

		public override void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);
		}
	}
}
