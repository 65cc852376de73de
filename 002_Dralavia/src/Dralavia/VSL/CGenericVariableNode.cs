/*
 * Base for typed variable nodes: holds a current and an initial value, marks the parent container
 * dirty when the current value changes, writes the initial value to XML and the current value to
 * save games under "v".
 */
using System;
using System.Collections.Generic;
using Dralavia.Xml;

namespace Dralavia.VSL
{
	/// <summary>
	/// Node for storing any variables
	/// T = variable type.
	/// </summary>
	public class CGenericVariableNode<T> : CVariableNode where T : IComparable<T>
	{
		protected T m_Value;
		//_CURRENTVALUE contains current value at runtime
		public T Value
		{ 
			get
			{
				return m_Value;
			}
			set
			{
				// Example: setting 5 over 5 leaves the container clean; setting 6 marks it dirty.
				if(!m_Value.Equals(value))
				{
					ParentContainer.SetDirty();
				}
				m_Value = value;
			}
		}
		protected T m_InitialValue;
		public T InitialValue
		{ 
			get
			{
				return m_InitialValue;
			}
			set
			{
				m_InitialValue = value;
			}
		}
		public CGenericVariableNode()
		{
		}

		public override Type VariableType
		{
			get
			{
				return typeof(T);
			}
		}
		public override bool HasSavegameSerialization
		{
			get
			{
				return this.SerializeToSaveGame;
			}
		}

		public override void SerializeToSavegame(IVSLSerializable serialized)
		{
			base.SerializeToSavegame(serialized);
			if(SerializeToSaveGame)
			{
				serialized.Set("v", m_Value.ToString());
			}
		}
		
		public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
			// Only the initial value goes to XML; the current value is saved only through
			// SerializeToSavegame when SerializeToSaveGame is set.
			XmlHelper.AddAttribute(myNode, "initialValue", m_InitialValue.ToString());
		}
	}
}
