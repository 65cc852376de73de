/*
 * Keeps the player's garage, a list of entities that wait to be claimed, and gives each one a UID
 * through an allocator so it can be looked up, synced and later freed. AddEntity and RemoveEntity
 * record KPIs and only flag changes. The backend sync of dirty entities and the purge of entities
 * marked for removal both happen in OnUpdateManager, with serialization first and removal second.
 * CheckForNewEntitiesAndNotify compares entity timestamps with a last-notification date, queues a
 * popup for new entries, auto-claims entries whose type is flagged auto-claim, and then advances
 * that date. Serialize and OnDeSerialize convert the whole list to and from the GARAGE_ENTITY
 * category of a serialized container.
 */
using UnityEngine;
using System.Collections.Generic;

using HarborMaster.KPI;

namespace HarborMaster
{
    public class CGarageManager : CSerializableManagerBase
    {
        /// <summary>
        /// Set in OnAddManager and cleared in OnRemoveManager, so Instance is null outside that
        /// window.
        /// </summary>
        private static CGarageManager s_Instance;

        private CGarage                   m_Garage                = new CGarage();
        /// <summary>
        /// Starts as SDateTime.Invalid and only moves forward through UpdateLastNotificationDate;
        /// entities with a later timestamp count as new.
        /// </summary>
        private SDateTime                 m_lastNotificationDate  = SDateTime.Invalid;
        /// <summary>
        /// Maps UIDs to entities for GetEntityByUID. A UID is allocated on add, on deserialize or
        /// on sync of an entity that has none, and it is freed when a marked entity is purged in
        /// OnUpdateManager.
        /// </summary>
        private Dralavia.CUIDAllocator<CGarageEntity> m_uidAllocator   = new Dralavia.CUIDAllocator<CGarageEntity>();

        // ========================================

        public CGarageManager() :
            base()
        {}

        // ========================================

        public static CGarageManager Instance
        {
            get { return s_Instance; }
        }

        /// <summary>
        /// Empties the entity list and the UID allocator; the last notification date keeps its
        /// value.
        /// </summary>
        public void Clear()
        {
            m_Garage.Clear();
            m_uidAllocator.Clear();
        }

        public SDateTime LastNotificationDate
        {
            get { return m_lastNotificationDate; }
        }

        public void UpdateLastNotificationDate(SDateTime _date)
        {
            // Only moves forward. With the stored date at 100 s, a call with 90 s leaves 100 and a
            // call with 120 s sets 120.
            if (m_lastNotificationDate.Seconds < _date.Seconds )
            {
                m_lastNotificationDate.Seconds = _date.Seconds;
            }
        }

        // ============================================================
        // CDralaviaManagerBase

        protected override void OnAddManager()
        {
            base.OnAddManager();
            s_Instance = this;

            // While this is false, OnUpdateManager returns early, so no sync or purge happens
            // until UpdatingEnabled is set to true.
            UpdatingEnabled = false;
        }

        protected override void OnRemoveManager()
        {
            base.OnRemoveManager();
            s_Instance = null;
        }

        // ============================================================
        
        public void AddEntity(CGarageEntity _entity, CGarageEntityKPI _kpi)
        {
            // A UID of -1 marks an entity that is not yet registered with the allocator.
            CDralaviaDebug.Assert(_entity.uid == -1, "That entity seems to be already registered.");

            m_uidAllocator.AllocateAndRegisterUID(_entity);
            m_Garage.entities.Add(_entity);

            // Stamping with the current time lets IsGarageEntityNew report the entity as long as
            // the time is later than the last notification date.
            _entity.Timestamp = SDateTime.Now();

            _kpi.garageEntryUID = _entity.uid;

            // Dirty queues the entity for backend sync on the next enabled OnUpdateManager pass.
            _entity.Dirty = true;

            CKPIManager.Instance.AddKPI(_kpi);
        }

        public void RemoveEntity(CGarageEntity _entity, CGarageEntityKPI _kpi)
        {
            CDralaviaDebug.Assert(m_Garage.entities.Contains(_entity), "Entity to remove not in garage at all.");

            // Only flags the entity. It stays in the list, counted and indexable, until
            // OnUpdateManager has synced it and then drops it and frees its UID.
            _entity.MarkForRemovalFromGarage();

            // The UID is still valid here because it is freed only during the later purge.
            _kpi.garageEntryUID = _entity.uid;
            
            CKPIManager.Instance.AddKPI(_kpi);
        }

        public int GetNumEntities()
        {
            return m_Garage.entities.Count;
        }

