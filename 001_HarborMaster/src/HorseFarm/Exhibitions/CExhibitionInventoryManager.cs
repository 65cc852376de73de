/*
 * Owns the exhibition item inventory and exposes it through a static instance that is set in
 * OnAddManager and cleared in OnRemoveManager. Each inventory change is pushed to the game service
 * as the single changed entry. Serialize and OnDeSerialize save and restore the whole list under
 * the EXHIBITION_INVENTORY category.
 */
using System;
using HarborMaster;
using HarborMaster.KPI;

namespace HorseFarm.Exhibitions
{
	public class CExhibitionInventoryManager : CSerializableManagerBase
	{
		private static CExhibitionInventoryManager s_Instance;

		private CItemInventory m_Inventory = new CItemInventory();

		public CExhibitionInventoryManager()
		{

		}

		public static CExhibitionInventoryManager Instance
		{
			get
			{
				return s_Instance;
			}
		}

		public CItemInventory Inventory
		{
			get
			{
				return m_Inventory;
			}
		}

		protected override void OnAddManager()
		{
			base.OnAddManager();
			s_Instance = this;
			m_Inventory.delegateInventoryChanged += OnInventoryChanged;
		}

		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			s_Instance = null;
		}

		public void Clear()
		{
			m_Inventory.Clear();
		}

		public int GetItemAmount(int _itemId)
		{
			CItemInventory.CEntry entry = m_Inventory.GetItemById(_itemId);
			return entry == null ? 0 : entry.Count;
		}

		/// <summary>
		/// The KPI must be non-null here; it is tagged as an exhibition item, with the item id as
		/// both sub-type and entity id, before the inventory fills in the old value and difference.
		/// </summary>
		public void AddItemAmount(int _itemId, int _amount, CResourceKPI _kpi)
		{
			_kpi.resourceType = CRTypes.EResourceType.EXHIBITION_ITEM;
			_kpi.subResourceType = _itemId;
			_kpi.entityId = _itemId;
			m_Inventory.AddItem(_itemId, _amount, _kpi);
		}

		public void ConsumeItemAmount(int _itemId, int _amount, CResourceKPI _kpi)
		{
			_kpi.resourceType = CRTypes.EResourceType.EXHIBITION_ITEM;
			_kpi.subResourceType = _itemId;
			_kpi.entityId = _itemId;
			m_Inventory.RemoveItem(_itemId, _amount, _kpi);
		}

		/// <summary>
		/// Receives the entry after each change, including a removal that empties it, so the synced
		/// count can be 0.
		/// </summary>
		void OnInventoryChanged(CItemInventory.CEntry _entry)
		{
			var serial  = _entry.Serialize();
			CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.EXHIBITION_INVENTORY, serial);
		}

		#region Serializable
		public override CSerializedEntityListContainer Serialize()
		{
			var container = new CSerializedEntityListContainer();
			container.AddEntityList(ESerializedEntityCategory.EXHIBITION_INVENTORY, m_Inventory.Serialize());
			return container;
		}

		public override void OnDeSerialize(CSerializedEntityListContainer _container)
		{
			// Clearing first means a save without an inventory list loads as empty; restored
			// entries are not synced one by one, because loading fires no change callback.
			Clear();
			var serial = _container.GetEntityListOrNull(ESerializedEntityCategory.EXHIBITION_INVENTORY);
			if (serial != null)
			{
				m_Inventory.DeSerialize(serial);
			}
		}
		#endregion
	}
}
