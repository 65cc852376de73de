/*
 * Reads from XML the parts of an entity description that all entity kinds share: per-level build
 * limits, slot layout, producers indexed by type id, the wish list and audio event mappings.
 * Subclasses extend FromXmlNode after calling this version. Afterwards the getters answer lookups
 * from the stored data and return -1, null or an empty string when nothing was configured. Any
 * exception raised while parsing is rethrown as a FormatException that includes the offending XML.
 */
using UnityEngine;
using System.Collections.Generic;
using Dralavia.Xml;
using Dralavia;
using HarborMaster.KPI;

public abstract class CEntityDescription : CDescription 
{
	/// <summary>
	/// Keyed by player level in ascending order. Each entry gives the build amount that applies
	/// from that level upward.
	/// </summary>
	private SortedDictionary<int, sBuildingLimitData> m_BuildLevelLimitDict;
    
	/// <summary>
	/// iAmount is the normal limit, and iFlagAmount replaces it once the quest trigger named by
	/// szGuiFlag has fired. Both start as the parsed amount.
	/// </summary>
	private class sBuildingLimitData 
	{
        public string szGuiFlag;
		public int iAmount = 1;
        public int iFlagAmount = 1;
	}

	public CEntityDescription()
	{
	}
	
	/// <summary>
	/// Walks the levels in ascending order and keeps the entry with the highest key not above
	/// _level. Example: entries 1→2 and 5→4 give 2 for level 3 and 4 for level 5. Level 0, or a
	/// description without a buildlimit, gives -1.
	/// </summary>
	public int GetBuildLevelLimit(int _level)
	{
		if(m_BuildLevelLimitDict == null) return -1;

		int _foundLevel = -1; 
		foreach(KeyValuePair<int, sBuildingLimitData> pair in m_BuildLevelLimitDict)
		{		
			if(pair.Key > _level) break;

			_foundLevel = pair.Value.iAmount;

            // If this entry's GUI flag trigger has fired, its flag amount is used for this entry
            // only; a later matching entry overwrites it.
            if (!string.IsNullOrEmpty(pair.Value.szGuiFlag))
            {
                if (CQuestTriggers.Instance.CheckTriggered("ShowGUI\\" + pair.Value.szGuiFlag))
                    _foundLevel = pair.Value.iFlagAmount;
            }
		}
		return _foundLevel;
	}

	// Producer 
	public CProducerDescription[] Producers
	{
		get { return m_Producers; }
	}
	private CProducerDescription[] m_Producers = null;
	/// <summary>
	/// Holds the same producers as m_Producers, keyed by type id for
	/// GetProducerDescriptionByTypeId.
	/// </summary>
	protected Dictionary<int, CProducerDescription> m_ProducersByType = null;	

	// Slots
	public CEntitySlotDescription SlotDescription
	{
		get { return m_Slots; }
	}
	private CEntitySlotDescription m_Slots = null;

	public SEntityWishes WishDefinition { get { return m_WishDefinition; } }
	private SEntityWishes m_WishDefinition = new SEntityWishes();


	public Dictionary<string, string> m_AudioContainer = null;

	/// <summary>
	/// A missing mapping, or a description with no audio nodes, logs an error and returns an empty
	/// string rather than null.
	/// </summary>
	public string GetAudio(string _EventId)
	{
		string soundId;

		if (m_AudioContainer != null && m_AudioContainer.TryGetValue(_EventId, out soundId))
		{
			return soundId;
		}

		CDralaviaDebug.LogError("Could not found audio for eventid: " + _EventId);

		return string.Empty;
	}

	public CProducerDescription GetProducerDescription<T>() where T : CRProducerBase
	{
		int typeId = CEntityFactory.GetTypeId(typeof(T));
		return GetProducerDescriptionByTypeId(typeId);
	}

	public CProducerDescription GetProducerDescriptionByTypeId(int _typeId)
	{
		if (m_ProducersByType == null || !m_ProducersByType.ContainsKey(_typeId))
		{
			return null;
		}
		else
		{
			return m_ProducersByType[_typeId];
		}
		
	}

