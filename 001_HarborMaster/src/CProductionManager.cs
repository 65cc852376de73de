using System;
using Dralavia;
using Dralavia.Xml;
using HarborMaster;

/// <summary>
/// Production manager handle all current productions of all entities.
/// A Producer can generate new Output form multiple resources.
/// For example: 3 eggs + 1 maize = 1 egg-maize = 300 gold
/// -> 3 eggs and 1 maize is a In-Table
/// -> if no entry in In-Table, its a infinit generator (like gold mine)
/// -> 1 egg-maize = 300 gold is a Out-Table an the entry in the in-table direct come out as out-item
/// -> if entry Out-Table is positive its a reward (like gold) if its negativ, its a generator of items
/// -> 300 gold Sell-Table from selling mavemaize at maverickbarn
/// </summary>
public class CProductionManager : CSerializableManagerBase
{
	#region Transaction
	/// <summary>
	/// Since Update could be called multiple after waking up get the current time when a frame is comming.
	/// And save the frame-time in a variable. serveral times the frame can be processe in an loop when no data is there.
	/// </summary>
	public SDateTime CurrentFrameTime
	{
		get
		{ 
			// Asserts the time was set, which OnAddManager guarantees before any update.
			CDralaviaDebug.Assert (m_CurrentFrameTime != SDateTime.Invalid);
			return m_CurrentFrameTime;
		}
	}
	private SDateTime m_CurrentFrameTime = SDateTime.Invalid;
	private SDateTime m_LastFrameTime;
	#endregion

	#region HelperClassesMethods
	Dralavia.CUIDAllocator<CRProducerBase> m_uidAllocator = new Dralavia.CUIDAllocator<CRProducerBase>();
	#endregion

	/// <summary>
	/// Init instance reference and all reference
	/// </summary>
	protected override void OnAddManager ()
	{
		m_Instance = this;
		// Updating starts disabled; producers only tick once something turns it on.
		UpdatingEnabled = false;
		serializationEnabled = true;
		// init the time
		m_CurrentFrameTime = SDateTime.Now();
		
		base.OnAddManager();
	}
	#region Singleton
	public static CProductionManager Instance 
	{ 
		get { return m_Instance;}
	}
	static CProductionManager m_Instance;
	#endregion

	#region Update 
	/// <summary>
	/// Update from framework.
	/// calls the current function in queue
	/// </summary>
	/// <param name="_dt">Time since last Update</param>
	protected override void OnUpdateManager(float _dt)
	{
		base.OnUpdateManager(_dt);
		if (!UpdatingEnabled)
			return;
		// get the current time when a new frame is processed
		m_CurrentFrameTime = SDateTime.Now();
		// if the time has changed since the last frame do the update
		if (m_CurrentFrameTime != m_LastFrameTime)
		{
			CEntityManager.Instance.ForEachEntity(UpdateProducerTime);
		}
		// save the last time till the frame is changed
		m_LastFrameTime = m_CurrentFrameTime;
	}
	#endregion

	public void FinishAllProducers()
	{
		CEntityManager.Instance.ForEachEntity(FinishProducers);
	}

	private void FinishProducers(CEntity _Entity)
	{
		if (_Entity.Producers != null)
		{
			for(int i=0; i<_Entity.Producers.Count;++i)
			{
				if(_Entity.Producers[i].IsRunning)
				{
					// Only running producers are forced done; idle and claimed ones keep their
					// state.
					_Entity.Producers[i].SetDone();
				}
			}
		}
	}

