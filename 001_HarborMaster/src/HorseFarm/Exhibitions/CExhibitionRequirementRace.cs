/*
 * Requires an exact race match; a link without a horse fails.
 */
using SimpleJSON;

using EnumExtensions;
using Dralavia.Utils;

namespace HorseFarm.Exhibitions
{
	/**
	 * Exhibition requirement for horse races.
	 */
	public class CExhibitionRequirementRace : CExhibitionRequirement
	{
		public CRTypes.EHorseType race = CRTypes.EHorseType.NONE;

		public CExhibitionRequirementRace() : base() {}

		public override bool IsFulfillingRequirement( CExhibitionLink _link )
		{
			if( _link.Horse == null )
				return false;

			return _link.Horse.GetHorseRace() == race;
		}

		public override void FromGlobalValue( CGlobalValue _configData )
		{
			// Config may give the race as an int or as an enum name, and the int provider wins
			// when both are present; either way the race is saved as an int under "d".
			if( _configData.HasValue<IRandomProvider<int>>() )
			{
				race = (CRTypes.EHorseType) _configData.GetValue<IRandomProvider<int>>().GetRandomValue();
			}
			else
			{
				race = _configData.GetValue<IRandomProvider<string>>().GetRandomValue().ToEnum<CRTypes.EHorseType>();
			}
		}

		public override void FromJSON( JSONNode _node )
		{
			race = (CRTypes.EHorseType) _node.GetProp("d").AsInt;
		}

		public override void ToJSON( JSONNode _node )
		{
			_node["d"].AsInt = (int) race;
		}
	}
}
