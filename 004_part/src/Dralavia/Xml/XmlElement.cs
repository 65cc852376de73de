using System;

namespace Dralavia.Xml
{
    /// <summary>
    /// An element, with the attribute and child lookups the data readers use.
    /// </summary>
    public class XmlElement : XmlNode
    {
        /// <summary>
        /// Creates an element for the given parent; it becomes its child through AddChild/AppendChild.
        /// </summary>
        public XmlElement(XmlNode _Parent) : base(_Parent, XmlNodeType.Element)
        {
        }

        public bool HasAttribute(string _Name)
        {
            return Attributes.GetNamedItem(_Name) != null;
        }

        /// <summary>
        /// The attribute's value, or the empty string when the element has no such attribute.
        /// </summary>
        public string GetAttribute(string _Name)
        {
            XmlNode _Attribute = Attributes.GetNamedItem(_Name);
            return _Attribute != null ? _Attribute.InnerText : string.Empty;
        }

        /// <summary>
        /// Never throws and never gives null: a missing attribute reads as the empty string, so
        /// parsing it as a number fails with a FormatException.
        /// </summary>
        public string GetAttributeSafe(string _Name)
        {
            return Attributes.GetNamedItemSafe(_Name).InnerText;
        }

        /// <summary>
        /// The direct child elements with the given name, in document order (an empty list if none).
        /// </summary>
        public XmlNodeList GetChildElements(string _Name)
        {
            XmlNodeList _Result = new XmlNodeList();
            foreach (XmlNode _Child in ChildNodes)
            {
                if (_Child.NodeType == XmlNodeType.Element && _Child.Name == _Name)
                {
                    _Result.Add(_Child);
                }
            }
            return _Result;
        }

        /// <summary>
        /// Same as GetChildElements, which never gives null.
        /// </summary>
        public XmlNodeList GetChildElementsSafe(string _Name)
        {
            return GetChildElements(_Name);
        }

        /// <summary>
        /// All descendant elements with the given name, in document order.
        /// </summary>
        public XmlNodeList GetElementsByTagName(string _Name)
        {
            XmlNodeList _Result = new XmlNodeList();
            CollectElementsByTagName(_Name, _Result);
            return _Result;
        }

        /// <summary>
        /// Orders nodes by the inner text of their first child (ordinal string order), e.g. the
        /// "id_text" of loca "text" entries; a node without children sorts as empty text.
        /// </summary>
        public static int SortByFirstChildInnerText(XmlNode _A, XmlNode _B)
        {
            string _TextA = _A.ChildNodes.Count > 0 ? _A.ChildNodes[0].InnerText : string.Empty;
            string _TextB = _B.ChildNodes.Count > 0 ? _B.ChildNodes[0].InnerText : string.Empty;
            return string.CompareOrdinal(_TextA, _TextB);
        }
    }
}
