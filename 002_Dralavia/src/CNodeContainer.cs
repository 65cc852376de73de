/*
 * Keeps a graph of nodes and the links between their contacts, and converts both to and from XML.
 * Loading a node tries a registered factory name first and falls back to the assembly-qualified
 * "type" attribute, then attaches its input and output contacts the same way. Saving writes either
 * a "type" or a "factoryType" attribute, depending on UseReflection. AddLink and RemoveLink keep
 * each link listed both here and in the Connections of its two contacts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Dralavia.Xml;


public class CNodeContainer
{
	protected List<CNode> m_Nodes = new List<CNode>();
	/// <summary>
	/// Every link in m_Links is also in the Connections of its start and end contacts; only AddLink
	/// and RemoveLink keep the two in step.
	/// </summary>
	protected List<CNodeLink> m_Links = new List<CNodeLink>();

	public CNodeContainer()
	{
	}

	#region Members

	public ReadOnlyCollection<CNode> Nodes
	{
		// Read-only wrapper over the live list, so later additions and removals show through it.
		get{ return m_Nodes.AsReadOnly(); }
	}

	public ReadOnlyCollection<CNodeLink> Links
	{
		get { return m_Links.AsReadOnly(); }
	}

	public virtual bool UseReflection
	{
		// Derived containers override this to save by factory name instead of type name; it also
		// decides whether CreateNodeLinkFromXML consults the factory at all.
		get{ return true; }
	}
	#endregion

	public CNode CreateNodeFromXML(XmlNode xmlNode)
	{
		CNode node = null;

		// node type
		string factoryType = null;

		// An unregistered name makes the factory pass a null type to Activator.CreateInstance,
		// which throws; the catch turns that into a logged error and leaves node null for the
		// reflection fallback below.
		if (XmlHelper.ParseString(xmlNode, "factoryType", out factoryType, true) )
		{
			try
			{
				node = CNodeFactory.CreateNode<CNode>(factoryType);
			}
			catch(Exception)
			{
				CDralaviaDebug.LogError("Node specified a factoryType '" + factoryType + "', which is not registered with the factory! Falling back to reflection generation!");
			}
		}

		if( node == null )
		{
			string sTypeName;
			// Without a factory-made node, a missing "type" attribute ends loading with null and
			// no log.
			if (!XmlHelper.ParseString(xmlNode, "type", out sTypeName))
				return null;

			Type type = Type.GetType(sTypeName);
			if (type == null)
			{
				CDralaviaDebug.LogError("Error parsing node: " + sTypeName + " is not a valid Type");
				return null;
			}

			// "as" yields null when the type does not derive from CNode, which the check below
			// reports.
			node = Activator.CreateInstance(type) as CNode;
		}

		if (node == null)
		{
			CDralaviaDebug.LogError("Could not create instance");
			return null;
		}	
	
		// node
		node.DeSerialize(xmlNode);

		// contacts
		foreach(XmlNode childNode in xmlNode.ChildNodes)
		{

			if (childNode.Name == "input")
			{
				CNodeContact input = null;

				if( XmlHelper.ParseString(childNode, "factoryType", out factoryType, true) )
				{ 
					try
					{
						input = CNodeFactory.CreateContact<CNodeContact>(factoryType);
					}
					catch(Exception  ex)
					{
						CDralaviaDebug.LogError("input contact specified a factoryType '" + factoryType + "', which is not registered with the factory! Falling back to reflection generation!\nException:" + ex.ToString());
					}
				}
				if( input == null )
				{
					input = CreateFromString<CNodeContact>(childNode, "type");
				}

				if (input != null)
				{
					// Initialize sets the owning node and direction before DeSerialize, so the
					// contact already knows its parent while reading its data.
					input.Initialize(node, CNodeContact.ContactTypeEnum.Input);
					input.DeSerialize(childNode);
					node.AddInput(input);
				}
			}
			else if (childNode.Name == "output")
			{
				CNodeContact output = null;

				if( XmlHelper.ParseString(childNode, "factoryType", out factoryType, true ))
				{
					try
					{
						output = CNodeFactory.CreateContact<CNodeContact>(factoryType);
					}
					catch(Exception  ex)
					{
						CDralaviaDebug.LogError("output contact specified a factoryType '" + factoryType + "', which is not registered with the factory! Falling back to reflection generation!\nException:" + ex.ToString());
					}
				}
				if( output == null )
				{
					output =CreateFromString<CNodeContact>(childNode, "type");
				}

				if (output != null)
				{
					output.Initialize(node, CNodeContact.ContactTypeEnum.Output);
					output.DeSerialize(childNode);
					node.AddOutput(output);
				}
			}
		}
		// Runs after all contacts are attached, passing back the ID and Name that DeSerialize
		// filled in.
		node.Initialize(node.ID, node.Name);
		return node;
	}

	/// <summary>
	/// Returns the new "node" element, attached to parent only when parent is non-null; the
	/// serializedContacts map is passed straight through to node.Serialize.
	/// </summary>
	public XmlElement SerializeNode(XmlElement parent, CNode node, Dictionary<CNodeContact, XmlElement> serializedContacts)
	{
		XmlElement myElement = new XmlElement(parent);
		myElement.Name = "node";

		node.Serialize(myElement, serializedContacts, UseReflection);
		
		if( UseReflection )
		{
			XmlAttribute typeOfNode = new XmlAttribute(myElement);
			typeOfNode.Name = "type";
			typeOfNode.InnerText = node.GetType().AssemblyQualifiedName;
			myElement.AddAttribute(typeOfNode);
		}
		else
		{
			// Inherit is false here, so only a NodeFactoryAttribute declared on the node's own
			// class is found; otherwise the element gets no type information and only an error is
			// logged.
			object[] attrs = node.GetType().GetCustomAttributes(typeof(NodeFactoryAttribute), false);
			if( attrs != null && attrs.Length > 0 )
			{
				NodeFactoryAttribute factoryAttr = attrs[0] as NodeFactoryAttribute;
				XmlHelper.AddAttribute(myElement, "factoryType", factoryAttr.FactoryName);
			}
			else
			{
				CDralaviaDebug.LogError("A node of type " + node.GetType().Name + " was serialized without reflection but did not provide a factoryType!");
			}
		}

		if (parent != null)
			parent.AddChild(myElement);

		return myElement;
	}

	/// <summary>
	/// Writes the four endpoint attributes that CreateNodeLinkFromXML reads back, plus "type" or
	/// "factoryType".
	/// </summary>
	public XmlElement SerializeLink(XmlElement parent, CNodeLink link)
	{
		XmlElement myElement = new XmlElement(parent);
		myElement.Name = "link";

		link.Serialize(myElement);

		if( UseReflection )
		{
			XmlAttribute typeOfNode = new XmlAttribute(myElement);
			typeOfNode.Name = "type";
			typeOfNode.InnerText = link.GetType().AssemblyQualifiedName;
			myElement.AddAttribute(typeOfNode);
		}
		else
		{
			object[] attrs = link.GetType().GetCustomAttributes(typeof(LinkFactoryAttribute), false);
			if( attrs != null && attrs.Length > 0 )
			{
				LinkFactoryAttribute factoryAttr = attrs[0] as LinkFactoryAttribute;
				XmlHelper.AddAttribute(myElement, "factoryType", factoryAttr.FactoryName);
			}
			else
			{
				CDralaviaDebug.LogError("Link of type '" + link.GetType().Name + "' was serialized without reflection but did not provide a factory Info!");
			}
		}

		parent.AddChild(myElement);

		return myElement;
	}

	/// <summary>
	/// Reflection fallback for contacts and links: returns null if the attribute is absent, the
	/// name does not resolve, or the created object is not a T. Type.GetType needs an
	/// assembly-qualified name for types outside the calling and core assemblies, which is why the
	/// serializers write AssemblyQualifiedName.
	/// </summary>
	public T CreateFromString<T>(XmlNode xmlNode, string attributeName) where T : class
	{
		string sTypeName;
		if (!XmlHelper.ParseString(xmlNode, attributeName, out sTypeName))
			return null;

		Type type = Type.GetType(sTypeName);
		if (type == null)
		{
			CDralaviaDebug.LogError("Error parsing node: " + sTypeName + " is not a valid Type");
			return null;
		}

		T component = Activator.CreateInstance(type) as T;
		return component;
	}

	public T CreateLinkFromFactoryName<T>(string factoryName) where T : CNodeLink
	{
		return CNodeFactory.CreateLink<T>(factoryName);
	}

	public CNodeLink CreateNodeLinkFromXML(XmlNode xmlNode)
	{
		CNodeLink nodeLink = null;
		
		string factoryType;
		// With UseReflection true the factory is never consulted; otherwise a failed factory
		// lookup is logged and reflection is tried anyway.
		if( UseReflection == false )
		{
			if ( XmlHelper.ParseString(xmlNode, "factoryType", out factoryType) )
			{
				nodeLink = CreateLinkFromFactoryName<CNodeLink>(factoryType);
			}

			if (nodeLink == null)
			{
				CDralaviaDebug.LogError("Failed to create link from factoryType!");
			}
		}

		// create from reflection
		if (nodeLink == null)
		{
			nodeLink = CreateFromString<CNodeLink>(xmlNode, "type");
		}

		if (nodeLink == null)
			return null;

		int fromNodeID;
		if (!XmlHelper.ParseInt(xmlNode, "fromNodeID", out fromNodeID))
			return null;

		int toNodeID;
		if (!XmlHelper.ParseInt(xmlNode, "toNodeID", out toNodeID))
			return null;

		string outputName;
		if (!XmlHelper.ParseString(xmlNode, "outputName", out outputName))
			return null;

		string inputName;
		if (!XmlHelper.ParseString(xmlNode, "inputName", out inputName))
			return null;

		// Endpoints are resolved by ID in m_Nodes, so the referenced nodes must already have been
		// added before the link is read.
		CNode fromNode = GetNode(fromNodeID);
		CNode toNode = GetNode(toNodeID);

		CNodeContact output = fromNode.GetOutput(outputName);
		CNodeContact input = toNode.GetInput(inputName);

		// The link is only pointed at its contacts; it joins m_Links and the contacts' Connections
		// only when the caller passes it to AddLink.
		nodeLink.Initialize(output, input);
		return nodeLink;
	}

	public bool AddLink(CNodeLink link)
	{
		// Contains compares by Equals, so the same link instance cannot be added twice;
		// IsValidLink gives both contacts a veto before anything is changed.
		if (!m_Links.Contains(link) && IsValidLink(link))
		{
			link.StartContact.Connections.Add(link);
			link.EndContact.Connections.Add(link);
			m_Links.Add(link);
			return true;
		}
		return false;
	}

	public virtual void AddNode(CNode node)
	{
		m_Nodes.Add(node);
	}

	public virtual bool RemoveNode(CNode node)
	{
		// Matching links are collected first because RemoveLink edits m_Links, and changing a List
		// during foreach throws InvalidOperationException.
		List<CNodeLink> toRemove = new List<CNodeLink>();
		
		foreach(CNodeLink link in m_Links)
		{
			if (link.StartNode == node || link.EndNode == node)
			{
				toRemove.Add(link);
			}
		}

        foreach (CNodeLink link in toRemove)
        {
            RemoveLink(link);
        }

		return m_Nodes.Remove(node);
	}

	public virtual bool RemoveLink(CNodeLink link)
	{
		// Detaches from both contacts even when the link was not in m_Links; the return value only
		// reports the m_Links removal.
		link.StartContact.Connections.Remove(link);
		link.EndContact.Connections.Remove(link);
		return m_Links.Remove(link);
	}

	public CNode GetNode(string name)
	{
		foreach (CNode node in m_Nodes)
		{
			// Returns the first match in insertion order; duplicate names are not prevented here.
			if (node.Name == name)
				return node;
		}

		return null;
	}
	public T GetNode<T>() where T : CNode
	{
		foreach( CNode node in m_Nodes )
		{
			// Matches T and any subclass of it, so GetNode<CNode>() returns the first node of all.
			if( node as T != null )
				return node as T;
		}
		return null;
	}
	public List<T> GetNodes<T>() where T : CNode
	{
		List<T> myList = new List<T>();
		foreach( CNode node in m_Nodes )
		{
			if( node as T != null )
				myList.Add(node as T);
		}
		return myList;
	}
	public CNode GetNode(int name)
	{
		foreach (CNode node in m_Nodes)
		{
			// Compares against ID, not Name.
			if (node.ID == name)
				return node;
		}

		return null;
	}

	public CNodeLink GetLink(int startID, string outputContactName, int endID, string inputContactName)
	{
		foreach (CNodeLink link in m_Links)
		{
			if (link.StartNode.ID == startID && link.StartContact.Name == outputContactName &&
				 link.EndNode.ID == endID && link.EndContact.Name == inputContactName)
			{
				return link;
			}
		}

		return null;
	}

	public int GetNextFreeID()
	{
		// Returns one more than the highest ID: IDs 3 and 7 give 8, an empty container or one with
		// only negative IDs gives 1, and gaps such as 4 to 6 are not reused.
		int max = 0;
		
		foreach (CNode node in m_Nodes)
		{
			if (node.ID > max)
				max = node.ID;
		}

		max++;

		return max;
	}

	private bool IsFree(int id)
	{
		foreach (CNode node in m_Nodes)
		{
			if (node.ID == id)
				return false;
		}

		return true;
	}

	// virtual for derived custom-classes
	public virtual bool IsValidLink(CNodeLink link)
	{
		// Both contacts must accept; each receives the whole link, so it can inspect the other
		// end.
		return link.StartContact.IsValidLink(link) && link.EndContact.IsValidLink(link);
	}
}
