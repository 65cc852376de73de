/*
 * Represents a graph node that owns named input and output contacts and writes itself to and reads
 * itself from the Dralavia XML model. Contacts are added and removed through virtual methods, and
 * each contact's ContactType decides which list it goes in. Serialize writes the node's id and
 * name, then one child element per contact that holds either the contact's type name or a factory
 * name, and records each contact's element in a caller-supplied map. DeSerialize restores only the
 * id and name; contacts are not read here.
 */
using System.Collections.Generic;
using Dralavia.Xml;
using System.Reflection;

public class CNode
{
    /// <summary>
    /// Contacts are stored in insertion order, and that order is used when they are serialized.
    /// </summary>
    protected List<CNodeContact> m_Inputs = new List<CNodeContact>();
    protected List<CNodeContact> m_Outputs = new List<CNodeContact>();

    public CNode() { }

    public int ID { get; set; }
    public string Name { get; set; }

    public virtual void Initialize(int id, string name)
    {
        ID = id;
        Name = name;
    }

    public List<CNodeContact> InputContacts
    {
        get
        {
            return m_Inputs;
        }
    }

    public List<CNodeContact> OutputContacts
    {
        get
        {
            return m_Outputs;
        }
    }

    /// <summary>
    /// Linear search by name that returns the first output with an equal name, or null when none
    /// matches.
    /// </summary>
    public CNodeContact GetOutput(string name)
    {
        foreach (CNodeContact output in m_Outputs)
        {
            if (output.Name == name)
            {
                return output;
            }
        }
        return null;
    }

    public CNodeContact GetInput(string name)
    {
        foreach (CNodeContact input in m_Inputs)
        {
            if (input.Name == name)
            {
                return input;
            }
        }
        return null;
    }

    public virtual bool AddInput(CNodeContact input)
    {
        m_Inputs.Add(input);
        return true;
    }

    /// <summary>
    /// Any type other than Input, including Output, goes to AddOutput, so derived classes that
    /// override AddInput or AddOutput also change this path.
    /// </summary>
    public virtual bool AddContact(CNodeContact contact)
    {
        if (contact.ContactType == CNodeContact.ContactTypeEnum.Input)
        {
            return AddInput(contact);
        }
        else
        {
            return AddOutput(contact);
        }
    }

    public virtual bool AddOutput(CNodeContact output)
    {
        m_Outputs.Add(output);
        return true;
    }

    public virtual void Update() { }

    /// <summary>
    /// Removes from the list chosen by the contact's own type and returns false when the contact
    /// was not in that list.
    /// </summary>
    public virtual bool RemoveContact(CNodeContact input)
    {
        if (input.ContactType == CNodeContact.ContactTypeEnum.Input)
        {
            return m_Inputs.Remove(input);
        }
        else
        {
            return m_Outputs.Remove(input);
        }
    }

    /// <summary>
    /// The caller owns serializedContacts; because Dictionary.Add throws on a duplicate key, the
    /// same contact must not be serialized twice into one map.
    /// </summary>
    public virtual void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        XmlAttribute att = new XmlAttribute(myNode);
        att.Name = "id";
        att.InnerText = ID.ToString();
        myNode.AddAttribute(att);

        att = new XmlAttribute(myNode);
        att.Name = "name";
        att.InnerText = Name;
        myNode.AddAttribute(att);

        foreach (CNodeContact input in InputContacts)
        {
            XmlElement inputNode = new XmlElement(myNode);
            inputNode.Name = "input";
            // With reflection the assembly-qualified type name is written; without it, the contact
            // type's ContactFactoryAttribute supplies a factoryType name instead.
            if (useReflection)
            {
                att = new XmlAttribute(inputNode);
                att.Name = "type";
                att.InnerText = input.GetType().AssemblyQualifiedName;
                inputNode.AddAttribute(att);
            }
            else
            {
                // Check for ContactFactoryAttribute for no-reflection Factory usage
                object[] attributes = input.GetType().GetCustomAttributes(typeof(ContactFactoryAttribute), false);
                if ((attributes != null) && (attributes.Length > 0))
                {
                    ContactFactoryAttribute contactAttribute = attributes[0] as ContactFactoryAttribute;
                    XmlHelper.AddAttribute(inputNode, "factoryType", contactAttribute.FactoryName);
                }
                else
                {
                    // The contact is still written, with no type or factoryType attribute.
                    CDralaviaDebug.LogError("A input contact of type " + input.GetType().Name + " was serialized without reflection but did not provide a factoryType!");
                }
            }
            input.Serialize(inputNode);
            myNode.AddChild(inputNode);
            // The map lets later code find the XML element written for each contact.
            serializedContacts.Add(input, inputNode);
        }

        foreach (CNodeContact output in OutputContacts)
        {
            XmlElement outputNode = new XmlElement(myNode);
            outputNode.Name = "output";
            if (useReflection)
            {
                att = new XmlAttribute(outputNode);
                att.Name = "type";
                att.InnerText = output.GetType().AssemblyQualifiedName;
                outputNode.AddAttribute(att);
            }
            else
            {
                // Check for ContactFactoryAttribute for no-reflection Factory usage
                object[] attributes = output.GetType().GetCustomAttributes(typeof(ContactFactoryAttribute), false);
                if ((attributes != null) && (attributes.Length > 0))
                {
                    ContactFactoryAttribute contactAttribute = attributes[0] as ContactFactoryAttribute;
                    XmlHelper.AddAttribute(outputNode, "factoryType", contactAttribute.FactoryName);
                }
                else
                {
                    CDralaviaDebug.LogError("A output contact of type " + output.GetType().Name + " was serialized without reflection but did not provide a factoryType!");
                }
            }
            output.Serialize(outputNode);
            myNode.AddChild(outputNode);
            serializedContacts.Add(output, outputNode);
        }
    }

    public virtual void DeSerialize(XmlNode myNode)
    {
        // Get ID
        int id;
        if (!XmlHelper.ParseInt(myNode, "id", out id))
        {
            // Reading stops at the first missing attribute, so a node without an id keeps both its
            // previous id and name.
            return;
        }
        ID = id;

        // Get Name
        string name;
        if (!XmlHelper.ParseString(myNode, "name", out name))
        {
            return;
        }
        Name = name;
    }
}
