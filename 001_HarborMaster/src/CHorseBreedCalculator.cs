/*
 * Builds a randomized foal (a CBreededHorse) from a father and a mother CEntityHorse, using
 * sixteen weighted integer sets read from a global config group. ParseFromGlobalXML has to run
 * first: it replaces each set with the configured one and checks each against a total of 100 and
 * the keys that the matching switch handles. BreedHorse then calls the Randomize methods in a
 * fixed order. Each draws from its own set and writes one trait into the result: gender, race,
 * size, base attributes, attribute values, special properties, model form, mane, colors and
 * pattern. For most visual traits a draw of 0 copies the father, 1 copies the mother and 2 picks a
 * value neither parent has, and a key outside the handled cases throws GameConfigException.
 */
using System;
using System.Collections.Generic;
using Dralavia.Utils;
using UnityEngine;

/// <summary>
/// Holds no per-foal state; the weighted sets are its only fields, so one configured instance can
/// breed any number of foals.
/// </summary>
public class CHorseBreedCalculator
{
    /// <summary>
    /// GetRandomValue draws one integer key from each set. Gender, Race and PatternChance are read
    /// as two-way choices. Size, MainAttrib, Form, ManeForm, ManeColor, MainColor, PatternStyle and
    /// PatternColor are read as father, mother or neither. Until ParseFromGlobalXML replaces them,
    /// these are freshly constructed sets.
    /// </summary>
    CWeightedIntSet m_Gender = new CWeightedIntSet();
    CWeightedIntSet m_Race = new CWeightedIntSet();
    CWeightedIntSet m_Size = new CWeightedIntSet();
    CWeightedIntSet m_MainAttrib = new CWeightedIntSet();
    /// <summary>
    /// Draws how many base attributes the foal gets; it is range-checked to 1..4 at load and again
    /// against CHorseParamManager.GetNumAttributes at draw time.
    /// </summary>
    CWeightedIntSet m_MainAttribAmount = new CWeightedIntSet();
    /// <summary>
    /// A percentage that scales the sum of both parents' attribute values in RandomizeAttribValues.
    /// </summary>
    CWeightedIntSet m_MainAttribValue = new CWeightedIntSet();
    /// <summary>
    /// Selects one of three special-property modes; the two sets after it decide whether modes 0
    /// and 1 grant a second property.
    /// </summary>
    CWeightedIntSet m_PropertyMode = new CWeightedIntSet();
    CWeightedIntSet m_PropertyExtraM0 = new CWeightedIntSet();
    CWeightedIntSet m_PropertyExtraM1 = new CWeightedIntSet();
    /// <summary>
    /// The model type chosen through this set is stored in mdlType, separate from the outfit race
    /// chosen through m_Race.
    /// </summary>
    CWeightedIntSet m_Form = new CWeightedIntSet();
    CWeightedIntSet m_ManeForm = new CWeightedIntSet();
    CWeightedIntSet m_ManeColor = new CWeightedIntSet();
    CWeightedIntSet m_MainColor = new CWeightedIntSet();
    CWeightedIntSet m_PatternChance = new CWeightedIntSet();
    CWeightedIntSet m_PatternStyle = new CWeightedIntSet();
    CWeightedIntSet m_PatternColor = new CWeightedIntSet();

