/*
 * Batches changed entities of one type for delta sync with a server, in three sets: entries
 * waiting to be sent, entries in the current transaction, and a baseline of what was last
 * committed. Enqueue merges entries by uniqueId into the waiting list. BeginSyncTransaction moves
 * them into the transaction and turns each into a JSON diff against its baseline copy.
 * CommitSyncTransaction then writes them into the baseline and removes destroyed ones. A second
 * Begin throws while the previous transaction is neither committed nor cleared, and Clear resets
 * all three sets.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace HarborMaster.GameService
{
    public class CSyncQueue
    {
        /// <summary>
        /// Pairs a queued entity with the UTC time this wrapper was created; AddToQueue compares
        /// these times to keep only the newest entry per uniqueId.
        /// </summary>
        private class CTimestampedSerializable
        {
            public IJsonSerializable data = null;
            public DateTime timestamp = DateTime.UtcNow;
        }

        private List<CTimestampedSerializable> m_objectsWaitingForSync = new List<CTimestampedSerializable>();
        private List<CTimestampedSerializable> m_objectsCurrentlyBeingSynced = new List<CTimestampedSerializable>();
        /// <summary>
        /// Baseline of entities as of the last commit. It is looked up by uniqueId to build diffs
        /// and to tell whether a destroyed entity was ever committed.
        /// </summary>
        private CSerializedEntityList m_objectsAlreadySynced = null;

        private Type m_serializableType = null;

        public CSyncQueue(Type _serializableType)
        {
            m_serializableType = _serializableType;
            m_objectsAlreadySynced = new CSerializedEntityList(m_serializableType);
        }

        public void Clear()
        {
            m_objectsAlreadySynced = new CSerializedEntityList(m_serializableType);
            m_objectsWaitingForSync = new List<CTimestampedSerializable>();
            m_objectsCurrentlyBeingSynced = new List<CTimestampedSerializable>();
        }

        /// <summary>
        /// Counts only waiting entries; entries inside an open transaction don't make the queue
        /// non-empty.
        /// </summary>
        public bool IsEmpty()
        {
            return m_objectsWaitingForSync.Count == 0;
        }

        public bool IsSyncTransactionInProgress()
        {
            return m_objectsCurrentlyBeingSynced.Count > 0;
        }

        // enqueue an entity for sync.
        public void Enqueue(IJsonSerializable _serializedEntity)
        {
            // Entities of the queue's type or a subclass pass. For any other type the assert's
            // condition is false, so every mismatch gets reported.
            if (_serializedEntity.GetType() != m_serializableType && !_serializedEntity.GetType().IsSubclassOf(m_serializableType))
            {
                CDralaviaDebug.Assert(_serializedEntity.GetType() == m_serializableType, 
                                 "CSyncQueue(" + m_serializableType + "): Tried to enqueue wrong type (or not derived from): " + _serializedEntity.GetType());
            }

            var stamped = new CTimestampedSerializable();
            stamped.data = _serializedEntity;
            AddToQueue(stamped);
        }

        // starts a sync transaction (we got a tick message). all waiting objects are taken over and serialized
        public JSONNode BeginSyncTransaction()
        {
            // The transaction list is emptied only by Commit or Clear, so a failed send leaves
            // Begin throwing until one of them runs.
            if (IsSyncTransactionInProgress())
            {
                throw new GameServiceException("CSyncQueue<" + m_serializableType + ">: transaction already in progress!");
            }

            int ataIdx = 0;
            while (ataIdx < m_objectsWaitingForSync.Count)
            {
                var stamped = m_objectsWaitingForSync[ataIdx];
                // Example: uid 7, created and destroyed before any commit, isn't in the baseline,
                // so it is dropped here and never sent. A destroyed entity that is already in the
                // baseline is still sent.
                bool shouldNotSync = stamped.data.destroyed && (m_objectsAlreadySynced.GetByUID(stamped.data.uniqueId) == null);
                if (shouldNotSync) // deleted before synced the first time -> do not sync at all!
                {   
                }
                else 
                {
                    m_objectsCurrentlyBeingSynced.Add(stamped);
                }
                
                ++ataIdx;
            }
            // take over all objects waiting for sync
            m_objectsWaitingForSync.Clear();

            // serialize them! 
            JSONNode root = new JSONArray();

            for (int syncIdx = 0; syncIdx < m_objectsCurrentlyBeingSynced.Count; ++syncIdx)
            {
                var stamped = m_objectsCurrentlyBeingSynced[syncIdx];
                // Null for entities that were never committed, so ToJSONDiff gets no baseline for
                // them.
                IJsonSerializable alreadySyncedEntity = m_objectsAlreadySynced.GetByUID(stamped.data.uniqueId);
                root.Add(stamped.data.ToJSONDiff(alreadySyncedEntity));
            }

            return root;
        }
        
        // mark all synced items as synced!  
        public void CommitSyncTransaction()
        {
            for (int ataIdx = 0; ataIdx < m_objectsCurrentlyBeingSynced.Count; ++ataIdx)
            {
                IJsonSerializable data = m_objectsCurrentlyBeingSynced[ataIdx].data;
                // Destroyed entities leave the baseline. All others add or replace their baseline
                // entry, so their next diff starts from what was just sent.
                if (data.destroyed)
                {
                    m_objectsAlreadySynced.RemoveByUID(data.uniqueId);
                }
                else
                {
                    m_objectsAlreadySynced.AddOrReplace(m_objectsCurrentlyBeingSynced[ataIdx].data);
                }
            }
            
            m_objectsCurrentlyBeingSynced.Clear();
        }
        
        // this is used to update the already-synced object set from non-delta sync obejct sources.
        public void AddAsAlreadySynced(IJsonSerializable _serializable)
        {
            // Changes the baseline without queueing anything, so later diffs for this uid are
            // computed against the given entity.
            m_objectsAlreadySynced.AddOrReplace(_serializable);
        }

        private void AddToQueue(CTimestampedSerializable _stamped)
        {
            CTimestampedSerializable queued = FindInQueueByUID(_stamped.data.uniqueId);
            if (queued != null)
            {
                // Later entries win. The queued wrapper keeps its list position but takes the
                // newer data and timestamp, so each uid appears at most once per transaction.
                if (queued.timestamp <= _stamped.timestamp)
                {
                    queued.timestamp = _stamped.timestamp;
                    queued.data = _stamped.data;
                }
                else
                {
                    // this cannot happen because game logic has no means of changing history
                    throw new GameServiceException("Unsupported adding to queue with lower timestamp: " + _stamped.data.uniqueId + " t: " + _stamped.timestamp + " tfound: " + queued.timestamp);
                }
            }
            else
            {
                m_objectsWaitingForSync.Add(_stamped);
            }
        }

        private CTimestampedSerializable FindInQueueByUID(int _uid)
        {
            // Scans only the waiting list. An entity enqueued while a transaction is open gets a
            // fresh waiting entry and goes out in the next transaction.
            for (int ataIdx = 0; ataIdx < m_objectsWaitingForSync.Count; ++ataIdx)
            {
                CTimestampedSerializable wobj = m_objectsWaitingForSync[ataIdx];
                if (wobj.data.uniqueId == _uid)
                {
                    return wobj;
                }
            }
            
            return null;
        }

        public void DebugPrintAlreadySynced()
        {         
            string s = "CSyncQueue: " + m_serializableType + "\n";
            for (int ataIdx = 0; ataIdx < m_objectsAlreadySynced.Count; ++ataIdx)
            {
                var obj = m_objectsAlreadySynced[ataIdx];
                s += obj.ToJSON().ToString() + "\n";
            }
            CDralaviaDebug.Log(s);
        }

        public void DebugPrintWaitingForSync()
        {         
            string s = "CSyncQueue: " + m_serializableType + "\n";
            for (int ataIdx = 0; ataIdx < m_objectsWaitingForSync.Count; ++ataIdx)
            {
                var wObj = m_objectsWaitingForSync[ataIdx];
                s += wObj.data.ToJSON().ToString() + "\n";
            }
            CDralaviaDebug.Log(s);
        }
    }
}
