/*
 * Compares the horse's female flag with isFemale; a link without a horse fails.
 */
using SimpleJSON;
using Dralavia.Utils;

namespace HorseFarm.Exhibitions
{
	/**
	 * Exhibition requirement for horse genders.
	 */
	public class CExhibitionRequirementGender : CExhibitionRequirement
	{
		public bool isFemale = false;

		public CExhibitionRequirementGender() : base() {}

		public override bool IsFulfillingRequirement( CExhibitionLink _link )
		{
			if( _link.Horse == null )
				return false;
			return _link.Horse.GetProperty().CheckFlag(CRTypes.EHorseProperty.IS_FEMALE) == isFemale;
		}

		public override void FromGlobalValue( CGlobalValue _configData )
		{
			// The config string is trimmed and upper-cased, so " f " means female and any other
			// value, such as "M", means male.
			isFemale = _configData.GetValue<IRandomProvider<string>>().GetRandomValue().Trim().ToUpper() == "F";
		}

		public override void FromJSON( JSONNode _node )
		{
			isFemale = _node.GetProp("d").AsInt == 1;
		}

		public override void ToJSON( JSONNode _node )
		{
			// JSON stores 1 for female and 0 otherwise.
			_node["d"].AsInt = isFemale ? 1 : 0;
		}
	}
}