    /// <summary>
    /// Each set is replaced by the set stored under its key in the group and validated right away,
    /// with sInfo built as "group name - key" so that each check is labelled with its entry. The
    /// key read for the property mode is "PropertieMode" and the sInfo label uses the same
    /// spelling.
    /// </summary>
    public void ParseFromGlobalXML(CGlobalValue group)
    {
        // Key lists for ValidateItems: two-way choices allow 0 and 1, three-way choices allow 0, 1
        // and 2. Sets read as counts or percentages use ValidateKeyRange instead.
        int[] iMatchCheck01 = { 0, 1 };
        int[] iMatchCheck012 = { 0, 1, 2 };
        string sInfo = string.Empty;

        sInfo = group.name + " - Gender";
        m_Gender = group.GetWeightedIntSet("Gender");
        m_Gender.ValidateTotalWidthMatch(100f, true, sInfo);
        m_Gender.ValidateItems(iMatchCheck01, true, sInfo);

        sInfo = group.name + " - Race";
        m_Race = group.GetWeightedIntSet("Race");
        m_Race.ValidateTotalWidthMatch(100f, true, sInfo);
        m_Race.ValidateItems(iMatchCheck01, true, sInfo);

        sInfo = group.name + " - Size";
        m_Size = group.GetWeightedIntSet("Size");
        m_Size.ValidateTotalWidthMatch(100f, true, sInfo);
        m_Size.ValidateItems(iMatchCheck012, true, sInfo);

        sInfo = group.name + " - MainAttrib";
        m_MainAttrib = group.GetWeightedIntSet("MainAttrib");
        m_MainAttrib.ValidateTotalWidthMatch(100f, true, sInfo);
        m_MainAttrib.ValidateItems(iMatchCheck012, true, sInfo);

        sInfo = group.name + " - MainAttribAmount";
        m_MainAttribAmount = group.GetWeightedIntSet("MainAttribAmount");
        m_MainAttribAmount.ValidateTotalWidthMatch(100f, true, sInfo);
        // The 1..4 range here is rechecked in RandomizeMainAttrib, which also throws if the draw
        // exceeds CHorseParamManager.GetNumAttributes().
        m_MainAttribAmount.ValidateKeyRange(1, 4, true, sInfo);

        sInfo = group.name + " - MainAttribValue";
        m_MainAttribValue = group.GetWeightedIntSet("MainAttribValue");
        m_MainAttribValue.ValidateTotalWidthMatch(100f, true, sInfo);
        // The 0..100 range fits the division by 100 in RandomizeAttribValues, which turns the draw
        // into a factor from 0 to 1.
        m_MainAttribValue.ValidateKeyRange(0, 100, true, sInfo);

        sInfo = group.name + " - PropertieMode";
        m_PropertyMode = group.GetWeightedIntSet("PropertieMode");
        m_PropertyMode.ValidateTotalWidthMatch(100f, true, sInfo);
        // Keys 0..2 select RandomizePropertiesFromParents, RandomizeProperties and
        // RandomizePropertiesByCombineList, in that order.
        m_PropertyMode.ValidateKeyRange(0, 2, true, sInfo);

        sInfo = group.name + " - ExtraPropM0";
        m_PropertyExtraM0 = group.GetWeightedIntSet("ExtraPropM0");
        m_PropertyExtraM0.ValidateTotalWidthMatch(100f, true, sInfo);
        // A draw of 1 grants a second special property in mode 0; the set after this one does the
        // same for mode 1.
        m_PropertyExtraM0.ValidateKeyRange(0, 1, true, sInfo);

        sInfo = group.name + " - ExtraPropM1";
        m_PropertyExtraM1 = group.GetWeightedIntSet("ExtraPropM1");
        m_PropertyExtraM1.ValidateTotalWidthMatch(100f, true, sInfo);
        m_PropertyExtraM1.ValidateKeyRange(0, 1, true, sInfo);

        sInfo = group.name + " - Form";
        m_Form = group.GetWeightedIntSet("Form");
        m_Form.ValidateTotalWidthMatch(100f, true, sInfo);
        m_Form.ValidateItems(iMatchCheck012, true, sInfo);

        sInfo = group.name + " - ManeForm";
        m_ManeForm = group.GetWeightedIntSet("ManeForm");
        m_ManeForm.ValidateTotalWidthMatch(100f, true, sInfo);
        m_ManeForm.ValidateItems(iMatchCheck012, true, sInfo);

        sInfo = group.name + " - ManeColor";
        m_ManeColor = group.GetWeightedIntSet("ManeColor");
        m_ManeColor.ValidateTotalWidthMatch(100f, true, sInfo);
        m_ManeColor.ValidateItems(iMatchCheck012, true, sInfo);

        sInfo = group.name + " - MainColor";
        m_MainColor = group.GetWeightedIntSet("MainColor");
        m_MainColor.ValidateTotalWidthMatch(100f, true, sInfo);
        m_MainColor.ValidateItems(iMatchCheck012, true, sInfo);

        sInfo = group.name + " - PatternChance";
        m_PatternChance = group.GetWeightedIntSet("PatternChance");
        m_PatternChance.ValidateTotalWidthMatch(100f, true, sInfo);
        m_PatternChance.ValidateItems(iMatchCheck01, true, sInfo);

        sInfo = group.name + " - PatternStyle";
        m_PatternStyle = group.GetWeightedIntSet("PatternStyle");
        m_PatternStyle.ValidateTotalWidthMatch(100f, true, sInfo);
        m_PatternStyle.ValidateItems(iMatchCheck012, true, sInfo);

        sInfo = group.name + " - PatternColor";
        m_PatternColor = group.GetWeightedIntSet("PatternColor");
        m_PatternColor.ValidateTotalWidthMatch(100f, true, sInfo);
        m_PatternColor.ValidateItems(iMatchCheck012, true, sInfo);
    }

    //##################################################################################################

    public CBreededHorse BreedHorse(CEntityHorse _father, CEntityHorse _mother, int _idx)
    {
        // The order of the steps matters: RandomizeSize reads the race that RandomizeRace stored
        // in order to force pony size, and RandomizeForm reads that size to decide which type list
        // to pick from. _idx is used only by RandomizeAttribValues, and only while the first-breed
        // trigger is set.
        CBreededHorse result = new CBreededHorse();

        // Gender uses no parent data, only the m_Gender draw.
        RandomizeGender(result);            //Geschlecht vom Child aus Param bestimmen
        RandomizeRace(result, _father, _mother); //Rasse vom Child aus Param bestimmen
        RandomizeSize(result, _father, _mother);  //Größe vom Child aus Param bestimmen
        RandomizeMainAttrib(result, _father, _mother); //Hauptmerkmale vom Child aus Param bestimmen
        RandomizeAttribValues(result, _father, _mother, _idx); //Attributswerte vom Child aus Param bestimmen

        // One mode draw decides how special properties are assigned; all three modes are described
        // at their methods below.
        RandomizePropertieMode(result, _father, _mother); //Sondermerkmale vom Child aus Param bestimmen

        RandomizeForm(result, _father, _mother);     //Pferdemesh/Form vom Child aus Param bestimmen
        RandomizeManeForm(result, _father, _mother); //Mähne vom Child aus Param bestimmen
        RandomizeManeColor(result, _father, _mother);//Mähnenfarbe vom Child aus Param bestimmen
        RandomizeMainColor(result, _father, _mother);//Grundfarbe vom Child aus Param bestimmen

        // Style and color are only drawn when the chance roll returns true. Otherwise
        // m_PatternStyle and m_PatternColor are not drawn and the result's pattern fields stay as
        // the new CBreededHorse holds them.
        if (RandomizePattern())                      //Fellzeichung vom Child aus Param bestimmen
        {
            RandomizePatternStyle(result, _father, _mother);
            RandomizePatternColor(result, _father, _mother);
        }

        return result;
    }