        public CGarageEntity GetEntity(int _idx)
        {
            // The index must be in 0..GetNumEntities()-1, and the entry may already be marked for
            // removal.
            return m_Garage.entities[_idx];
        }

        public CGarageEntity GetEntityByUID(int _uid)
        {
            return m_uidAllocator.GetObjectByUID(_uid);
        }

        public List<CGarageEntity> GetEntitiesByType(EGarageEntryType _type)
        {
            // Builds a fresh list on each call. It is empty when no entity has that type, and it
            // includes entities marked for removal.
            List<CGarageEntity> res = new List<CGarageEntity>();

            foreach(CGarageEntity ent in m_Garage.entities)
            {
                if (ent.EntryType == _type)
                    res.Add(ent);
            }

            return res;
        }

        public void CheckForNewEntitiesAndNotify()
        {
            List<CGarageEntity> newEntries = new List<CGarageEntity>();

            foreach (CGarageEntity ent in m_Garage.entities)
            {
                if (IsGarageEntityNew(ent))
                {
                    // Clear the timestamp, so that the entity isn't considered new next time
                    newEntries.Add(ent);
                    ent.Timestamp = new SDateTime(0);
                    // Dirty makes the cleared timestamp reach the backend on the next sync.
                    ent.Dirty = true;
                }
            }

            CDralaviaDebug.Log("New entities in garage: " + newEntries.Count);

			// The popup is queued only when something is new; auto-claim and the date update below
			// run either way.
			if (newEntries.Count > 0)
            {
                // Show popup
                CBoughtItemsDialogParams param = new CBoughtItemsDialogParams();
                param.entities = newEntries;

                CLogicQueueManager.Instance.QueueLogic<CBoughtItemsDialog>(param);
            }

            // Auto-claim whatever needs to be auto-claimed
            AutoClaimEntities();

            // Advancing the date after the scan means only entities stamped later than now count
            // as new on the next check.
            UpdateLastNotificationDate(SDateTime.Now());
        }

        public bool IsGarageEntityNew (CGarageEntity _entity)
        {
            // Strictly later: a timestamp of 500 against a last notification date of 500 returns
            // false.
            if (_entity.Timestamp.Seconds > m_lastNotificationDate.Seconds )
                return true;

            return false;
        }


        private void AutoClaimEntities()
        {
            foreach (CGarageEntity ent in m_Garage.entities)
            {
                // Entities already marked are skipped, so a second pass before the purge doesn't
                // claim them again.
                if (!ent.IsMarkedForRemoval && GarageEntryTypeAttribute.IsAutoClaim(ent.EntryType))
                {
                    CGarageEntityKPI kpi = new CGarageEntityKPI(EKPIType.GARAGE_ENTRY_CLAIMED, EKPIReason.REASON_CLAIMED_FROM_GARAGE,
                        ent.DescriptionId);
                    kpi.garageEntryUID = ent.uid;

                    // Each branch casts SerializedData to the type of its entry: CResourceItemData
                    // for resource items, CSerializedInventoryEntry for exhibition items and
                    // building parts, CSerializedCharacter for special characters.
                    if (ent.EntryType == EGarageEntryType.RESOURCE_ITEM)
                    {
                        CResourceItemData item = (CResourceItemData) ent.SerializedData;
                        CResourceKPI resKPI = new CResourceKPI(EKPIReason.REASON_CLAIMED_FROM_GARAGE);
                        resKPI.uid = ent.uid;

                        CPlayerManager.Instance.AdjustResourceAmount(item, true, resKPI);
                    }
                    else if (ent.EntryType == EGarageEntryType.EXHIBITION_ITEM)
                    {
                        CSerializedInventoryEntry item = (CSerializedInventoryEntry)ent.SerializedData;
                        CResourceKPI resKPI = new CResourceKPI(EKPIReason.REASON_CLAIMED_FROM_GARAGE);
                        resKPI.uid = ent.uid;

                        HorseFarm.Exhibitions.CExhibitionInventoryManager.Instance.AddItemAmount(item.itemId, item.count, resKPI);
                    }
                    else if (ent.EntryType == EGarageEntryType.BUILDING_PART)
                    {
                        CSerializedInventoryEntry item = (CSerializedInventoryEntry)ent.SerializedData;
                        CResourceKPI resKPI = new CResourceKPI(EKPIReason.REASON_CLAIMED_FROM_GARAGE);
                        resKPI.uid = ent.uid;

                        CInventoryManager.Instance.Inventory.AddItem(item.itemId, item.count, resKPI);
                    }
                    else if (ent.EntryType == EGarageEntryType.CHARACTER_SPECIAL)
                    {
                        CSerializedCharacter chData = (CSerializedCharacter)ent.SerializedData;

                        // Actually create a character based on this description
                        chData.gridPos = CCharacterManager.Instance.FindNearestValidGridPos(CEntityManager.Instance.MainBuilding.GridPosition);

                        CEntityCharacterSpecial ch = (CEntityCharacterSpecial)CEntityFactory.Instance.CreateEntity(
                            new CEntityDescriptionContainer(ent.DescriptionId) );

                        ch.OnDeSerialize(chData);

                        ch.CreateVisualObject();
                        CEntityManager.Instance.AddEntityGridObject(ch);
                        // Only dirty is set here; the character still has to be synced back.
                        ch.dirty = true; // To be serialized back to server

                        CKPI charKPI = new CEntityKPI(EKPIType.ENTITY_ADDED_FROM_GARAGE, ch.uid, ch.EntityId);
                        CKPIManager.Instance.AddKPI(charKPI);

                        // Ties the garage claim KPI to the character that was just created.
                        kpi.entityUID = ch.uid;
                    }
                    else
                    {
                        throw new System.NotImplementedException("TODO: implement AutoClaimEntities() for garage entity type " + ent.EntryType);
                    }

                    // RemoveEntity only flags the entity, so the list this foreach walks is not
                    // changed during the loop.
                    RemoveEntity(ent, kpi);
                }
            }
        }

