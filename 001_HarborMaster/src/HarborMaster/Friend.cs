/*
 * Holds one friend's data: id, name, picture id, XP, relationship state and help actions used. It
 * extends the async texture holder so the avatar comes from GetPictureAsync. Level and help
 * actions left are worked out on read from static data tables, and each write to HelpActions is
 * pushed to the listener delegate if one is set and valid.
 */
using System;
using UnityEngine;
using SimpleJSON;

namespace HarborMaster
{
	public class Friend : CAsyncTextureHolder
	{
		public CDralaviaGenericDelegate<System.Action<int> >delegateHelpActionsChanged;
		
		public enum EState
		{
			UNFRIENDED,
			FRIEND,
			SENT_REQUEST,
			RECEIVED_REQUEST,
			SENT_REJECTION,
			RECEIVED_REJECTION,
			SUGGEST_INVITE,
			SUGGEST_ADD,
		}

		private EState					m_eState;
		private string 					m_Id;
		private string 					m_Name;
		private int 					m_xp;
		private int						m_level	= -1; // cached value; calculated on first access to Level
		private int						m_helpActions;
		private int						m_picId;

		public bool isRemovable = true;
	
		public Friend ()
		{
		}

		public string Id
		{
			get { return m_Id; }
			set { m_Id = value; }
		}

		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public int PictureId
		{
			get { return m_picId; }
			set { m_picId = value; }
		}

		public string PictureURL
		{
			get { return m_PictureUrl; }
			set { m_PictureUrl = value; }
		}

		public int XP
		{
			get { return m_xp; }
			set 
			{
				m_xp = value;
			}
		}

		public int Level
		{
			get 
			{
				// -1 marks the level as not yet computed. It is looked up from m_xp once, at the
				// first read, and the cached value is returned after that.
				if (m_level == -1)
				{
					CLevelTable xpLevelTable = CStaticDataManager.Instance.GetXPLevelTable ();
					m_level = xpLevelTable.GetLevelByXP(m_xp);
				}
				
				return m_level;
			}
		}

		public int HelpActions
		{
			get { return m_helpActions; }
			set
			{
				m_helpActions = value;
				// Listeners hear the new count only when the delegate exists and reports Valid;
				// otherwise the value is stored silently.
				if (null != delegateHelpActionsChanged && delegateHelpActionsChanged.Valid)
				{
					delegateHelpActionsChanged.Invoke(m_helpActions);
				}
			}
		}

		public int HelpActionsLeft
		{
			get
			{
				int maxHelpActions = CStaticDataManager.Instance.GetMaxFriendHelpActions();
				// Example: a maximum of 5 with 3 used gives 2; with 7 used the result is -2, which
				// is clamped to 0.
				int left = Mathf.Clamp(maxHelpActions - m_helpActions, 0, maxHelpActions);
				return left;
			}
		}

		public EState State 
		{
			get { return m_eState; }
			set 
			{
				m_eState = value;
			}
		}

		public void StateFromInt(int _State)
		{
			// The cast does not check the range: 0 maps to UNFRIENDED through 7 to SUGGEST_ADD,
			// and any other int is kept as an unnamed state.
			m_eState = (Friend.EState)_State;
		}

		public void GetAvatarImageAsync(Action<Texture,bool> _callback)
		{
			GetPictureAsync(_callback);
		}

		public override string ToString()
		{
			return string.Format("Friend Id:'{0}' Name:'{1}' State:'{2}' Img:'{3}'", Id, Name, State.ToString(), PictureUrl);
		}
	}
}