    //##################################################################################################

#region internals
    void RandomizeGender(CBreededHorse _result)
    {
        // Case 0 clears IS_FEMALE explicitly, so the result does not depend on the flag's initial
        // value in the new CBreededHorse.
        switch (m_Gender.GetRandomValue())
        {
            case 0:
                _result.property.ResetFlag(CRTypes.EHorseProperty.IS_FEMALE);
                break;
            case 1:
                _result.property.SetFlag(CRTypes.EHorseProperty.IS_FEMALE);
                break;
            default:
                throw new GameConfigException("Get unexpected Random Gender Value in Breeding!");
        }
    }

    //##################################################################################################

    void RandomizeRace(CBreededHorse _result, CEntityHorse _father, CEntityHorse _mother)
    {
        // When both parents have the same race, the m_Race draw is skipped, so its weights only
        // matter for mixed pairs.
        if (_father.GetHorseRace() == _mother.GetHorseRace())
        {
            _result.outfit.m_HorseType = _father.GetHorseRace();
            return;
        }

        // 0 takes the father's race, 1 the mother's.
        switch (m_Race.GetRandomValue())
        {
            case 0:
                _result.outfit.m_HorseType = _father.GetHorseRace();
                break;
            case 1:
                _result.outfit.m_HorseType = _mother.GetHorseRace();
                break;
            default:
                throw new GameConfigException("Get unexpected Random Race Value in Breeding!");
        }
    }

    //##################################################################################################

    void RandomizeSize(CBreededHorse _result, CEntityHorse _father, CEntityHorse _mother)
    {
        // Shetland and Dartmoor pony races get PONY size before any roll, and m_Size is not drawn
        // for them.
        if (_result.outfit.m_HorseType == CRTypes.EHorseType.SHETLAND_PONY || _result.outfit.m_HorseType == CRTypes.EHorseType.DARTMOOR_PONY)
        {
            _result.outfit.m_Size = VisualHorseSize.PONY;
            return;
        }

        // First pass: a roll that would copy a parent's size is redirected to 2 when that parent
        // is PONY, so a foal of a non-pony race never gets PONY size. Example: the roll is 1 and
        // the mother is PONY, so iRandomSize becomes 2 and a fresh size is picked.
        int iRandomSize = m_Size.GetRandomValue();

        switch (iRandomSize)
        {
            case 0:
                if (_father.GetOutfit().m_Size == VisualHorseSize.PONY)
                {
                    iRandomSize = 2;//vater ist pony
                }
                break;
            case 1:
                if (_mother.GetOutfit().m_Size == VisualHorseSize.PONY)
                {
                    iRandomSize = 2;//mutter
                }
                break;
        }

        switch (iRandomSize)
        {
            case 0:
                _result.outfit.m_Size = _father.GetOutfit().m_Size;
                break;
            case 1:
                _result.outfit.m_Size = _mother.GetOutfit().m_Size;
                break;
            case 2:
                // The candidates are every size except PONY, EMPTY and the sizes of both parents,
                // so the foal differs from both parents.
                List<VisualHorseSize> ColorList = new List<VisualHorseSize>();
                foreach (VisualHorseSize temp in Enum.GetValues(typeof(VisualHorseSize)))
                {
                    if (temp == VisualHorseSize.PONY || temp == VisualHorseSize.EMPTY)
                        continue;
                    if (temp != _father.GetOutfit().m_Size && temp != _mother.GetOutfit().m_Size)
                        ColorList.Add(temp);
                }
                // If the parents' two sizes cover every remaining size value, the list is empty
                // and breeding throws.
                if (ColorList.Count == 0)
                    throw new GameConfigException("No free Size Value found for Breeding!");
                // The int overload of RandomRange excludes its maximum, so the index is always
                // 0..Count-1.
                _result.outfit.m_Size = ColorList[UnityEngine.Random.RandomRange(0, ColorList.Count)];
                break;
            default:
                throw new GameConfigException("Get unexpected Size Race Value in Breeding!");
        }
    }
    
    //##################################################################################################

