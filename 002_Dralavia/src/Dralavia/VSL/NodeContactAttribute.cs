/*
 * Holds the description of one node contact: a name, a contact type and a value type, all set by
 * the constructor and changeable later.
 */
using System;
using System.Reflection;

namespace Dralavia.VSL
{
    /// <summary>
    /// Allowed several times per class or field, so one target can declare several contacts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = true)]
    public class NodeContactAttribute : Attribute
    {
        /// <summary>
        /// Left null by the constructor until it is set through FieldInfo.
        /// </summary>
        FieldInfo m_FieldInfo;
        CNodeContact.ContactTypeEnum m_ContactType;
        string m_ContactName;
        Type m_Type;

        public NodeContactAttribute(string name, CNodeContact.ContactTypeEnum contactType, Type type)
        {
            m_ContactName = name;
            m_ContactType = contactType;
            m_Type = type;
        }

        public FieldInfo FieldInfo { get { return m_FieldInfo; } set { m_FieldInfo = value; } }
        public CNodeContact.ContactTypeEnum NodeType { get { return m_ContactType; } set { m_ContactType = value; } }
        public string ContactName { get { return m_ContactName; } set { m_ContactName = value; } }
        public Type Type { get { return m_Type; } set { m_Type = value; } }

    }
}
