/*
 * Represents a named input or output on a CNode, holding its links and deciding whether a new link
 * is allowed. Initialize must be called first to set the parent and type, since both serialization
 * and the multiple-link rule depend on them. Serialization can also record the name of a
 * non-public field on the parent, and DeSerialize writes this contact into that field.
 */
using Dralavia.Xml;
using System.Collections.Generic;
using System.Reflection;

public class CNodeContact
{
    /// <summary>
    /// Names a non-public instance field on the parent that should refer to this contact.
    /// </summary>
    private string m_CorrespondingNodeField = null;

    public CNodeContact()
    {
        Connections = new List<CNodeLink>();
    }

    public string Name { get; set; }
    public enum ContactTypeEnum
    {
        Input = 0,
        Output = 1
    }
    public CNode Parent { get; private set; }
    public string CorrespondingNodeField { get { return m_CorrespondingNodeField; } set { m_CorrespondingNodeField = value; } }
    public XmlElement Element { get; private set; }

    public void Initialize(CNode parent, ContactTypeEnum type)
    {
        ContactType = type;
        Parent = parent;
    }
    public List<CNodeLink> Connections { get; set; }

    /// <summary>
    /// By default outputs accept any number of links and inputs accept one; subclasses may override
    /// this.
    /// </summary>
    public virtual bool AllowsMultipleLinks
    {
        get
        {
            return (ContactType == ContactTypeEnum.Output);
        }
    }
    public ContactTypeEnum ContactType { get; private set; }

    public virtual void Update() { }

    public virtual void Serialize(XmlNode myNode)
    {
        Element = myNode as XmlElement;
        XmlAttribute att = new XmlAttribute(myNode);
        att.Name = "name";
        att.InnerText = Name;
        myNode.AddAttribute(att);

        if (!string.IsNullOrEmpty(m_CorrespondingNodeField))
        {
            // The attribute is written only when the parent's runtime type has a non-public
            // instance field with that name.
            if (Parent.GetType().GetField(m_CorrespondingNodeField, BindingFlags.NonPublic | BindingFlags.Instance) != null)
            {
                XmlHelper.AddAttribute(myNode, "correspondingNodeField", m_CorrespondingNodeField);
            }
        }
    }

    public virtual void DeSerialize(XmlNode myNode)
    {
        Element = myNode as XmlElement;
        string name;
        if (!XmlHelper.ParseString(myNode, "name", out name))
        {
            return;
        }

        string correspondingNodeField;
        // Parent must already be set, because the named field is looked up on Parent's type and
        // set to this contact.
        if (XmlHelper.ParseString(myNode, "correspondingNodeField", out correspondingNodeField, true))
        {
            m_CorrespondingNodeField = correspondingNodeField;
            FieldInfo field = Parent.GetType().GetField(m_CorrespondingNodeField, BindingFlags.NonPublic | BindingFlags.Instance);
            field.SetValue(Parent, this);
        }

        // Name is assigned last, so a missing name attribute returns early without changing Name
        // or the corresponding field.
        Name = name;
    }

    /// <summary>
    /// Example: a link ending at an input that already has one connection is rejected; a link
    /// ending at an input with no connections is accepted if its start is an output or an
    /// unconnected contact.
    /// </summary>
    public virtual bool IsValidLink(CNodeLink link)
    {
        if (!link.EndContact.AllowsMultipleLinks)
        {
            return (link.EndContact.Connections.Count == 0);
        }

        return ((link.StartContact.AllowsMultipleLinks) || (link.StartContact.Connections.Count == 0));
    }
}
