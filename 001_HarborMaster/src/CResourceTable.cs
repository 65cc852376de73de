/*
 * Holds a list of resource rows. Each row pairs a resource type and subtype with an amount range,
 * optional per-level amounts, a chance, a display value and an arc integer. Tables are read from
 * XML "item" children or from a JSON array, can be written back to both, and are used to roll
 * concrete rewards. GenerateResourceItems rolls each row's chance and amount and scales type 0 and
 * XP amounts by an efficiency factor. GenerateResourceTable turns that result into a fixed-amount
 * table. Filtering, cloning and the per-type + operator build new tables from cloned rows.
 */
using UnityEngine;
using System;
using System.Text;
using Dralavia.Xml;
using Dralavia.Utils;
using System.Collections;
using System.Collections.Generic;

public class CResourceTable {
	
	//////////////////////////////////
	// nested classes ////////////////
	//////////////////////////////////

	public class CTableRow
	{
		public CRTypes.SResourceInfo resource;
		/// <summary>
		/// A fixed amount is stored as a range with min equal to max; see the amount property.
		/// </summary>
		public IntRange			amountRange = IntRange.ZERO;
		public int				alternativeRC = 0;
		/// <summary>
		/// Indexed by level minus one. When empty, the random range is used for every level.
		/// </summary>
		public int[]			amountByLevel = new int[0];
		/// <summary>
		/// Probability from 0 to 1 that the row yields anything. 1 always passes the roll, because
		/// Random.value never exceeds 1.
		/// </summary>
		public float			chance = 1f;
        public float            displayValue = 0f;

		public CTableRow(XmlNode _Node)
		{
			FromXmlNode(_Node);
		}

		public CTableRow(SimpleJSON.JSONNode _Node)
		{
			FromJSON(_Node);
		}
		
		public CTableRow(CRTypes.SResourceInfo _resource)
		{
			resource = _resource;
		}
		
		public CTableRow(CRTypes.SResourceInfo _resource, int _amount)
		{
			resource = _resource;
			amount = _amount;
		}
		
		public CTableRow(CRTypes.EResourceType _type, int _amount)
		{
			resource = new CRTypes.SResourceInfo(_type);
			amount = _amount;
		}

		public CTableRow(CRTypes.EResourceType _type, IntRange _amountRange)
		{
			resource = new CRTypes.SResourceInfo(_type);
			amountRange = _amountRange;
		}

		
		
		//////////////////////////////////
		// access properties ////////////
		//////////////////////////////////
		
		
		public CRTypes.EResourceType type { get { return resource.type; } }
		public int subResourceType { get { return resource.subType; } }
		/// <summary>
		/// Reading returns only the range minimum, so a range of 2..5 reads as 2. Writing collapses
		/// the range to one value, which is how += behaves in the + operator.
		/// </summary>
		public int amount
		{
			get { return amountRange.min; }
			set	{ amountRange = new IntRange(value, value); }
		}	
		

