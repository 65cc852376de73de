/*
 * Passes when the link holds itemId in the equip slot named by that item's description, without
 * looking at the horse.
 */
using SimpleJSON;
using Dralavia.Utils;

namespace HorseFarm.Exhibitions
{
	/**
	 * Exhibition Requirement for item-restrictions.
	 * Uses CExhibitionItemDescription descriptions.
	 *
	 * @see HorseFarm.Items.CExhibitionItemDescription
	 */
	public class CExhibitionRequirementItem : CExhibitionRequirement
	{
		public int itemId = 0;

		public CExhibitionRequirementItem() : base() {}

		public override bool IsFulfillingRequirement( CExhibitionLink _link )
		{
			// An id with no description, or one whose description is not an exhibition item, fails
			// the requirement here instead of throwing.
			CExhibitionItemDescription itemDescription = CDescriptionRegistry.Instance.GetDescriptionOrNull(itemId) as CExhibitionItemDescription;
			return itemDescription != null && _link.GetItemInSlot( itemDescription.EquipSlot ) == itemId;
		}

		public override void FromGlobalValue( CGlobalValue _configData )
		{
			itemId = _configData.GetValue<IRandomProvider<int>>().GetRandomValue();
		}

		public override void FromJSON( JSONNode _node )
		{
			itemId = _node.GetProp("d").AsInt;
		}

		public override void ToJSON( JSONNode _node )
		{
			_node["d"].AsInt = itemId;
		}
	}
}
