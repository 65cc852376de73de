/*
 * Keeps four horse-name lists split by sex and level, which LoadFromXML refills from "horseName"
 * elements. GetRandomHorseName picks from the table held by CStaticDataManager, not from this
 * instance's own lists, and falls back to a fixed name if the lookup throws.
 */
using System.Collections.Generic;
using Dralavia.Xml;

public class CHorseNames
{
	List<string> m_low_level_female_Horse		   = new List<string>();
	List<string> m_high_level_female_Horse		   = new List<string>();
	List<string> m_low_level_male_Horse	    	   = new List<string>();
	List<string> m_high_level_male_Horse	    	   = new List<string>();

	public List<string> GetFemaleLowLevelNames()
	{
		return m_low_level_female_Horse;
	}

	public List<string> GetFemaleHighLevelNames()
	{
		return m_high_level_female_Horse;
	}

	public List<string> GetMaleLowLevelNames()
	{
		return m_low_level_male_Horse;
	}

	public List<string> GetMaleHighLevelNames()
	{
		return m_high_level_male_Horse;
	}

	public void LoadFromXML(XmlDocument _document)
	{
		// A null document returns early and leaves the previously loaded lists in place.
		if (null == _document)
		{
			return;
		}

		XmlNodeList childNodeList = _document.DocumentElement.GetChildElements("horseName");

		// Each list is sized to the total element count, an upper bound for any one of them.
		m_low_level_female_Horse = new List<string>(childNodeList.Count);
		m_high_level_female_Horse = new List<string>(childNodeList.Count);
		m_low_level_male_Horse = new List<string>(childNodeList.Count);
		m_high_level_male_Horse = new List<string>(childNodeList.Count);
		

		for (int i =0; i < childNodeList.Count; i++)
		{
			XmlElement  horseChild = childNodeList[i] as XmlElement;
			// Sex 1 fills the female lists and sex 2 the male lists. Level 1 goes to the low list
			// and level 2 to the high list, and elements with any other value are skipped.
			if (int.Parse(horseChild.GetAttributeSafe("sex")) == 1)
			{
				if (int.Parse(horseChild.GetAttributeSafe("level")) == 1)
				{
					m_low_level_female_Horse.Add(horseChild.GetAttributeSafe("name"));
				}
				else if (int.Parse(horseChild.GetAttributeSafe("level")) == 2)
				{
					m_high_level_female_Horse.Add(horseChild.GetAttributeSafe("name"));
				}
			}
			else if (int.Parse(horseChild.GetAttributeSafe("sex")) == 2)
			{
				if (int.Parse(horseChild.GetAttributeSafe("level")) == 1)
				{
					m_low_level_male_Horse.Add(horseChild.GetAttributeSafe("name"));
				}
				else if (int.Parse(horseChild.GetAttributeSafe("level")) == 2)
				{
					m_high_level_male_Horse.Add(horseChild.GetAttributeSafe("name"));
				}
			}
		}
	}

	public string GetRandomHorseName(int level, bool isFemale)
	{
		int rndNameIndex = 0;
		// Returned whenever the lookup below throws.
		string horse_name = "Rainbow";

		try
		{
			if (isFemale)
			{
				// Levels below 3 draw from the low-level list and all others from the high-level
				// list.
				if (level < 3)
				{
					// Range with int bounds excludes the upper bound. For an empty list, Range(0,
					// 0) returns 0, the index throws, and the catch keeps the default name.
					rndNameIndex = UnityEngine.Random.Range(0, CStaticDataManager.Instance.GetHorseNameTable().GetFemaleLowLevelNames().Count);
					horse_name = CStaticDataManager.Instance.GetHorseNameTable().GetFemaleLowLevelNames()[rndNameIndex];
				}
				else
				{
					rndNameIndex = UnityEngine.Random.Range(0, CStaticDataManager.Instance.GetHorseNameTable().GetFemaleHighLevelNames().Count);
					horse_name = CStaticDataManager.Instance.GetHorseNameTable().GetFemaleHighLevelNames()[rndNameIndex];
				}
			}
			else
			{
				if (level < 3)
				{
					rndNameIndex = UnityEngine.Random.Range(0, CStaticDataManager.Instance.GetHorseNameTable().GetMaleLowLevelNames().Count);
					horse_name = CStaticDataManager.Instance.GetHorseNameTable().GetMaleLowLevelNames()[rndNameIndex];
				}
				else
				{
					rndNameIndex = UnityEngine.Random.Range(0, CStaticDataManager.Instance.GetHorseNameTable().GetMaleHighLevelNames().Count);
					horse_name = CStaticDataManager.Instance.GetHorseNameTable().GetMaleHighLevelNames()[rndNameIndex];
				}
			}
		}
		catch (System.Exception)
		{
			CDralaviaDebug.Log("Set default horse name");
		}

		return horse_name;
	}

}
