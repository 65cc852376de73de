/*
 * Pairs an item with a stack count; Serialize copies id and count into a serialized record.
 */
using UnityEngine;

namespace HorseFarm
{
	public class CInventoryEntry
	{
		public CInventoryEntry()
		{
		}

		public CInventoryItem ItemType { get; set; }
		public int Count { get; set; }

		/// <summary>
		/// ItemType must be set first, or reading its id throws.
		/// </summary>
		public CSerializedInventoryEntry Serialize()
		{
			CSerializedInventoryEntry entry = new CSerializedInventoryEntry();
			entry.itemId = ItemType.InventoryID;
			entry.count = Count;
			
			return entry;
		}
	}
}
