/*
 * A visual-scripting node that, on each Update, pushes configured values onto the producer wired
 * to its input: optionally a forced state, optionally a remaining time. Its four settings
 * round-trip through XML attributes in Serialize and DeSerialize, under the same attribute names.
 */
using Dralavia;
using Dralavia.Xml;
using Dralavia.VSL;
using System.Collections.Generic;

[VSLNode("Manipulate Producer Node", "Production/")]
public class CManipulateProducerNode : CVSLNode {

	[NodeInputContactField("Producer")]
	private CProducerContact m_ProducerContact;

	public CRProducerBase.EState ProducerState = CRProducerBase.EState.FINISHED;
	public bool DoManipulateState = false;

	public bool DoManipulateTimeRemain = false;
	public int TimeRemain = 0;

	public override void Update() {
		base.Update();

		CRProducerBase producer = m_ProducerContact.Value;
		// With no producer connected the node does nothing; while the flags stay set, the state
		// and time are re-applied on every Update, not just once.
		if(producer != null) {
			if(DoManipulateState) {
				switch(ProducerState) {
				case CRProducerBase.EState.INACTIVE:
					producer.SetInactive();
					break;
				case CRProducerBase.EState.READY:
					producer.SetReadyForProduction();
					break;
				case CRProducerBase.EState.RUNNING:
					// RUNNING is reached by restarting the producer, not by a plain state setter.
					producer.Restart();
					break;
				case CRProducerBase.EState.FINISHED:
					producer.SetDone();
					break;
				case CRProducerBase.EState.CLAIMED:
					producer.SetClaimed();
					break;
				}
			}

			if(DoManipulateTimeRemain) {
				producer.SetTimeRemain(new STimeSpan(TimeRemain));
			}
		}
	}

	public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection) {
		base.Serialize(myNode, serializedContacts, useReflection);
		XmlHelper.AddAttribute(myNode, "manipulateState", DoManipulateState.ToString());
		XmlHelper.AddAttribute(myNode, "manipulateTimeRemain", DoManipulateTimeRemain.ToString());
		XmlHelper.AddAttribute(myNode, "timeRemain", TimeRemain.ToString());
		// The enum is stored by its member name, so renaming a member changes the stored text.
		XmlHelper.AddAttribute(myNode, "producerState", ProducerState.ToString());
	}

	public override void DeSerialize(XmlNode myNode) {

		base.DeSerialize(myNode);
		XmlHelper.ParseBool(myNode, "manipulateState", out DoManipulateState);
		XmlHelper.ParseBool(myNode, "manipulateTimeRemain", out DoManipulateTimeRemain);
		XmlHelper.ParseInt(myNode, "timeRemain", out TimeRemain);
		XmlHelper.ParseEnum<CRProducerBase.EState>(myNode, "producerState", out ProducerState);
    }
}