        // ============================================================
        // ICQSerializable
        protected override void OnUpdateManager(float aTimeElapsed)
        {
            base.OnUpdateManager(aTimeElapsed);

            if (!UpdatingEnabled)
                return;

            foreach(CGarageEntity ent in m_Garage.entities)
            {
                if (ent.Dirty)
                {
                    // An entity without a UID gets one before serializing, so the synced record
                    // carries a UID.
                    if (ent.uid == -1)
                        m_uidAllocator.AllocateAndRegisterUID(ent);

                    CSerializedGarageEntity serGarageEntry = ent.Serialize();

                    // Request backend syncronisation!
                    CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.GARAGE_ENTITY, serGarageEntry);

                    // Clearing Dirty after SyncData sends each change once, until the entity is
                    // flagged again.
                    ent.Dirty = false;
                }
            }

            // After all entities were serialized, remove the ones that have been marked for removal
            for (int i = m_Garage.entities.Count - 1; i >= 0; i--)
            {
                CGarageEntity ent = m_Garage.entities[i];

                if (ent.IsMarkedForRemoval)
                {
                    // Removal runs only after the sync pass above, so the last dirty state of a
                    // marked entity is sent before it leaves the list. The loop runs backward so
                    // that a removal doesn't shift entries that have not been visited yet.
                    m_Garage.entities.Remove(ent);
                    m_uidAllocator.FreeUID(ent);
                }
            }
        }

        public override CSerializedEntityListContainer Serialize()
        {
            // Also includes entities that are marked for removal but that OnUpdateManager has not
            // purged yet.
            CSerializedEntityListContainer ret = new CSerializedEntityListContainer();

            for(int i = 0; i < m_Garage.entities.Count; i++)
            {
                CSerializedGarageEntity serEnt = m_Garage.entities[i].Serialize();
                ret.AddEntity(ESerializedEntityCategory.GARAGE_ENTITY, serEnt);
            }

            return ret;
        }

        public override void OnDeSerialize(CSerializedEntityListContainer _container)
        {
            // Only the entity list is cleared here; the allocator keeps its registrations.
            m_Garage.Clear();

            CSerializedEntityList serEntList = _container.GetEntityListOrNull(ESerializedEntityCategory.GARAGE_ENTITY);
            // If the container has no garage list, the garage stays empty.
            if (serEntList == null)
                return;

            for(int i = 0; i < serEntList.Count; i++)
            {
                // The cast expects every entry in the GARAGE_ENTITY list to be a
                // CSerializedGarageEntity.
                CSerializedGarageEntity serGarageEntry = (CSerializedGarageEntity) serEntList[i];
                
                CGarageEntity ent = new CGarageEntity();
                ent.DeSerialize(serGarageEntry);

                // Registers each loaded entity with the allocator so that GetEntityByUID can find
                // it.
                m_uidAllocator.AllocateAndRegisterUID(ent);
                
                m_Garage.entities.Add(ent);
            }
        }


    }

}
