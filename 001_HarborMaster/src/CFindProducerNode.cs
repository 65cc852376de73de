/*
 * A visual-script node that scans the entity list for the first producer passing the configured
 * filters. Update calls FindProducer. When nothing matches and WaitUntilProducerFound is set, the
 * node asks its container for another update instead of firing. Otherwise it writes the producer
 * and the found flag to its outputs and fires OnFound. Serialize and DeSerialize store the filter
 * fields as XML attributes.
 */
using UnityEngine;
using System.Collections.Generic;
using Dralavia.VSL;
using Dralavia.Xml;

[VSLNode("Find Producer Node", "Production/", CreateOutputExecutionNode = false)]
public class CFindProducerNode : CVSLNode {
	public bool WaitUntilProducerFound = true;
	
	public int FilterOwnerId = -1;
	public CRProducerBase.EState FilterProducerState = CRProducerBase.EState.NONE;
	public string FilterProducerTypeName = string.Empty;
	public int CharacterWishFilter = -1; // only character producer
	
    [NodeOutputContactField("Producer")]
    private CProducerContact m_ProducerContact;
	
    [NodeOutputContactField("OnFound")]
    private CExecContact m_OnFoundContact;
	
	[NodeOutputContactField("Found")]
    private CBoolContact m_OutputFound;
	
	[NodeInputContactField("Owner UID")]
    private CIntContact m_InputUIDContact;

	public override void OnCreation() {
		base.OnCreation();
		
		if (m_InputUIDContact != null) {
			// A default of -1 means an unconnected Owner UID input accepts any entity.
			m_InputUIDContact.DefaultValue = -1;
		}
	}

	public override void Update() {
		base.Update();
		
		CRProducerBase foundProducer = FindProducer();
		
		// Returning here leaves the outputs untouched and OnFound unfired until a later update
		// finds a match.
		if (foundProducer == null && WaitUntilProducerFound) {
			ParentContainer.NotifyNodeNeedsUpdate(this);
			return;
		}
		
		if (m_OutputFound != null) {
			m_OutputFound.Value = (foundProducer != null);
		}
		// With waiting off, a miss still fires OnFound, with a null producer and Found set to
		// false.
		m_ProducerContact.Value = foundProducer;
		m_OnFoundContact.Execute();
	}
	
	private CRProducerBase FindProducer() {
		
		System.Type filterType = null;
		
		// System.Type.GetType returns null for a name it cannot resolve, and a null filterType
		// skips the type filter entirely.
		if (!string.IsNullOrEmpty(FilterProducerTypeName)) {
			filterType = System.Type.GetType(FilterProducerTypeName);
		}
		
		var entities = CEntityManager.Instance.GetEntityList();
		
		foreach (var entity in entities) {
			// Each filter treats -1 or NONE as no filter. The first producer to pass every check
			// is returned, in entity-list order.
			if (m_InputUIDContact != null && m_InputUIDContact.Value != -1 && entity.uid != m_InputUIDContact.Value) {
				continue;
			}
			
			if (FilterOwnerId != -1 && entity.EntityId != FilterOwnerId) {
				continue;
			}
			
			if (entity.Producers == null) {
				continue;
			}
			
			foreach (var producer in entity.Producers) {
				if (FilterProducerState != CRProducerBase.EState.NONE && producer.State != FilterProducerState) {
					continue;
				}
				
				if (filterType != null) {
					var producerType = producer.GetType();
	
					if (!producerType.Equals(filterType) && !producerType.IsSubclassOf(filterType)) {
						continue;
					}
	
					// special case for CharacterProduer
					if (producerType.Equals(typeof(CCharacterWishProducer))) {
						if (CharacterWishFilter != -1 && CharacterWishFilter != (producer.Owner as CEntityCharacter).WishId) {
							continue;
						}
					}
				}
				
				return producer;
			}
		}
		
		return null;
	}

	public override void Serialize(Dralavia.Xml.XmlNode myNode, System.Collections.Generic.Dictionary<CNodeContact, Dralavia.Xml.XmlElement> serializedContacts, bool useReflection) {
		base.Serialize(myNode, serializedContacts, useReflection);
		
		XmlHelper.AddAttribute(myNode, "ownerId", FilterOwnerId.ToString());
		XmlHelper.AddAttribute(myNode, "producerType", FilterProducerTypeName);
		XmlHelper.AddAttribute(myNode, "producerState", FilterProducerState.ToString());
		XmlHelper.AddAttribute(myNode, "wishId", CharacterWishFilter.ToString());
		XmlHelper.AddAttribute(myNode, "wait", WaitUntilProducerFound.ToString());
	}

	public override void DeSerialize(Dralavia.Xml.XmlNode myNode) {
		base.DeSerialize(myNode);
		
		XmlHelper.ParseInt(myNode, "ownerId", out FilterOwnerId);
		XmlHelper.ParseString(myNode, "producerType", out FilterProducerTypeName);
		XmlHelper.ParseEnum<CRProducerBase.EState>(myNode, "producerState", out FilterProducerState);
		// Data without the wishId or wait attribute falls back to -1 (no wish filter) and true
		// (wait for a match).
		if (XmlHelper.ParseInt(myNode, "wishId", out CharacterWishFilter) == false) {
			CharacterWishFilter = -1;
		}
		if (XmlHelper.ParseBool(myNode, "wait", out WaitUntilProducerFound) == false) {
			WaitUntilProducerFound = true;
		}
	}
}
