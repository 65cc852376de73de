/*
 * Loads game description data from XML files into a singleton registry and serves lookups by id,
 * by uid and by description type. OnAddManager registers the instance and reads the XML documents
 * up front, including one building-parts file for each building id listed under the static value
 * "BuildingsWithPartsShop". LoadXMLData then parses those documents into description objects,
 * fills the id and uid maps, and sorts entities into human, building-part and stationary lists.
 * Parsing releases the documents, so LoadXMLData has to follow OnAddManager and only works once
 * per load. Most lookups throw GameConfigException when an id is missing or has the wrong type,
 * while the OrNull and search methods return null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Dralavia.Utils;
using Dralavia.Xml;
using UnityEngine;
using Dralavia;
using HorseFarm.Exhibitions;

public class CDescriptionRegistry : CDralaviaManagerBase
{
    /// <summary>
    /// Set in OnAddManager and cleared in OnRemoveManager, so it is null outside the manager's
    /// lifetime.
    /// </summary>
    private static CDescriptionRegistry m_Instance;
    public static CDescriptionRegistry Instance { get { return m_Instance; } }
    /// <summary>
    /// The getters hand out the live dictionaries themselves, and Load replaces them with new
    /// instances.
    /// </summary>
    public Dictionary<int, CDescription>		Descriptions { get { return m_Descriptions; } }
    public Dictionary<int, CEntityDescription>	EntityDescriptionsByUID { get { return m_EntityDescriptionsByUID; } }

    /// <summary>
    /// Each call wraps the list in a new read-only view; the lists only exist after Load has run,
    /// and before that these getters throw.
    /// </summary>
    public ReadOnlyCollection<CEntityDescriptionHuman>	  HumanDescriptions { get { return this.m_humanDescriptions.AsReadOnly(); } }
    public ReadOnlyCollection<CEntityDescriptionStationary> StationaryDescriptions { get { return this.m_StationaryDescriptions.AsReadOnly(); } }
    public ReadOnlyCollection<CEntityDescriptionBuildingPart> BuildingPartDescriptions { get { return m_BuildingPartDescriptions.AsReadOnly(); } }

    private Dictionary<int, CDescription> m_Descriptions;
    private Dictionary<int, CEntityDescription> m_EntityDescriptionsByUID;
    private List<CEntityDescriptionHuman> m_humanDescriptions;
    private List<CEntityDescriptionBuildingPart> m_BuildingPartDescriptions;
    private List<CEntityDescriptionStationary> m_StationaryDescriptions;

    /// <summary>
    /// Raw documents read in OnAddManager; Load sets each of them to null once it has parsed it, so
    /// only the description objects remain.
    /// </summary>
    private XmlDocument m_XmlDocBuildings;
    private List<XmlDocument> m_XmlDocBuildingParts;
    private XmlDocument m_XmlDocCharacters;
    private XmlDocument m_XmlDocStreets;
    private XmlDocument m_XmlDocExpansionZones;
    private XmlDocument m_XmlDocExhibitionItems;


    public CDescriptionRegistry()
    {
    }

    protected override void OnAddManager()
    {
        m_Instance = this;
        base.OnAddManager();

        m_XmlDocBuildings	= LoadXml("Assets/Resources/Data/Buildings.xml");
        CWeightedIntSet partsShopBuildingIds = CStaticDataManager.Instance.GetValue<CWeightedIntSet>("BuildingsWithPartsShop");
        // Capacity equals the id count because exactly one document is added per id.
        m_XmlDocBuildingParts = new List<XmlDocument>(partsShopBuildingIds.Elements.Count);
        foreach( int buildingId in partsShopBuildingIds.Elements )
        {
            // The id is zero-padded to three digits: id 7 reads BuildingParts_007.xml, id 42 reads
            // BuildingParts_042.xml, and ids with four or more digits are written unpadded.
            m_XmlDocBuildingParts.Add( LoadXml(string.Format("Assets/Resources/Data/BuildingParts_{0:000}.xml", buildingId)) );
        }
        m_XmlDocCharacters	= LoadXml("Assets/Resources/Data/Characters.xml");
        m_XmlDocStreets		= LoadXml("Assets/Resources/Data/Streets.xml");
        m_XmlDocExpansionZones = LoadXml("Assets/Resources/Data/ExpansionZones.xml");
        m_XmlDocExhibitionItems = LoadXml("Assets/Resources/Data/ExhibitionItems.xml");
    }

    public void LoadXMLData()
    {
        // Any failure, including a GameConfigException from Load, is rewrapped with the full
        // exception text, so the original stack trace survives only inside the message.
        try
        {
            Load();
            CStaticDataManager.Instance.GetGuestGenerationTable().InitialCalcStreetCorrection();
        }
        catch(Exception e)
        {
            throw new GameConfigException("Error loading XMLs: " + e.ToString());
        }
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        base.OnUpdateManager(aTimeElapsed);
    }

    protected override void OnRemoveManager()
    {
        m_Instance = null;
        base.OnRemoveManager();
    }

    /// <summary>
    /// A throwing loader and a null result both end in GameConfigException, so callers never
    /// receive a null document.
    /// </summary>
    private XmlDocument LoadXml(string _Path)
    {
        CDralaviaDebug.Log("Loading xml: " + _Path);
        XmlDocument oXmlDoc = null;
        try
        {
            oXmlDoc = CDralaviaFileLoader.GetInstance().LoadXmlFile(_Path);
        }
        catch (Exception innerException)
        {
            throw new GameConfigException("Error loading xml " + _Path, innerException);
        }
        if (oXmlDoc == null)
        {
            throw new GameConfigException("Error loading xml: " + _Path);
        }
        return oXmlDoc;
    }

    private void Load()
    {
        // Fresh containers on every Load keep AddDescription's duplicate checks limited to the
        // current pass.
        m_Descriptions = new Dictionary<int, CDescription>();
        m_EntityDescriptionsByUID = new Dictionary<int, CEntityDescription>();
        m_humanDescriptions = new List<CEntityDescriptionHuman>();
        m_StationaryDescriptions = new List<CEntityDescriptionStationary>();
        m_BuildingPartDescriptions = new List<CEntityDescriptionBuildingPart>();


        // The order of the passes decides duplicate handling in AddDescription: the first document
        // to use an id or uid registers it, and the later one throws.
        LoadXml(ref m_XmlDocBuildings, "building", typeof(CEntityDescriptionStationary));
        for( int i=0; i<m_XmlDocBuildingParts.Count; ++i )
        {
            var xmlDoc = m_XmlDocBuildingParts[i];
            // Passing the local by ref nulls only the local, not the list entry; the whole list is
            // dropped on the next line instead.
            LoadXml( ref xmlDoc, "buildingpart", typeof(CEntityDescriptionBuildingPart) );
        }
        m_XmlDocBuildingParts = null;
        // The characters document is kept after the human pass (false) because the horse pass
        // reads it next and then releases it.
        LoadXml(ref m_XmlDocCharacters, "human", typeof(CEntityDescriptionHuman), false);
        LoadXml(ref m_XmlDocCharacters, "horse", typeof(CEntityDescriptionHorse));
        LoadXml(ref m_XmlDocStreets, "street", typeof(CEntityDescriptionStreet));
        LoadXml(ref m_XmlDocExpansionZones, "zone", typeof(CEntityDescriptionExpansionZone));
        LoadXml(ref m_XmlDocExhibitionItems, "item", typeof(CExhibitionItemDescription));

        // Sorting runs after all files are registered. The branches are exclusive, so an item
        // lands in at most one list, and the building-part test comes before the stationary test.
        // A human description joins the human list only when the factory's registered type for its
        // class id is CEntityHuman or derives from it; otherwise it goes into no list.
        foreach( var item in m_Descriptions.Values )
        {
            if (item is CEntityDescriptionHuman)
            {
                System.Type type = CEntityFactory.Instance.GetRegisteredType(item.m_ClassId);
                if (type == typeof(CEntityHuman) || type.IsSubclassOf(typeof(CEntityHuman)))
                {
                    this.m_humanDescriptions.Add((CEntityDescriptionHuman)item);
                }
            }
            else if (item is CEntityDescriptionBuildingPart)
            {
                m_BuildingPartDescriptions.Add((CEntityDescriptionBuildingPart)item);
            }
            else if( item is CEntityDescriptionStationary  )
            {
                this.m_StationaryDescriptions.Add((CEntityDescriptionStationary)item);
            }
        }
    }

    private void LoadXml(ref XmlDocument _XmlDoc, string _NodeName, System.Type _Type)
    {
        LoadXml( ref _XmlDoc, _NodeName, _Type, true );
    }
    private void LoadXml(ref XmlDocument _XmlDoc, string _NodeName, System.Type _Type, bool bDeleteDoc )
    {
        // A document without a root element fails here, and the message names the node, not the
        // file path.
        if (_XmlDoc.DocumentElement == null)
        {
            throw new GameConfigException("Error loading " + _NodeName + ".xml");
        }
        XmlNode node = _XmlDoc.DocumentElement;
        // Only direct children of the root are scanned, and other element names, comments and text
        // nodes are skipped, so one document can feed several passes with different node names.
        foreach (XmlNode node2 in node.ChildNodes)
        {
            if ((node2.NodeType == XmlNodeType.Element) && (node2.Name == _NodeName))
            {
                // The description type needs a public constructor taking the XmlNode, or Activator
                // throws. A failure inside that constructor stops the whole pass.
                CDescription description = (CDescription)Activator.CreateInstance(_Type, new object[] { node2 });
                this.AddDescription(description);
            }
        }
        if (bDeleteDoc)
        {
            _XmlDoc = null;
        }
    }

    public void AddDescription(CDescription _Description)
    {
        // Every description is keyed by GetId(), and entity descriptions with a uid other than -1
        // are also keyed by uid. For example, adding id 12 twice throws on the second call. The id
        // entry is stored before the uid check, so a uid clash throws after the id is already
        // registered.
        int Id = _Description.GetId();
        if (m_Descriptions.ContainsKey(Id))
        {
            CDralaviaDebug.LogWarning( "AddDescription: " + _Description.m_Name );
            throw new GameConfigException("A description with id " + Id + " has already been added!");
        }
        m_Descriptions.Add(Id, _Description);
        if (_Description is CEntityDescription)
        {
            int uid = _Description.m_Uid;
            if (uid != -1)
            {
                if (m_EntityDescriptionsByUID.ContainsKey(uid))
                {
                    throw new GameConfigException("An entity description with uid " + uid + " has already been added: " + m_EntityDescriptionsByUID[uid].m_Name);
                }
                m_EntityDescriptionsByUID.Add(uid, (CEntityDescription)_Description);
            }
        }
    }

    public CEntityDescription GetDescriptionByUID( int _DescriptionUID )
    {
        if (m_EntityDescriptionsByUID.TryGetValue(_DescriptionUID, out CEntityDescription value))
            return value;
        throw new GameConfigException("A description with uid " + _DescriptionUID + " was never registered.");
    }


    public CDescription GetDescription(int _DescriptionId)
    {
        CDescription value;
        if (m_Descriptions.TryGetValue( _DescriptionId, out value))
            return value;
        throw new GameConfigException("A description with id " + _DescriptionId + " was never registered.");
    }

    public CDescription GetDescriptionOrNull(int _DescriptionId)
    {
        CDescription value;
        if (m_Descriptions.TryGetValue( _DescriptionId, out value))
            return value;
        return null;
    }

    /// <summary>
    /// The typed getters below share one pattern: a missing id and an id of another description
    /// type both give null from the as cast and then the same exception. For example, asking
    /// GetStreetDescription for a building's id throws.
    /// </summary>
    public CEntityDescription GetEntityDescription(int _DescriptionId)
    {
        var descriptionOrNull = GetDescriptionOrNull (_DescriptionId) as CEntityDescription;
        if( descriptionOrNull == null )
            throw new GameConfigException("A entity description with id " + _DescriptionId + " was never registered.");
        return descriptionOrNull;
    }

    public CEntityDescriptionStationary GetStationaryDescription(int _DescriptionId)
    {
        var descriptionOrNull = GetDescriptionOrNull (_DescriptionId) as CEntityDescriptionStationary;
        if( descriptionOrNull == null )
            throw new GameConfigException("A stationary description with id " + _DescriptionId + " was never registered.");
        return descriptionOrNull;
    }

    public CEntityDescriptionStreet GetStreetDescription(int _DescriptionId)
    {
        var descriptionOrNull = GetDescriptionOrNull(_DescriptionId) as CEntityDescriptionStreet;
        if( descriptionOrNull == null )
            throw new GameConfigException( "A Street description with id " + _DescriptionId + " was never registered." );
        return descriptionOrNull;
    }

    /// <summary>
    /// Scans all descriptions in a linear pass and returns the first street with that group id, or
    /// null when none matches.
    /// </summary>
    public CEntityDescriptionStreet GetStreetDescriptionByTilemapGrpId( int _TilemapGrpId )
    {
        foreach (var value in Descriptions.Values)
        {
            if( value is CEntityDescriptionStreet street && street.GetTilemapGrpId() == _TilemapGrpId )
                return street;
        }
        return null;
    }

    public CEntityDescriptionBuildingPart GetBuildingPartDescription(int _DescriptionId)
    {
        // The registered count in the error message tells an unloaded registry (0) apart from a
        // missing id.
        var descriptionOrNull = GetBuildingPartDescriptionOrNull(_DescriptionId);
        if( descriptionOrNull == null )
            throw new GameConfigException("A BuildingPart description with id " + _DescriptionId + " was never registered. Num registered: " + m_BuildingPartDescriptions.Count );
        return descriptionOrNull;
    }

    public CEntityDescriptionBuildingPart GetBuildingPartDescriptionOrNull(int _DescriptionId)
    {
        CEntityDescriptionBuildingPart result = null;
        result = GetDescriptionOrNull(_DescriptionId) as CEntityDescriptionBuildingPart;
        return result;
    }

    public CExhibitionItemDescription GetExhibitionItemDescription(int _DescriptionId)
    {
        var descriptionOrNull = GetDescriptionOrNull(_DescriptionId) as CExhibitionItemDescription;
        if( descriptionOrNull == null )
            throw new GameConfigException("A ExhibitionItem description with id " + _DescriptionId + " was never registered.");
        return descriptionOrNull;
    }

    public CEntityDescriptionCharacter GetCharacterDescription(int _DescriptionId)
    {
        var descriptionOrNull = GetDescriptionOrNull(_DescriptionId) as CEntityDescriptionCharacter;
        if( descriptionOrNull == null )
            throw new GameConfigException("A Character description with id " + _DescriptionId + " was never registered.");
        return descriptionOrNull;
    }

    public CEntityDescriptionCharacter GetHorseDescriptionByType( CRTypes.EHorseType _type )
    {
        // Both NONE and a registry that was never loaded give null instead of an exception.
        if( _type == CRTypes.EHorseType.NONE || m_Descriptions == null)
            return null;

        // Returns the first matching description in dictionary enumeration order; any character
        // description can match, not only horse entries.
        foreach( var description in m_Descriptions.Values )
        {
            if( description is CEntityDescriptionCharacter desc && desc.m_eHorseType == _type )
                return desc;
        }
        return null;
    }
}
