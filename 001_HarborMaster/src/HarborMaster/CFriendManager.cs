/*
 * Keeps an in-memory dictionary of friends keyed by id and filled from friends.php responses, or
 * from dummy data when backend services are disabled. Each command (add, delete, accept, reject,
 * getlist) sends an HTTP request and carries the caller's callback as request user data. The
 * response handler merges the returned friend JSON into the dictionary and raises a flag. On the
 * next OnUpdateManager, the flag makes delegateOnFriendsReceived fire once with an OK response.
 * Instance is set when the manager is added and cleared when it is removed. ReInit must run before
 * RequestFriendsList, which asserts it.
 */
namespace HarborMaster
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using SimpleJSON;
	using Dralavia;
	using Dralavia.Http;

	class CFriendManager : CDralaviaManagerBase
	{
		class CFriendListSortComparer : IComparer<Friend>
		{
			/// <summary>
			/// Orders friends: id "0" first, then by ascending state value, then by descending XP.
			/// For two entries in the same state with XP 500 and 300, the result is 300-500=-200,
			/// so the 500 XP friend comes first.
			/// </summary>
			public int Compare(Friend a, Friend b)
			{
				// Sort alpa fest reihenfolge
				if (a.Id == "0")
				{
					return -1;
				}
				if (b.Id == "0")
				{
					return 1;
				}

				if (a.State != b.State)
				{
					return (int)a.State - (int)b.State;
				}

				//XP Sortung für FRIENDS und CANDIDATE_FRIENDS aus denselben Ressourcen.
				return (b.XP) - (a.XP);
			}
		}

		static CFriendManager s_Instance;
		public static CFriendManager Instance 
		{
			get { return s_Instance; }
		}


		private Dictionary<string, Friend> m_Friends = new Dictionary<string, Friend>();
		public CDralaviaGenericDelegate<Action<CAsyncResponse>> delegateOnFriendsReceived;

		/// <summary>
		/// Lets several merges within one frame lead to a single notification, delivered in the
		/// next update rather than inside the HTTP callback.
		/// </summary>
		private bool m_bTriggerFriendsReceivedDelegate = false;

		private bool m_bInitialized = false;



		public bool Initialized
		{
			get { return m_bInitialized; }
		}



		public void Clear()
		{
			// The dictionary is replaced rather than emptied, so a reference obtained earlier from
			// GetFriends still holds the old entries.
			m_Friends = new Dictionary<string, Friend>();
		}

		protected override void OnAddManager()
		{
			s_Instance = this;
			base.OnAddManager ();
		}


		public void ReInit()
		{
			m_bInitialized = true;
		}

		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			s_Instance = null;
		}

		public bool IsFriendListFull()
		{
			// Only friends counted by GetFilteredFriends count toward the limit, so unfriended
			// entries, received requests and sent rejections do not fill the list.
			return GetFilteredFriends().Count >= CRGlobals.FRIENDS_LIST_MAX_LENGTH;
		}

		protected override void OnUpdateManager(float aTimeElapsed)
		{
			base.OnUpdateManager(aTimeElapsed);

			if (m_bTriggerFriendsReceivedDelegate)
			{
				m_bTriggerFriendsReceivedDelegate = false;

				if (delegateOnFriendsReceived != null && delegateOnFriendsReceived.Valid)
				{
					delegateOnFriendsReceived.Invoke(new COkResponse());
				}
			}
		}

		public void AddFriend(string _UserId, Action<CErrorResponse> _UserCallback)
		{
			// The id is URL-escaped here; the callback passed in comes back as m_UserData in
			// OnFriendAdded.
			CHttpRequestManager2.Instance.AddRequest(CBackendServicesManager.Instance.BuildInterfaceUrl("friends.php") + "&cmd=add&id=" + WWW.EscapeURL(_UserId), OnFriendAdded, _UserCallback);
		}

		internal void OnFriendAdded(CHttpRequest2 _Request)
		{
			CErrorResponse err = CBackendServicesManager.GetErrorIfAny(_Request);

			if (err != null)
			{
				CDralaviaDebug.LogError("Could not get friends. ErrorCode: " + err.errorCode + " Err: " + err.errorText);
			}

			// The caller's callback runs before the returned friend is merged, so it still sees
			// the dictionary as it was before the add.
			if (_Request.m_UserData is Action<CErrorResponse>)
			{
				(_Request.m_UserData as Action<CErrorResponse>)(err);
			}
			if (err == null)
			{
				OnReceivedPlayerFriend(_Request.m_WWW.text);
			}
		}

		public void RemoveFriend(string _UserId, Action<CErrorResponse> _OnFriendRemoved)
		{
			string url = CBackendServicesManager.Instance.BuildInterfaceUrl("friends.php") + "&cmd=delete&id=" + _UserId;
			CHttpRequestManager2.Instance.AddRequest(url, OnRemoveFriend, _OnFriendRemoved);
		}

		private void OnRemoveFriend(CHttpRequest2 _Response)
		{
			CErrorResponse err = CBackendServicesManager.GetErrorIfAny(_Response);

			if (err != null)
			{
				CDralaviaDebug.LogError("Could not remove friends. ErrorCode: " + err.errorCode + " Err: " + err.errorText);
			}

			if (_Response.m_UserData is Action<CErrorResponse>)
			{
				(_Response.m_UserData as Action<CErrorResponse>)(err);
			}

			// An error object with code 0 counts as success, so the friend data in the body is
			// merged in that case too.
			if (err == null || err.errorCode == 0) // 0 is OK
			{
				OnReceivedPlayerFriend(_Response.m_WWW.text);
				m_bTriggerFriendsReceivedDelegate = true;
			}
		}

		public void AcceptFriend(string _UserId, Action<CErrorResponse> _OnFriendAccepted)
		{
			string url = CBackendServicesManager.Instance.BuildInterfaceUrl("friends.php") + "&cmd=accept&id=" + _UserId;
			CHttpRequestManager2.Instance.AddRequest(url, OnFriendAccepted, _OnFriendAccepted);
		}

		internal void OnFriendAccepted(CHttpRequest2 _Request)
		{
			CErrorResponse err = CBackendServicesManager.GetErrorIfAny(_Request);
			// Unlike add and remove, accept and reject merge the friend before calling the
			// caller's callback, so that callback already sees the updated state.
			if (err == null)
			{
				OnReceivedPlayerFriend(_Request.m_WWW.text);
				m_bTriggerFriendsReceivedDelegate = true;
			}
			else
			{
				CDralaviaDebug.LogError("Could not accept friend. ErrorCode: " + err.errorCode + " Err: " + err.errorText);
			}

			if (_Request.m_UserData is Action<CErrorResponse>)
			{
				(_Request.m_UserData as Action<CErrorResponse>)(err);
			}
		}

		public void RejectFriend(string _UserId, Action<CErrorResponse> _OnFriendRejected)
		{
			string url = CBackendServicesManager.Instance.BuildInterfaceUrl("friends.php") + "&cmd=reject&id=" + _UserId;
			CHttpRequestManager2.Instance.AddRequest(url, OnFriendRejected, _OnFriendRejected);
		}

		internal void OnFriendRejected(CHttpRequest2 _Request)
		{
			CErrorResponse err = CBackendServicesManager.GetErrorIfAny(_Request);
			if (err == null)
			{
				OnReceivedPlayerFriend(_Request.m_WWW.text);
				m_bTriggerFriendsReceivedDelegate = true;
			}
			else
			{
				CDralaviaDebug.LogError("Could not reject friend. ErrorCode: " + err.errorCode + " Err: " + err.errorText);
			}

			if (_Request.m_UserData is Action<CErrorResponse>)
			{
				(_Request.m_UserData as Action<CErrorResponse>)(err);
			}
		}

		public void RequestFriendsList()
		{
			CDralaviaDebug.Assert(m_bInitialized);
			if (CRGlobals.BACKEND_SERVICES_ENABLED)
			{
				string url = CBackendServicesManager.Instance.BuildInterfaceUrl("friends.php") + "&cmd=getlist";

				CHttpRequestManager2.Instance.AddRequest(url, OnReceivedPlayerFriends);
			}
			else
			{
				// Dummy data goes through the same deferred notification as a backend response, so
				// listeners see no difference in timing.
				CreateDummyFriends();
				m_bTriggerFriendsReceivedDelegate = true;
			}
		}

		internal void OnReceivedPlayerFriends(CHttpRequest2 _Request)
		{
			CErrorResponse err = CBackendServicesManager.GetErrorIfAny(_Request);

			if (err == null)
			{
				CDralaviaDebug.Log("Received PlayerFriends: " + _Request.m_WWW.text);
				OnReceivedPlayerFriends(_Request.m_WWW.text);
			}
			else
			{
				CDralaviaDebug.LogWarning("Received PlayerFriends Error: " + err.ToString());
				if (delegateOnFriendsReceived != null && delegateOnFriendsReceived.Valid)
				{
					// Errors go to the listeners at once, not through the deferred flag, so they
					// arrive inside the HTTP callback.
					delegateOnFriendsReceived.Invoke(err);
				}
			}
		}

		internal void OnReceivedPlayerFriends(string arg)
		{
			// The literal body "false" is treated as invalid data. The flag below is set in both
			// branches, so listeners still receive an OK response.
			if (arg != null && arg != "false")
			{
				JSONNode friends = JSON.Parse(arg);
				// The body is a JSON array, and each element is merged as one friend.
				for (int i = 0; i < friends.Count; ++i)
				{
					OnReceivedPlayerFriend(friends[i]);
				}
				CDralaviaDebug.Log("friend count " + friends.Count);
			}
			else
			{
				CDralaviaDebug.LogError("OnReceivedPlayerList invalid data!");
			}
			m_bTriggerFriendsReceivedDelegate = true;
		}

		void OnReceivedPlayerFriend(string _JsonString)
		{
			OnReceivedPlayerFriend(JSON.Parse(_JsonString));
			m_bTriggerFriendsReceivedDelegate = true;
		}

		void OnReceivedPlayerFriend(JSONNode _FriendData)
		{
			string friendId = (string)_FriendData["id"];
			int state = _FriendData.GetProp("st", -1);

			Friend friend = null;

			// An unknown id creates a new entry; a known one is updated in place, so holders of
			// the Friend object see the change.
			if (!m_Friends.TryGetValue(friendId, out friend))
			{
				friend = new Friend();
				m_Friends[friendId] = friend;
			}

			friend.Id = friendId;
			// Name and picture URL keep their current values when the JSON omits them.
			friend.Name = _FriendData.GetProp("name", friend.Name);
			friend.PictureURL = _FriendData.GetProp("img", friend.PictureURL);
			if (_FriendData["x"] != null)
			{
				// An "x" of 0 marks the friend as not removable, but no value here ever sets
				// isRemovable back to true.
				if (_FriendData["x"].AsInt == 0)
				{
					friend.isRemovable = false;
				}
			}
			if (_FriendData["xp"] != null)
			{
				friend.XP = _FriendData["xp"].AsInt;
			}
			if (_FriendData["pic"] != null)
			{
				friend.PictureId = _FriendData["pic"].AsInt;
			}
			if (_FriendData["v"] != null)
			{
				friend.HelpActions = _FriendData["v"].AsInt;
			}

			// A missing "st" gives -1 and leaves the stored state unchanged.
			if (state != -1)
			{
				friend.StateFromInt(state);
			}

			CDralaviaDebug.Log("Friend added/updated " + friend.ToString() + "\n");
		}

		public Dictionary<string, Friend> GetFriends()
		{
			return m_Friends;
		}

		public Friend GetFriendByPortalId(string _portalId)
		{
			if (m_Friends.ContainsKey(_portalId))
			{
				return m_Friends[_portalId];
			}

			return null;
		}

		public string GetFriendNameByPortalId(string _portalId)
		{
			Friend playerFriend = GetFriendByPortalId(_portalId);

			if (playerFriend != null)
			{
				return playerFriend.Name;
			}
			
			// An unknown id returns a localized placeholder name rather than null.
			return CDralaviaLocaManager.GetInstance().Get(21211);
		}

		public List<Friend> GetFilteredFriends()
		{
			var allResources = new List<Friend>(m_Friends.Count);

			foreach (var f in m_Friends.Values)
			{
				if (f.State != Friend.EState.UNFRIENDED &&
					 f.State != Friend.EState.RECEIVED_REQUEST &&
					 f.State != Friend.EState.SENT_REJECTION
					)
				{
					allResources.Add(f);
				}
			}

			// The sort is applied to a new list on each call; the dictionary itself is not
			// ordered.
			allResources.Sort(new CFriendListSortComparer());
			return allResources;
		}

		public List<Friend> GetFilteredEstablishedFriendOnly()
		{
			var allResources = new List<Friend>(m_Friends.Count);

			foreach (var f in m_Friends.Values)
			{
				if (f.State == Friend.EState.FRIEND)
				{
					allResources.Add(f);
				}
			}
			allResources.Sort(new CFriendListSortComparer());
			return allResources;
		}

		public List<Friend> GetReceivedFriendRequests()
		{
			// Received requests are returned unsorted; the capacity of 8 is only an initial size.
			var allResources = new List<Friend>(8);

			foreach (var f in m_Friends.Values)
			{
				if (f.State == Friend.EState.RECEIVED_REQUEST)
				{
					allResources.Add(f);
				}
			}
			return allResources;
		}

		public void CreateDummyFriends()
		{
			Friend friend = new Friend();
			friend.Id = "1";
			friend.PictureURL = "https://avatars.example/img/avatar/avatar_77.jpg";
			friend.Name = "TestFriend";
			friend.State = Friend.EState.RECEIVED_REJECTION;
			friend.XP = 250000;

			m_Friends[friend.Id] = friend;

			friend = new Friend();
			friend.Id = "2";
			friend.PictureURL = "https://avatars.example/img/avatar/avatar_77.jpg";
			friend.Name = "TestFriend3";
			friend.State = Friend.EState.SENT_REQUEST;
			friend.XP = 250000;

			m_Friends[friend.Id] = friend;

			// Creates ids 3 to 5 as established friends with XP 750000, 1000000 and 1250000;
			// existing entries with ids 1 to 5 are overwritten.
			for (int i = 3; i < 6; i++)
			{
				friend = new Friend();
				friend.Id = i.ToString();
				friend.PictureURL = "https://avatars.example/img/avatar/avatar_77.jpg";
				friend.Name = "DummyFriend" + i;
				friend.State = Friend.EState.FRIEND;
				friend.XP = (i) * 250000;

				m_Friends[friend.Id] = friend;
			}
		}
	}
}
