/*
 * A graph node that reads the resource table on its input contact and outputs, as an integer, the
 * amount in that table's row for the configured resource type. The type to query is saved to and
 * restored from an XML attribute on the node.
 */
using System.Collections.Generic;
using Dralavia.VSL;
using Dralavia.Xml;
using EnumExtensions;
using static CRTypes;
using RailWorld.VSL;

[VSLNode("Query Resource Table", "Value Provider/")]
[NodeOutputContact("Amount", typeof(CIntContact))]
[NodeInputContact("ResourceTable", typeof(CResourceContact))]
public class CQueryResourceTableNode : CVSLNode
{
	CResourceContact inputResourceTable;
	CIntContact outputValue;

	public EResourceType typeToQuery = EResourceType.NONE;

	public override void Initialize(int id, string name)
	{
		base.Initialize(id, name);
		inputResourceTable = this.GetInput("ResourceTable") as CResourceContact;
		outputValue = this.GetOutput("Amount") as CIntContact;
	}
	
	public override void Update()
	{
		base.Update();
		
		CResourceTable table = inputResourceTable.Value;
		
		// With no table connected the output is left untouched and keeps its previous value, while
		// a table that has no row for the type outputs 0.
		if (table != null)
		{
			CResourceTable.CTableRow row = table.GetRowByType(typeToQuery);
			if (row != null)
			{
				outputValue.Value = row.amount;
			}
			else
			{
				outputValue.Value = 0;
			}
		}
	}
	
	public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
	{
		base.Serialize(myNode, serializedContacts, useReflection);
		XmlHelper.AddAttribute(myNode, "typeToQuery", this.typeToQuery.ToString());
	}
	
	public override void DeSerialize(XmlNode myNode)
	{
		base.DeSerialize(myNode);
		string tmpTypeToQuery;
		// If the attribute is missing, typeToQuery keeps its current value, which is NONE for a
		// freshly created node.
		if (XmlHelper.ParseString(myNode, "typeToQuery", out tmpTypeToQuery))
		{
			typeToQuery = tmpTypeToQuery.ToEnum<EResourceType>();
		}
	}
}