    void RandomizeMainAttrib(CBreededHorse _result, CEntityHorse _father, CEntityHorse _mother)
    {
        // A count of zero, a negative count, or a count above the number of attributes throws
        // before any flag is set.
        int iRandomAmount = m_MainAttribAmount.GetRandomValue();
        if (iRandomAmount <= 0 || iRandomAmount > CHorseParamManager.GetNumAttributes())
        {
            throw new GameConfigException("Get unexpected MainAttribAmount Value in Breeding! (" + iRandomAmount + ")\n\n");
        }

        List<CRTypes.EHorseProperty> CopyList = new List<CRTypes.EHorseProperty>();

        // Mode 0 pools the father's base attributes, mode 1 the mother's, and mode 2 the union of
        // both; the else-if adds an attribute that both parents carry only once.
        int iRandomMode = m_MainAttrib.GetRandomValue();
        switch (iRandomMode)
        {
            case 0:
                foreach (CRTypes.EHorseProperty prop in CHorseParamManager.s_BaseAttribList)
                {
                    if (_father.CheckPropertyFlag(prop))
                        CopyList.Add(prop);
                }
                break;
            case 1:
                foreach (CRTypes.EHorseProperty prop in CHorseParamManager.s_BaseAttribList)
                {
                    if (_mother.CheckPropertyFlag(prop))
                        CopyList.Add(prop);
                }
                break;
            case 2:
                foreach (CRTypes.EHorseProperty prop in CHorseParamManager.s_BaseAttribList)
                {
                    if (_father.CheckPropertyFlag(prop))
                        CopyList.Add(prop);
                    else if (_mother.CheckPropertyFlag(prop))
                        CopyList.Add(prop);
                }
                break;
            default:
                throw new GameConfigException("Get unexpected MainAttrib Value in Breeding!");
        }

        // Draws without replacement. If the pool runs out before iRandomAmount, the remaining
        // passes do nothing. Example: amount 3, mode 0, and a father with 2 base flags gives the
        // foal both flags, and the third pass skips.
        for (int i = 0; i < iRandomAmount; i++)
        {
            if (CopyList.Count > 0)
            {
                CRTypes.EHorseProperty selected = CopyList[UnityEngine.Random.RandomRange(0, CopyList.Count)];
                // Removing the drawn value keeps later passes from picking the same attribute
                // again.
                CopyList.Remove(selected);
                _result.property.SetFlag(selected);
            }
        }

    }

    //##################################################################################################

    void RandomizeAttribValues(CBreededHorse _result, CEntityHorse _father, CEntityHorse _mother, int _idx)
    {
        // The integer key becomes a factor, for example 60 becomes 0.6; the clamp keeps it within
        // 0..1 even for keys outside 0..100.
        float iRandomValue = (float)m_MainAttribValue.GetRandomValue() / 100f;
        iRandomValue = Mathf.Clamp(iRandomValue, 0f, 1f);

        CHorseProperty FatherProperty = _father.GetProperty();
        CHorseProperty MotherProperty = _mother.GetProperty();
        for (int i = 0; i < CHorseParamManager.GetNumAttributes(); i++)
        {
            // The sum of both parents' values for attribute i. Example: father 3, mother 5 and
            // factor 0.6 give the foal (3+5)*0.6 = 4.8 on the normal path.
            float fTemp = FatherProperty.GetAttributeValue(i) + MotherProperty.GetAttributeValue(i);
            
            // While the quest trigger "ShowGUI\\FirstBreed" is checked, fixed values chosen by
            // _idx replace the formula. _idx 0 gives 0,1,0,1 for the first four attributes, _idx 1
            // gives 1 for all of them, and any other _idx gives 2,1,2,1. Attributes past index 3
            // get 0, 1 or 2 respectively. The trigger is checked again for each attribute.
            if (CQuestTriggers.Instance.CheckTriggered("ShowGUI\\FirstBreed"))
            {
                //feste Startwerte für die erste Zucht
                switch (_idx)
                {
                    case 0:
                        switch (i)
                        {
                            case 0:
                                _result.property.SetAttributeValue(i, 0f);//Konzentration
                                break;
                            case 1:
                                _result.property.SetAttributeValue(i, 1f);//Sprungkraft
                                break;
                            case 2:
                                _result.property.SetAttributeValue(i, 0f);//Gangwerk
                                break;
                            case 3:
                                _result.property.SetAttributeValue(i, 1f);//Reiterzahl
                                break;
                            default:
                                _result.property.SetAttributeValue(i, 0f);
                                break;
                        }
                        break;
                    case 1:
                        switch (i)
                        {
                            case 0:
                                _result.property.SetAttributeValue(i, 1f);//Konzentration
                                break;
                            case 1:
                                _result.property.SetAttributeValue(i, 1f);//Sprungkraft
                                break;
                            case 2:
                                _result.property.SetAttributeValue(i, 1f);//Gangwerk
                                break;
                            case 3:
                                _result.property.SetAttributeValue(i, 1f);//Reiterzahl
                                break;
                            default:
                                _result.property.SetAttributeValue(i, 1f);
                                break;
                        }
                        break;
                    default:
                        switch (i)
                        {
                            case 0:
                                _result.property.SetAttributeValue(i, 2f);//Konzentration
                                break;
                            case 1:
                                _result.property.SetAttributeValue(i, 1f);//Sprungkraft
                                break;
                            case 2:
                                _result.property.SetAttributeValue(i, 2f);//Gangwerk
                                break;
                            case 3:
                                _result.property.SetAttributeValue(i, 1f);//Reiterzahl
                                break;
                            default:
                                _result.property.SetAttributeValue(i, 2f);
                                break;
                        }
                        break;
                }
            }
            else
            {
                // Because the sum is scaled rather than averaged, a factor above 0.5 can exceed
                // both parents: 5 and 5 at 0.6 give 6.
                _result.property.SetAttributeValue(i, fTemp * iRandomValue);
            }
        }
    }

    //##################################################################################################

    void RandomizePropertieMode(CBreededHorse _result, CEntityHorse _father, CEntityHorse _mother)
    {
        // Any key other than 0, 1 or 2 throws, so a config that allows other keys stops breeding
        // here.
        int iRandomMode = m_PropertyMode.GetRandomValue();
        switch (iRandomMode)
        {
            case 0:
                RandomizePropertiesFromParents(_result, _father, _mother);
                break;
            case 1:
                RandomizeProperties(_result, _father, _mother);
                break;
            case 2:
                RandomizePropertiesByCombineList(_result, _father, _mother);
                break;
            default:
                throw new GameConfigException("Get unexpected Random Property-Mode Value in Breeding!");
        }
    }

