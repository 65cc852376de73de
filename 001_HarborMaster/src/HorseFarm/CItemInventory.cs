/*
 * Keeps a count for each item id, with one CEntry per id, and reports each add or remove through
 * one optional callback. When a KPI object is given, the change is also sent to the KPI manager.
 * Adding creates the entry on first use. Removing clamps the count at zero and drops the entry
 * once it reaches zero. Loading from a serialized list rebuilds the dictionary without firing the
 * callback, and saving writes one serialized record per entry.
 */
using System;
using System.Collections.Generic;
using HarborMaster.KPI;

namespace HorseFarm
{
	public class CItemInventory
	{
		public class CEntry
		{
			public CEntry()
			{

			}

			public int ItemId { get; set; }
			public int Count { get; set; }

			public CSerializedInventoryEntry Serialize()
			{
				var ser = new CSerializedInventoryEntry();
				ser.itemId = this.ItemId;
				ser.count = this.Count;
				return ser;
			}
		}

		/// <summary>
		/// Fired with the changed entry after each add or remove; skipped when unset or not Valid.
		/// </summary>
		public CDralaviaGenericDelegate<System.Action<CEntry>> delegateInventoryChanged;

		Dictionary<int, CEntry> m_Entries = new Dictionary<int, CEntry>();

		public CItemInventory()
		{

		}

		public void Clear()
		{
			m_Entries.Clear();
		}

		public void AddItem(int _itemId, int _count, CResourceKPI _kpi)
		{
			int oldval = 0;
			CEntry entry;
			// An existing entry is updated in place, so anyone holding the CEntry reference sees
			// the new count.
			if (m_Entries.TryGetValue(_itemId, out entry))
			{
				oldval = entry.Count;
				entry.Count += _count;
				DispatchInventoryChanged(entry);
			}
			else
			{
				entry = new CEntry();
				entry.ItemId = _itemId;
				entry.Count = _count;
				m_Entries[_itemId] = entry;
				DispatchInventoryChanged(entry);
			}
			
			// The KPI records the count before the change and the requested delta; a newly created
			// entry reports an old value of 0.
			if (_kpi != null)
			{
				_kpi.oldvalue = oldval;
				_kpi.difference = _count;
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
		/// Walks the values in the dictionary's enumeration order, so an index only means something
		/// while the inventory is unchanged; an index past the end returns null.
		/// </summary>
		public CEntry GetItemAt(int idx)
		{
			int i = 0;
			foreach (CEntry entry in m_Entries.Values)
			{
				if (i == idx)
				{
					return entry;
				}
				++i;
			}

			return null;
		}

		public CEntry GetItemById(int id)
		{
			CEntry entry;
			if (m_Entries.TryGetValue(id, out entry))
			{
				return entry;
			}

			return null;
		}

		public bool HasItem(int id)
		{
			return m_Entries.ContainsKey(id);
		}

		/// <summary>
		/// An absent id reads as 0, which includes ids removed after being emptied.
		/// </summary>
		public int GetItemCount(int id)
		{
			CEntry entry = GetItemById(id);
			return entry != null ? entry.Count : 0;
		}

		public void RemoveItem(int id, int count, CResourceKPI _kpi)
		{
			CEntry entry;
			if (m_Entries.TryGetValue(id, out entry))
			{
				int oldval = entry.Count;
				// Example: holding 3 and removing 5 leaves 0, hands the entry with Count 0 to the
				// callback, then deletes it; the KPI still records old value 3 and difference -5.
				entry.Count -= count;
				if (entry.Count < 0)
				{
					entry.Count = 0;
				}

				DispatchInventoryChanged(entry);

				if (entry.Count <= 0)
				{
					m_Entries.Remove(id);
				}

				if (_kpi != null)
				{
					_kpi.oldvalue = oldval;
					_kpi.difference = -count;
					CKPIManager.Instance.AddKPI(_kpi);
				}
			}
		}

		public void RemoveItem(int id, CResourceKPI _kpi)
		{
			RemoveItem(id, 1, _kpi);
		}

		private void DispatchInventoryChanged(CEntry _entry)
		{
			if (delegateInventoryChanged != null && delegateInventoryChanged.Valid)
			{
				delegateInventoryChanged.Invoke(_entry);
			}
		}

		#region Serializable
		public void DeSerialize(CSerializedEntityList _entries)
		{
			// Clearing first stops entries missing from the saved list from surviving; no change
			// callback fires during the load.
			Clear();
			for (int i = 0; i < _entries.Count; i++)
			{
				CSerializedInventoryEntry entry = (CSerializedInventoryEntry) _entries[i];
				CEntry ientry = new CEntry();
				ientry.ItemId = entry.itemId;
				ientry.Count = entry.count;
				m_Entries[ientry.ItemId] = ientry;
			}

		}

		public CSerializedEntityList Serialize()
		{
			var ret = new CSerializedEntityList(typeof(CSerializedInventoryEntry));
			
			foreach (CEntry entry in m_Entries.Values)
			{
				var ser = new CSerializedInventoryEntry();
				ser.itemId = entry.ItemId;
				ser.count = entry.Count;
				ret.Add(ser);
			}

			return ret;
		}
		#endregion
	}
}
