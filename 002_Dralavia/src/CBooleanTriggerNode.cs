/*
 * Visual-scripting logic node that latches a boolean. Once the Trigger input reads true, the
 * private flag stays set, and each Update copies the Triggered property to the Triggered output.
 * The flag is saved to and loaded from savegames under the key "t".
 */
using Dralavia.VSL;
using System.Collections.Generic;
using Dralavia.Xml;
using Dralavia;
using System;
using System.Reflection;

[VSLNode("Boolean Trigger", "Logic/")]
[NodeInputContact("Trigger", typeof(CBoolContact))]
[NodeOutputContact("Triggered", typeof(CBoolContact))]
[Obfuscation(ApplyToMembers = false, Feature = "renaming")]
public class CBooleanTriggerNode : CVSLNode
{
	private bool m_Triggered;

	public virtual bool Triggered
	{
		get
		{
			return this.m_Triggered;
		}
	}

	public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
	{
		base.Serialize(myNode, serializedContacts, useReflection);
	}

	public override void DeSerialize(XmlNode myNode)
	{
		base.DeSerialize(myNode);
	}

	public override void Update()
	{
		base.Update();
		CGenericNodeContactValue<bool> triggerInput = this.GetInput("Trigger") as CGenericNodeContactValue<bool>;
		CGenericNodeContactValue<bool> triggeredOutput = this.GetOutput("Triggered") as CGenericNodeContactValue<bool>;
		// A missing input contact, or one that is not a bool value contact, makes the as-cast
		// yield null, which counts as false.
		if (triggerInput != null && triggerInput.Value)
		{
			// Only the first true input fires: later inputs find the flag already set, so the
			// container is marked dirty and OnTrigger runs once.
			if (!this.m_Triggered)
			{
				base.ParentContainer.SetDirty();
				this.OnTrigger();
			}
			this.m_Triggered = true;
		}
		if (triggeredOutput != null)
		{
			triggeredOutput.Value = this.Triggered;
		}
	}

	/// <summary>
	/// Empty hook for subclasses, called while m_Triggered is still false.
	/// </summary>
	protected virtual void OnTrigger()
	{
	}

	public override void SerializeToSavegame(IVSLSerializable serialized)
	{
		if (serialized != null)
		{
			serialized.Set("t", this.m_Triggered);
		}
		else
		{
			CDralaviaDebug.LogError("serialized needs to be of type CSerializedVSLNode for a CVSLBooleanTriggerNode!");
		}
	}

	/// <summary>
	/// Saving without a serializer only logs an error, but loading without one throws.
	/// </summary>
	public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
	{
		if (serialized != null)
		{
			this.m_Triggered = serialized.GetBool("t");
			return;
		}
		throw new ArgumentException("serialized needs to be of type CSerializedVSLNode for a CVSLBooleanTriggerNode!");
	}

	public override bool HasSavegameSerialization
	{
		get
		{
			return true;
		}
	}
}