    //##################################################################################################
    //Modus 0: vererben der Sonderfähigkeiten von den Elternteilen auf das Kind ohne zusätliche Überlegung
    void RandomizePropertiesFromParents(CBreededHorse _result, CEntityHorse _father, CEntityHorse _mother)
    {
        // The pool is every special property carried by either parent, each added once because
        // each list entry is checked once. If neither parent has one, this mode sets nothing.
        List<CRTypes.EHorseProperty> PropertyList = new List<CRTypes.EHorseProperty>();
        foreach (CRTypes.EHorseProperty asa in CHorseParamManager.s_SpecialAttribList)
        {
            if (_father.CheckPropertyFlag(asa) || _mother.CheckPropertyFlag(asa))
            {
                PropertyList.Add(asa);
            }
        }

        if (PropertyList.Count > 0)
        {
            // The drawn property is removed from the pool, so the optional second draw cannot
            // repeat it.
            CRTypes.EHorseProperty selected = PropertyList[0];
            if (PropertyList.Count > 1)
                selected = PropertyList[UnityEngine.Random.RandomRange(0, PropertyList.Count)];
            PropertyList.Remove(selected);
            _result.property.SetFlag(selected);
        }

        // The extra roll is drawn even when the pool is already empty, and then has no effect. In
        // total, the foal gets 0, 1 or 2 of its parents' special properties.
        if (m_PropertyExtraM0.GetRandomValue() == 1 && PropertyList.Count > 0)
        {
            CRTypes.EHorseProperty selected = PropertyList[0];
            if (PropertyList.Count > 1)
                selected = PropertyList[UnityEngine.Random.RandomRange(0, PropertyList.Count)];
            PropertyList.Remove(selected);
            _result.property.SetFlag(selected);
        }
    }

    //##################################################################################################
    //Modus 1: Es kann jede Eigenschaft zukünftig vererbt werden. Ohne besondere Vorkenntnisse.
    void RandomizeProperties(CBreededHorse _result, CEntityHorse _father, CEntityHorse _mother)
    {
        // The pool is every special property except SPECIAL_FORCE and SPECIAL_SUPERSTAR,
        // regardless of the parents, so this mode never grants those two.
        List<CRTypes.EHorseProperty> PropertyList = new List<CRTypes.EHorseProperty>();

        foreach (CRTypes.EHorseProperty asa in CHorseParamManager.s_SpecialAttribList)
        {
            switch (asa)
            {
                case CRTypes.EHorseProperty.SPECIAL_FORCE:
                    break;
                case CRTypes.EHorseProperty.SPECIAL_SUPERSTAR:
                    break;
                default:
                    PropertyList.Add(asa);
                    break;
            }
        }

        if (PropertyList.Count > 0)
        {
            CRTypes.EHorseProperty selected = PropertyList[0];
            if (PropertyList.Count > 1)
                selected = PropertyList[UnityEngine.Random.RandomRange(0, PropertyList.Count)];
            PropertyList.Remove(selected);
            _result.property.SetFlag(selected);
        }

        // Same pattern as mode 0, but with m_PropertyExtraM1 deciding whether a second, different
        // property is granted.
        if (m_PropertyExtraM1.GetRandomValue() == 1 && PropertyList.Count > 0)
        {
            CRTypes.EHorseProperty selected = PropertyList[0];
            if (PropertyList.Count > 1)
                selected = PropertyList[UnityEngine.Random.RandomRange(0, PropertyList.Count)];
            PropertyList.Remove(selected);
            _result.property.SetFlag(selected);
        }
    }