		//////////////////////////////////	
		
		
		public CTableRow Clone()
		{
			CTableRow retVal = new CTableRow(resource);
			retVal.amountRange   = amountRange;
			retVal.chance = chance;
			retVal.alternativeRC = alternativeRC;
			// The per-level array is cloned, so editing the copy never touches the source row.
			retVal.amountByLevel = (int[])amountByLevel.Clone();
			return retVal;
		}
		
		
		//////////////////////////////////
		// non-public methods ////////////
		//////////////////////////////////		
		
		
		private void FromXmlNode(XmlNode _Node)
		{	
			XmlElement itemElem = _Node as XmlElement;

			CRTypes.EResourceType typeID = CRTypes.ParseResourceType(itemElem.GetAttributeSafe("id"));
			// -1 means no subtype, and ToXmlNode leaves the attribute out for it.
			int subType = -1;//default
			if (itemElem.HasAttribute("subResourceType"))
			{
				XmlHelper.ParseInt(itemElem, "subResourceType", out subType);
			}
			resource = new CRTypes.SResourceInfo(typeID, subType);
			
			// Every attribute is optional. Absent ones keep the field initialisers, for example
			// chance 1 and a zero amount range.
			if (itemElem.HasAttribute("amount")) 
			{
                amountRange = IntRange.Parse(itemElem.GetAttributeSafe("amount"));
			}
			if (itemElem.HasAttribute("lvlAmount")) 
			{
				string amountList = itemElem.GetAttributeSafe("lvlAmount");
				// For example, lvlAmount "5,10,20" gives {5,10,20}, so level 2 yields 10. A
				// non-numeric entry makes int.Parse throw.
				string[] amountParts = amountList.Split(',');
				amountByLevel = new int[amountParts.Length];
				for (int i = 0; i < amountParts.Length; ++i)
				{
					amountByLevel[i] = int.Parse(amountParts[i]);
				}
			}
			if (itemElem.HasAttribute("chance")) 
			{
				XmlHelper.ParseFloat(_Node, "chance", out chance);
			}
            if (itemElem.HasAttribute("display"))
            {
                XmlHelper.ParseFloat(_Node, "display", out displayValue);
            }
			if (itemElem.HasAttribute("arc")) 
			{
				XmlHelper.ParseInt(_Node, "arc", out alternativeRC);
			}
		}
		
		/// <summary>
		/// Writes only id, amount, chance, arc and a subtype other than -1. Per-level amounts and
		/// the display value are not written.
		/// </summary>
		public void ToXmlNode(XmlNode node)
		{
			XmlAttribute attr = new XmlAttribute(node);
			attr.Name = "id";
			attr.InnerText = resource.type.ToString();
			node.AddAttribute(attr);
			
			attr = new XmlAttribute(node);
			attr.Name = "amount";
            attr.InnerText = amountRange.ToParseableString();
			node.AddAttribute(attr);
			
			attr = new XmlAttribute(node);
			attr.Name = "chance";
			attr.InnerText = chance.ToString();
			node.AddAttribute(attr);
			
			attr = new XmlAttribute(node);
			attr.Name = "arc";
			attr.InnerText = alternativeRC.ToString();
			node.AddAttribute(attr);
			
			if (resource.subType != -1)
			{
				attr = new XmlAttribute(node);
				attr.Name = "subResourceType";
				attr.InnerText = resource.subType.ToString();		
				node.AddAttribute(attr);
			}
		}
		
		/// <summary>
		/// JSON holds only the resource info, the amount range and the chance, all as strings that
		/// FromJSON parses back.
		/// </summary>
		public SimpleJSON.JSONNode ToJSON()
		{
			SimpleJSON.JSONNode retVal = new SimpleJSON.JSONClass();
			resource.ToJSON(retVal);
			retVal["amount"] = amountRange.ToParseableString();
			retVal["chance"] = chance.ToString();
			return retVal; 
		}
		
