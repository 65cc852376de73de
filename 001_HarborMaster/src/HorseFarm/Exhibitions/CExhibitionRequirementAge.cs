/*
 * Ties the requirement to one aging group: a link passes only when its horse's group equals
 * ageGroup exactly, and a link without a horse fails.
 */
using SimpleJSON;
using Dralavia.Utils;

namespace HorseFarm.Exhibitions
{
	/**
	 * Exhibition requirement for horse ages.
	 * Uses the horse's aging group values.
	 */
	public class CExhibitionRequirementAge : CExhibitionRequirement
	{
		public int ageGroup = 0;

		public CExhibitionRequirementAge() : base() {}

		public override bool IsFulfillingRequirement( CExhibitionLink _link )
		{
			if( _link.Horse == null )
				return false;
			return _link.Horse.GetAgingGroup() == ageGroup;
		}

		public override void FromGlobalValue( CGlobalValue _configData )
		{
			// The group is rolled once from the config's int provider and then saved under "d".
			ageGroup = _configData.GetValue<IRandomProvider<int>>().GetRandomValue();
		}

		public override void FromJSON( JSONNode _node )
		{
			ageGroup = _node.GetProp("d").AsInt;
		}

		public override void ToJSON( JSONNode _node )
		{
			_node["d"].AsInt = ageGroup;
		}
	}
}
