/*
 * Loads item, collection and random-set definitions from Items.xml into id-keyed tables when the
 * manager is added. It also owns the single player inventory and pushes each change to the game
 * service one entry at a time. Building-part descriptions can be merged into the same item table
 * later through ImportBuildingParts. Lookups by id return descriptions and can replace a random
 * set with one of its randomly chosen members. Save and load go through Serialize and
 * OnDeSerialize, which wrap the inventory as the INVENTORY entity list. The static Instance is set
 * on add and cleared on remove, so it is null outside that span.
 */
using Dralavia;
using Dralavia.Xml;
using System.Collections.Generic;
using HorseFarm;


public class CInventoryManager : CSerializableManagerBase
{
    //---------------------------------------------------------------
    private static CInventoryManager s_Instance;

    public static CInventoryManager Instance
    {
        get { return s_Instance; }
    }

    /// <summary>
    /// Plain items, random sets and imported building parts share this one table, so an id must be
    /// unique across all three or loading throws GameConfigException.
    /// </summary>
    private Dictionary<int, CInventoryItemDescription> m_Descriptions = new Dictionary<int, CInventoryItemDescription>();
    /// <summary>
    /// Keyed by CollectionId; a repeated id in Items.xml throws during load.
    /// </summary>
    private Dictionary<int, CInventoryCollection> m_Collections = new Dictionary<int, CInventoryCollection>();

    CInventory m_Inventory = new CInventory();

    public CInventory Inventory
    {
        get { return m_Inventory; }
    }

    private bool m_bDirty;

    //---------------------------------------------------------------
    protected override void OnAddManager()
    {
        base.OnAddManager();

        s_Instance = this;

        // Subscribed before the descriptions load so every later inventory change is synced; the
        // matching unsubscribe is in OnRemoveManager.
        m_Inventory.delegateInventoryChanged += OnInventoryChanged;

        // Descriptions are loaded here, so lookups only work after the manager has been added.
        LoadInventoryDescriptions();
    }

    //---------------------------------------------------------------
    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();

        m_Inventory.delegateInventoryChanged -= OnInventoryChanged;

