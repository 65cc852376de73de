/*
 * A singleton that groups every registry description with a shop category into per-category lists,
 * and tracks per category which shop items are newly unlocked so the shop can mark them. Init must
 * run first: it builds the lists, the category id array and an empty unlock set for each category,
 * and every other method reads these. Level-up calls add new unlocks and the clear methods remove
 * them. Each change is mirrored into CPreferencesManager.NewShopUnlocks as one flat id array,
 * which DeSerializeNewUnlocks reads back into the sets.
 */
using UnityEngine;
using System.Collections.Generic;
using HarborMaster;

public class CShopDataCache : CSingleton<CShopDataCache>
{
    // shopId
    private string[] m_shopCategoryIds;
    private Dictionary<string, List<IShopItemDescription>> m_entitiesByShopCategory;
    /// <summary>
    /// Holds the unlocked item ids for each category. Clearing a category replaces its set instead
    /// of emptying it.
    /// </summary>
    private Dictionary<string, HashSet<int>> m_newUnlocksByShopCategory;

    public CShopDataCache(){}

    public void Init()
    {
        CacheEntitiesByShopCategory();
        m_newUnlocksByShopCategory = new Dictionary<string, HashSet<int>>();

        // The categories come from the lists just built, so only categories with at least one item
        // get a set.
        string[] _ShopCategIds = GetAllShopCategoryIds();
        foreach (string _categId in _ShopCategIds)
        {
            m_newUnlocksByShopCategory[_categId] = new HashSet<int>();
        }
    }

    public string[] GetAllShopCategoryIds()
    {
        return m_shopCategoryIds;
    }

    public List<string> FetchAllShopCategoryIdsWithPrefix(string _prefix)
    {
        List<string> _matchingShopCategIds = new List<string>();
        // Uses culture-sensitive StartsWith. An empty prefix matches every category.
        foreach (string _shopCategId in m_shopCategoryIds)
        {
            if (_shopCategId.StartsWith(_prefix))
            {
                _matchingShopCategIds.Add(_shopCategId);
            }
        }
        return _matchingShopCategIds;
    }

    public List<IShopItemDescription> GetAllEntitiesInCategoryOrNull(string _categId)
    {
        List<IShopItemDescription> _entities;
        m_entitiesByShopCategory.TryGetValue(_categId, out _entities);
        return _entities;
    }

    public List<IShopItemDescription> GetAllEntitiesInCategoryOrNull(string _categId, int _idMin, int _idMax)
    {
        List<IShopItemDescription> _entities = GetAllEntitiesInCategoryOrNull(_categId);
        // Stays null until a match is found, so an unknown category or no match returns null
        // rather than an empty list.
        List<IShopItemDescription> _matchingEntities = null;
        if (_entities != null && _entities.Count > 0)
        {
            foreach (IShopItemDescription _entity in _entities)
            {
                CDescription _desc = _entity as CDescription;
                // The bounds are inclusive, and items that are not CDescription are skipped. With
                // bounds 100 to 199, items 100 and 199 both match.
                if (_desc != null && _desc.GetId() >= _idMin && _desc.GetId() <= _idMax)
                {
                    if (_matchingEntities == null)
                    {
                        _matchingEntities = new List<IShopItemDescription>();
                    }
                    _matchingEntities.Add(_entity);
                }
            }
        }
        return _matchingEntities;
    }
    
    public string GetEntitieCategoryName(int _entityId)
    {
        // A linear scan over all items. It returns the first category, in dictionary order, that
        // holds an item with this shop id, or null if there is none.
        foreach (string _categKey in m_entitiesByShopCategory.Keys)
        {
            List<IShopItemDescription> _entities = m_entitiesByShopCategory[_categKey];
            if (_entities != null && _entities.Count > 0)
            {
                foreach (IShopItemDescription _entity in _entities)
                {
                    if (_entity != null)
                    {
                        if (_entity.GetShopId() == _entityId)
                        {
                            return _categKey;
                        }
                    }
                }
            }
        }

        return null;
    }

    public List<CUnlockedFeatureInfo> CacheNewUnlocksForPlayerLevel(int _level)
    {
        var _newUnlocks = new List<CUnlockedFeatureInfo>();
        string[] _ShopCategIds = GetAllShopCategoryIds();
        foreach(string _categId in _ShopCategIds){
            // Never null here, because the category ids come from the keys of the same map.
            List<IShopItemDescription> _items = GetAllEntitiesInCategoryOrNull(_categId);
            foreach(IShopItemDescription item in _items){
                var _unlockedInfo=item.GetNewFeatureAtLevel(_level);
                if(_unlockedInfo != null){
                    // Stores the shop id. The set ignores items that are already marked.
                    m_newUnlocksByShopCategory[_categId].Add(item.GetShopId());
                    _newUnlocks.Add(_unlockedInfo);
                }
            }
        }
        // Preferences are written only when something new was unlocked.
        if (_newUnlocks.Count > 0)
        {
            //Serialize the data
            SerializeNewUnlocks();
        }
        return _newUnlocks;
    }

