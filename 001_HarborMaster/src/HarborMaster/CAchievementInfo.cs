using Dralavia.Xml;

namespace HarborMaster
{
	/// <summary>
	/// Definition of an Achievement in the Achievement registry
	/// </summary>
	public class CAchievementInfo
	{
		private string m_PrefabName = null;
		private int m_AlvarioId = -1;
		private bool m_Enabled = true;

		public int sortIndex;

		//==========================================================
		/// <summary> Create a new AchievementInfo with given name and enabled flag (no AlvarioId!) </summary>
		//==========================================================
		public CAchievementInfo( string _name, bool _enabled)
		{
			m_PrefabName = _name;
			m_Enabled = _enabled;
		}

		//==========================================================
		/// <summary> Create a new AchievementInfo from XmlNode </summary>
		//==========================================================
		public CAchievementInfo( XmlNode _node )
		{
			// Missing attributes keep the defaults: alvarioId -1 (not portal based) and enabled
			// true.
			int alvarioId = -1;
			if( XmlHelper.ParseInt( _node, "alvarioId", out alvarioId ) )
			{
				m_AlvarioId = alvarioId;
			}

			bool enabled = true;
			if( XmlHelper.ParseBool( _node, "enabled", out enabled ) )
			{
				m_Enabled = enabled;
			}

			// No default is set here, so whatever ParseString writes on a missing attribute
			// becomes the name used as the lookup key.
			XmlHelper.ParseString( _node, "prefabName", out m_PrefabName );
		}

		//==========================================================
		/// <summary> Name of the prefab in the Preloaded_Achievements scene </summary>
		//==========================================================
		public string PrefabName
		{
			get{ return m_PrefabName;}
			set{ m_PrefabName = value;}
		}

		//==========================================================
		/// <summary> Get the portal id. Might be -1 for non-portal based achievements. </summary>
		//==========================================================
		public int AlvarioId
		{
			get { return m_AlvarioId; }
			set { m_AlvarioId = value; }
		}

		//==========================================================
		/// <summary> Get if this achievement is a portal based achievement </summary>
		//==========================================================
		public bool IsPortalAchievement
		{
			// Any id of 0 or higher counts as portal based. Only -1 (or lower) marks a plain
			// achievement.
			get { return m_AlvarioId > -1; }
		}
		
		//==========================================================
		/// <summary> Get if this achievement is enabled and will be registed or not </summary>
		//==========================================================
		public bool Enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		//==========================================================
		/// <summary> Serialize achievement for registry </summary>
		//==========================================================
		public void Serialize( XmlNode parent )
		{
			XmlElement achievementNode = new XmlElement( parent );

			achievementNode.Name = "achievement";
			parent.AppendChild( achievementNode );
			
			XmlHelper.AddAttribute( achievementNode, "prefabName", m_PrefabName );

			// Only non-default values are written: enabled is omitted when true and alvarioId when
			// -1. That matches the defaults the XmlNode constructor falls back to, so a save and
			// reload keeps the same values.
			if( !Enabled )
			{
				XmlHelper.AddAttribute( achievementNode, "enabled", m_Enabled.ToString() );
			}

			if( IsPortalAchievement )
			{
				XmlHelper.AddAttribute( achievementNode, "alvarioId", m_AlvarioId.ToString() );
			}
		}
	}
}
