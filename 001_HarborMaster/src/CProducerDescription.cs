/*
 * Holds one producer's setup read from an XML node: class id, sound ids, ready-button prefab,
 * amount, claim limit, time, auto flags, and per-"set" in, out and sell resource tables with
 * per-set times. FromXmlNode fills these fields, and the table arrays stay null when the node has
 * no "set" children. The GetSave accessors index those parallel arrays and fall back to a new
 * empty table, or to m_Time for times, when the array is null, the index is out of range or the
 * entry is missing, so callers never receive null. CreateProducer asks the entity factory for a
 * producer of m_TypeId and lets it read this description.
 */
using System;

using Dralavia;
using Dralavia.Xml;

/// <summary>
/// Producer description.
/// this data is extracted from the world.xml and contains the in-,out- and selltable and the productionTime
/// </summary>
public class CProducerDescription
{
	/// <summary>
	/// Leaves every field at its default, with m_bAutoClaim true and the tables null.
	/// </summary>
	public CProducerDescription()
	{
	}

	//-------------------------------------------------------------------------
	public CProducerDescription(XmlNode _Node)
	{
		FromXmlNode(_Node);
	}

	//--------------------------------------------------------------------------
	public int GetNumTableDefinitions()
	{
		// The in table's length counts the sets, since FromXmlNode creates all four arrays with
		// the same length.
		if(m_inTable == null)
			return 0;

		return m_inTable.Length;
	}

	//--------------------------------------------------------------------------
	public CResourceTable GetSaveInTable(int idx)
	{	
		// Every fallback is a fresh empty table, so edits to it never reach this description; only
		// a found entry is the stored instance.
		if(m_inTable == null)
			return new CResourceTable();

		if(idx < 0 || idx >= m_inTable.Length)
			return new CResourceTable();
		
		if(m_inTable[idx] == null)
			return new CResourceTable();

		return m_inTable[idx];
	}

	//--------------------------------------------------------------------------
	public CResourceTable GetSaveOutTable(int idx)
	{
		if(m_outTable == null)
			return new CResourceTable();
		
		if(idx < 0 || idx >= m_outTable.Length)
			return new CResourceTable();

		if(m_outTable[idx] == null)
			return new CResourceTable();
		
		return m_outTable[idx];
	}

	//--------------------------------------------------------------------------
	public CResourceTable GetSaveSellTable(int idx)
	{
		if(m_sellTable == null)
			return new CResourceTable();
		
		if(idx < 0 || idx >= m_sellTable.Length)
			return new CResourceTable();
		
		if(m_sellTable[idx] == null)
			return new CResourceTable();
		
		return m_sellTable[idx];
	}

	//--------------------------------------------------------------------------
	public int GetSaveProductionTime(int idx)
	{
		if(m_TimeTable == null)
			return (int) m_Time;
		
		if(idx < 0 || idx >= m_TimeTable.Length)
			return (int) m_Time;
		
		// A set without a time attribute is stored as -1, so any value of 0 or less falls back to
		// m_Time; the cast truncates, so a time of 2.9 becomes 2.
		if(m_TimeTable[idx] <= 0)
			return (int) m_Time;
		
		return m_TimeTable[idx];
	}

	//--------------------------------------------------------------------------
	public CResourceTable FetchSellTableByOutContainsResource(CRTypes.EResourceType _res)
	{
		if (m_outTable == null || m_sellTable == null)
		{
			CDralaviaDebug.LogWarning("out or sell table not defined");
			return new CResourceTable();
		}
		
		// check if lengths are the same
		if (m_outTable.Length != m_sellTable.Length)
		{
			CDralaviaDebug.LogWarning("out and sell table length differs");
			return new CResourceTable();
		}
		
		// The first set whose out table has a row for the resource wins; later sets are not
		// checked.
		for (int i=0; i<m_outTable.Length; i++)
		{
			if (m_outTable[i] == null)
				continue;
			
			if (m_outTable[i].GetRowByType(_res) != null)
			{
				if (m_sellTable[i] == null)
				{
					CDralaviaDebug.LogWarning("sell table not defined");
					return new CResourceTable();
				}
				else
				{
					// Returns a clone so callers cannot change the stored sell table.
					return m_sellTable[i].Clone();
				}
			}
		}
		
		return new CResourceTable();
	}