    //##################################################################################################
    //Modus 2: Es werden in Kombination zwei Eigenschaften der Eltern vereint und ergeben eine neue.
    void RandomizePropertiesByCombineList(CBreededHorse _result, CEntityHorse _father, CEntityHorse _mother)
    {
        // Six entries, each set up from three special properties taken around a fixed ring of six.
        // IsCombineable decides whether a father/mother pair fits an entry, and GetDestProperty
        // supplies the flag that is granted. The table is rebuilt on every call.
        CSpecialPropertyCombines[] CombineSetup = new CSpecialPropertyCombines[6];
        for (int i = 0; i < 6; i++)
            CombineSetup[i] = new CSpecialPropertyCombines();
        CombineSetup[0].Setup(CRTypes.EHorseProperty.SPECIAL_SUNSHINE, CRTypes.EHorseProperty.SPECIAL_SUPERSTAR, CRTypes.EHorseProperty.SPECIAL_SPEED);
        CombineSetup[1].Setup(CRTypes.EHorseProperty.SPECIAL_SUPERSTAR, CRTypes.EHorseProperty.SPECIAL_SPEED, CRTypes.EHorseProperty.SPECIAL_TOUGHNESS);
        CombineSetup[2].Setup(CRTypes.EHorseProperty.SPECIAL_SPEED, CRTypes.EHorseProperty.SPECIAL_TOUGHNESS, CRTypes.EHorseProperty.SPECIAL_KEEPCALM);
        CombineSetup[3].Setup(CRTypes.EHorseProperty.SPECIAL_TOUGHNESS, CRTypes.EHorseProperty.SPECIAL_KEEPCALM, CRTypes.EHorseProperty.SPECIAL_FORCE);
        CombineSetup[4].Setup(CRTypes.EHorseProperty.SPECIAL_KEEPCALM, CRTypes.EHorseProperty.SPECIAL_FORCE, CRTypes.EHorseProperty.SPECIAL_SUNSHINE);
        CombineSetup[5].Setup(CRTypes.EHorseProperty.SPECIAL_FORCE, CRTypes.EHorseProperty.SPECIAL_SUNSHINE, CRTypes.EHorseProperty.SPECIAL_SUPERSTAR);

        List<CRTypes.EHorseProperty> FatherList = new List<CRTypes.EHorseProperty>();
        List<CRTypes.EHorseProperty> MotherList = new List<CRTypes.EHorseProperty>();

        // The parents' special properties are kept in separate lists, because the combine check
        // pairs one father property with one mother property.
        foreach (CRTypes.EHorseProperty asa in CHorseParamManager.s_SpecialAttribList)
        {
            if (_father.CheckPropertyFlag(asa))
                FatherList.Add(asa);
            if (_mother.CheckPropertyFlag(asa))
                MotherList.Add(asa);
        }
        
        {
            // Every father-by-mother pair is tested against every entry; the Contains check keeps
            // an entry from being listed twice when several pairs match it.
            List<CSpecialPropertyCombines> FoundCombines = new List<CSpecialPropertyCombines>();
            foreach (CRTypes.EHorseProperty prop1 in FatherList)
            {
                foreach (CRTypes.EHorseProperty prop2 in MotherList)
                {
                    foreach (CSpecialPropertyCombines comb in CombineSetup)
                    {
                        if (comb.IsCombineable(prop1, prop2) && !FoundCombines.Contains(comb))
                        {
                            FoundCombines.Add(comb);
                        }
                    }
                }
            }
            // When no combination matches, the foal inherits one parent property directly instead.
            if (FoundCombines.Count == 0)
            {
                // FinalList leaves out SPECIAL_FORCE and SPECIAL_SUPERSTAR, while BackupList keeps
                // everything. A property held by both parents appears twice, which doubles its
                // chance. Example: father SPEED and mother SPEED plus KEEPCALM give SPEED a 2/3
                // chance.
                List<CRTypes.EHorseProperty> FinalList = new List<CRTypes.EHorseProperty>();
                List<CRTypes.EHorseProperty> BackupList = new List<CRTypes.EHorseProperty>();
                foreach (CRTypes.EHorseProperty prop in FatherList)
                {
                    switch (prop)
                    {
                        case CRTypes.EHorseProperty.SPECIAL_FORCE:
                            break;
                        case CRTypes.EHorseProperty.SPECIAL_SUPERSTAR:
                            break;
                        default:
                            FinalList.Add(prop);
                            break;
                    }
                    BackupList.Add(prop);
                }
                foreach (CRTypes.EHorseProperty prop in MotherList)
                {
                    switch (prop)
                    {
                        case CRTypes.EHorseProperty.SPECIAL_FORCE:
                            break;
                        case CRTypes.EHorseProperty.SPECIAL_SUPERSTAR:
                            break;
                        default:
                            FinalList.Add(prop);
                            break;
                    }
                    BackupList.Add(prop);
                }

                // The excluded properties are used only when the parents carry nothing else. If
                // neither parent has any special property at all, this mode throws.
                if (FinalList.Count == 0)
                {
                    if (BackupList.Count == 0)
                        throw new GameConfigException("uncleaned Property-list is empty in Breeding!");
                    if (BackupList.Count == 1)
                        _result.property.SetFlag(BackupList[0]);
                    else
                        _result.property.SetFlag(BackupList[UnityEngine.Random.RandomRange(0, BackupList.Count)]);
                }
                else
                {
                    if (FinalList.Count == 1)
                        _result.property.SetFlag(FinalList[0]);
                    else
                        _result.property.SetFlag(FinalList[UnityEngine.Random.RandomRange(0, FinalList.Count)]);
                }
            }
            else
            {
                // Up to three matched combinations are granted. Example: 5 matches give 3 draws,
                // and 2 matches give 2.
                int iMax = 3;
                if (FoundCombines.Count < iMax)
                    iMax = FoundCombines.Count;
                for (int i = 0; i < iMax; i++)
                {
                    // Removing the drawn entry keeps later iterations from granting the same
                    // combination twice.
                    CSpecialPropertyCombines selected = FoundCombines[UnityEngine.Random.RandomRange(0, FoundCombines.Count)];
                    _result.property.SetFlag(selected.GetDestProperty());
                    FoundCombines.Remove(selected);
                }
            }
        }
    }

    //##################################################################################################

