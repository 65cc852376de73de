//-----------------------------------------------------------------------
// CRTypes.cs
// contains global enums and structs for hfra gameplay
//-----------------------------------------------------------------------
using System;

/// <summary>
/// Holds the shared gameplay enums, the SResourceInfo value type and static helpers that classify,
/// localize and parse resource types.
/// </summary>
public class CRTypes
{
    public enum ECharType
    {
        /// <summary>
        /// NONE starts at 1, so HUMAN is 2, HORSE 3 and SPECIAL 4, and any stored or compared
        /// numbers shift if NONE changes.
        /// </summary>
        NONE=1,
        HUMAN,
        HORSE,
        SPECIAL
    }

    public enum ESlotType
    {
        /// <summary>
        /// INVALID is -1 and BASE is 0, so the remaining slot types count up from STAFF (1) to
        /// EXHIBITION (9).
        /// </summary>
        INVALID=-1,
        BASE=0,
        STAFF,
        HUMAN,
        HORSE,
        ACTIONHUMAN,
        ACTIONHORSE,
        ACTIONHORSESLEEP,
        PRODUCT,
        PRODUCTPRODUCER,
		EXHIBITION,
    }

    public enum EHarborValue
    {
        NONE = -1,
        PRESTIGE =0
    }

    public enum EQuestCategory
    {
        DEFAULT = 0,
        DEKO,
        PRODUCTION,
        WISHES,
        WISHES_HORSE,
        WISHES_GUEST,
        TIME_QUEST,
		DEPARTURE,
		DELIVERIES
    }

    public enum EHorseType
    {
        NONE=-1,

        /// <summary>
        /// Values run from 0 (ARABER) to 11 (DARTMOOR_PONY), and NONE at -1 lies outside that
        /// range.
        /// </summary>
        ARABER=0,
        ANDALUSIER,
        APPALOOSA,
        HANNOVERANER,
        KNABSTRUPPER,
        LIPIZZANER,
        CLYDESDALE,
        QUATER_HORSE,
        SELLE_FRANCAIS,
        NORIKER,
        SHETLAND_PONY,
        DARTMOOR_PONY,
    }

    //apparently this has to stay here and cannot be possibly outsourced to the twig data. this is used as the indexes into EResourceType_Collected.. reason: screen transitions
    //only outsource the ids of the other types. they may not change.
    //IMPORTANT: OTHERWISE WE WILL SERIOUSLY LOOSE PLAYER PROGRESS (see CResourceManager.Instance.GetMasos() )
    public enum EResourceType
    {
        NONE = -1,
        VC, RC, XP,
        /// <summary>
        /// COLLECTABLE is pinned to 4, leaving 3 unused; TIME and FP follow as 5 and 6, the raw
        /// materials are 7 to 9 and the products are 10 to 12.
        /// </summary>
        COLLECTABLE = 4,
        TIME,FP,
        RESSOURCE_1,
        RESSOURCE_2,
        RESSOURCE_3,
        PRODUCT_1,
        PRODUCT_2,
        PRODUCT_3,
        /// <summary>
        /// EXHIBITION_ITEM jumps to 20, so BUILDING_PART is 21 and EOL is 22; TYP_EOL is an alias
        /// of EOL and UNKNOWN is an alias of NONE (-1).
        /// </summary>
        EXHIBITION_ITEM = 20,
        BUILDING_PART,
		EOL, TYP_EOL = EOL, UNKNOWN = NONE
    }
    
    /// <summary>
    /// Each cause is a separate bit, so causes can be combined with |; All is -1, which sets every
    /// bit and so contains any combination.
    /// </summary>
    [Flags]
    public enum EResourceGenerationCause
    {
        None = 0,
        QuestResourceAdjusted = 1,
        QuestReward = 2,
        SetCollected = 4,
        QuestGenericReward = 8,
        AchievementReward = 16,
        Production = 32,
        WishFulfilled = 64,
        All=-1
    }

    public enum EQuestGiver
    {
        NONE=-1,
        DEFAULT=0,
    }

    /// <summary>
    /// The values form a bit layout even without a [Flags] attribute: the low four bits are main
    /// attributes, the next six are special skills, and the top four bits are status markers.
    /// </summary>
    public enum EHorseProperty
    {
        NONE = 0,
        /// <summary>
        /// 15 covers the four MAIN_ATTRIB bits 1, 2, 4 and 8.
        /// </summary>
        MASK_ATTRIB = 15,
        /// <summary>
        /// 1008 is 16+32+64+128+256+512, exactly the six SPECIAL bits, so masking with it drops the
        /// main attributes and the status bits.
        /// </summary>
        MASK_PROPERTY = 1008,
        MASK_ATTRIBUTE = MASK_ATTRIB, Attribute_All = MASK_ATTRIB, Skill_All = MASK_PROPERTY,
        MAIN_ATTRIB_SPEED = 1,
        MAIN_ATTRIB_JUMP = 2,
        MAIN_ATTRIB_ENDURANCE = 4,
        MAIN_ATTRIB_SKILLS = 8,

        SPECIAL_SPEED = 16,
        SPECIAL_TOUGHNESS = 32,
        SPECIAL_KEEPCALM = 64,
        SPECIAL_FORCE = 128,
        SPECIAL_SUNSHINE = 256,
        SPECIAL_SUPERSTAR = 512,

        IS_FOAL = 0x10000000,
        IS_PENSIONEER = 0x20000000,
        IS_PONY = 0x40000000,
        /// <summary>
        /// 0x80000000 does not fit a positive int, so unchecked turns it into the sign bit
        /// (int.MinValue).
        /// </summary>
        IS_FEMALE = unchecked((int)0x80000000),
    }