	#region FromXmlNode
	//-------------------------------------------------------------------------
	/// <summary>
	/// central exchange of data between xml and the fields
	/// </summary>
	/// <param name="_Node">the node from the join function</param>
	public void FromXmlNode(XmlNode _Node)
	{
		// get the attributes of this node
		XmlAttributeCollection Attribs = _Node.Attributes;
		XmlNode Attrib = Attribs.GetNamedItemSafe("classid");
		if (Attrib != null)
		{
			m_TypeId = CEntityFactory.GetTypeId(Attrib.InnerText);
		}
		
		Attrib = Attribs.GetNamedItem("sfx_start");
		if (Attrib != null)
		{
			m_startSfxId = Attrib.InnerText;
		}

		Attrib = Attribs.GetNamedItem("sfx_finished");
		if (Attrib != null)
		{
			m_finishedSfxId = Attrib.InnerText;
		}

		Attrib = Attribs.GetNamedItem("sfx_claim");
		if (Attrib != null)
		{
			m_claimSfxId = Attrib.InnerText;
		}

		Attrib = Attribs.GetNamedItem("readyBtn");
		if (Attrib != null)
		{
			m_readyOverheadBtnPrefab = Attrib.InnerText;
		}

		Attrib = Attribs.GetNamedItem("amount");
		if (Attrib != null)
		{
			// Convert.ToSingle uses the invariant culture, so the decimal separator in the data does
			// not depend on the device locale.
			m_Amount = Convert.ToSingle(Attrib.InnerText, System.Globalization.CultureInfo.InvariantCulture);
		}
		Attrib = Attribs.GetNamedItem("claimlimit");
		if (Attrib != null)
		{
			m_ClaimLimit = Convert.ToSingle(Attrib.InnerText, System.Globalization.CultureInfo.InvariantCulture);
		}
		Attrib = Attribs.GetNamedItem("time");
		if (Attrib != null)
		{
			m_Time = Convert.ToSingle(Attrib.InnerText, System.Globalization.CultureInfo.InvariantCulture);
		}		
		Attrib = Attribs.GetNamedItem("autoclaim");
		if (Attrib != null)
		{
			// Convert.ToBoolean accepts "true" or "false" in any letter case and throws
			// FormatException on other text.
			m_bAutoClaim = Convert.ToBoolean(Attrib.InnerText);
		}
		Attrib = Attribs.GetNamedItem("autostart");
		if (Attrib != null)
		{
			m_bAutoStart = Convert.ToBoolean(Attrib.InnerText);
		}	
			
		// get all child elemetns with the tag = set
		XmlNodeList Nodes = (_Node as XmlElement).GetChildElements("set");

		// count the nodes
		if (Nodes.Count > 0)
		{
			// create the tables
			m_inTable = new CResourceTable[Nodes.Count];
			// All four arrays share the set count, so index i describes the same set in each.
			m_outTable = new CResourceTable[Nodes.Count];	
			m_sellTable = new CResourceTable[Nodes.Count];	
			m_TimeTable = new int[Nodes.Count];
			
			// go throug the nodes
			for (int i = 0; i < Nodes.Count; i++)
			{
				// A missing in, out or sell child leaves a null entry, which the GetSave accessors
				// turn into an empty table.
				XmlNode innode = (Nodes[i] as XmlElement).ChildNodes.GetNamedItem("in");
				if (innode != null)
				{
					m_inTable[i] = new CResourceTable(innode);
				}
				XmlNode outnode = (Nodes[i] as XmlElement).ChildNodes.GetNamedItem("out");
				if (outnode != null)
				{
					m_outTable[i] = new CResourceTable(outnode);
				}
				XmlNode sellnode = (Nodes[i] as XmlElement).ChildNodes.GetNamedItem("sell");
				if (sellnode != null)
				{
					m_sellTable[i] = new CResourceTable(sellnode);
				}
				if ((Nodes[i] as XmlElement).HasAttribute("time"))
				{
					// Per-set times are parsed as integers, unlike the node-level float time, and
					// Int32.Parse throws on text that is not an integer.
					m_TimeTable[i] = Int32.Parse((Nodes[i] as XmlElement).GetAttributeSafe("time"));
				}
				else
				{
					// -1 marks a set without its own time, so GetSaveProductionTime uses m_Time
					// for it.
					m_TimeTable[i] = -1;
				}
			}
		}
	}
	#endregion
	
	//------------------------------------------------------------------------
	public CRProducerBase CreateProducer()
	{
		// The cast throws InvalidCastException if the factory item for m_TypeId is not a
		// CRProducerBase.
		CRProducerBase producer = (CRProducerBase) CEntityFactory.Instance.CreateFactoryItem(m_TypeId);
		producer.FromDescription(this);
		return producer;
	}
	
	public int 				m_TypeId;			//mindestens nötig, damit Entity-spezifische Producer übergeben werden kann (classid= "*****" in World.xml)
	public float 			m_Amount;
	public float 			m_Time;				//Dauer 
	public float 			m_ClaimLimit;
	public bool 			m_bAutoClaim = true;	//wenn m_Amount > 0
	public bool 			m_bAutoStart;			//wenn Entität dauerhaft Produktionspotential hat
	public CResourceTable[]	m_inTable;			//erforderliche Ressource(n) für Produktion -> in= "Machete:1;Propeller:1;"
	public CResourceTable[]	m_outTable;			//Ergebnis der Produktion -> out= "Gold:1;Diamond:3;Propeller:5;"
	public CResourceTable[] m_sellTable;		//out=x1,y1,z1 sell=x2,y2,z2
	public int[]			m_TimeTable;
	public string 			m_startSfxId;
	public string			m_finishedSfxId;
	public string			m_claimSfxId;
	public string			m_readyOverheadBtnPrefab;
}
