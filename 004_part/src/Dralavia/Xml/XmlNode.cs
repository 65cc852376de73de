using System.IO;
using System.Text;

namespace Dralavia.Xml
{
    /// <summary>
    /// Base of the light Dralavia.Xml node tree: name, parent, children, attributes and text.
    /// Elements, attributes and the document derive from it; text and comment nodes are plain XmlNodes.
    /// </summary>
    public class XmlNode
    {
        private string m_Name = string.Empty;
        private XmlNode m_ParentNode;
        private XmlNodeList m_ChildNodes = new XmlNodeList();
        private XmlAttributeCollection m_Attributes = new XmlAttributeCollection();
        private XmlNodeType m_NodeType;

        /// <summary>
        /// The value of a text, comment or attribute node.
        /// </summary>
        private string m_Value = string.Empty;

        /// <summary>
        /// The given parent is remembered; the node becomes its child through AddChild/AppendChild.
        /// </summary>
        protected XmlNode(XmlNode _Parent, XmlNodeType _NodeType)
        {
            m_ParentNode = _Parent;
            m_NodeType = _NodeType;
        }

        /// <summary>
        /// A text ("#text") or comment ("#comment") node.
        /// </summary>
        internal XmlNode(XmlNode _Parent, XmlNodeType _NodeType, string _Value) : this(_Parent, _NodeType)
        {
            m_Name = _NodeType == XmlNodeType.Text ? "#text" : "#comment";
            m_Value = _Value;
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public XmlNodeType NodeType
        {
            get { return m_NodeType; }
        }

        public XmlNode ParentNode
        {
            get { return m_ParentNode; }
        }

        /// <summary>
        /// The live list of children; sorting it reorders them.
        /// </summary>
        public XmlNodeList ChildNodes
        {
            get { return m_ChildNodes; }
        }

        public XmlAttributeCollection Attributes
        {
            get { return m_Attributes; }
        }

        /// <summary>
        /// The text of all text descendants; setting it replaces the children by one text node.
        /// </summary>
        public string InnerText
        {
            get
            {
                if (m_NodeType != XmlNodeType.Element && m_NodeType != XmlNodeType.Document)
                {
                    return m_Value;
                }
                StringBuilder _Builder = new StringBuilder();
                foreach (XmlNode _Child in m_ChildNodes)
                {
                    if (_Child.NodeType != XmlNodeType.Comment)
                    {
                        _Builder.Append(_Child.InnerText);
                    }
                }
                return _Builder.ToString();
            }
            set
            {
                if (m_NodeType != XmlNodeType.Element && m_NodeType != XmlNodeType.Document)
                {
                    m_Value = value ?? string.Empty;
                    return;
                }
                foreach (XmlNode _Child in m_ChildNodes)
                {
                    _Child.m_ParentNode = null;
                }
                m_ChildNodes.Clear();
                if (!string.IsNullOrEmpty(value))
                {
                    AddChild(new XmlNode(null, XmlNodeType.Text, value));
                }
            }
        }

        /// <summary>
        /// Same as InnerText.
        /// </summary>
        public string Text
        {
            get { return InnerText; }
            set { InnerText = value; }
        }

        /// <summary>
        /// Adds the attribute; an attribute of the same name is replaced.
        /// </summary>
        public void AddAttribute(XmlNode _Attribute)
        {
            _Attribute.m_ParentNode = this;
            for (int i = 0; i < m_Attributes.Count; i++)
            {
                if (m_Attributes[i].Name == _Attribute.Name)
                {
                    m_Attributes.Replace(i, _Attribute);
                    return;
                }
            }
            m_Attributes.Add(_Attribute);
        }

        /// <summary>
        /// Appends the node as last child, taking it away from a previous parent.
        /// </summary>
        public void AddChild(XmlNode _Child)
        {
            if (_Child.m_ParentNode != null)
            {
                _Child.m_ParentNode.m_ChildNodes.Remove(_Child);
            }
            _Child.m_ParentNode = this;
            m_ChildNodes.Add(_Child);
        }

        public XmlNode AppendChild(XmlNode _Child)
        {
            AddChild(_Child);
            return _Child;
        }

        /// <summary>
        /// The node written as indented XML text (the node itself with its content).
        /// </summary>
        public string ToXmlString()
        {
            if (m_NodeType == XmlNodeType.Attribute)
            {
                return Name + "=\"" + System.Security.SecurityElement.Escape(m_Value) + "\"";
            }
            StringWriter _Writer = new StringWriter();
            using (System.Xml.XmlWriter _XmlWriter = System.Xml.XmlWriter.Create(_Writer, XmlDocument.CreateWriterSettings(true)))
            {
                WriteTo(_XmlWriter);
            }
            return _Writer.ToString();
        }

        internal void WriteTo(System.Xml.XmlWriter _Writer)
        {
            if (m_NodeType == XmlNodeType.Text)
            {
                _Writer.WriteString(m_Value);
                return;
            }
            if (m_NodeType == XmlNodeType.Comment)
            {
                _Writer.WriteComment(m_Value);
                return;
            }
            if (m_NodeType == XmlNodeType.Document)
            {
                foreach (XmlNode _Child in m_ChildNodes)
                {
                    _Child.WriteTo(_Writer);
                }
                return;
            }
            _Writer.WriteStartElement(Name);
            foreach (XmlNode _Attribute in m_Attributes)
            {
                _Writer.WriteAttributeString(_Attribute.Name, _Attribute.InnerText);
            }
            foreach (XmlNode _Child in m_ChildNodes)
            {
                _Child.WriteTo(_Writer);
            }
            _Writer.WriteEndElement();
        }

        /// <summary>
        /// Adds every descendant element with the given name, in document order.
        /// </summary>
        internal void CollectElementsByTagName(string _Name, XmlNodeList _Result)
        {
            foreach (XmlNode _Child in m_ChildNodes)
            {
                if (_Child.NodeType == XmlNodeType.Element)
                {
                    if (_Child.Name == _Name)
                    {
                        _Result.Add(_Child);
                    }
                    _Child.CollectElementsByTagName(_Name, _Result);
                }
            }
        }
    }
}
