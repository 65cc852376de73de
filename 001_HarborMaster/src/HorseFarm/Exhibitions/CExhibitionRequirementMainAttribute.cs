/*
 * Requires the horse to carry one property flag; config names the flag, JSON keeps its integer
 * value under "d", and a link without a horse fails.
 */
using SimpleJSON;
using EnumExtensions;
using Dralavia.Utils;

namespace HorseFarm.Exhibitions
{
	/**
	 * Requirement for a horse main attribute.
	 */
	public class CExhibitionRequirementMainAttribute : CExhibitionRequirement
	{
		public CRTypes.EHorseProperty property;

		public CExhibitionRequirementMainAttribute() : base() {}

		public override bool IsFulfillingRequirement( CExhibitionLink _link )
		{
			if( _link.Horse == null )
				return false;
			return _link.Horse.GetProperty().CheckFlag(property);
		}

		public override void FromGlobalValue( CGlobalValue _configData )
		{
			// Because the saved form is the enum's integer, renumbering CRTypes.EHorseProperty
			// changes what stored requirements mean.
			string mainAttribStr = _configData.GetValue<IRandomProvider<string>>().GetRandomValue();
			property = mainAttribStr.ToEnum<CRTypes.EHorseProperty>();
		}

		public override void FromJSON( JSONNode _node )
		{
			property = (CRTypes.EHorseProperty) _node.GetProp("d").AsInt;
		}

		public override void ToJSON( JSONNode _node )
		{
			_node["d"].AsInt = (int) property;
		}
	}
}