	/// <summary>
	/// Update all producers in thier states
	/// 
	/// Idle
	/// Running
	/// Done
	/// Claimed
	/// 
	/// </summary>
	/// <param name="_Entity">Entity handel by EntityManager for each.</param>
	private void UpdateProducerTime(CEntity _Entity)
	{
		if (_Entity.Producers != null)
		{
			for(int i=0; i<_Entity.Producers.Count; ++i)
			{
				_Entity.Producers[i].OnUpdate(m_CurrentFrameTime);
			}
		}
	}
	/// <summary>
	/// Syncs every dirty producer of the entity with the game service.
	/// </summary>
	/// <param name="_Entity">Entity.</param>
	public void SyncDirtyProducers(CEntity _Entity)
	{
		if (_Entity.Producers != null)
		{
			for(int i=0; i<_Entity.Producers.Count; ++i)
			{
				//Can be in Start, Done
				CRProducerBase producer = _Entity.Producers[i];
				if(producer.dirty)
				{
					// An id of minus one means never registered; one is assigned before
					// serializing so the stored entry is addressable.
					if (producer.uid == -1)
					{
						m_uidAllocator.AllocateAndRegisterUID(producer);
					}
					CSerializedProducer serializedEntry = producer.Serialize();
					CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.PRODUCER, serializedEntry);
					// Cleared only after the sync call, so a throw there leaves the producer
					// marked dirty.
					producer.dirty = false;
				}
			}
		}
	}
	
	/// <summary>
	/// delegate back to unity
	/// </summary>
	/// <param name="_productionData">Produced resource.</param>
	public void NotifyResourceProduced(CProducedResource _productionData)
	{
		if(CDralaviaGenericDelegate<Action<CProducedResource>>.IsValid(CProductionManager.Instance.OnResourceProduced))
		{
			CProductionManager.Instance.OnResourceProduced.Invoke(_productionData);
		}
	}
	
	/// <summary>
	/// delegate back to unity
	/// </summary>
	/// <param name="_producer">Finished producer.</param>
	public void NotifyResourceProductionFinished(CResourceProducer _producer)
	{
		if(CDralaviaGenericDelegate<Action<CResourceProducer>>.IsValid(CProductionManager.Instance.OnResourceProductionFinished))
		{
			CProductionManager.Instance.OnResourceProductionFinished.Invoke(_producer);
		}
	}
	
	#region Serialization
	
	public bool serializationEnabled { get; set; }
	
	public CDralaviaGenericDelegate<Action<CProducedResource>> 		OnResourceProduced;
	public CDralaviaGenericDelegate<Action<CResourceProducer>> OnResourceProductionFinished;
	
	protected override void OnRemoveManager ()
	{
		m_Instance = null;
		base.OnRemoveManager ();
	}
	public void Clear()
	{
		m_uidAllocator.Clear();
		
		serializationEnabled = true;
	}
	
	CSerializedEntityListContainer m_lastSerializedData;
	
	void SerializeProducers(CEntity _Entity)
	{
		if (_Entity.Producers != null)
		{
			for(int i=0; i<_Entity.Producers.Count; ++i)
			{
				CRProducerBase producer = _Entity.Producers[i];
				// Inactive producers are left out of the save.
				if(producer.IsActive)
				{
					if (producer.uid == -1)
					{
						m_uidAllocator.AllocateAndRegisterUID(producer);
					}
					CSerializedProducer serializedEntry = producer.Serialize(); 
					// Written into the field set just before by Serialize, so this must not run
					// outside it.
					m_lastSerializedData.AddEntity(ESerializedEntityCategory.PRODUCER, serializedEntry);
				}
			}
		}
	}
	
	/// <summary>
	/// Serialize this instance. 
	/// Serializes the active producers of all entities in the EntityManager.
	/// </summary>
	/// <returns>Container holding the serialized producers.</returns>
	public override CSerializedEntityListContainer Serialize()
	{		
		m_lastSerializedData = new CSerializedEntityListContainer();
		
		CEntityManager.Instance.ForEachEntity(SerializeProducers);
		
		return m_lastSerializedData;
	}
	
	public override void OnDeSerialize(CSerializedEntityListContainer _container)
	{
		// clear state, because we have gotten a new state from backend
		Clear();
		
		// deserialize Producers
		CSerializedEntityList serializedProducers = _container.GetEntityListOrNull(ESerializedEntityCategory.PRODUCER);
		if(serializedProducers != null)
		{
			for(int i=0; i<serializedProducers.Count; i++)
			{
				CSerializedProducer serializedProducer = (CSerializedProducer)serializedProducers[i];
				CEntity owner = CEntityManager.Instance.GetEntityByUIDOrNull(serializedProducer.ownerUid);
				if(owner != null)
				{
					CRProducerBase producer = owner.GetProducerOrNull(serializedProducer.typeId);
					if(producer != null)
					{
						producer.OnDeSerialize(serializedProducer);
						// Registered after OnDeSerialize, which sets the stored uid before it is
						// registered.
						m_uidAllocator.AllocateAndRegisterUID(producer);
					}
					
					// Unknown producer
					else
					{
						CDralaviaDebug.LogError("Owner entity with uid " + serializedProducer.ownerUid + " "+  
										   "has no producer of type " + CEntityFactory.Instance.DebugPrintType(serializedProducer.typeId) + 
						               	   " saved in serialized producer with uid " + serializedProducer.uid);
						
						// Entries whose owner or producer type no longer exists are flagged
						// destroyed and synced back so the service drops them.
						serializedProducer.destroyed = true;
						CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.PRODUCER, serializedProducer);
					}
				}
				
				// Unknown owner
				else
				{
					CDralaviaDebug.LogError("Owner entity with uid " + serializedProducer.ownerUid + " for serialized producer " + 
					               	   "with uid " + serializedProducer.uid + " not exist");
					
					serializedProducer.destroyed = true;
					CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.PRODUCER, serializedProducer);
				}
			}
		}
	}
	#endregion
}
