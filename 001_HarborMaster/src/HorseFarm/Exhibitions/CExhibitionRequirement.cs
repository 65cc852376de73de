using SimpleJSON;
using Dralavia.Utils;

namespace HorseFarm.Exhibitions
{
	/**
	 * Represents a requirement for an exhibition.
	 *
	 *
	 * Serializaton, Creating, etc:
	 *
	 * It uses the type of exhibition requirement and an optional 'description' to select required parameters.
	 * This allows to generalize very different exhibition types
	 * (i.e. level requirements with a level value, gender requirements with a gender value,
	 *  item requirements with an item type)
	 * and still use them together in a single exhibition.
	 *
	 */
	public abstract class CExhibitionRequirement
	{
		public EExhibitionRequirement type = EExhibitionRequirement.UNDEFINED;

		protected CExhibitionRequirement() {}

		// factory methods
		public static CExhibitionRequirement Parse( JSONNode _node )
		{
			// Unknown type values throw inside Create, so a malformed node fails before FromJSON
			// runs.
			EExhibitionRequirement type = (EExhibitionRequirement) _node.GetProp("t").AsInt;

			CExhibitionRequirement exhibitionRequirement = Create( type );

			exhibitionRequirement.FromJSON( _node );

			return( exhibitionRequirement );
		}

		/// <summary>
		/// Maps each requirement type to its subclass. The four attribute types share one class
		/// that is told which property to compare. Any unlisted type throws GameLogicException.
		/// </summary>
		public static CExhibitionRequirement Create( EExhibitionRequirement _type )
		{
			CExhibitionRequirement retVal;
			switch( _type )
			{
				//level is special
				case EExhibitionRequirement.LEVEL:
					retVal = new CExhibitionRequirementLevel();
					break;
				//gender is special
				case EExhibitionRequirement.GENDER:
					retVal = new CExhibitionRequirementGender();
					break;
				//age is special
				case EExhibitionRequirement.AGE:
					retVal = new CExhibitionRequirementAge();
					break;
				//race is special
				case EExhibitionRequirement.RACE:
					retVal = new CExhibitionRequirementRace();
					break;
				//attributes
				case EExhibitionRequirement.ATTRIB_SPEED:
					retVal = new CExhibitionRequirementAttribute(CRTypes.EHorseProperty.MAIN_ATTRIB_SPEED);
					break;
				case EExhibitionRequirement.ATTRIB_JUMP:
					retVal = new CExhibitionRequirementAttribute(CRTypes.EHorseProperty.MAIN_ATTRIB_JUMP);
					break;
				case EExhibitionRequirement.ATTRIB_ENDURANCE:
					retVal = new CExhibitionRequirementAttribute(CRTypes.EHorseProperty.MAIN_ATTRIB_ENDURANCE);
					break;
				case EExhibitionRequirement.ATTRIB_SKILLS:
					retVal = new CExhibitionRequirementAttribute(CRTypes.EHorseProperty.MAIN_ATTRIB_SKILLS);
					break;
				//Item restriction
				case EExhibitionRequirement.ITEM:
					retVal = new CExhibitionRequirementItem();
					break;
				case EExhibitionRequirement.MAIN_ATTRIB:
					retVal = new CExhibitionRequirementMainAttribute();
					break;
				case EExhibitionRequirement.SPECIAL:
					retVal = new CExhibitionRequirementSpecial();
					break;

				default:
					throw new HarborMaster.GameLogicException("No implementation provided for " + _type);
			}

			retVal.type = _type;

			return( retVal );
		}

		/**
		 * Checks if this requirement is met by the given exhibition link.
		 * @return True if requirement fulfilled, false otherwise
		 */
		public abstract bool IsFulfillingRequirement( CExhibitionLink _link );

		/**
		 * Initializes the requirement from config data with semi-random elements.
		 * @param _configData Config data for initialization
		 */
		public abstract void FromGlobalValue( CGlobalValue _configData );

		public abstract void FromJSON(JSONNode _node);

		public abstract void ToJSON(JSONNode _node);

		// base serialization, call instead of ToJSON/FromJSON directly
		public JSONNode Serialize()
		{
			JSONNode node = new JSONClass();
			node["t"].AsInt = (int)type;

			ToJSON(node);

			return( node );
		}

		public void DeSerialize( JSONNode _node )
		{
			this.type = (EExhibitionRequirement) _node.GetProp("t").AsInt;

			FromJSON( _node );
		}
	}
}
