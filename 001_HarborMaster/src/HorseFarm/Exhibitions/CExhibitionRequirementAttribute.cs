/*
 * Sets a minimum for one horse attribute chosen by the constructor: a horse passes when its value
 * is at least reqAttrValue, and a link without a horse fails.
 */
using SimpleJSON;
using EnumExtensions;
using Dralavia.Utils;

namespace HorseFarm.Exhibitions
{
	/**
	 * Requirement for a horse skill attribute value.
	 */
	public class CExhibitionRequirementAttribute : CExhibitionRequirement
	{
		/// <summary>
		/// This field is not written to JSON; on load it comes from the type that Create maps to an
		/// attribute, and only reqAttrValue is read back.
		/// </summary>
		public CRTypes.EHorseProperty attribute;
		public int reqAttrValue = 0;

		public CExhibitionRequirementAttribute( CRTypes.EHorseProperty _attribute ) : base() {
			attribute = _attribute;
		}

		public override bool IsFulfillingRequirement( CExhibitionLink _link )
		{
			if( _link.Horse == null )
				return false;
			return _link.Horse.GetProperty().GetAttributeValue(attribute) >= reqAttrValue;
		}

		public override void FromGlobalValue( CGlobalValue _configData )
		{
			reqAttrValue = _configData.GetValue<IRandomProvider<int>>().GetRandomValue();
		}

		public override void FromJSON( JSONNode _node )
		{
			reqAttrValue = _node.GetProp("d").AsInt;
		}

		public override void ToJSON( JSONNode _node )
		{
			_node["d"].AsInt = reqAttrValue;
		}
	}
}
