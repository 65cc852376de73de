/*
 * Describes a wanted horse as a set of optional conditions, turns it to and from a short
 * comma-separated text form, generates one at random and tests a horse against it. Unset
 * conditions hold sentinel values, and iNumConditions counts how many are set. FromString accepts
 * only data with exactly three conditions, one of which comes from the bonus group of type, age
 * group, gender or property mask. Randomize builds three conditions from a horse on the farm and
 * then raises the level or the attribute value according to player level. CheckPoroperty compares
 * a horse with whatever conditions are set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CPreferdHorse
{
    /// <summary>
    /// Each condition holds a sentinel when unset: NONE here and in eAttribProperty, 0 in iLevel
    /// and uiProperty, -1 in iAgeGroup and iGender. ToString and the checks skip sentinel values.
    /// </summary>
    public CRTypes.EHorseType eType = CRTypes.EHorseType.NONE;
    public int iLevel = 0;//0=undefiniert
    public int iAgeGroup = -1;
    public int iGender = -1;

    public CRTypes.EHorseProperty eAttribProperty = CRTypes.EHorseProperty.NONE;
    /// <summary>
    /// The minimum the horse must reach in eAttribProperty; it only matters while eAttribProperty
    /// is not NONE.
    /// </summary>
    public int iAttribValue = 0;
    /// <summary>
    /// Bit mask of horse property flags. FromString keeps only its low ten bits, and the random
    /// fillers OR one attribute value into it.
    /// </summary>
    public int uiProperty = 0;

    /// <summary>
    /// The number of conditions set by FromString or RandomizeBase. A value of 0 makes
    /// RandomizeIfEmpty and Randomize build a new base set.
    /// </summary>
    int iNumConditions = 0;

    public CPreferdHorse()
    { }

    /// <summary>
    /// Resets every condition and the counter to their unset sentinels. FromString starts with it,
    /// and failed parses and failed randomizations end with it.
    /// </summary>
    public void Clear()
    {
        iLevel = 0;
        eAttribProperty = CRTypes.EHorseProperty.NONE;
        iAttribValue = 0;
        eType = CRTypes.EHorseType.NONE;
        iAgeGroup = -1;
        iGender = -1;
        uiProperty = 0;
        iNumConditions = 0;
    }

    /// <summary>
    /// Writes the set conditions in the fixed order l, at, t, ag, g, p, separated by commas, with
    /// the attribute property and the property mask as eight hex digits. For iLevel 3 and iGender
    /// 1, with all else unset, the result is "l:3,g:1"; with nothing set it is empty. FromString
    /// reads the same format back.
    /// </summary>
    public string ToString()
    {
        string str = string.Empty;
        int iNum = 0;
        if (iLevel > 0)
        {
            str += "l:" + iLevel.ToString();
            ++iNum;
        }
        if (eAttribProperty != CRTypes.EHorseProperty.NONE)
        {
            if (iNum > 0)
                str += ",";
            str += "at:" + ((int)eAttribProperty).ToString("X8") + "#" + iAttribValue.ToString();
            ++iNum;
        }
        if (eType != CRTypes.EHorseType.NONE)
        {
            if (iNum > 0)
                str += ",";
            str += "t:" + ((int)eType).ToString();
            ++iNum;
        }
        if (iAgeGroup >= 0)
        {
            if (iNum > 0)
                str += ",";
            str += "ag:" + iAgeGroup.ToString();
            ++iNum;
        }
        if (iGender >= 0)
        {
            if (iNum > 0)
                str += ",";
            str += "g:" + iGender.ToString();
            ++iNum;
        }
        if (uiProperty != 0)
        {
            if (iNum > 0)
                str += ",";
            str += "p:" + uiProperty.ToString("X8");
            ++iNum;
        }

        return str;
    }

    /// <summary>
    /// Parses the ToString format after clearing, counting each accepted item. Returns false on
    /// null or empty input, on zero accepted items, and on any count other than three conditions
    /// with exactly one bonus item (t, ag, g or p); the count mismatch also clears everything.
    /// Otherwise it returns true only if every key:value item was accepted; parts without a colon
    /// are ignored.
    /// </summary>
    public bool FromString(string _data)
    {
        Clear();
        if (_data == null || _data.Length == 0)
            return false;
        string[] dataArray = _data.Split(',');
        if (dataArray.Length <= 0)
            return false;
        int iNumBonus = 0;

        int itemp;
        int _iType = 0;
        bool bOk = true;
        bool bItemOk = false;

        foreach (string val in dataArray)
        {
            bItemOk = false;
            string[] keyVal = val.Split(':');
            if (keyVal.Length >= 2)
            {
                // A level counts only within 1..MaxSubLevel; anything else resets it to 0.
                if (keyVal[0] == "l")
                {
                    if (int.TryParse(keyVal[1], out iLevel))
                    {
                        if (iLevel >= 1 && iLevel <= CStaticDataManager.Instance.GetInt("MaxSubLevel"))
                        {
                            ++iNumConditions;
                            bItemOk = true;
                        }
                        else
                            iLevel = 0;
                    }
                }
                else if (keyVal[0].StartsWith("at"))
                {
                    // Any key starting with "at" lands here. Its value is the property as hex, a
                    // '#', then the value in decimal. It counts only for a base attribute with a
                    // value in 1..MaxHorseSkillValue; otherwise both fields are reset to unset.
                    string[] keyPropVal = keyVal[1].Split('#');
                    if (keyPropVal.Length >= 2)
                    {
                        if (int.TryParse(keyPropVal[0], System.Globalization.NumberStyles.HexNumber, null, out itemp))
                        {
                            eAttribProperty = (CRTypes.EHorseProperty)itemp;
                            if (int.TryParse(keyPropVal[1], out iAttribValue))
                            {
                                if (CHorseParamManager.s_BaseAttribList.Contains(eAttribProperty) && iAttribValue >= 1 && iAttribValue <= CStaticDataManager.Instance.GetInt("MaxHorseSkillValue"))
                                {
                                    ++iNumConditions;
                                    bItemOk = true;
                                }
                                else
                                {
                                    eAttribProperty = CRTypes.EHorseProperty.NONE;
                                    iAttribValue = 0;
                                }
                            }
                        }
                    }
                }
                else if (keyVal[0] == "t")
                {
                    // Any parsed type other than NONE counts as both a condition and a bonus item.
                    if (int.TryParse(keyVal[1], out _iType))
                    {
                        eType = (CRTypes.EHorseType)_iType;
                        if (eType != CRTypes.EHorseType.NONE)
                        {
                            ++iNumConditions;
                            ++iNumBonus;
                            bItemOk = true;
                        }
                    }
                }
                else if (keyVal[0] == "ag")
                {
                    if (int.TryParse(keyVal[1], out iAgeGroup))
                    {
                        // The age group must lie between 0 and the manager's maximum, both
                        // included, or it is reset to -1.
                        if (iAgeGroup >= 0 && iAgeGroup <= CStaticDataManager.Instance.GetHorseParamManager().GetMaxHourseAgeGroup())
                        {
                            ++iNumConditions;
                            ++iNumBonus;
                            bItemOk = true;
                        }
                        else
                            iAgeGroup = -1;
                    }
                }
                else if (keyVal[0] == "g")
                {
                    if (int.TryParse(keyVal[1], out iGender))
                    {
                        // Only 0 and 1 are accepted; in CheckPoropertyBonus, 0 rejects female
                        // horses and 1 requires one.
                        if (iGender >= 0 && iGender < 2)
                        {
                            ++iNumConditions;
                            ++iNumBonus;
                            bItemOk = true;
                        }
                        else
                            iGender = -1;
                    }
                }
                else if (keyVal[0] == "p" && int.TryParse(keyVal[1], System.Globalization.NumberStyles.HexNumber, null, out uiProperty))
                {
                    // Only the low ten bits are kept. For example, "p:FFFF" gives 0xFFFF & 1023 =
                    // 1023, while hex 400 masks to 0 and does not count.
                    uiProperty &= 1023;
                    if (uiProperty != 0)
                    {
                        ++iNumConditions;
                        ++iNumBonus;
                        bItemOk = true;
                    }
                }

                // A single rejected or unknown key:value item makes the final result false even
                // when the counts match. A repeated key counts again and keeps its last value.
                bOk &= bItemOk;
            }
        }

        if (iNumConditions == 0)
            return false;

        // Exactly three conditions with one bonus item are required, which is the shape
        // RandomizeBase produces. For example, an accepted level plus g:1 and p:10 has two bonus
        // items, so it is cleared and rejected.
        if (iNumConditions != 3 || iNumBonus != 1)
        {
            Clear();
            return false;
        }

        return bOk;
    }

    /// <summary>
    /// Picks the property of a random horse among all horse entities the character manager holds.
    /// With no horses, it builds one instead: every base attribute set to the shop minimum for the
    /// player's level, plus one random base attribute flag and one random special attribute flag.
    /// </summary>
    private CHorseProperty GetRandomHorseFromFarm()
    {
        List<CHorseProperty> horsePropList = new List<CHorseProperty>();
        CCharacterManager.Instance.ForEachEntityOfType<CEntityHorse>((CEntityHorse _horse) =>
            {
                CHorseProperty prop = _horse.GetProperty();
                if (prop != null)
                    horsePropList.Add(prop);
            });

        int iNumHorse = horsePropList.Count;
        if (iNumHorse > 0)
        {
            if (iNumHorse > 1)
                return horsePropList[UnityEngine.Random.RandomRange(0, iNumHorse)];
            else
                return horsePropList[0];
        }

        CHorseProperty hp = new CHorseProperty();
        foreach (var attrib in CHorseParamManager.s_BaseAttribList)
            hp.SetAttributeValue(attrib, CStaticDataManager.Instance.GetXPLevelTable().GetHorseShopAttribRangeMinValue(CPlayerManager.Instance.Level));

        hp.SetFlag(CHorseParamManager.s_BaseAttribList[UnityEngine.Random.RandomRange(0, CHorseParamManager.s_BaseAttribList.Count)]);

        List<CRTypes.EHorseProperty> aFilteredProps = new List<CRTypes.EHorseProperty>(CHorseParamManager.s_SpecialAttribList.Count);

        foreach (CRTypes.EHorseProperty prop in CHorseParamManager.s_SpecialAttribList)
        {
            switch (prop)
            {
                case CRTypes.EHorseProperty.SPECIAL_FORCE:
                case CRTypes.EHorseProperty.SPECIAL_SUPERSTAR:
                    break;
                default:
                    aFilteredProps.Add(prop);
                    break;
            }
            aFilteredProps.Add(prop);
        }

        hp.SetFlag(aFilteredProps[UnityEngine.Random.RandomRange(0, aFilteredProps.Count)]);

        return hp;
    }

    /// <summary>
    /// Randomizes only when no condition is set and reports whether it did so; the result of
    /// Randomize itself is not passed on.
    /// </summary>
    public bool RandomizeIfEmpty(int _PlayerLevel)
    {
        if (iNumConditions == 0)
        {
            Randomize(_PlayerLevel);
            return true;
        }
        return false;
    }

    /// <summary>
    /// With no conditions set, a fresh base set is built first; an already filled set is kept and
    /// only increased. Any failure clears all conditions.
    /// </summary>
    public bool Randomize(int _PlayerLevel)
    {
        if (iNumConditions == 0)
        {
            Clear();
            if (!RandomizeBase())
            {
                Clear();
                return false;
            }
        }
        if (!RandomizeIncrease(_PlayerLevel))
        {
            Clear();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Derives the base conditions from one farm horse. Its average attribute, read as XP in the
    /// horse level table, gives the level. One random base attribute gives the attribute condition,
    /// using that horse's value. One of type, main attribute, property flag or gender is then
    /// added. The method succeeds only when all three were set, and then sets iNumConditions to 3.
    /// </summary>
    private bool RandomizeBase()
    {
        CHorseProperty hp = GetRandomHorseFromFarm();
        // The average is truncated before the lookup, so 57.8 is looked up as 57.
        int iAttribAvarage = (int)hp.GetAttributeAvarage();
        int iHorseLevelTemp = CStaticDataManager.Instance.GetHorseLevelTable().GetLevelByXP(iAttribAvarage);

        int iNumConditionsTemp = 0;

        if (RandomizeLevel(iHorseLevelTemp, false))
            iNumConditionsTemp++;
        if (RandomizeAttribValue(hp))
            iNumConditionsTemp++;

        List<Func<bool>> funcList = new List<Func<bool>>();
        funcList.Add(RandomizeType);
        funcList.Add(RandomizeMainAttribute);
        funcList.Add(RandomizeProperty);
        funcList.Add(RandomizeGender);

        if (funcList.Count == 0) return false;

        // Integer Random.Range excludes the upper bound, so each of the four fillers has the same
        // chance. Because Clear ran just before, uiProperty is 0 here and every candidate flag is
        // still free.
        if (funcList[UnityEngine.Random.Range(0, funcList.Count)]())
            iNumConditionsTemp++;

        if (iNumConditionsTemp == 3)
        {
            iNumConditions = 3;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The XP table's increase mode for _PlayerLevel picks the change: 1 raises the level by one, 2
    /// adds the table's attribute adjustment, and any other value changes nothing. Always returns
    /// true.
    /// </summary>
    private bool RandomizeIncrease(int _PlayerLevel)
    {
        int iIncreaseMode = CStaticDataManager.Instance.GetXPLevelTable().GetPreferedHorseIncreaseMode(_PlayerLevel);
        bool bIncreaseLevel = iIncreaseMode == 1;
        bool bIncreaseAttrib = iIncreaseMode == 2;

        if (bIncreaseLevel)
            RandomizeLevel(iLevel, true);
        if (bIncreaseAttrib)
        {
            int iMaxHorseSkillValue = CStaticDataManager.Instance.GetInt("MaxHorseSkillValue");
            iAttribValue += CStaticDataManager.Instance.GetXPLevelTable().GetPreferedHorseMaxAttribAdjust(CPlayerManager.Instance.Level);
            // Example: a value of 48 with an adjustment of 5 and a maximum of 50 ends at 50.
            iAttribValue = Mathf.Clamp(iAttribValue, 0, iMaxHorseSkillValue);
        }
        return true;
    }

    private bool RandomizeLevel(int _horseLevel, bool bIncrease)
    {
        iLevel = _horseLevel;
        if (bIncrease)
            ++iLevel;

        // Clamped to 1..MaxSubLevel, so a level-table result of 0 still gives 1, and an increase
        // at the maximum stays at the maximum.
        iLevel = Mathf.Clamp(iLevel, 1, CStaticDataManager.Instance.GetInt("MaxSubLevel"));

        return true;
    }

    /// <summary>
    /// Chooses one base attribute at random and requires at least the source horse's current value
    /// in it, truncated to an int.
    /// </summary>
    private bool RandomizeAttribValue(CHorseProperty _prop)
    {
        int iMaxHorseSkillValue = CStaticDataManager.Instance.GetInt("MaxHorseSkillValue");

        List<CRTypes.EHorseProperty> _baseAttributeList = new List<CRTypes.EHorseProperty>();
        foreach (var attrib in CHorseParamManager.s_BaseAttribList)
        {
            _baseAttributeList.Add(attrib);
        }
        if (_baseAttributeList.Count > 0)
        {
            eAttribProperty = _baseAttributeList[UnityEngine.Random.Range(0, _baseAttributeList.Count)];

            int iMaxHorseSkillValue2 = CStaticDataManager.Instance.GetInt("MaxHorseSkillValue");
            if (iMaxHorseSkillValue2 >= 1)
            {
                iAttribValue = (int)_prop.GetAttributeValue(eAttribProperty);

                return true;
            }
        }
        CDralaviaDebug.LogError("Failed to Use PreferdHorseRandomFunc: RandomizeAttribValue !");
        return false;
    }

    /// <summary>
    /// Chooses uniformly among all EHorseType values except NONE.
    /// </summary>
    private bool RandomizeType()
    {
        List<CRTypes.EHorseType> _horseTypeList = new List<CRTypes.EHorseType>();
        IEnumerator enumerator = Enum.GetValues(typeof(CRTypes.EHorseType)).GetEnumerator();
        while (enumerator.MoveNext())
        {
            CRTypes.EHorseType horseType = (CRTypes.EHorseType)enumerator.Current;
            if (horseType != CRTypes.EHorseType.NONE)
                _horseTypeList.Add(horseType);
        }

        if (_horseTypeList.Count > 0)
        {
            eType = _horseTypeList[UnityEngine.Random.Range(0, _horseTypeList.Count)];
            return true;
        }
        CDralaviaDebug.LogError("Failed to Use PreferdHorseRandomFunc: RandomizeType !");
        return false;
    }

    private bool RandomizeAgeGroup()
    {
        int iMaxHourseAgeGroup = CStaticDataManager.Instance.GetHorseParamManager().GetMaxHourseAgeGroup();
        if (iMaxHourseAgeGroup - 1 >= 1)
        {
            iAgeGroup = UnityEngine.Random.Range(1, iMaxHourseAgeGroup - 1);
            return true;
        }
        CDralaviaDebug.LogError("Failed to Use PreferdHorseRandomFunc: RandomizeAgeGroup !");
        return false;
    }

    private bool RandomizeGender()
    {
        // Range(0, 2) gives 0 or 1, the two values FromString accepts.
        iGender = UnityEngine.Random.Range(0, 2);
        return true;
    }

    /// <summary>
    /// Adds one special attribute whose bits are not yet set in uiProperty; it logs and fails when
    /// every candidate overlaps the mask.
    /// </summary>
    private bool RandomizeProperty()
    {
        List<CRTypes.EHorseProperty> _specialAttribList = new List<CRTypes.EHorseProperty>();
        foreach (var attrib in CHorseParamManager.s_SpecialAttribList)
        {
            if (((int)attrib & uiProperty) == 0)
            {
                _specialAttribList.Add(attrib);
            }
        }
        if (_specialAttribList.Count > 0)
        {
            uiProperty |= (int)_specialAttribList[UnityEngine.Random.Range(0, _specialAttribList.Count)];
            return true;
        }
        CDralaviaDebug.LogError("Failed to Use PreferdHorseRandomFunc: RandomizeProperty !");
        return false;

    }

    /// <summary>
    /// Works like RandomizeProperty but draws from the base attributes, so the chosen main
    /// attribute ends up as a flag in uiProperty.
    /// </summary>
    private bool RandomizeMainAttribute()
    {
        List<CRTypes.EHorseProperty> _mainAttributeList = new List<CRTypes.EHorseProperty>();
        foreach (var attrib in CHorseParamManager.s_BaseAttribList)
        {
            if (((int)attrib & uiProperty) == 0)
            {
                _mainAttributeList.Add(attrib);
            }
        }
        if (_mainAttributeList.Count > 0)
        {
            uiProperty |= (int)_mainAttributeList[UnityEngine.Random.Range(0, _mainAttributeList.Count)];
            return true;
        }
        CDralaviaDebug.LogError("Failed to Use PreferdHorseRandomFunc: RandomizeMainAttribute !");
        return false;
    }

    /// <summary>
    /// A null horse passes. Pensioners and foals always fail. Then level and attribute are checked,
    /// and the bonus conditions only when _bWithBonus is set; the first failing check's error is
    /// returned.
    /// </summary>
    public CIngameError CheckPoroperty(CEntityHorse _horse, bool _bWithBonus)
    {
        CIngameError errorRet = new CIngameError(EIngameError.SUCCESS);

        if (_horse != null)
        {
            if (_horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PENSIONEER) ||
                _horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL))
                return new CIngameError(EIngameError.NOT_PREFERED_HORSE);

            errorRet = CheckPoropertyLevel(_horse);
            if (!errorRet.IsSuccessed)
                return errorRet;
            errorRet = CheckPoropertyAttribute(_horse);
            if (!errorRet.IsSuccessed)
                return errorRet;
            if (_bWithBonus)
            {
                errorRet = CheckPoropertyBonus(_horse);
                if (!errorRet.IsSuccessed)
                    return errorRet;
            }
        }

        return errorRet;
    }

    public CIngameError CheckPoropertyLevel(CEntityHorse _horse)
    {
        if (_horse == null)
            return new CIngameError(EIngameError.SUCCESS);

        // iLevel 0 means there is no level condition; otherwise a horse below it fails, e.g.
        // iLevel 5 against a level 4 horse.
        if (iLevel > 0 && iLevel > _horse.Level)
            return new CIngameError(EIngameError.NOT_PREFERED_HORSE);

        return new CIngameError(EIngameError.SUCCESS);
    }
    public CIngameError CheckPoropertyAttribute(CEntityHorse _horse)
    {
        if (_horse == null)
            return new CIngameError(EIngameError.SUCCESS);

        // A horse whose value in the chosen attribute is below iAttribValue fails; an equal value
        // passes.
        if (eAttribProperty != CRTypes.EHorseProperty.NONE && _horse.GetProperty().GetAttributeValue(eAttribProperty) < iAttribValue)
            return new CIngameError(EIngameError.NOT_PREFERED_HORSE);

        return new CIngameError(EIngameError.SUCCESS);
    }
    public CIngameError CheckPoropertyBonus(CEntityHorse _horse)
    {
        if (_horse == null)
            return new CIngameError(EIngameError.SUCCESS);

        if (eType != CRTypes.EHorseType.NONE && eType != _horse.GetHorseRace())
            return new CIngameError(EIngameError.NOT_PREFERED_HORSE);

        // With an age group set, the horse must be in exactly that group; without one, pensioners
        // and foals fail here as well.
        if (iAgeGroup >= 0)
        {
            if (iAgeGroup != _horse.GetAgingGroup())
                return new CIngameError(EIngameError.NOT_PREFERED_HORSE);
        }
        else if (_horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PENSIONEER) ||
            _horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL))
            return new CIngameError(EIngameError.NOT_PREFERED_HORSE);

        if (iGender >= 0)
        {
            switch (iGender)
            {
                case 0:
                    if (_horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE))
                        return new CIngameError(EIngameError.NOT_PREFERED_HORSE);
                    break;
                case 1:
                    if (!_horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE))
                        return new CIngameError(EIngameError.NOT_PREFERED_HORSE);
                    break;
            }
        }

        // uiProperty is tested as a whole mask through the horse's CheckPropertyFlagMatch.
        if (uiProperty != 0 && !_horse.CheckPropertyFlagMatch(uiProperty))
            return new CIngameError(EIngameError.NOT_PREFERED_HORSE);

        return new CIngameError(EIngameError.SUCCESS);
    }

}
