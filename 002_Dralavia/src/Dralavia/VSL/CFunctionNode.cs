/*
 * Runs a graph loaded by name as a single node. UpdateFunctionNode parses the named asset into a
 * container, finds its function input and output nodes, and reshapes this node's contacts to match
 * them, pairing each outer contact with its inner one. Update then copies outer inputs inward,
 * updates the inner container and copies inner outputs back out. Subclasses decide where the
 * container and the asset come from.
 */
using Dralavia.Xml;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dralavia.VSL
{
	public abstract class CFunctionNode : CVSLNode
	{
		private CVSLNodeContainer m_Container;
		public CVSLNodeContainer Container
		{
			get
			{
				return m_Container;
			}
		}
		
		private CFunctionInputNode m_FunctionInput;
		private CFunctionOutputNode m_FunctionOutput;
		private string m_FunctionName;
		public string FunctionName
		{
			get
			{
				return m_FunctionName;
			}
			set
			{
				m_FunctionName = value;
			}
		}

		public abstract CVSLNodeContainer GetNodeContainer();
		public abstract TextAsset GetFunctionAssetByName(string name);
		
		/// <summary>
		/// Pairs of this node's contact (Key) and the matching contact inside the function (Value);
		/// rebuilt on every UpdateFunctionNode and read by Update.
		/// </summary>
		private List<KeyValuePair<CTypedNodeContact, CTypedNodeContact>> LinkedInputContacts = new List<KeyValuePair<CTypedNodeContact, CTypedNodeContact>>();
		private List<KeyValuePair<CTypedNodeContact, CTypedNodeContact>> LinkedOutputContacts = new List<KeyValuePair<CTypedNodeContact, CTypedNodeContact>>();

		protected CFunctionNode ()
		{

		}
		
		public override void OnNodeRefreshed()
		{
			base.OnNodeRefreshed();
			UpdateFunctionNode();
		}
		
		/// <summary>
		/// Runs on Initialize and OnNodeRefreshed and uses FunctionName, which DeSerialize loads
		/// from the "functionName" attribute. If no asset has that name it logs a warning and
		/// returns with both pair lists empty.
		/// </summary>
		public void UpdateFunctionNode()
		{
			LinkedInputContacts.Clear();
			LinkedOutputContacts.Clear();
			m_Container = GetNodeContainer();
			TextAsset functionAsset = GetFunctionAssetByName(m_FunctionName);
			if(functionAsset == null)
			{
				CDralaviaDebug.LogWarning(String.Format("No function '{0}' found", m_FunctionName));
				return;
			}
			m_Container.ParseXML(functionAsset);
			//Find function in and out nodes
			m_FunctionInput = m_Container.GetNode<CFunctionInputNode>(); 
			m_FunctionOutput = m_Container.GetNode<CFunctionOutputNode>();
			

			//Remove mismatching node's input contacts
			List<CNodeContact> escapeCollection = new List<CNodeContact>();
			foreach(CNodeContact contact in InputContacts)
			{
				if(m_FunctionInput.GetOutput(contact.Name) == null)
				{
					escapeCollection.Add(contact);
				}
			}
			foreach(CNodeContact contact in escapeCollection)
			{
				RemoveContact(contact);
			}
			escapeCollection.Clear();
			//Remove mismatching node's output contacts
			foreach(CNodeContact contact in OutputContacts)
			{
				if(m_FunctionOutput.GetInput(contact.Name) == null)
				{
					escapeCollection.Add(contact);
				}
			}
			foreach(CNodeContact contact in escapeCollection)
			{
				RemoveContact(contact);
			}
			escapeCollection.Clear();
			
			//Update node's Input contacts
			foreach(CNodeContact inputContact in m_FunctionInput.OutputContacts)
			{
				CTypedNodeContact typedContact = inputContact as CTypedNodeContact;
				CTypedNodeContact contact = GetInput(inputContact.Name) as CTypedNodeContact;
				if(contact == null)
				{
					// A missing contact is created as a new instance of the inner contact's own
					// type, so the outer side carries the same value type.
					contact = (CTypedNodeContact)Activator.CreateInstance(typedContact.GetType());
					contact.Name = typedContact.Name;
					contact.Initialize(this, CNodeContact.ContactTypeEnum.Input);
					AddContact(contact);
				}
				LinkedInputContacts.Add(new KeyValuePair<CTypedNodeContact, CTypedNodeContact>(contact, typedContact));
			}
			
			//Update node's Output contacts
			foreach(CNodeContact outputContact in m_FunctionOutput.InputContacts)
			{
				CTypedNodeContact typedContact = outputContact as CTypedNodeContact;
				CTypedNodeContact contact = GetOutput(outputContact.Name) as CTypedNodeContact;
				if(contact == null)
				{
					contact = (CTypedNodeContact)Activator.CreateInstance(typedContact.GetType());
					contact.Name = typedContact.Name;
					contact.Initialize(this, CNodeContact.ContactTypeEnum.Output);
					AddContact(contact);
				}
				LinkedOutputContacts.Add(new KeyValuePair<CTypedNodeContact, CTypedNodeContact>(contact, typedContact));
			}
		}
		
		public override void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);
			XmlHelper.ParseString(myNode, "functionName", out m_FunctionName);
		}
		
		public override void Initialize (int id, string name)
		{
			base.Initialize (id, name);
			UpdateFunctionNode();
		}
		
		public override void Update ()
		{	
			base.Update ();

			foreach(KeyValuePair<CTypedNodeContact, CTypedNodeContact> entry in LinkedInputContacts)
			{
				// Example: an outer input "Speed" holding 4 sets the function input node's "Speed"
				// output to 4 before the inner graph runs.
				entry.Value.SetValueAsObject(entry.Key.GetValueAsObject());
			}		
			//Update container, all nodes parented to the container will update
			m_Container.NotifyNodeNeedsUpdate(m_FunctionInput);

			// The function input node is flagged just before this so the container update
			// processes it with the values just copied in.
			m_Container.Update();
			
			foreach(KeyValuePair<CTypedNodeContact, CTypedNodeContact> entry in LinkedOutputContacts)
			{
				// Copy back only after the container has run, so outer outputs carry this update's
				// results.
				entry.Key.SetValueAsObject(entry.Value.GetValueAsObject());
			}
		}
		
		public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
			XmlHelper.AddAttribute(myNode, "functionName", m_FunctionName);
		}
	}
}