		public void FromJSON(SimpleJSON.JSONNode _node)
		{
			resource = CRTypes.SResourceInfo.FromJSON(_node);
            amountRange =IntRange.Parse((string)(_node["amount"]));
			// If parsing fails, TryParse sets chance to 0, so the row is skipped on almost every
			// roll.
			float.TryParse((string)_node["chance"], out chance);
		}
		
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder("CResourceRow: ");
			builder.Append(resource.ToString());
			builder.Append(" : ");
			builder.Append(amountRange.ToParseableString());
			return builder.ToString();
		}
	}
	
	
	
	//////////////////////////////////
	// private members ///////////////
	//////////////////////////////////
	
	
	List<CTableRow> m_TableRows = new List<CTableRow>();
	
	
	//////////////////////////////////
	// interface methods /////////////
	//////////////////////////////////
	
	
	public CResourceTable()
	{
		
	}

	
	public CResourceTable(XmlNode _Node)
	{
		FromXmlNode(_Node);	
	}
	
	public CResourceTable(SimpleJSON.JSONNode _Node)
	{
		FromJSON(_Node);
	}
	
	
	private void FromXmlNode(XmlNode _Node)
	{
		XmlElement node = _Node as XmlElement;
		// Each "item" child element becomes one row, in document order.
		XmlNodeList itemList = node.GetChildElements("item");
		for (int i = 0; i < itemList.Count; ++i)
		{
			AddRow(new CTableRow(itemList[i]));
		}
		
		// Only the number of efficiency elements is looked at here, to warn when there is more
		// than one.
		XmlNodeList elist = node.GetChildElements("efficiency");
		if ( (elist.Count > 0) && (elist.Count > 1) )
		{
			CDralaviaDebug.LogWarning("Num efficiency items for Ressources exceeds 1 .... use the first one !!!");
		}
	}
	
	public void ToXmlNode(XmlNode parent)
	{
		foreach (CTableRow row in m_TableRows)
		{
			XmlElement itemElem = new XmlElement(parent);
			itemElem.Name = "item";
			row.ToXmlNode(itemElem);
			parent.AddChild(itemElem);
		}
	}

	public SimpleJSON.JSONNode ToJSON()
	{
		SimpleJSON.JSONArray retVal = new SimpleJSON.JSONArray();
		foreach (CTableRow row in m_TableRows)
		{
			SimpleJSON.JSONNode rowNode = row.ToJSON();
			retVal.Add(rowNode);
		}
		return retVal;
	}

	private void FromJSON(SimpleJSON.JSONNode _node)
	{
		// Expects an array of row objects in the shape ToJSON writes.
		SimpleJSON.JSONArray rowList = _node.AsArray;
		for (int i = 0; i < rowList.Count; ++i)
		{
			SimpleJSON.JSONNode node = rowList[i];
			CResourceTable.CTableRow row = new CResourceTable.CTableRow(node);
			AddRow(row);
		}
	}	
	
	
	/// <summary>
	/// Returns a new table of cloned rows whose type is not in _blackList. An empty blacklist
	/// clones every row.
	/// </summary>
	public CResourceTable FilteredByBlacklist(CRTypes.EResourceType[] _blackList)
	{
		CResourceTable retVal = new CResourceTable();
		for (int i = 0; i < GetNumRows(); ++i)
		{
			CTableRow row = GetRow(i);
			bool blacklisted = false;
			for (int j = 0; j < _blackList.Length; ++j)
			{
				if (row.type == _blackList[j])
				{
					blacklisted = true;
					break;
				}
			}
			//neu clonen.
			if (!blacklisted)
			{
				retVal.AddRow(row.Clone());
			}
		}
		return retVal;
	}
	
	
	public bool HasRows () { return GetNumRows() > 0; }
	
	public void AddRow(CTableRow _row)
	{
		m_TableRows.Add(_row);
	}

	
	/// <summary>
	/// Removes by reference, and only the first occurrence of that row.
	/// </summary>
	public void RemoveRow(CTableRow row)
	{
		m_TableRows.Remove(row);
	}
	
	public void RemoveRows(ICollection<CTableRow> rows)
	{
		foreach (CTableRow row in rows)
		{
			RemoveRow(row);
		}
	}


	public int GetNumRows()
	{
		return m_TableRows.Count;
	}
	
	
	public CTableRow GetRow(int aIdx)
	{
		return m_TableRows[aIdx];
	}
	
	/// <summary>
	/// Returns the first row of that type, or null. Later rows of the same type are ignored.
	/// </summary>
	public CTableRow GetRowByType(CRTypes.EResourceType _type)
	{
		for (int i = 0; i < m_TableRows.Count; ++i)
		{
			CTableRow row = m_TableRows[i];
			if (row != null && row.type == _type)
			{
				return row;
			}
		}
		return null;
	}

	
	public int GetRowValueByTypeOrNull(CRTypes.EResourceType _type)
	{
		for (int i = 0; i < m_TableRows.Count; ++i)
		{
			CTableRow row = m_TableRows[i];
			if (row != null && row.type == _type)
			{
				// Gives only the range minimum; returns 0 when no row matches.
				return row.amount;
			}
		}
		return 0;
	}
	
	public List<CResourceItemData> GenerateResourceItems()
	{
		return GenerateResourceItems(1.0f);
	}

	public List<CResourceItemData> GenerateResourceItems(float _efficiencyXpVc)
	{
		List<CResourceItemData> itemList = new List<CResourceItemData>(m_TableRows.Count);
		for (int i = 0; i < m_TableRows.Count; ++i)
		{
			CTableRow row = m_TableRows[i];
			// With chance 0.3 the row is skipped whenever Random.value is above 0.3, which happens
			// about 70% of the time.
			if (row.chance < UnityEngine.Random.value)
			{
				continue;
			}

			int amount = row.amountRange.GetRandomValue();
			// Zero amounts are dropped, so the result holds no empty items.
			if (amount == 0)
			{
				continue;
			}	
			
			if (_efficiencyXpVc != 1.0f) // apply efficiency
			{
				if ((int)row.resource.type == 0 
				|| 	row.resource.type == CRTypes.EResourceType.XP)
				{
					// Rounds up. For example, 7 with factor 1.5 gives CeilToInt(10.5) = 11.
					amount = Mathf.CeilToInt(amount*_efficiencyXpVc);
				}
			}
			
	
			CResourceItemData item = new CResourceItemData(row.resource, amount);
			itemList.Add(item);
		}
		return itemList;
	}
	
	
	public List<CResourceItemData> GenerateResourceItems(int _level)
	{
		return GenerateResourceItems(_level, 1.0f);
	}
	
	public List<CResourceItemData> GenerateResourceItems(int _level, float _efficiencyXpVc)
	{
		List<CResourceItemData> itemList = new List<CResourceItemData>(m_TableRows.Count);
		for (int i = 0; i < m_TableRows.Count; ++i)
		{
			CTableRow row = m_TableRows[i];
			if (row.chance < UnityEngine.Random.value)
			{
				continue;
			}

			int amount = 0;
			
			// Level 3 with {5,10,20} uses index 2 and yields 20. Level 4 or level 0 falls back to
			// the random range.
			if (_level > 0 && row.amountByLevel.Length > 0 && row.amountByLevel.Length >= _level)
			{
				amount = row.amountByLevel[_level-1];
			}
			else
			{
				amount = row.amountRange.GetRandomValue();
			}
			
			if (amount == 0)
			{
				continue;
			}	
			
			if (_efficiencyXpVc != 1.0f) // apply efficiency
			{
				if ((int)row.resource.type == 0 
				|| 	row.resource.type == CRTypes.EResourceType.XP)
				{
					amount = Mathf.CeilToInt(amount*_efficiencyXpVc);
				}
			}
			
			
			CResourceItemData item = new CResourceItemData(row.resource, amount);
			itemList.Add(item);
		}
		return itemList;
	}	
	
	
	public CResourceTable GenerateResourceTable(int _level)
	{
		return GenerateResourceTable(_level, 1.0f);
	}

	
	public CResourceTable GenerateResourceTable(int _level, float _efficiencyXpVc)
	{
		List<CResourceItemData> items = GenerateResourceItems(_level, _efficiencyXpVc);
		CResourceTable retVal = new CResourceTable();
		if(items.Count > 0) 
		{
			// FromResourceItems turns the items into fixed-amount rows with chance 1, so the
			// returned table yields the same amounts on every roll.
			retVal.FromResourceItems(items);
		}
		return retVal;
	}
	
	public void FromResourceItems(List<CResourceItemData> _ResourceList)
	{
		m_TableRows.Clear();
		
		// The rows are already cleared, so a null list leaves the table empty.
		if (_ResourceList == null)
		{
			return;
		}
		
		for (int i = 0; i < _ResourceList.Count; ++i)
		{
			CTableRow row = new CTableRow(_ResourceList[i].resource, _ResourceList[i].amount);
			m_TableRows.Add(row);		
		}
	}
	
	
	
	public CResourceTable Clone()
	{
		CResourceTable retVal = new CResourceTable();
		
		for (int i = 0; i < GetNumRows(); ++i)
		{
			retVal.AddRow(GetRow(i).Clone());
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Keeps only rows whose type is in _IncludeFilter. Because of the break, each row is cloned
	/// once even if the filter lists its type twice.
	/// </summary>
	public CResourceTable Clone(CRTypes.EResourceType[] _IncludeFilter)
	{
		CResourceTable retVal = new CResourceTable();
		
		for (int i = 0; i < GetNumRows(); ++i)
		{
			CTableRow row = GetRow(i);
			for(int j = 0; j < _IncludeFilter.Length; ++j)
			{
				if(row.type == _IncludeFilter[j])
				{
					retVal.AddRow(row.Clone());
					break;
				}
			}
		}
		
		return retVal;
	}
	
	
	public override string ToString()
	{
		StringBuilder builder = new StringBuilder("CResourceTable:\n");
		
		for (int i = 0, rows = GetNumRows(); i < rows; ++i)
		{
			CTableRow row = GetRow(i);
			builder.Append(row.ToString());
			builder.AppendLine();
		}
		return builder.ToString();
	}
		
	
	//////////////////////
	
		
	
	
	/**
	 *	Returns the ResourceType or ProductType in the Table 
	 *  or <code>ResourceControler.EResourceType.NONE</code>
	 *  note if multiple are in the table it will return the first one
	 */
	public CRTypes.EResourceType GetResourceOrProduct()
	{
		CRTypes.EResourceType retVal = CRTypes.EResourceType.NONE;
		for (int i = 0, rows = GetNumRows(); i < rows; ++i)
		{
			CTableRow row = GetRow(i);
			// Skips rows whose amount (the range minimum) is 0 or less; the first qualifying row
			// in table order wins.
			if (row != null && row.amount > 0 && CRTypes.IsResourceOrProduct(row.type))
			{
				retVal = row.type;
				return retVal;
			}
		}
		return CRTypes.EResourceType.NONE;
	}
	
	/** Returns the first <code>ResourceControler.EType</code> product that is >0 
	 *  <code>ResourceControler.EType.NONE</code> otherwise.
	 */
	public CRTypes.EResourceType GetProduct()
	{
		CRTypes.EResourceType retVal = CRTypes.EResourceType.NONE;
		for (int i = 0, rows = GetNumRows(); i < rows; ++i)
		{
			CTableRow row = GetRow(i);
			// Same scan as GetResourceOrProduct, limited to product types.
			if (row != null && row.amount > 0 && CRTypes.IsProduct(row.type))
			{
				retVal = row.type;
				return retVal;
			}
		}
		return CRTypes.EResourceType.NONE;
	}	


	/**
	 *  Lazy implementation for the sake of performance and ease of programming.
	 */
	public static CResourceTable operator + (CResourceTable _L, CResourceTable _R)
	{
		//iterate over all possible types
		CResourceTable retVal = new CResourceTable();
		// Covers every type index below TYP_EOL, but looks up only the first row of each type on
		// each side. Further rows of a type are not summed, and the right row's subtype is dropped
		// when both sides have that type.
		for (int i = 0; i < (int)(CRTypes.EResourceType.TYP_EOL); ++i)
		{
			CTableRow rowL = _L.GetRowByType((CRTypes.EResourceType)i);
			CTableRow rowR = _R.GetRowByType((CRTypes.EResourceType)i);
			if (rowL != null && rowR != null)
			{
				//clone left side
				rowL = rowL.Clone();
				// Adds the minimums and collapses the result to a fixed amount: a left row of 2..5
				// plus a right row of 3 gives 5..5.
				rowL.amount += rowR.amount; 
			}
			else if (rowL == null && rowR != null && rowR.amount != 0)
			{
				//clone right side
				rowL = rowR.Clone();
			}
			else if (rowL != null && rowL.amount != 0 && rowR == null)
			{
				rowL = rowL.Clone();
			}
			else
			{
				// A row found on only one side is dropped when its amount is 0. A type found on
				// both sides is kept even if the sum is 0.
				rowL = null;
			}
			
			//default add left side if is not null
			if (rowL != null) 
			{
				retVal.AddRow(rowL);
			}
		}
		return retVal;
	}
	
	
    /// <summary>
    /// Clears the rows in place. Tables made earlier by Clone keep their own copies.
    /// </summary>
    internal void Reset()
    {
        this.m_TableRows.Clear();
    }
}
