namespace Dralavia.Xml
{
    /// <summary>
    /// A name/value attribute; InnerText and Text are its value.
    /// </summary>
    public class XmlAttribute : XmlNode
    {
        /// <summary>
        /// Creates an attribute for the given element; it belongs to it once passed to AddAttribute.
        /// </summary>
        public XmlAttribute(XmlNode _OwnerElement) : base(_OwnerElement, XmlNodeType.Attribute)
        {
        }
    }
}
