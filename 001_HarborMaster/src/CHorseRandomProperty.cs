/*
 * Builds randomized horses for sale. CHorseRandomPropertyRange picks a description from the shop
 * cache's "Horse" category and rolls its attributes from the player-level table. It then sets
 * gender and a random number of distinct base and special flags, and totals a price. The result is
 * a CHorseRandomProperty, which pairs the description with the filled CHorseProperty and a one-row
 * cost table: RC for premium, VC otherwise. ParseFromGlobalXML sets the configured flag counts;
 * until it runs, both ranges stay IntRange.ONE.
 */
using System.Collections.Generic;
using UnityEngine;

using Dralavia;
using Dralavia.Utils;

public class CHorseRandomProperty
{
  public CEntityDescriptionCharacter m_CharDesc = null;
  public CResourceTable m_CostTable = new CResourceTable();

  public CHorseProperty m_Property = new CHorseProperty();
}

public class CHorseRandomPropertyRange
{
  /// <summary>
  /// Ranges for how many base and special flags a generated horse receives; each count is rolled
  /// once per horse.
  /// </summary>
  IntRange m_RangePropertiesBase = IntRange.ONE;
  IntRange m_RangePropertiesSpecial = IntRange.ONE;

  public void ParseFromGlobalXML(CGlobalValue group)
  {
    m_RangePropertiesBase = IntRange.Parse(group.GetString("PropBase"));
    m_RangePropertiesSpecial = IntRange.Parse(group.GetString("PropSpecial"));
  }

  /// <summary>
  /// Generate a random horse property.
  /// </summary>
  public CHorseRandomProperty GenerateRandomProperty( bool _bPremium, bool _bForShop, bool _bAsPony )
  {   
    CHorseRandomProperty prop = new CHorseRandomProperty();
    List<IShopItemDescription> _horsesOfLevel = CShopDataCache.GetInstance().GetAllEntitiesInCategoryOrNull("Horse");
    // A random entry is picked first, and the cast expects it to be a character description.
    // Random.Range with ints excludes the upper bound.
    prop.m_CharDesc = (CEntityDescriptionCharacter)_horsesOfLevel[Random.Range(0, _horsesOfLevel.Count)];

    if ( _bForShop )
    {
      if ( _bAsPony )
      {
        // The pony list grows as the loop walks the entries, and the pick is redrawn after each
        // entry once any pony is found, so the last pass draws from all ponies. With no ponies,
        // the random pick above stays.
        List<CEntityDescriptionCharacter> _ponys = new List<CEntityDescriptionCharacter>();

        for ( int i = 0; i < _horsesOfLevel.Count; ++i )
        {
          CEntityDescriptionCharacter curChar = _horsesOfLevel[i] as CEntityDescriptionCharacter;
          if ( curChar != null )
          {
            if ( curChar.m_eHorseType == CRTypes.EHorseType.SHETLAND_PONY 
              || curChar.m_eHorseType == CRTypes.EHorseType.DARTMOOR_PONY )
              _ponys.Add( curChar );
          }

          if ( _ponys.Count >= 1 )
          {
            if (_ponys.Count == 1)
              prop.m_CharDesc = _ponys[0];
            else
              prop.m_CharDesc = _ponys[UnityEngine.Random.RandomRange(0, _ponys.Count)];
          }
        }
      }
    }

    ApplyRandomProperty(ref prop, _bPremium, _bForShop);

    return prop;
  }