    public List<CUnlockedFeatureInfo> CacheNewUnlocksForFriendLevel(int _level)
    {
        var _newUnlocks = new List<CUnlockedFeatureInfo>();
        string[] _ShopCategIds = GetAllShopCategoryIds();
        foreach (string _categId in _ShopCategIds)
        {
            List<IShopItemDescription> _items = GetAllEntitiesInCategoryOrNull(_categId);
            foreach (IShopItemDescription item in _items)
            {
                // Follows the same flow as the player-level version, but asks for features
                // unlocked at this friend level.
                var _unlockedInfo = item.GetNewFeatureAtFriendLevel(_level);
                if (_unlockedInfo != null)
                {
                    m_newUnlocksByShopCategory[_categId].Add(item.GetShopId());
                    _newUnlocks.Add(_unlockedInfo);
                }
            }
        }
        if (_newUnlocks.Count > 0)
        {
            //Serialize the data
            SerializeNewUnlocks();
        }
        return _newUnlocks;
    }

    public HashSet<int> GetNewUnlockedBuildingPartsOfCategory(string _categId, int _buildingEntityId)
    {
        HashSet<int> _unlockedParts = new HashSet<int>();
        HashSet<int> _unlocked = new HashSet<int>();
        if (m_newUnlocksByShopCategory.TryGetValue(_categId, out _unlocked))
        {
            foreach(int _unlktEntId in _unlocked)
            {
                var _descr = CDescriptionRegistry.Instance.GetBuildingPartDescription(_unlktEntId);
                // Keeps only parts that belong to the given building and returns their description
                // ids. An unknown category yields an empty set.
                if(_descr.m_bldId == _buildingEntityId)
                {
                    _unlockedParts.Add(_descr.m_Id);
                }
            }
        }
        return _unlockedParts;
    }

	public HashSet<int> GetNewUnlocksOfCategory(string _categId){
		// Returns the live set, so callers see later additions, and a later clear swaps in a new
		// set instead of emptying this one. An unknown category throws KeyNotFoundException.
		return m_newUnlocksByShopCategory [_categId];
	}

    public bool HasCategoryNewUnlocks(string _categId)
    {
        // Checks the key first, so an unknown category returns false instead of throwing.
        return m_newUnlocksByShopCategory.ContainsKey(_categId) 
            && m_newUnlocksByShopCategory[_categId].Count > 0;
    }

    public void ClearNewUnlocksOfCategory(string _categId)
    {
        // Assigns a fresh set, so a set returned earlier by GetNewUnlocksOfCategory keeps its old
        // contents. Preferences are rewritten only if something was cleared.
        if(m_newUnlocksByShopCategory[_categId].Count > 0){
            m_newUnlocksByShopCategory[_categId]=new HashSet<int>();
            SerializeNewUnlocks();
        }
    }

    public void ClearNewUnlockOfSingleEntity(int _entityId)
    {
        // Finds the category through the entity's description and removes its m_Id. Preferences
        // change only when an id was actually removed.
        var _desc = CDescriptionRegistry.Instance.GetDescription(_entityId);
        var _removed = m_newUnlocksByShopCategory[_desc.m_ShopCategory].Remove(_desc.m_Id);
        if(_removed)
        {
            SerializeNewUnlocks();
        }
    }

	private void CacheEntitiesByShopCategory(){
		m_entitiesByShopCategory= new Dictionary<string, List<IShopItemDescription>>();
		 
        // Descriptions without a shop category are left out. Each included description must
        // implement IShopItemDescription, or the cast throws InvalidCastException.
        foreach (CDescription _desc in CDescriptionRegistry.Instance.Descriptions.Values){
			if (string.IsNullOrEmpty (_desc.m_ShopCategory))
                continue;

            if (!m_entitiesByShopCategory.ContainsKey (_desc.m_ShopCategory)) {
				m_entitiesByShopCategory[_desc.m_ShopCategory] = new List<IShopItemDescription>();
			}
			m_entitiesByShopCategory [_desc.m_ShopCategory].Add ((IShopItemDescription)_desc);
		}
        // The category order follows the dictionary's key enumeration, and it also fixes the order
        // of the SerializeNewUnlocks output.
        m_shopCategoryIds = CMiscUtils.ToArray<string>(m_entitiesByShopCategory.Keys);
	}

    public void DeSerializeNewUnlocks()
    {
        // Needs Init first, since each id is added to its category's set through the indexer.
        int[] _ids = CPreferencesManager.Instance.NewShopUnlocks;
        foreach (int _id in _ids)
        {
            var _desc = CDescriptionRegistry.Instance.GetDescription(_id);
            m_newUnlocksByShopCategory[_desc.m_ShopCategory].Add(_desc.m_Id);
        }
    }

    public void SerializeNewUnlocks()
    {
        var _ids = new List<int>();
        string[] _ShopCategIds = GetAllShopCategoryIds();
        foreach (string _categId in _ShopCategIds)
        {
            // Flattens all categories into one array, so an id present in two categories appears
            // twice.
            _ids.AddRange(m_newUnlocksByShopCategory[_categId]);
        }
        CPreferencesManager.Instance.NewShopUnlocks = _ids.ToArray();
    }
}
