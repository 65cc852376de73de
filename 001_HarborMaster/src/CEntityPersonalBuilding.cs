/// <summary>
/// Entity which is used by EntityManager to create new entity instances.
/// Represents a personal building entity.
/// </summary>
public class CEntityPersonalBuilding : CEntityUnmoveable
{
	#region ENTITY OVERRIDES+

	/// <summary>
	/// Opens the Radial Menu for this Building.
	/// </summary>
	/// <param name="_params">Parameters.</param>
	protected override void OnBuildingRadialMenu(CBuildingHUDMainParam _params)
	{
		// The base buttons are added first, so the personal button comes after them in the menu.
		base.OnBuildingRadialMenu(_params);
		_params.AddButton(EBuildingRadialButton.PERSONAL);
	}

	/// <summary>
	/// Gets the bonus text for the level, using the factor from the building level table
	/// </summary>
	/// <returns>The bonus text.</returns>
   public override string GetBuildingBonusTextForLevel(int _Level)
   {
      // An empty result means levels above MaxSubLevel show no bonus text; callers get an empty
      // string rather than an error.
      string result = string.Empty;
      // Negative levels are clamped to zero, so level -3 shows the same bonus as level 0.
      if (_Level < 0)
      {
         _Level = 0;
      }
      if (_Level <= CStaticDataManager.Instance.GetInt("MaxSubLevel")) 
      {
         float factor = CStaticDataManager.Instance.GetBuildingLevelTable().GetPersonalDelayFactor(_Level);
         // The table factor is turned into a percentage string and inserted into localized text
         // entry 21019.
         result = string.Format(CDralaviaLocaManager.GetInstance().Get(21019), GetPercentageStringFromFactor(factor));
      }
      
      return result;
   }
	#endregion // ENTITY OVERRIDES
}
