/*
 * Sets a minimum horse level: a horse at level 5 passes a requirement of 5 or lower, and a link
 * without a horse fails.
 */
using SimpleJSON;
using Dralavia.Utils;


namespace HorseFarm.Exhibitions
{
	/**
	 * Exhibition requirement for horse level.
	 */
	public class CExhibitionRequirementLevel : CExhibitionRequirement
	{
		public int level = 0;

		public CExhibitionRequirementLevel() : base() {}

		public override bool IsFulfillingRequirement( CExhibitionLink _link )
		{
			if( _link.Horse == null )
				return false;
			return _link.Horse.Level >= level;
		}

		public override void FromGlobalValue( CGlobalValue _configData )
		{
			level = _configData.GetValue<IRandomProvider<int>>().GetRandomValue();
		}

		public override void FromJSON( JSONNode _node )
		{
			level = _node.GetProp("d").AsInt;
		}

		public override void ToJSON( JSONNode _node )
		{
			_node["d"].AsInt = level;
		}
	}
}
