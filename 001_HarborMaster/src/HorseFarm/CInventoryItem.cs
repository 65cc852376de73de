/*
 * Pairs an inventory id with its description; both are set by the constructor only.
 */
using UnityEngine;

namespace HorseFarm
{
	public class CInventoryItem
	{
		public CInventoryItem(int id, CInventoryItemDescription desc)
		{
			InventoryID = id;
			Description = desc;
		}

		public int InventoryID { get; private set; }
		public CInventoryItemDescription Description { get; private set; }
    }
}