  void ApplyRandomProperty(ref CHorseRandomProperty prop, bool _bPremium, bool _bForShop)
  {
    
    CLevelTable rangesPerLevel = CStaticDataManager.Instance.GetXPLevelTable();
    int playerLevel = CPlayerManager.Instance.Level;
    int costs = 0;
    // The starting cost comes from the horse's own construction costs: the RC row when premium,
    // the VC row otherwise. A missing table or row leaves the cost at 0.
    CResourceTable tableHorse = prop.m_CharDesc.m_ConstructionDesc.resourceCosts;
    CResourceTable.CTableRow rowHorse = null;

    if (tableHorse != null)
    {
      rowHorse = tableHorse.GetRowByType(CRTypes.EResourceType.RC);
      if (_bPremium && rowHorse != null)
      {
        costs = rowHorse.amount;
      }

      rowHorse = tableHorse.GetRowByType(CRTypes.EResourceType.VC);
      if (!_bPremium && rowHorse != null)
      {
        costs = rowHorse.amount;
      }
    }

    int i = 0;
    for ( i = 0; i < CHorseParamManager.GetNumAttributes(); i++ )
    {
      // Each attribute is rolled independently from the level table, then clamped to the skill
      // maximum.
      prop.m_Property.m_fAttribValues[i] = rangesPerLevel.GetHorseShopAttribRangeValue(playerLevel, _bPremium);
      prop.m_Property.m_fAttribValues[i] = Mathf.Clamp( prop.m_Property.m_fAttribValues[i], 0, CStaticDataManager.Instance.GetInt("MaxHorseSkillValue") ); //Max Value for Attributes
    }

    int basePropertyCount = m_RangePropertiesBase.GetRandomValue();
    int specialPropertyCount = m_RangePropertiesSpecial.GetRandomValue();

    // theProp holds the last drawn flag. The gender roll below draws from 1 to 100, half of which
    // are even, so IS_FEMALE is set half the time.
    CRTypes.EHorseProperty theProp = CRTypes.EHorseProperty.NONE;

    //Set Gender
    if (Random.Range(1, 101) % 2 == 0)
      prop.m_Property.SetFlag(CRTypes.EHorseProperty.IS_FEMALE);

    //Set Base Properties
    if (basePropertyCount > 0)
    {
      List<CRTypes.EHorseProperty> possibleBaseProps = new List<CRTypes.EHorseProperty>(CHorseParamManager.s_BaseAttribList.Count);
      
      foreach(CRTypes.EHorseProperty prop2 in CHorseParamManager.s_BaseAttribList) 
      {
        possibleBaseProps.Add(prop2);
      }
      
      // Draws without replacement, so no flag repeats, and the loop stops once the list runs out;
      // a count above the list size yields every base flag. Each drawn flag adds one
      // GetHorseShopCost to the price.
      for( int i2 = 0; i2 < basePropertyCount && possibleBaseProps.Count > 0; i2++ )
      {
        theProp = possibleBaseProps[ Random.Range(0, possibleBaseProps.Count) ];
        possibleBaseProps.Remove(theProp);

        prop.m_Property.SetFlag(theProp);

       costs += rangesPerLevel.GetHorseShopCost(playerLevel, _bPremium);
      }
    }

    //Set special Properties

    if (specialPropertyCount > 0)
    {

      List<CRTypes.EHorseProperty> possibleSpecialProps = new List<CRTypes.EHorseProperty>(CHorseParamManager.s_SpecialAttribList.Count);

      foreach (CRTypes.EHorseProperty prop2 in CHorseParamManager.s_SpecialAttribList)
      {
        // SPECIAL_FORCE and SPECIAL_SUPERSTAR are candidates only when not generating for the
        // shop; every other special flag is always a candidate.
        switch (prop2)
        {
          case CRTypes.EHorseProperty.SPECIAL_FORCE:
          case CRTypes.EHorseProperty.SPECIAL_SUPERSTAR:
              if (!_bForShop)
                possibleSpecialProps.Add(prop2);

              //Not for Shop Horses
            break;
          default:
            possibleSpecialProps.Add(prop2);
            break;
        }
      }

      for (int i2 = 0; i2 < specialPropertyCount && possibleSpecialProps.Count > 0; i2++)
      {
        theProp = possibleSpecialProps[Random.Range(0, possibleSpecialProps.Count)];
        possibleSpecialProps.Remove(theProp);

        prop.m_Property.SetFlag(theProp);
        costs += rangesPerLevel.GetHorseShopCost(playerLevel, _bPremium);
      }
    }

    //Apply Cost
    if (_bPremium)
    {
      prop.m_CostTable.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.RC, costs));
    }
    else
    {
      prop.m_CostTable.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.VC, costs));
    }
  }

  /// <summary>
  /// Generate a random horse property.
  /// </summary>
  public CHorseRandomProperty FetchRandomPropertyOfType(CRTypes.EHorseType _type)
  {
    // Throws for NONE, and also when no "Horse" entry has the requested type; with several
    // matches, the last one in the list wins. The horse is then generated as a non-premium shop
    // horse, so it is priced in VC and never gets SPECIAL_FORCE or SPECIAL_SUPERSTAR.
    if (_type == CRTypes.EHorseType.NONE)
      throw new GameConfigException("FetchRandomPropertyOfType with type NONE is Invalid !");

    CHorseRandomProperty prop = new CHorseRandomProperty();

    List<IShopItemDescription> _horsesOfLevel = CShopDataCache.GetInstance().GetAllEntitiesInCategoryOrNull("Horse");
    

    //Select Horse
    for (int i = 0; i < _horsesOfLevel.Count; ++i)
    {
      if ((_horsesOfLevel[i] as CEntityDescriptionCharacter).m_eHorseType == _type)
        prop.m_CharDesc = (CEntityDescriptionCharacter)_horsesOfLevel[i];
    }

    if (prop.m_CharDesc == null)
      throw new GameConfigException("FetchRandomPropertyOfType failed of type:  !" + _type.ToString());

    //Generate Horse 
    ApplyRandomProperty(ref prop, false, true);

    return prop;
  }
}
