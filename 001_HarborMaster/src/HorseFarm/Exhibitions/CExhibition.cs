/*
 * Models one exhibition offer: its category, localized title and description, fee, rewards, up to
 * three requirements, an optional availability window and its lifecycle state. Setting State marks
 * the object dirty on a real change and notifies CExhibitionManager on every assignment, whereas
 * Start and DeSerialize write the state field directly. Once started, Update compares the given
 * time with the recorded begin time. When the window runs out, TryAbort hides the exhibition if
 * the overview menu is open or a link to it is still unclaimed, and aborts it otherwise. Serialize
 * flags an aborted exhibition as destroyed.
 */
using UnityEngine;
using System;

namespace HorseFarm.Exhibitions
{
	public class CExhibition : Dralavia.IUIDObject
	{
		public enum ERequirements
		{
			/// <summary>
			/// REQUIRED_1, REQUIRED_2 and OPTIONAL take indices 0, 1 and 2, and COUNT sizes the
			/// requirement array at 3.
			/// </summary>
			UNDEFINED = -1,
			REQUIRED_1,
			REQUIRED_2,
			OPTIONAL,
			COUNT
		}

		public enum EState
		{
			UNINITIALIZED = -1,
			OPEN,
			/// <summary>
			/// ACTIVE is another name for OPEN, so the two compare equal.
			/// </summary>
			ACTIVE = OPEN,
			HIDDEN,
			ABORTED // Not available anymore
		}

		public int uid
		{
			get { return m_uid; }
			set { m_uid = value; }
		}

		public int descId
		{
			get { return m_descId; }
			set { m_descId = value; }
		}

		public bool IsDirty
		{
			get { return m_bDirty; }
			set { m_bDirty = value; }
		}
		public bool IsNew
		{
			get { return m_IsNew; }
			set
			{
				// Only a real change marks the exhibition dirty.
				if (m_IsNew != value)
				{
					m_IsNew = value;
					IsDirty = true;
				}
			}
		}
		public EExhibitionCategory Category
		{
			get { return m_category; }
			set { m_category = value; }
		}
		public EState State
		{
			get { return m_state; }
			set
			{
				// The manager is notified on every assignment, even when the value is unchanged,
				// but only a change sets IsDirty.
				if (m_state != value)
				{
					IsDirty = true;
				}
				m_state = value;
				CExhibitionManager.Instance.NotifyExhibitionStateChanged(this, value);
			}
		}
		public int TitleLocaId
		{
			get { return m_titleLocaId; }
			set { m_titleLocaId = value; }
		}
		public string GetTitle()
		{
			return CDralaviaLocaManager.GetInstance().Get(m_titleLocaId);
		}
		public int DescLocaId
		{
			get { return m_descLocaId; }
			set { m_descLocaId = value; }
		}
		public string GetDescription()
		{
			return CDralaviaLocaManager.GetInstance().Get(m_descLocaId);
		}
		public bool IsTimeLimited
		{
			// A non-positive duration, including the default -1, means Update never times the
			// exhibition out.
			get { return m_AvailableDuration.SecondsTotal > 0; }
		}
		public STimeSpan AvailableDuration
		{
			get { return m_AvailableDuration; }
			set { m_AvailableDuration = value; }
		}
		public STimeSpan AvailableTimeLeft
		{
			get { return m_AvailableTimeLeft; }
		}
		public STimeSpan Duration
		{
			get
			{
				return m_Duration;
			}
			set
			{
				m_Duration = value;
			}
		}

		public CResourceTable Fee
		{
			get
			{
				return m_fee;
			}
			set
			{
				m_fee = value;
			}
		}

		public CResourceTable Reward
		{
			get
			{
				return m_reward;
			}
			set
			{
				m_reward = value;
			}
		}

		public CResourceTable OptionalReward
		{
			get
			{
				return m_optionalReward;
			}
			set
			{
				m_optionalReward = value;
			}
		}

		/// <summary>
		/// Scales the first row of the winner reward by the generator's losing percentage and
		/// rounds, keeping at least 1. With 0.3, an amount of 10 gives 3, an amount of 2 gives 1
		/// (0.6 rounded), and an amount of 1 gives 0, which is raised to 1. m_reward must be set
		/// and have a row 0.
		/// </summary>
		public CResourceTable CalculateLoserReward()
		{
			CResourceTable ret = new CResourceTable();
			CResourceTable.CTableRow row = m_reward.GetRow(0).Clone();
			row.amount = Mathf.RoundToInt((float)row.amount * CExhibitionManager.Instance.RandomExhibitionGenerator.LosingRewardPercent);
			if (row.amount < 1)
			{
				row.amount = 1;
			}
			ret.AddRow(row);
			return ret;
		}

		public void SetRequirement(ERequirements _idx, CExhibitionRequirement _req)
		{
			m_Requirements[(int) _idx] = _req;
		}

		public CExhibitionRequirement GetRequirement(ERequirements _idx)
		{
			return m_Requirements[(int) _idx];
		}

		private int m_uid = -1;
		private int m_descId = -1;
		private bool m_bDirty = true;
		private EExhibitionCategory m_category = EExhibitionCategory.UNDEFINED;
		private EState m_state = EState.UNINITIALIZED;
		private int m_titleLocaId = -1;
		private int m_descLocaId = -1;
		private STimeSpan m_Duration = new STimeSpan(-1);
		private SDateTime m_AvailableBegin = SDateTime.Invalid;
		private STimeSpan m_AvailableDuration = new STimeSpan(-1);
		private STimeSpan m_AvailableTimeLeft = new STimeSpan(-1);
		private CResourceTable m_fee;
		private CResourceTable m_reward;
		private CResourceTable m_optionalReward;
		/// <summary>
		/// One slot per ERequirements value below COUNT; slots never set stay null.
		/// </summary>
		private CExhibitionRequirement[] m_Requirements = new CExhibitionRequirement[(int) ERequirements.COUNT];
		private bool m_IsNew;

