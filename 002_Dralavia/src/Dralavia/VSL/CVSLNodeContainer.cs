using System.Collections.Generic;
using System.Reflection;
using Dralavia.Xml;
using UnityEngine;

namespace Dralavia.VSL
{
	/// <summary>
	/// The node graph of a VSL script. ParseXML builds it from a document whose root holds "node"
	/// elements and then "link" elements (the forms CNodeContainer.SerializeNode and SerializeLink
	/// write). A node that needs an update is queued by NotifyNodeNeedsUpdate; Update then runs
	/// the queued nodes and every node that reads a value from them, each after the nodes it reads
	/// from. The first Update also runs every node that no link feeds (the graph's sources), and a
	/// variable that changes (SetDirty) queues the nodes that use variables. Exec contacts are not
	/// followed here: they run their nodes when executed. Fields of a node marked as contacts
	/// (NodeInputContactField, NodeOutputContactField) get the node's contacts of that name.
	/// Dirty tells that the graph's state changed since it was last saved.
	/// </summary>
	public class CVSLNodeContainer : CNodeContainer
	{
		private List<CVSLNode> m_NodesToUpdate = new List<CVSLNode>();
		private bool m_Started;

		public bool Dirty { get; protected set; }

		public CVslBehaviour VslBehaviour { get; set; }

		public XmlDocument XmlDocument { get; private set; }

		/// <summary>
		/// A variable of the graph changed: queues the nodes that get, set or count the variables, so
		/// their outputs follow them.
		/// </summary>
		public void SetDirty()
		{
			Dirty = true;
			foreach (CNode node in m_Nodes)
			{
				if (node is CVariableModifierBaseNode)
				{
					NotifyNodeNeedsUpdate((CVSLNode)node);
				}
			}
		}

		public void NotifyNodeNeedsUpdate(CVSLNode _Node)
		{
			if (!m_NodesToUpdate.Contains(_Node))
			{
				m_NodesToUpdate.Add(_Node);
			}
		}

		public void ParseXML(string _Path)
		{
			ParseXML(XmlHelper.LoadXml(_Path));
		}

		public void ParseXML(TextAsset _Asset)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(_Asset.text);
			ParseXML(doc);
		}

		private void ParseXML(XmlDocument _Document)
		{
			XmlDocument = _Document;
			foreach (XmlNode child in _Document.DocumentElement.ChildNodes)
			{
				if (child.Name == "node")
				{
					CNode node = CreateNodeFromXML(child);
					if (node != null)
					{
						AddNode(node);
					}
				}
			}
			foreach (XmlNode child in _Document.DocumentElement.ChildNodes)
			{
				if (child.Name == "link")
				{
					CNodeLink link = CreateNodeLinkFromXML(child);
					if (link == null || !AddLink(link))
					{
						CDralaviaDebug.LogError("VSL: link could not be created: " + child.ToXmlString());
					}
				}
			}
		}

		public override void AddNode(CNode _Node)
		{
			base.AddNode(_Node);
			CVSLNode vslNode = _Node as CVSLNode;
			if (vslNode != null)
			{
				vslNode.ParentContainer = this;
			}
			for (System.Type type = _Node.GetType(); type != null; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					foreach (NodeContactAttribute attribute in field.GetCustomAttributes(typeof(NodeContactAttribute), false))
					{
						CNodeContact contact = attribute.NodeType == CNodeContact.ContactTypeEnum.Input ? _Node.GetInput(attribute.ContactName) : _Node.GetOutput(attribute.ContactName);
						if (field.FieldType.IsInstanceOfType(contact))
						{
							field.SetValue(_Node, contact);
						}
					}
				}
			}
		}

		public void OnVSLStarted(bool _isNew)
		{
			foreach (CNode node in m_Nodes)
			{
				CVSLNode vslNode = node as CVSLNode;
				if (vslNode != null)
				{
					vslNode.OnVSLStarted(_isNew);
				}
			}
		}

		/// <summary>
		/// Nodes queued while this runs are updated by the next call.
		/// </summary>
		public void Update()
		{
			if (!m_Started)
			{
				m_Started = true;
				foreach (CNode node in m_Nodes)
				{
					CVSLNode vslNode = node as CVSLNode;
					if (vslNode != null && node.InputContacts.TrueForAll(_Input => _Input.Connections.Count == 0))
					{
						NotifyNodeNeedsUpdate(vslNode);
					}
				}
			}
			if (m_NodesToUpdate.Count == 0)
			{
				return;
			}
			List<CVSLNode> order = new List<CVSLNode>();
			HashSet<CVSLNode> visited = new HashSet<CVSLNode>();
			foreach (CVSLNode node in m_NodesToUpdate)
			{
				AddWithReaders(node, visited, order);
			}
			m_NodesToUpdate.Clear();
			// Post-order puts readers first; reversed, each node follows the nodes it reads from.
			order.Reverse();
			foreach (CVSLNode node in order)
			{
				node.OnUpdate();
			}
		}

		private void AddWithReaders(CVSLNode _Node, HashSet<CVSLNode> _Visited, List<CVSLNode> _Order)
		{
			if (!_Visited.Add(_Node))
			{
				return;
			}
			foreach (CNodeContact output in _Node.OutputContacts)
			{
				if (output is CExecContact)
				{
					continue;
				}
				foreach (CNodeLink link in output.Connections)
				{
					CVSLNode reader = link.EndNode as CVSLNode;
					if (reader != null)
					{
						AddWithReaders(reader, _Visited, _Order);
					}
				}
			}
			_Order.Add(_Node);
		}
	}
}