        s_Instance = null;
    }

    //--------------------------------------------------------------
    public void Clear()
    {
        // Only the inventory contents are cleared; descriptions and collections stay loaded.
        m_Inventory.Clear();
    }

    //--------------------------------------------------------------
    public void LoadInventoryDescriptions()
    {
        XmlDocument doc = XmlHelper.LoadXml("Assets/Data/Resources/Data/Items.xml");
        if (doc != null)
        {
            XmlElement rootElement = doc.DocumentElement;

            // A missing collections element throws, but one with no collection children is
            // accepted and leaves the table empty.
            XmlNodeList nodes = rootElement.GetChildElementsSafe("collections");
            if(nodes.Count > 0)
            {
                XmlElement hallsElement = nodes[0] as XmlElement;
                if (hallsElement.GetChildElements("collection").Count > 0)
                {
                    XmlNodeList childNodes = hallsElement.GetChildElementsSafe("collection");
                    foreach (XmlNode node in childNodes)
                    {
                        CInventoryCollection desctiption = new CInventoryCollection();
                        desctiption.FromXmlNode(node);

                        // Each collection is parsed first and then keyed by its own CollectionId,
                        // so a repeated id throws and stops the whole load.
                        if (!m_Collections.ContainsKey(desctiption.CollectionId))
                        {
                            m_Collections.Add(desctiption.CollectionId, desctiption);
                        }
                        else
                        {
                            throw new GameConfigException("Collection with id " + desctiption.CollectionId + " already added.");
                        }
                    }
                }
            }
            else
            {
                throw new GameConfigException("'Items.xml' does not contain a collections element!");
            }

            // The items section is required like collections, while random-sets below is optional
            // and its absence just means no random sets.
            nodes = rootElement.GetChildElementsSafe("items");
            if (nodes.Count > 0)
            {
                XmlElement hallsElement = nodes[0] as XmlElement;
                if (hallsElement.GetChildElements("item").Count > 0)
                {
                    XmlNodeList childNodes = hallsElement.GetChildElementsSafe("item");
                    foreach (XmlNode node in childNodes)
                    {
                        CInventoryItemDescription desctiption = new CInventoryItemDescription();
                        desctiption.FromXmlNode(node);

                        if (!m_Descriptions.ContainsKey(desctiption.Id))
                        {
                            m_Descriptions.Add(desctiption.Id, desctiption);
                        }
                        else
                        {
                            throw new GameConfigException("Item with id " + desctiption.Id + " already added.");
                        }

                    }
                }
            }
            else
            {
                throw new GameConfigException("'Items.xml' does not contain a items element!");
            }
            
            nodes = rootElement.GetChildElementsSafe("random-sets");
            if (nodes.Count > 0)
            {
                XmlElement hallsElement = nodes[0] as XmlElement;
                if (hallsElement.GetChildElements("random-set").Count > 0)
                {
                    XmlNodeList childNodes = hallsElement.GetChildElementsSafe("random-set");
                    foreach (XmlNode node in childNodes)
                    {
                        // Random sets are parsed as item descriptions and stored in the item
                        // table; GetDescriptionOrNull tells them apart by a non-null
                        // RandomItemSet.
                        CInventoryItemDescription desctiption = new CInventoryItemDescription();
                        desctiption.FromXmlNode(node);

                        if (!m_Descriptions.ContainsKey(desctiption.Id))
                        {
                            m_Descriptions.Add(desctiption.Id, desctiption);
                        }
                        else
                        {
                            throw new GameConfigException("Item with id " + desctiption.Id + " already added.");
                        }

                    }
                }
            }
        }
        else
        {
            // A null result from XmlHelper.LoadXml is a hard configuration error rather than an
            // empty catalogue.
            throw new GameConfigException("Could not load 'Items.xml'!");
        }
    }

    //--------------------------------------------------------------
    public void ImportBuildingParts()
    {
        // Only parts whose FromBuildingPartDescription returns true become items, and a part whose
        // id matches an item or random set already in the table throws.
        foreach (CEntityDescriptionBuildingPart buildingPart in CDescriptionRegistry.Instance.BuildingPartDescriptions)
        {
            CInventoryItemDescription desctiption = new CInventoryItemDescription();
            if (desctiption.FromBuildingPartDescription(buildingPart))
            {
                if (!m_Descriptions.ContainsKey(desctiption.Id))
                {
                    m_Descriptions.Add(desctiption.Id, desctiption);
                }
                else
                {
                    throw new GameConfigException("BuildingPart with id " + desctiption.Id + " already added.");
                }
            }
        }
    }

    //--------------------------------------------------------------
    public List<CInventoryItemDescription> GetItemsForCollection(int collectionId)
    {
        List<CInventoryItemDescription> collectedItems = new List<CInventoryItemDescription>();
        // Linear scan of every description, including random sets and building parts. The list
        // comes back empty rather than null when nothing matches, and its order follows dictionary
        // enumeration.
        foreach (CInventoryItemDescription item in m_Descriptions.Values)
        {
            if (item.CollectionId == collectionId)
            {
                collectedItems.Add(item);
            }
        }

        return collectedItems;
    }

    //--------------------------------------------------------------
    public CInventoryCollection GetCollection(int id)
    {
        CInventoryCollection retval = null;
        // TryGetValue leaves retval null for an unknown id, so callers must check the result.
        m_Collections.TryGetValue(id, out retval);
        return retval;
    }

    //--------------------------------------------------------------
    public Dictionary<int, CInventoryCollection>.ValueCollection Collections
    {
        // This is a live view of the table, so it reflects later additions and must not be
        // enumerated while the table changes.
        get { return m_Collections.Values; }
    }

    //--------------------------------------------------------------
    public CInventoryItemDescription GetDescription(int id, bool _resolveRandomSet)
    {
        // Throwing variant for ids that must exist; with resolution on, a random set whose pick is
        // an unknown id also throws here.
        CInventoryItemDescription retval = GetDescriptionOrNull(id, _resolveRandomSet);
        if (retval == null)
        {
            throw new GameConfigException("CInventoryItemDescription with id " + id + " does not exist.");
        }

        return retval;
    }

    //--------------------------------------------------------------
    public CInventoryItemDescription GetDescriptionOrNull(int id, bool _resolveRandomSet)
    {
        CInventoryItemDescription retval = null;
        m_Descriptions.TryGetValue(id, out retval);

        if(retval != null)
        {
            // When resolution is requested and the id names a random set, GetRandomValue picks a
            // member id and the lookup recurses with resolution still on, so a pick that is itself
            // a set is resolved again. For example, set 500 picking 17 returns item 17's
            // description, or null if 17 is unknown.
            if(_resolveRandomSet && retval.RandomItemSet != null)
            {
                int randomItemId = retval.RandomItemSet.GetRandomValue();
                retval = GetDescriptionOrNull(randomItemId, true);
            }
        }
        // Without resolution, a random-set id returns the set's own description.
        return retval;
    }

    //--------------------------------------------------------------
    private void OnInventoryChanged(CInventoryEntry _entry)
    {
        // Each change is serialized on its own and sent at once under the INVENTORY category,
        // separately from Serialize.
        CSerializedInventoryEntry serialized = _entry.Serialize();
        HarborMaster.CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.INVENTORY, serialized);
    }

    #region serialize

    //--------------------------------------------------------------
    public override CSerializedEntityListContainer Serialize()
    {
        CSerializedEntityListContainer retval = new CSerializedEntityListContainer();
        // Only the inventory is saved; descriptions come from Items.xml on each add.
        retval.AddEntityList(ESerializedEntityCategory.INVENTORY, m_Inventory.Serialize());
        return retval;
    }

    //--------------------------------------------------------------
    public override void OnDeSerialize(CSerializedEntityListContainer _container)
    {
        // Clearing first makes the loaded state replace the current one instead of merging with
        // it. If the container has no INVENTORY list, the inventory stays empty.
        Clear();

        CSerializedEntityList inventoryList = _container.GetEntityListOrNull(ESerializedEntityCategory.INVENTORY);
        if (inventoryList != null)
        {
            m_Inventory.DeSerialize(inventoryList);
        }
    }

    #endregion
}