		#region Update
		public void Init()
		{

		}

		/// <summary>
		/// Writes the state field directly, so this neither marks the object dirty nor notifies the
		/// manager; the begin time is recorded only for time-limited exhibitions.
		/// </summary>
		public void Start()
		{
			m_state = EState.OPEN;
			if (IsTimeLimited)
			{
				m_AvailableBegin = SDateTime.Now();
			}
		}

		public void TryAbort()
		{
			// While the overview menu is open, the exhibition is hidden rather than aborted.
			if (CExhibitionOverviewMenu.CurrentInstance != null && CExhibitionOverviewMenu.CurrentInstance.IsMenuOpen)
			{
				State = CExhibition.EState.HIDDEN;
				return;
			}

			// Any link to this exhibition that is not yet claimed also keeps it as HIDDEN; only
			// when none remains is it aborted.
			foreach(var exlink in CExhibitionManager.Instance.ActiveExhibitionLinksList)
			{
				if (exlink.Exhibition == this && exlink.State != CExhibitionLink.EState.CLAIMED)
				{
					State = CExhibition.EState.HIDDEN;
					return;
				}
			}

			Abort();
		}

		public void Abort()
		{
			State = EState.ABORTED;
		}

		public void Update(SDateTime _Now)
		{
			if (m_state == EState.OPEN && IsTimeLimited)
			{
				// Example: a 3600 s window begun 1000 s ago leaves 2600 s. Abort is attempted only
				// once more than 3600 s have passed, not at exactly 3600.
				STimeSpan timespent = _Now - m_AvailableBegin;
				m_AvailableTimeLeft.SecondsTotal = m_AvailableDuration.SecondsTotal - timespent.SecondsTotal;
				if (timespent > m_AvailableDuration)
				{
					TryAbort();
				}
			}
		}
		#endregion Update

		#region Serializable
		public void DeSerialize(CSerializedExhibition _serial)
		{
			m_uid = _serial.uid;
			m_descId = _serial.id;
			m_category = (EExhibitionCategory) _serial.category;
			m_state = (EState) _serial.state;
			m_titleLocaId = _serial.titleLocaId;
			m_descLocaId = _serial.descLocaId;
			m_Duration = new STimeSpan(_serial.duration);
			// m_AvailableTimeLeft is not restored; it is refreshed by the next Update of an open,
			// time-limited exhibition.
			m_AvailableBegin = new SDateTime(_serial.availableBegin);
			m_AvailableDuration = new STimeSpan(_serial.availableDuration);
			if (_serial.requirements != null)
			{
				// Requirements are matched to slots by their position in the saved list.
				for (int a = 0; a < _serial.requirements.Count; ++a)
				{
					m_Requirements[a] = CExhibitionRequirement.Parse(_serial.requirements[a]);
				}
			}
			if (_serial.fee != null)
			{
				m_fee = new CResourceTable(_serial.fee);
			}
			if (_serial.reward != null)
			{
				m_reward = new CResourceTable(_serial.reward);
			}
			if (_serial.optReward != null)
			{
				m_optionalReward = new CResourceTable(_serial.optReward);
			}
			m_IsNew = _serial.isNew;
		}

		public CSerializedExhibition Serialize()
		{
			CDralaviaDebug.Assert(m_descId != -1, "CExhibition's m_descId must be set or the CSerializedCore will be handled as destroyed!");
			var ret = new CSerializedExhibition();
			// An aborted exhibition is written with destroyed set.
			ret.destroyed = m_state == EState.ABORTED;
			ret.uid = m_uid;
			ret.id = m_descId;
			ret.category = (int) m_category;
			ret.state = (int) m_state;
			ret.titleLocaId = TitleLocaId;
			ret.descLocaId = DescLocaId;
			ret.duration = m_Duration.SecondsTotal;
			ret.availableBegin = m_AvailableBegin.Seconds;
			ret.availableDuration = m_AvailableDuration.SecondsTotal;
			var jsonRequirementsArray = new SimpleJSON.JSONArray();
			for (int a = 0; a < m_Requirements.Length; ++a)
			{
				// Empty requirement slots become empty JSON objects, so the array keeps its
				// positions for DeSerialize.
				SimpleJSON.JSONNode jsonRequirements = m_Requirements[a] == null ? new SimpleJSON.JSONClass() : m_Requirements[a].Serialize();
				jsonRequirementsArray.Add(jsonRequirements);
			}
			ret.requirements = jsonRequirementsArray;
			if (m_fee != null)
			{
				ret.fee = m_fee.ToJSON();
			}
			if (m_reward != null)
			{
				ret.reward = m_reward.ToJSON();
			}
			if (m_optionalReward != null)
			{
				ret.optReward = m_optionalReward.ToJSON();
			}
			ret.isNew = m_IsNew;
			return ret;
		}
		#endregion Serializable

		public string ToStringDetailed()
		{
			string ret = "UID: " + m_uid + " State: " + m_state + " Title: " + CDralaviaLocaManager.GetInstance().Get(TitleLocaId);

			if (IsTimeLimited)
			{
				ret += " TimeLeft: " + AvailableTimeLeft.ToString();
			}

			return ret;
		}
	}
}
