/*
 * Loads the game's static configuration from XML files and hands it to the rest of the game
 * through typed getters. The constructor registers parsers for custom value types with
 * CGlobalValueSet. OnAddManager then parses the globals file and loads each level and name table.
 * ReadDataAfterEntityManager loads the offline calculation table later, at most once, when a
 * caller asks for it. Most getters either return one of the loaded tables or pass a key lookup on
 * to the parsed global value set or to a per-level value set of the XP level table.
 */
using Dralavia;
using Dralavia.Utils;
using Dralavia.Xml;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CStaticDataManager : CDralaviaManagerBase
{
    /// <summary>
    /// Cached singleton, filled lazily by Instance from the master manager and cleared in
    /// OnRemoveManager, so the next access fetches it again.
    /// </summary>
    private static CStaticDataManager m_instance;
    private CGlobalValueSet m_GlobalValues = new CGlobalValueSet();

    private CLevelTable m_xpLevelTable = new CLevelTable();

    private CLevelTableBasic m_fpLevelTable = new CLevelTableBasic();

    private CLevelTableBuilding m_bldLevelTable = new CLevelTableBuilding();
    private CLevelTableHorse m_horseLevelTable = new CLevelTableHorse();
    /// <summary>
    /// Offline calculation descriptions keyed by their level number; empty until
    /// ReadDataAfterEntityManager has run.
    /// </summary>
    private Dictionary<int, HarborMaster.COfflineCalculationDescription> m_OfflineCalculationDescs = new Dictionary<int, HarborMaster.COfflineCalculationDescription>();

    private CGuestGenerationTable m_GuestGenerationTable = new CGuestGenerationTable();
    private CHorseParamManager m_HorseParamManager = new CHorseParamManager();
    private CTipRangeDefinition m_TipRange = new CTipRangeDefinition();
    private CHorseNames m_HorseNameTable = new CHorseNames();
    /// <summary>
    /// Static, so the offline table is read at most once per process even if the manager is removed
    /// and added again; OnRemoveManager does not reset it.
    /// </summary>
    private static bool m_bAfterEntityManagerReaded = false;

    /// <summary>
    /// Registration happens in the constructor, so the parsers exist before OnAddManager parses
    /// Globals.xml. Each entry maps a key to a factory that builds the value from its XML element:
    /// the set types and IntRange read their text from the element's value attribute, while
    /// resources and harborvalues pass the whole element to their constructors.
    /// </summary>
    public CStaticDataManager()
    {
        CGlobalValueSet.RegisterValueType("resources", typeof(CResourceTable), (XmlElement t) =>
        {
            return new CResourceTable(t);
        });

        CGlobalValueSet.RegisterValueType("harborvalues", typeof(CHarborValuesDescription), (XmlElement t) => 
        { 
            return new CHarborValuesDescription(t);
        }
        );

        CGlobalValueSet.RegisterValueType("IntSet", typeof(CWeightedIntSet), (XmlElement t) =>
        {
            return CWeightedIntSet.Parse(t.GetAttribute("value"));
        });

        CGlobalValueSet.RegisterValueType("FloatSet", typeof(CWeightedFloatSet), (XmlElement t) =>
        {
            return CWeightedFloatSet.Parse(t.GetAttribute("value"));
        });

        CGlobalValueSet.RegisterValueType("StringSet", typeof(CWeightedStringSet), (XmlElement t) =>
        {
            return CWeightedStringSet.Parse(t.GetAttribute("value"));
        });

        CGlobalValueSet.RegisterValueType("IntRange", typeof(IntRange), (XmlElement t) =>
        {
            return IntRange.Parse(t.GetAttribute("value"));
        });
    }

    static public CStaticDataManager Instance
    {
        get
        {
            if(m_instance == null)
            {
                m_instance = CDralaviaMasterManager.Instance.Get<CStaticDataManager>();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Globals.xml is parsed first through InitData, then each table is loaded from its own file in
    /// the order shown; XmlDocument.Load throws on a missing or malformed file, which stops the
    /// loading of every file after it.
    /// </summary>
    protected override void OnAddManager()
    {
        XmlDocument globals = LoadDataDocument("Assets/Data/Resources/Data/Globals.xml");
        InitData(globals);

        XmlDocument xpLevels = LoadDataDocument("Assets/Data/Resources/Data/levels.xml");
        m_xpLevelTable.LoadFromXML(xpLevels);

        XmlDocument GuestGen = LoadDataDocument("Assets/Data/Resources/Data/GuestGeneration.xml");
        m_GuestGenerationTable.LoadFromXML(GuestGen);

        XmlDocument bldLevels = LoadDataDocument("Assets/Data/Resources/Data/levels_buildings.xml");
        m_bldLevelTable.LoadFromXML(bldLevels);

        XmlDocument horseLevels = LoadDataDocument("Assets/Data/Resources/Data/levels_horses.xml");
        m_horseLevelTable.LoadFromXML(horseLevels);

        XmlDocument fpLevels = LoadDataDocument("Assets/Data/Resources/Data/friendship_levels.xml");
        m_fpLevelTable.LoadFromXML(fpLevels);

        XmlDocument horseNameTable = LoadDataDocument("Assets/Data/Resources/Data/names_horses.xml");
        m_HorseNameTable.LoadFromXML(horseNameTable);
    }

    /// <summary>
    /// Kept apart from OnAddManager so it can run after the entity manager; the static flag is set
    /// before loading, so any later call returns at once.
    /// </summary>
    public void ReadDataAfterEntityManager()
    {
        if (m_bAfterEntityManagerReaded)
        {
            return;
        }

        m_bAfterEntityManagerReaded = true;

        XmlDocument calcTable = LoadDataDocument("Assets/Data/Resources/Data/OfflineCalculations.xml");
        ParseOfflineCalculationData(calcTable);
    }
    
    /// <summary>
    /// Only the cached instance is dropped; the loaded tables stay in this object.
    /// </summary>
    protected override void OnRemoveManager()
    {
        m_instance = null;
    }

    public CLevelTable GetXPLevelTable()
    {
        return m_xpLevelTable;
    }

    public CLevelTableBasic GetFPLevelTable()
    {
        return m_fpLevelTable;
    }

    public CLevelTableBuilding GetBuildingLevelTable()
    {
        return m_bldLevelTable;
    }
    public CLevelTableHorse GetHorseLevelTable()
    {
        return m_horseLevelTable;
    }
    public CGuestGenerationTable GetGuestGenerationTable()
    {
        return m_GuestGenerationTable;
    }
    
    public CHorseParamManager GetHorseParamManager()
    {
        return m_HorseParamManager;
    }
    
    public CTipRangeDefinition GetTipRangeDefinition()
    {
        return m_TipRange;
    }
    
    public CHorseNames GetHorseNameTable()
    {
        return m_HorseNameTable;
    }

    /// <summary>
    /// Fetches the XP level table's value set for the given level and reads its "hv_caps" entry as
    /// a CHarborValuesDescription; GetLevelupReward and GetExhibitionLevels follow the same pattern
    /// with the keys "reward" and "exhib_levels".
    /// </summary>
    public CHarborValuesDescription GetHarborValuesCaps( int _level )
    {
        CGlobalValueSet levelSet = m_xpLevelTable.GetGlobalValueSet( _level );

        CHarborValuesDescription valuesWithCaps = levelSet.GetValue<CHarborValuesDescription>( "hv_caps" );

        return valuesWithCaps;
    }

    public CResourceTable GetLevelupReward( int _level )
    {
        CGlobalValueSet levelSet = m_xpLevelTable.GetGlobalValueSet( _level );

        CResourceTable reward = levelSet.GetValue<CResourceTable>( "reward" );

        return reward;
    }

    public IRandomProvider<int> GetExhibitionLevels( int _level )
    {
        CGlobalValueSet levelSet = m_xpLevelTable.GetGlobalValueSet( _level );

        IRandomProvider<int> exhibitionLevels = levelSet.GetValue<IRandomProvider<int>>( "exhib_levels" );

        return exhibitionLevels;
    }

    /// <summary>
    /// The enum name is lower-cased to form the key in the "RCExchangeRates" group, so a member
    /// named Abc is looked up as "abc"; a missing key gives false with a rate of 0.
    /// GetVCExchangeRate does the same against "VCExchangeRates".
    /// </summary>
    public bool GetRCExchangeRate( CRTypes.EResourceType _resource, out float _outRate )
    {
        string resStr = _resource.ToString().ToLower();

        CGlobalValue rateSet = GetValue( "RCExchangeRates" );

        if (rateSet.ValueGroup.ContainsKey( resStr ))
        {
            _outRate = rateSet.GetFloat( resStr );
            return true;
        }

        _outRate = 0.0f;
        return false;
    }

    public bool GetVCExchangeRate( CRTypes.EResourceType _resource, out float _outRate ) 
    {
        string resStr = _resource.ToString().ToLower();

        CGlobalValue rateSet = GetValue( "VCExchangeRates" );

        if (rateSet.ValueGroup.ContainsKey( resStr ))
        {
            _outRate = rateSet.GetFloat( resStr );
            return true;
        }

        _outRate = 0.0f;
        return false;
    }

    /// <summary>
    /// Reads the integer global "MaxFriendHelpActions".
    /// </summary>
    public int GetMaxFriendHelpActions()
    {
        int eFriendActions = GetInt("MaxFriendHelpActions");
        return eFriendActions;
    }

    /// <summary>
    /// These accessors pass straight through to the global value set parsed from Globals.xml, which
    /// is only filled after OnAddManager has run.
    /// </summary>
    public T GetValue<T>( string _globalName )
    {
        return m_GlobalValues.GetValue<T>( _globalName );
    }

    public float GetFloat( string _globalName )
    {
        return m_GlobalValues.GetFloat( _globalName );
    }

    public int GetInt( string _globalName )
    {
        return m_GlobalValues.GetInt( _globalName );
    }

    public string GetString( string _globalName )
    {
        return m_GlobalValues.GetString( _globalName );
    }

    public bool HasValue( string _globalName )
    {
        return m_GlobalValues.HasChild( _globalName );
    }

    public CGlobalValue GetValue( string _globalName )
    {
        return m_GlobalValues.GetChild( _globalName );
    }

    public CResourceTable GetResources( string _globalName )
    {
        return m_GlobalValues.GetValue< CResourceTable >( _globalName );
    }

    public CHarborValuesDescription GetHarborValues( string _globalName )
    {
        return m_GlobalValues.GetValue<CHarborValuesDescription>( _globalName );
    }

    /// <summary>
    /// Returns null when no description exists for the level, which is the case for every level
    /// before ReadDataAfterEntityManager has loaded the table.
    /// </summary>
    public HarborMaster.COfflineCalculationPersonalDesc GetOfflineCalculationPersonal(int _level, Type _type)
    {
        if(m_OfflineCalculationDescs.ContainsKey(_level))
        {
            return m_OfflineCalculationDescs[_level].GetPersonalDesc(_type);
        }
        return null;
    }

    // =================================================

    private XmlDocument LoadDataDocument(string aPath)
    {
        // The path is relative, so Load resolves it against the current working directory; on
        // success the path is written to the debug log.
        XmlDocument document = new XmlDocument();

        document.Load(aPath);
        if (document != null)
        {
            CDralaviaDebug.Log("load xml data '' " + aPath);
        }
        else
        {
            throw new GameConfigException("error: load xml data '' " + aPath);
        }

        return document;
    }

    private void ParseOfflineCalculationData(XmlDocument _document)
    {
        XmlElement rootChild = _document.DocumentElement;


        // Each element returned for the name "level" becomes one description.
        XmlNodeList levelDescs = rootChild.GetChildElements("level");

        for(int iLevelIdx = 0; iLevelIdx < levelDescs.Count; ++iLevelIdx)
        {
            HarborMaster.COfflineCalculationDescription desc = new HarborMaster.COfflineCalculationDescription(levelDescs[iLevelIdx]);

            // Indexer assignment, so a later entry with the same level number replaces an earlier
            // one instead of throwing.
            m_OfflineCalculationDescs[desc.level] = desc;
        }
    }

    /// <summary>
    /// The global values are parsed before the horse parameters and the tip range, whose
    /// ParseFromGlobalXML calls take no document and come after the set is filled.
    /// </summary>
    private void InitData(XmlDocument _document)
    {
        XmlElement rootChild = _document.DocumentElement;
        
        m_GlobalValues.Parse(rootChild);
        m_HorseParamManager.ParseFromGlobalXML();
        m_TipRange.ParseFromGlobalXML();
    }

}