	public override void FromXmlNode(XmlNode _Node)
	{
		base.FromXmlNode(_Node);

		XmlNode id;
		XmlAttributeCollection attributes = _Node.Attributes;

		try
		{
			XmlNode buildLimit  =  _Node.ChildNodes.GetNamedItem("buildlimit");
			if(buildLimit != null)
			{
				// Build limit levels are checked against this value below.
				int maxPlayableLevel = CStaticDataManager.Instance.GetXPLevelTable().GetMaxPlayableLevel();

				m_BuildLevelLimitDict = new SortedDictionary<int, sBuildingLimitData>();

				XmlNodeList levels = (buildLimit as XmlElement).GetChildElements("level");
                string sLevel = null;
				int limitLevel = 0, limitAmount = 0;
				for (int i = 0; i < levels.Count; ++i)
				{	
                    sLevel = (levels[i] as XmlElement).GetAttributeSafe("id");
                    limitLevel = int.Parse(sLevel);
                    sLevel = (levels[i] as XmlElement).GetAttributeSafe("amount");
                    limitAmount = int.Parse(sLevel);

					// Any negative amount is normalised to -1, for example -5 becomes -1.
					if(limitAmount < 0)
					{	
						limitAmount = -1;
					}

                    // A limit level equal to or above the maximum playable level aborts parsing.
                    if (limitLevel >= maxPlayableLevel)
                    {
                        throw new GameConfigException("Invalid Level defined in buildLimit (" + limitLevel + ") in : " + m_Name);
                    }

                    sBuildingLimitData buildLimitData = new sBuildingLimitData();
                    buildLimitData.iAmount = limitAmount;
                    buildLimitData.iFlagAmount = limitAmount;
                    if ((levels[i] as XmlElement).HasAttribute("showguiflag") &&
                        (levels[i] as XmlElement).HasAttribute("flagAmount"))
                    {
                        int flagamount = int.Parse(
                            (levels[i] as XmlElement).GetAttributeSafe("flagAmount"));

                        // The flag is kept only if it raises the limit. Example: amount 2 with
                        // flagAmount 3 stores the flag and 3. With flagAmount 1, szGuiFlag stays
                        // null and both amounts remain 2.
                        if (flagamount > limitAmount)
                        {
                            buildLimitData.szGuiFlag = (levels[i] as XmlElement).GetAttributeSafe("showguiflag");
                            buildLimitData.iFlagAmount = flagamount;
                        }
                    }

					// Add throws on a repeated level id, which ends parsing through the catch
					// below.
					m_BuildLevelLimitDict.Add(limitLevel, buildLimitData);
				}
			}

			// Slots:
			XmlNode slots = _Node.ChildNodes.GetNamedItem("slots");
			if (slots != null)
			{				
				m_Slots = new CEntitySlotDescription(slots);
			}

			// Producers: (multiple)
			XmlNodeList producers = (_Node as XmlElement).GetChildElements("producer");
            if (producers != null && producers.Count > 0)
            {
				m_Producers = new CProducerDescription[producers.Count];
				m_ProducersByType = new Dictionary<int, CProducerDescription>();

				int index = 0;
				foreach (XmlNode item in producers)
				{			
					XmlAttributeCollection attCollection = item.Attributes;
					// A producer with a reuse attribute starts from a description built from the
					// first other producer node whose classid equals the reuse value. Its own node
					// is then applied on top by FromXmlNode below. If no such sibling exists,
					// parsing fails.
					XmlNode parentNode = attCollection.GetNamedItem("reuse");
					CProducerDescription producer = null;

					if (parentNode != null)
					{	
						bool found = false;
						for(int i =0; i< producers.Count && !found; i++)
						{
							XmlNode compare = producers[i];
							string type = compare.Attributes.GetNamedItemSafe("classid").InnerText;

							if(type == parentNode.InnerText && item != producers[i])
							{
								producer = new CProducerDescription(producers[i]);
								found = true;
							}
						}

						if (!found)
						{
							throw new GameConfigException("Cant find Parent producer with name: " + parentNode.Text);
						}
					}
					else
					{
						producer = new CProducerDescription();
					}

					producer.FromXmlNode(item);
					// A repeated type id only asserts. The later producer replaces the earlier one
					// in the lookup, while both stay in m_Producers.
					CDralaviaDebug.Assert(!m_ProducersByType.ContainsKey(producer.m_TypeId), "EntityDescription already contains a producer with typeId " + producer.m_TypeId);
					m_ProducersByType[producer.m_TypeId] = producer;
					m_Producers[index] = producer;
					index++;
				}
			}

			{
				id =  _Node.ChildNodes.GetNamedItem("wishlist");
				if (id != null)
				{
					m_WishDefinition.FromXmlNode(id, this);
				}
			}

			// Audio Container
			XmlNodeList audioNodes = (_Node as XmlElement).GetChildElements("audio");
			if (audioNodes != null && audioNodes.Count > 0)
			{
				m_AudioContainer = new Dictionary<string, string>(audioNodes.Count);
				foreach (XmlNode audioNode in audioNodes)
				{
					string eventId;
					XmlHelper.ParseString(audioNode, "event", out eventId);
					string soundId;
					XmlHelper.ParseString(audioNode, "sound", out soundId);
					// Add throws on a repeated event id, which is rethrown below as a format
					// error.
					m_AudioContainer.Add(eventId, soundId);
				}
			}
		}
		catch (System.Exception e)
		{
			throw new System.FormatException("XML Error parsing EntityDescription: " + e.Message + "\nThe broken XML is: " + _Node.ToXmlString());
		}
	}
}
