#define allow_debug_printing

using System.Collections; using System.Collections.Generic; using UnityEngine;
using HarborMaster;

public class CQuestTriggers : CSerializableManagerBase
{
#region Attributes

	private   CDralaviaGenericDelegate<System.Action<string, float>>	m_TriggerReceivers;
	private   bool							m_TriggersDirty			= false;
	private   bool							m_SerializationEnabled	= true;

	private Dictionary<string, float>				m_Values				= new Dictionary<string, float>();
	private Dictionary<string, float>				m_SerializedValues		= new Dictionary<string, float>();
	
	private static CQuestTriggers           s_Instance;


	private static string[]                 sm_SerializedTriggers   = { "ShowGUI", "TutEvent" };


#endregion

#region Accessors

	public static CQuestTriggers            Instance                { get { return s_Instance;                  } set { s_Instance = value;                 } }

	public CDralaviaGenericDelegate<System.Action<string, float>> TriggerReceivers { get { return m_TriggerReceivers;    } set { m_TriggerReceivers = value;         } }
	
	public Dictionary<string,float>.KeyCollection AllTriggerNames { get { return m_Values.Keys;              } }

#endregion

#region Overrides

	protected override void					OnAddManager			() 
	{
		base.OnAddManager();
		s_Instance				    = this;

		UpdatingEnabled			    = false;

	}
	protected override void					OnRemoveManager			() 
	{
		s_Instance = null;
		base.OnRemoveManager();
	}

	protected override void					OnUpdateManager			( float aTimeElapsed ) 
	{
		base.OnUpdateManager		( aTimeElapsed );

		#region Disabled

		if ( !UpdatingEnabled )
		{
			return;
		}

		#endregion

        #region Serialized Quests are dirty.

        if (m_SerializationEnabled && m_TriggersDirty)
		{
			SerializeManager(); 
		}

        #endregion
	}

	#region Serialization
	private void SerializeManager()
	{
		if ( m_SerializationEnabled )
		{
			CSerializedQuestTriggers	serializeObj				=	SerializeQuestTriggers();

			CGameServiceManager.Instance.SyncData( ESerializedEntityCategory.QUESTTRIGGER, serializeObj );
		}
		
		m_TriggersDirty = false;
	}

	public override void				OnDeSerialize			( CSerializedEntityListContainer _container )
	{
		Clear();

		CSerializedEntityList			list					= _container.GetEntityListOrNull( ESerializedEntityCategory.QUESTTRIGGER );
		if ( list != null )
		{
			CDralaviaDebug.Assert( list.Count == 0 || list.Count == 1 );
			for ( int i = 0; i < list.Count; ++i )
			{
				
				CSerializedQuestTriggers	serial					= list[ i ] as CSerializedQuestTriggers;
				serial.ToDictionary( m_Values );
				serial.ToDictionary( m_SerializedValues );

			}
		}

	}

	public void Clear()
	{
		m_Values.Clear();
		m_SerializedValues.Clear();
	}
#endregion

	#endregion

	#region Trigger

	public void					Trigger								( string _Trigger )
	{
		TriggerAbs( _Trigger, 1.0f );
	}

	
	public void					Trigger								( string _Trigger, string _Parameter )
	{
		TriggerAbs( _Trigger, _Parameter );
	}
	
	public void					Trigger								( string _Trigger, string _Parameter, float _Count )
	{
		TriggerAbs( _Trigger, _Parameter, _Count );
	}

	public void					TriggerAbs							( string _TriggerName )
	{
		_TriggerAbs( _CalcTriggerName(_TriggerName, null), 1.0f );
	}
	
	public void					TriggerAbs							( string _TriggerName, int _Count )
	{
		_TriggerAbs( _CalcTriggerName(_TriggerName, null), _Count );
	}
	
	public void					TriggerAbs							( string _TriggerName, float _Count )
	{
		_TriggerAbs( _CalcTriggerName(_TriggerName, null), _Count );
	}

	public void					TriggerAbs							( string _TriggerName, string _Parameter )
	{
		_TriggerAbs( _CalcTriggerName(_TriggerName, _Parameter), 1.0f );
	}
	
	public void					TriggerAbs							( string _TriggerName, string _Parameter, int _Count )
	{
		_TriggerAbs( _CalcTriggerName(_TriggerName, _Parameter), _Count );
	}
	
	public void					TriggerAbs							( string _TriggerName, string _Parameter, float _Count )
	{
		_TriggerAbs( _CalcTriggerName(_TriggerName, _Parameter), _Count );
	}

	public void					TriggerRel							( string _TriggerName )
	{
		_TriggerRel( _CalcTriggerName(_TriggerName, null), 1.0f );
	}
	
