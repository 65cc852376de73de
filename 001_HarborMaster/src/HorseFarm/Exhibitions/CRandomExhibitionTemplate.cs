/*
 * Holds one exhibition template parsed from XML: id, category, random providers for title and
 * description loca ids and duration, and two named value pools for required and optional
 * requirements. Each pool's keys are copied into a list, so ShuffleRequirements can reorder them
 * and the Get…Data methods can fetch entries by shuffled position. FromXML must run first, because
 * the key lists are null until then.
 */
using System.Linq;
using System.Collections.Generic;

using HarborMaster;
using EnumExtensions;
using Dralavia.Xml;
using Dralavia.Utils;

namespace HorseFarm.Exhibitions
{
	public class CRandomExhibitionTemplate
	{
		public CRandomExhibitionTemplate()
		{
		}

		// -------------------------------------------------------------------------
		public void FromXML(XmlElement _elem)
		{
			XmlHelper.ParseInt(_elem, "id", out m_descId);

			CDralaviaDebug.Assert(m_descId != -1, "RandomExhibition <template id=...> must be set and must not be -1!");

			m_category = CEnumExtensions.ToEnum<EExhibitionCategory>(_elem.GetAttributeSafe("category"));

			m_titleLocaIds = CWeightedIntSet.Parse(_elem.GetAttributeSafe("titleLocaId"));
			m_descLocaIds = CWeightedIntSet.Parse(_elem.GetAttributeSafe("descLocaId"));
			m_duration = IntRange.Parse(_elem.GetAttributeSafe("duration"));

			XmlElement requirementElem = _elem.ChildNodes.GetNamedItemSafe("req") as XmlElement;
			m_requirementsPool.Parse(requirementElem);
			// Working on a copy of the keys lets shuffling change the order without touching the
			// pool itself.
			m_requirementsPoolKeys = CMiscUtils.ToList(m_requirementsPool.GetAllChildKeys());

			XmlElement optionalElem = _elem.ChildNodes.GetNamedItemSafe("opt") as XmlElement;
			m_optionalsPool.Parse(optionalElem);
			m_optionalsPoolKeys = CMiscUtils.ToList(m_optionalsPool.GetAllChildKeys());
		}

		// -------------------------------------------------------------------------
		public void ShuffleRequirements()
		{
			// The shuffle is in place and persists on the template, so the order carries over into
			// the next exhibition built from it.
			CMiscUtils.Shuffle(m_requirementsPoolKeys);
			CMiscUtils.Shuffle(m_optionalsPoolKeys);
		}

		// -------------------------------------------------------------------------
		public CGlobalValue GetRequirementData(int _idx)
		{
			// _idx must be below the key count, or the list indexer throws.
			string reqKey = m_requirementsPoolKeys[_idx];
			return m_requirementsPool.GetChild(reqKey);
		}

		// -------------------------------------------------------------------------
		public CGlobalValue GetOptionalRequirementData(int _idx)
		{
			string reqKey = m_optionalsPoolKeys[_idx];
			return m_optionalsPool.GetChild(reqKey);
		}

		// =========================================================================
		// members
		public int m_descId = -1;
		public EExhibitionCategory m_category = EExhibitionCategory.UNDEFINED;

		public IRandomProvider<int> m_titleLocaIds;
		public IRandomProvider<int> m_descLocaIds;
		public IRandomProvider<int> m_duration;

		public List<string> m_requirementsPoolKeys;
		public List<string> m_optionalsPoolKeys;

		public CGlobalValueSet m_requirementsPool = new CGlobalValueSet();
		public CGlobalValueSet m_optionalsPool = new CGlobalValueSet();

	}
}