    /// <summary>
    /// Pairs a resource type with a subtype, where -1 means no subtype; default(SResourceInfo)
    /// bypasses the constructors and yields type VC (0) with subtype 0, not -1.
    /// </summary>
    public struct SResourceInfo
    {
        // vars
        EResourceType           m_type;
        int                     m_subType;

        public SResourceInfo(EResourceType _type)
            : this(_type, -1)
        {
        }
        
        public SResourceInfo(EResourceType _type, int _subType)
        {
            // Only COLLECTABLE, EXHIBITION_ITEM and BUILDING_PART must carry a subtype, so new
            // SResourceInfo(COLLECTABLE) arrives here with -1 and trips the assert; other types
            // accept any subtype.
            CDralaviaDebug.Assert(!RequiresSubType(_type) || _subType != -1, "SubType must be given for resource of type " + _type);
            m_type = _type;
            m_subType = _subType;
        }

        public EResourceType type
        {
            get { return m_type; }
        }

        public int subType
        {
            get { return m_subType; }
        }

        public static bool RequiresSubType(EResourceType _type)
        {
            if (_type == CRTypes.EResourceType.COLLECTABLE ||
                _type == CRTypes.EResourceType.EXHIBITION_ITEM ||
                _type == CRTypes.EResourceType.BUILDING_PART)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the type from key "t" and the optional subtype from key "s", so a missing "s"
        /// leaves -1, matching ToJSON. The int in "t" is cast without a range check, but the
        /// constructor assert still runs.
        /// </summary>
        public static SResourceInfo FromJSON(SimpleJSON.JSONNode _node)
        {
            CRTypes.EResourceType type = (CRTypes.EResourceType)_node["t"].AsInt;
            int subType = -1;
            if (_node["s"] != null)
            { 
               subType = _node["s"].AsInt;
            }
            
            return new SResourceInfo(type,subType);
        }

        public void ToJSON(SimpleJSON.JSONNode _node)
        {
            _node["t"].AsInt = (int)m_type;
            // Omitting "s" when the subtype is -1 lets FromJSON restore -1 on reading.
            if(subType != -1)
            {
                _node["s"].AsInt = m_subType;
            }
        }

        public override string ToString()
        {
            return String.Format("Type: {0} SubType: {1}", type.ToString(), subType);
        }
    }

    public static int GetLocaIdForHorseType(EHorseType _horseType)
    {
        // Delegates to the CCharacterManager singleton, so that instance must be usable at call
        // time.
        return CCharacterManager.Instance.GetLocaIdForHorseType(_horseType);
    }

    public static int GetLocaIdForResource(EResourceType _type)
    {
        // Localization ids sit at a fixed offset of 100 from the enum value, so PRODUCT_1 (10)
        // gives 110 and NONE (-1) gives 99; renumbering EResourceType shifts these ids.
        return 100 + (int)_type;
    }

    public static bool IsRawMaterial(EResourceType _type)
    {
        return (_type == CRTypes.EResourceType.RESSOURCE_1 ||
                _type == CRTypes.EResourceType.RESSOURCE_2 ||
                _type == CRTypes.EResourceType.RESSOURCE_3);
    }

    /// <summary>
    /// True for the six types 7 to 12, by combining IsRawMaterial and IsProduct.
    /// </summary>
    internal static bool IsResourceOrProduct(EResourceType _ResourceType)
    {
        return (IsRawMaterial(_ResourceType) || IsProduct(_ResourceType));
    }


    public static bool IsProduct(EResourceType _type)
    {
        return (_type == CRTypes.EResourceType.PRODUCT_1 ||
                _type == CRTypes.EResourceType.PRODUCT_2 ||
                _type == CRTypes.EResourceType.PRODUCT_3);
    }

    // Special produdcts can be sold without being coupled to a produce 
    public static bool IsSpecialProduct(EResourceType _type)
    {
        //We don't have special products at the moment
        return false;
    }

    /// <summary>
    /// Maps a config string to a member of enum T by name, ignoring case because the input is
    /// upper-cased first, so "horse" gives HORSE for ECharType; Enum.Parse also accepts numeric
    /// strings such as "3".
    /// </summary>
    public static T ParseConfigValue<T>(string _ValueName)
    {
        T value;
        try
        {
            value = (T)Enum.Parse(typeof(T), _ValueName.ToUpper());
        }
        catch (ArgumentException)
        {
            // An unknown name, or a T that is not an enum, raises ArgumentException, which is
            // rethrown here as GameConfigException naming the type and the original string; a null
            // string fails earlier in ToUpper and is not wrapped.
            throw new GameConfigException(
                "Could not parse " + (typeof(T) + " from string " + _ValueName));
        }
        return value;
    }

    /// <summary>
    /// Parses the same way as ParseConfigValue but is fixed to EResourceType, so "product_2" gives
    /// PRODUCT_2 (11).
    /// </summary>
    public static EResourceType ParseResourceType(string aStringValue)
    {
        EResourceType result;
        try
        {
            result = (EResourceType)Enum.Parse(typeof(EResourceType), aStringValue.ToUpper());
        }
        catch (ArgumentException)
        {
            throw new GameConfigException(
                "Could not parse CRTypes.EResourceType from string " + aStringValue);
        }
        return result;
    }

    public enum EWishSource
    {
        NONE = -1,

        HUMAN = 0,
        HORSE = 1,
        HUMANWITHHORSE = 2
    };
}
