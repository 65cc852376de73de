/*
 * Holds item stacks as a list of entries; AddItem merges into an existing entry with the same id.
 * Each add or remove changes the count, fires the change delegate with the entry and, when a KPI
 * object is given, fills it with the old count and signed difference and passes it to the KPI
 * manager. Entries that fall to zero are dropped. Serialize and DeSerialize convert to and from a
 * serialized entity list, looking up each item's description on load.
 */
using System.Collections.Generic;
using UnityEngine;
using Dralavia.Utils;
using HarborMaster.KPI;

namespace HorseFarm
{
	public class CInventory
	{

        /// <summary>
        /// Also fired for an entry that a removal brings to zero, just before it leaves the list.
        /// </summary>
        public CDralaviaGenericDelegate<System.Action<CInventoryEntry>> delegateInventoryChanged;

        private List<CInventoryEntry> m_Entries = new List<CInventoryEntry>();

		public CInventory()
		{
		}


	
		public void Clear()
		{
			m_Entries.Clear();
		}
		/// <summary>
		/// The count is added as given, with no sign check.
		/// </summary>
		public void AddItem(int id, int count, CResourceKPI _kpi)
		{
            int oldCount = 0;

            bool found = false;
			foreach (CInventoryEntry entry in m_Entries)
			{
				if (entry.ItemType.InventoryID == id)
				{
                    found = true;

                    oldCount = entry.Count;

                    entry.Count += count;

					DispatchInventoryChanged(entry);
					break;
				}
			}
            // An id with no description is logged and not added, yet the KPI below is still sent
            // with old count 0.
            if (found == false)
            {
                CInventoryItemDescription desc = CInventoryManager.Instance.GetDescriptionOrNull(id, true);
                if (desc != null)
                {
                    CInventoryEntry entry = new CInventoryEntry();
                    entry.ItemType = new CInventoryItem(id, desc);
                    entry.Count = count;

                    m_Entries.Add(entry);

                    DispatchInventoryChanged(entry);
                }
                else
                {
                    CDralaviaDebug.LogError("could not add item with id " + id + " because no description was found!");
                }
            }


            if (_kpi != null)
            {
                _kpi.resourceType = CRTypes.EResourceType.COLLECTABLE;
                _kpi.subResourceType = id;
                _kpi.oldvalue = oldCount;
                _kpi.difference = +count;
                CKPIManager.Instance.AddKPI(_kpi);
            }
		}

        public void AddItem(int id, CResourceKPI _kpi)
		{
            AddItem(id, 1, _kpi);
		}

		public int GetNumberOfItems()
		{
			return m_Entries.Count;
		}

		/// <summary>
		/// Throws for an index outside the list, as the List indexer does.
		/// </summary>
		public CInventoryEntry GetItemAt(int idx)
		{
			return m_Entries[idx];
		}

        public CInventoryEntry GetItemById(int id)
        {
            foreach (CInventoryEntry item in m_Entries)
            {
                if (item.ItemType.InventoryID == id)
                {
                    return item;
                }
            }
            return null;
        }

		public bool HasItem(int id)
		{
			foreach (CInventoryEntry item in m_Entries)
			{
				if (item.ItemType.InventoryID == id)
				{
					return true;
				}
			}
			return false;
		}

		public int GetItemCount(int id)
		{
			foreach (CInventoryEntry item in m_Entries)
			{
				if (item.ItemType.InventoryID == id)
				{
					return item.Count;
				}
			}
			return 0;
		}

        /// <summary>
        /// Example: count 3, remove 5 leaves 0 and drops the entry, but the KPI reports old 3 and
        /// difference -5, the requested amount. An absent id changes nothing, yet still sends a KPI
        /// with old count 0.
        /// </summary>
        public void RemoveItem(int id, int count, CResourceKPI _kpi)
		{
            int oldCount = 0;
            CInventoryEntry myEntry = null;

            foreach (CInventoryEntry entry in m_Entries)
			{
				if (entry.ItemType.InventoryID == id)
				{
                    myEntry = entry;
                    oldCount = entry.Count;
                    entry.Count -= count;
					if (entry.Count < 0)
						entry.Count = 0;

					DispatchInventoryChanged(entry);
					break;
				}
			}
            // Removed after the loop, since changing a List during foreach throws.
            if (myEntry != null && myEntry.Count <= 0)
                m_Entries.Remove(myEntry);
            if (_kpi != null)
            {
                _kpi.resourceType = CRTypes.EResourceType.COLLECTABLE;
                _kpi.subResourceType = id;
                _kpi.oldvalue = oldCount;
                _kpi.difference = -count;
                CKPIManager.Instance.AddKPI(_kpi);
            }
		}

        public void RemoveItem(int id, CResourceKPI _kpi)
		{
			RemoveItem(id, 1, _kpi);
		}

        private void DispatchInventoryChanged(CInventoryEntry _entry)
        {
            if (delegateInventoryChanged != null && delegateInventoryChanged.Valid)
            {
                delegateInventoryChanged.Invoke(_entry);
            }
        }


		// serialize/deserialize
		public void DeSerialize(CSerializedEntityList _entries)
		{
			// Replaces the contents without firing change events; each element is cast to
			// CSerializedInventoryEntry.
			Clear();
			for (int i = 0; i < _entries.Count; ++i)
			{
				CSerializedInventoryEntry se = (CSerializedInventoryEntry)_entries[i];
				CInventoryItemDescription desc = CInventoryManager.Instance.GetDescription(se.itemId, true);
				CInventoryEntry entry = new CInventoryEntry();
				entry.ItemType = new CInventoryItem(se.itemId, desc);
				entry.Count = se.count;
				m_Entries.Add(entry);
			}
		}

		public CSerializedEntityList Serialize()
		{
			CSerializedEntityList list = new CSerializedEntityList(typeof(CSerializedInventoryEntry));
			for (int i = 0; i < m_Entries.Count; ++i)
			{
				CInventoryEntry entry = m_Entries[i];
				CSerializedInventoryEntry se = new CSerializedInventoryEntry();
				se.itemId = entry.ItemType.InventoryID;
				se.count = entry.Count;
				list.Add(se);
			}
			return list;
		}

        /** return copies of the inventory entries whose name starts with the prefix
        */
        public List<CInventoryEntry> GetInventoryListClone(string _nameprefix)
        {
            // The copies are new entries that share the same CInventoryItem, so changing a copy's
            // Count leaves the inventory alone.
            List<CInventoryEntry> entries = new List<CInventoryEntry>(m_Entries.Count);

            foreach (CInventoryEntry ie in m_Entries)
            {
                if (ie.ItemType.Description.Name.StartsWith(_nameprefix))
                {
                    CInventoryEntry entry = new CInventoryEntry();
                    entry.ItemType = ie.ItemType;
                    entry.Count = ie.Count;
                    entries.Add(entry);
                }
            }
            return entries;
        }
    }
}