    void RandomizeForm(CBreededHorse _result, CEntityHorse _father, CEntityHorse _mother)
    {
        // The riding list holds ten types, and the small list is the same ten plus the two pony
        // types. Both lists are rebuilt on each call, and the riding list is changed further down.
        List<CRTypes.EHorseType> TypeListRiding = new List<CRTypes.EHorseType>();
        List<CRTypes.EHorseType> TypeListSmall = new List<CRTypes.EHorseType>();

        TypeListRiding.Add(CRTypes.EHorseType.ARABER);
        TypeListRiding.Add(CRTypes.EHorseType.ANDALUSIER);
        TypeListRiding.Add(CRTypes.EHorseType.APPALOOSA);
        TypeListRiding.Add(CRTypes.EHorseType.HANNOVERANER);
        TypeListRiding.Add(CRTypes.EHorseType.KNABSTRUPPER);
        TypeListRiding.Add(CRTypes.EHorseType.LIPIZZANER);
        TypeListRiding.Add(CRTypes.EHorseType.QUATER_HORSE);
        TypeListRiding.Add(CRTypes.EHorseType.SELLE_FRANCAIS);
        TypeListRiding.Add(CRTypes.EHorseType.CLYDESDALE);
        TypeListRiding.Add(CRTypes.EHorseType.NORIKER);

        TypeListSmall.Add(CRTypes.EHorseType.ARABER);
        TypeListSmall.Add(CRTypes.EHorseType.ANDALUSIER);
        TypeListSmall.Add(CRTypes.EHorseType.APPALOOSA);
        TypeListSmall.Add(CRTypes.EHorseType.HANNOVERANER);
        TypeListSmall.Add(CRTypes.EHorseType.KNABSTRUPPER);
        TypeListSmall.Add(CRTypes.EHorseType.LIPIZZANER);
        TypeListSmall.Add(CRTypes.EHorseType.QUATER_HORSE);
        TypeListSmall.Add(CRTypes.EHorseType.SELLE_FRANCAIS);
        TypeListSmall.Add(CRTypes.EHorseType.CLYDESDALE);
        TypeListSmall.Add(CRTypes.EHorseType.NORIKER);
        TypeListSmall.Add(CRTypes.EHorseType.SHETLAND_PONY);
        TypeListSmall.Add(CRTypes.EHorseType.DARTMOOR_PONY);

        //Bei Pony-Größe wird die Form direkt aus allen Typen bestimmt
        if (_result.outfit.m_Size == VisualHorseSize.PONY)
        {
            // Pony-sized foals skip the m_Form draw entirely and pick uniformly from all twelve
            // types.
            _result.mdlType = TypeListSmall[UnityEngine.Random.RandomRange(0, TypeListSmall.Count)];
            return;
        }

        // As in RandomizeSize, a roll to copy the form of a PONY-sized parent is redirected to a
        // fresh pick from the riding list.
        int iRandomForm = m_Form.GetRandomValue();
        switch (iRandomForm)
        {
            case 0:
                if (_father.GetOutfit().m_Size == VisualHorseSize.PONY)
                {
                    iRandomForm = 2;//vater ist pony
                }
                break;
            case 1:
                if (_mother.GetOutfit().m_Size == VisualHorseSize.PONY)
                {
                    iRandomForm = 2;//mutter ist pony
                }
                break;
        }

        switch (iRandomForm)
        {
            case 0:
                // The model type comes from the parent's character description, not from its
                // outfit race, and NONE there throws.
                _result.mdlType = _father.DescriptionContainer.CharacterDescription.m_eHorseType;
                if (_result.mdlType == CRTypes.EHorseType.NONE)
                    throw new GameConfigException("Invalid HorseType from CharDescription in Breeding!");
                break;
            case 1:
                _result.mdlType = _mother.DescriptionContainer.CharacterDescription.m_eHorseType;
                if (_result.mdlType == CRTypes.EHorseType.NONE)
                    throw new GameConfigException("Invalid HorseType from CharDescription in Breeding!");
                break;
            case 2:
                // Removing both parents' types makes the new form differ from each. List.Remove
                // does nothing for a type that is not in the list, and at most two of the ten
                // types are removed, so at least eight remain and the pick cannot fail.
                TypeListRiding.Remove(_father.DescriptionContainer.CharacterDescription.m_eHorseType);
                TypeListRiding.Remove(_mother.DescriptionContainer.CharacterDescription.m_eHorseType);

                _result.mdlType = TypeListRiding[UnityEngine.Random.RandomRange(0, TypeListRiding.Count)];
                break;
            default:
                throw new GameConfigException("Get unexpected Form Value in Breeding!");
        }
    }

    //##################################################################################################

    void RandomizeManeForm(CBreededHorse _result, CEntityHorse _father, CEntityHorse _mother)
    {
        // 0 copies the father's mane and 1 the mother's, which can be EMPTY because only case 2
        // excludes EMPTY. 2 picks any mane that is not EMPTY and not held by either parent, and
        // throws if none remains.
        int iRandomMane = m_ManeForm.GetRandomValue();

        switch (iRandomMane)
        {
            case 0:
                _result.outfit.m_Mane = _father.GetOutfit().m_Mane;
                break;
            case 1:
                _result.outfit.m_Mane = _mother.GetOutfit().m_Mane;
                break;
            case 2:
                List<VisualHorseMane> ColorList = new List<VisualHorseMane>();
                foreach (VisualHorseMane temp in Enum.GetValues(typeof(VisualHorseMane)))
                {
                    if (temp == VisualHorseMane.EMPTY)
                        continue;
                    if (temp != _father.GetOutfit().m_Mane && temp != _mother.GetOutfit().m_Mane)
                        ColorList.Add(temp);
                }
                if (ColorList.Count == 0)
                    throw new GameConfigException("No free ManeForm Value found for Breeding!");
                _result.outfit.m_Mane = ColorList[UnityEngine.Random.RandomRange(0, ColorList.Count)];
                break;
            default:
                throw new GameConfigException("Get unexpected ManeForm Value in Breeding!");
        }
    }

    //##################################################################################################

