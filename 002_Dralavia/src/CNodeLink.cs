/*
 * A directed link from an output contact to an input contact, registered with the factory under
 * "NodeLink". Its nodes are not stored but read through each contact's Parent, and Serialize
 * writes the node IDs and contact names that CNodeContainer.CreateNodeLinkFromXML uses to rebuild
 * it.
 */
using Dralavia.Xml;

[LinkFactoryAttribute( "NodeLink" )]
public class CNodeLink {

	public CNodeLink()
	{
	}


	#region Members

	public CNode StartNode
	{
		get { return StartContact.Parent; }
	}

	public CNode EndNode
	{
		get { return EndContact.Parent; }
	}


	public CNodeContact EndContact 
	{ 
		get; 
		set; 
		
	} 

	public CNodeContact StartContact 
	{ 
		get; 
		set; 
	}
	
	#endregion
	
	/// <summary>
	/// Only stores the two contacts; their Connections and the container's list are updated by
	/// CNodeContainer.AddLink.
	/// </summary>
	public void Initialize(CNodeContact startContact, CNodeContact endContact)
	{
		this.StartContact = startContact;
		this.EndContact = endContact;
	}

	public virtual void Serialize(XmlElement myElement)
	{
		XmlAttribute fromNodeID = new XmlAttribute(myElement);
		fromNodeID.Name = "fromNodeID";
		fromNodeID.InnerText = this.StartNode.ID.ToString();
		myElement.AddAttribute(fromNodeID);

		XmlAttribute toNodeID = new XmlAttribute(myElement);
		toNodeID.Name = "toNodeID";
		toNodeID.InnerText = this.EndNode.ID.ToString();
		myElement.AddAttribute(toNodeID);

		XmlAttribute outputName = new XmlAttribute(myElement);
		outputName.Name = "outputName";
		outputName.InnerText = this.StartContact.Name;
		myElement.AddAttribute(outputName);

		XmlAttribute inputName = new XmlAttribute(myElement);
		inputName.Name = "inputName";
		inputName.InnerText = this.EndContact.Name.ToString();
		myElement.AddAttribute(inputName);

	}
}