	public void					TriggerRel							( string _TriggerName, string _Parameter )
	{
		_TriggerRel( _CalcTriggerName(_TriggerName, _Parameter), 1.0f );
	}
	
	public void					TriggerRel							( string _TriggerName, string _Parameter,  int _Count )
	{
		_TriggerRel( _CalcTriggerName(_TriggerName, _Parameter), _Count );
	}
	
	public void					TriggerRel							( string _TriggerName, string _Parameter, float _Count )
	{
		_TriggerRel( _CalcTriggerName(_TriggerName, _Parameter), _Count );
	}
	
	private string				_CalcTriggerName					( string _TriggerName, string _Parameter )
	{
		if ( string.IsNullOrEmpty(_Parameter) )
		{
			return _TriggerName;
		}
		
		return ( _TriggerName + "\\" + _Parameter );
	}
	
	
	private void				_TriggerAbs							( string _Trigger, float _Count )
	{
		float			oldValue				= 0.0f;
		if ( m_Values.TryGetValue(_Trigger, out oldValue) )
		{
			if ( !Mathf.Approximately(oldValue, _Count) )
			{
				UpdateValues( _Trigger, _Count );
			}
		}
		else
		{
			UpdateValues( _Trigger, _Count );
		}

		SendTrigger( _Trigger, _Count );
	}

	private void				_TriggerRel							( string _Trigger, float _Count )
	{
		float			oldValue				= 0.0f;
		m_Values.TryGetValue(_Trigger, out oldValue);

		float			newValue				= oldValue + _Count;
			
		UpdateValues( _Trigger, newValue );
		SendTrigger( _Trigger, newValue );
	}

	private void				UpdateValues						( string _Trigger, float _Count )
	{
#if allow_debug_printing
		CDralaviaDebug.Log( "UpdateValue "+ _Trigger +" => "+ _Count );
#endif

		m_Values[ _Trigger ]			= _Count;
		if ( IsSerializedTrigger( _Trigger ) )
		{
			m_SerializedValues[ _Trigger ]	= _Count;
			m_TriggersDirty			= true;
		}
	}

	private void				SendTrigger							( string _Trigger, float _Count )
	{
		if ( m_TriggerReceivers!=null && m_TriggerReceivers.Valid )
		{
			m_TriggerReceivers.Invoke( _Trigger, _Count );
		}
	}

	public bool					IsSerializedTrigger					( string _Trigger )
	{
		if ( m_SerializedValues.ContainsKey(_Trigger) )
		{
			return true;
		}

		foreach( string it in sm_SerializedTriggers )
		{
			if ( _Trigger.StartsWith(it) )
				return true;
		}

		return false;
	}

#endregion



	#region QuestTriggers

	private CSerializedQuestTriggers SerializeQuestTriggers()
	{
		CSerializedQuestTriggers result = new CSerializedQuestTriggers();
		result.FromDictionary(m_SerializedValues);
		return result;
	}

	private void DeSerializeQuestTriggers(CSerializedQuestTriggers serialQuest)
	{
		if ( serialQuest != null )
		{
			serialQuest.ToDictionary( m_Values );
		}
	}

	private void DeSerializeQuestTriggers(CSerializedEntityList list)
	{
		if(list != null)
		{
			CDralaviaDebug.Assert( list.Count == 0 || list.Count == 1 );
			for ( int i = 0; i < list.Count; ++i )
			{
				CSerializedQuestTriggers serial = (CSerializedQuestTriggers)list[ i ];
				DeSerializeQuestTriggers(serial);
			}
		}
	}

#endregion


#region Query

	public bool					CheckTriggered						( string _TriggerName )
	{
		return CheckTriggered( _TriggerName, 1.0f );
	}

	public bool					CheckTriggered						( string _TriggerName, string _Parameter )
	{
		return CheckTriggered( _TriggerName + "\\" + _Parameter, 1.0f );
	}
	
	public bool					CheckTriggered						( string _TriggerName, string _Parameter, float _Value )
	{
		return CheckTriggered( _TriggerName + "\\" + _Parameter, _Value );
	}

	public bool					CheckTriggered						( string _TriggerName, float _Value )
	{
		float outValue				= 0.0f;
		if ( m_Values.TryGetValue(_TriggerName, out outValue) )
		{
			if ( outValue >= _Value || Mathf.Approximately(outValue, _Value) )
			{
				return true;
			}
		}

		return false;
	}

	public bool						GetTriggerValue						( string _TriggerName, out float _Value )
	{
		if ( m_Values.TryGetValue(_TriggerName, out _Value) )
		{
			return true;
		}

		return false;
	}

	public bool						HasTrigger							( string _TriggerName )
	{
		float								dummy				= 0.0f;
		if ( m_Values.TryGetValue(_TriggerName, out dummy) )
		{
			return true;
		}
		
		return false;
	}
#endregion
}