    void RandomizeManeColor(CBreededHorse _result, CEntityHorse _father, CEntityHorse _mother)
    {
        // Same three-way scheme for mane color, drawn from its own set and independent of the mane
        // form.
        int iRandomColor = m_ManeColor.GetRandomValue();

        switch (iRandomColor)
        {
            case 0:
                _result.outfit.m_ManeColor = _father.GetOutfit().m_ManeColor;
                break;
            case 1:
                _result.outfit.m_ManeColor = _mother.GetOutfit().m_ManeColor;
                break;
            case 2:
                List<VisualHorseManeColor> ColorList = new List<VisualHorseManeColor>();
                foreach (VisualHorseManeColor temp in Enum.GetValues(typeof(VisualHorseManeColor)))
                {
                    if (temp == VisualHorseManeColor.EMPTY)
                        continue;
                    if (temp != _father.GetOutfit().m_ManeColor && temp != _mother.GetOutfit().m_ManeColor)
                        ColorList.Add(temp);
                }
                if (ColorList.Count == 0)
                    throw new GameConfigException("No free ManeColor Value found for Breeding!");
                _result.outfit.m_ManeColor = ColorList[UnityEngine.Random.RandomRange(0, ColorList.Count)];
                break;
            default:
                throw new GameConfigException("Get unexpected ManeColor Value in Breeding!");
        }
    }

    //##################################################################################################

    void RandomizeMainColor(CBreededHorse _result, CEntityHorse _father, CEntityHorse _mother)
    {
        // Same three-way scheme for the main coat color, which is also independent of race and
        // form.
        int iRandomColor = m_MainColor.GetRandomValue();

        switch (iRandomColor)
        {
            case 0:
                _result.outfit.m_MainColor = _father.GetOutfit().m_MainColor;
                break;
            case 1:
                _result.outfit.m_MainColor = _mother.GetOutfit().m_MainColor;
                break;
            case 2:
                List<VisualHorseMainColor> ColorList = new List<VisualHorseMainColor>();
                foreach (VisualHorseMainColor temp in Enum.GetValues(typeof(VisualHorseMainColor)))
                {
                    if (temp == VisualHorseMainColor.EMPTY)
                        continue;
                    if (temp != _father.GetOutfit().m_MainColor && temp != _mother.GetOutfit().m_MainColor)
                        ColorList.Add(temp);
                }
                if (ColorList.Count == 0)
                    throw new GameConfigException("No free MainColor Value found for Breeding!");
                _result.outfit.m_MainColor = ColorList[UnityEngine.Random.RandomRange(0, ColorList.Count)];
                break;
            default:
                throw new GameConfigException("Get unexpected MainColor Value in Breeding!");
        }
    }

    //##################################################################################################

    bool RandomizePattern()
    {
        // 0 means no pattern and 1 means a pattern; any other key throws rather than defaulting
        // either way.
        switch (m_PatternChance.GetRandomValue())
        {
            case 0:
                return false;
            case 1:
                return true;
            default:
                throw new GameConfigException("Get unexpected PatternChance Value in Breeding!");
        }
    }

    //##################################################################################################

    void RandomizePatternStyle(CBreededHorse _result, CEntityHorse _father, CEntityHorse _mother)
    {
        // Same three-way scheme for pattern style; a copied parent value is taken as is, EMPTY
        // included.
        int iRandomStyle = m_PatternStyle.GetRandomValue();

        switch (iRandomStyle)
        {
            case 0:
                _result.outfit.m_Pattern = _father.GetOutfit().m_Pattern;
                break;
            case 1:
                _result.outfit.m_Pattern = _mother.GetOutfit().m_Pattern;
                break;
            case 2:
                List<VisualHorsePattern> ColorList = new List<VisualHorsePattern>();
                foreach (VisualHorsePattern temp in Enum.GetValues(typeof(VisualHorsePattern)))
                {
                    if (temp == VisualHorsePattern.EMPTY)
                        continue;
                    if (temp != _father.GetOutfit().m_Pattern && temp != _mother.GetOutfit().m_Pattern)
                        ColorList.Add(temp);
                }
                if (ColorList.Count == 0)
                    throw new GameConfigException("No free PatternStyle Value found for Breeding!");
                _result.outfit.m_Pattern = ColorList[UnityEngine.Random.RandomRange(0, ColorList.Count)];
                break;
            default:
                throw new GameConfigException("Get unexpected PatternStyle Value in Breeding!");
        }
    }

    //##################################################################################################

    void RandomizePatternColor(CBreededHorse _result, CEntityHorse _father, CEntityHorse _mother)
    {
        // Same three-way scheme for pattern color. It is drawn after the style but does not depend
        // on it, so a parent's color can be paired with a different style.
        int iRandomColor = m_PatternColor.GetRandomValue();

        switch (iRandomColor)
        {
            case 0:
                _result.outfit.m_PatternColor = _father.GetOutfit().m_PatternColor;
                break;
            case 1:
                _result.outfit.m_PatternColor = _mother.GetOutfit().m_PatternColor;
                break;
            case 2:
                List<VisualHorsePatternColor> ColorList = new List<VisualHorsePatternColor>();
                foreach (VisualHorsePatternColor temp in Enum.GetValues(typeof(VisualHorsePatternColor)))
                {
                    if (temp == VisualHorsePatternColor.EMPTY)
                        continue;
                    if (temp != _father.GetOutfit().m_PatternColor && temp != _mother.GetOutfit().m_PatternColor)
                        ColorList.Add(temp);
                }
                if (ColorList.Count == 0)
                    throw new GameConfigException("No free PatternColor Value found for Breeding!");
                _result.outfit.m_PatternColor = ColorList[UnityEngine.Random.RandomRange(0, ColorList.Count)];
                break;
            default:
                throw new GameConfigException("Get unexpected PatternColor Value in Breeding!");
        }
    }
#endregion

}//class
