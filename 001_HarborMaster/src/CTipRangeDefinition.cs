using UnityEngine;

using HarborMaster;
using Dralavia.Utils;


/// <summary>
/// Turns the counts of fulfilled and dismissed wishes into a departure reward with a tip split into
/// several VC rows.
/// </summary>
public class CTipRangeDefinition
{
  /// <summary>
  /// Modifier for each step of the wish "fullfilled" status
  /// </summary>
  private float fTipGain = 0;

  /// <summary>
  /// Modifier for each step of the wish "dismissed" status
  /// </summary>
  private float fTipLoose = 0;

  /// <summary>
  /// Resource table for the Depature resource reward
  /// </summary>
  private CResourceTable DepatureResources = new CResourceTable();

  public CTipRangeDefinition() { }


  /// <summary>
  /// Parse the wsts settings from global xml
  /// </summary>
  public void ParseFromGlobalXML()
  {
    // Parse the xp resource amount from CResourceTable Tag "CustomerDepatureResources"
    DepatureResources = CStaticDataManager.Instance.GetResources("CustomerDepatureResources");

    CResourceTable.CTableRow dataline = DepatureResources.GetRowByType(CRTypes.EResourceType.VC);
    // GetTipResources pays a tip only when a VC row exists, so a missing one fails at load time.
    if (dataline == null)
      throw new GameConfigException("CustomerDepatureResources gains no VC !!!");

    fTipGain = CStaticDataManager.Instance.GetFloat("CustomerTipWishGain");
    fTipLoose = CStaticDataManager.Instance.GetFloat("CustomerTipWishLose");
  }


  /// <summary>
  /// Return a ResourceTable with the correct amount of tip vc's
  /// </summary>
  /// <param name="_budget">Budget the player sepends on serving the customer</param>
  /// <param name="_fullfilled">how much wishes were fullfilled</param>
  /// <param name="_dismissed">how many wishes got dismissed</param>
  /// <param name="_guestLvl">The Guest lvl (1 - 5)</param>
  /// <returns></returns>
  public CResourceTable GetTipResources(int _budget, int _fullfilled, int _dismissed, int _guestLvl)
  {
    // set the normal wish resources + xp resources depending on the lvl of the customer
    CResourceTable reward = new CResourceTable();

    // grab the vc reward row for later
    CResourceTable.CTableRow RewardVc = null;
    for (int i = 0; i < DepatureResources.GetNumRows(); i++)
    {
      // for every resource row
      CResourceTable.CTableRow curRow = DepatureResources.GetRow(i);

      // push the default resources, vcs are pushed at the end seperatly
      if (curRow.resource.type == CRTypes.EResourceType.VC)
      {
        RewardVc = curRow;
      }

      // but the xp dirty and fast
      else if (curRow.resource.type == CRTypes.EResourceType.XP)
      {
        // Levels of zero or less count as level 1, so XP is never zero or negative.
        if (_guestLvl <= 0)
        {
          _guestLvl = 1;
        }
        reward.AddRow(new CResourceTable.CTableRow(curRow.type, curRow.amount * _guestLvl));
      }
      else
      {
        // in any other case just add it
        reward.AddRow(new CResourceTable.CTableRow(curRow.type, curRow.amount));
      }
    }



    if (RewardVc != null)
    {
      // Calculate the tip range
      IntRange range = RewardVc.amountRange;

      if (_fullfilled < 0)
      {
        _fullfilled = 0;
      }
      if (_dismissed < 0)
      {
        _dismissed = 0;
      }
      if (_budget < 0)
      {
        // A negative budget returns the base resources with no tip.
        return reward;
      }


      // The tip percentage starts at range.min, goes up by fTipGain per fulfilled wish and down by
      // fTipLoose per dismissed one, then is clamped to the range.
      float f = (range.min + (((float)_fullfilled) * fTipGain) - ((float)_dismissed) * fTipLoose);

      f = Mathf.Clamp(f, range.min, range.maxInclusive);

      // Get amount for the min and max tip
      int TipPercent = (int)(((float)_budget) * f / 100.0f);

      if (TipPercent <= 0)    // to not tip 0 one freebie (Or is it to little...)
        TipPercent = 1;

      int TipPercentRest = TipPercent;

      // The tip is split into about ten rows; e.g. 30 gives a group value of 3, ten rows of 3.
      int GroupValue = TipPercent / 10;

      // Cap to little group values
      if (GroupValue == 0)
        GroupValue = 1;
      else if (GroupValue < 2)
        GroupValue = 2;

      // Strictly greater keeps the last full group for the rest check below, e.g. 30 in groups of
      // 3 leaves 3.
      while (TipPercentRest > GroupValue)
      {
        reward.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.VC, GroupValue));
        TipPercentRest -= GroupValue;
      }

      // Push the rest
      if (TipPercentRest > 0)
      {
        reward.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.VC, TipPercentRest));
      }

      // Add the static tip part
      reward.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.VC, 50));
    }

    return reward;
  }
}
