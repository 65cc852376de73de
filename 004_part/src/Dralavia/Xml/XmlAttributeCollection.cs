namespace Dralavia.Xml
{
    /// <summary>
    /// The attributes of a node, by index or by name.
    /// </summary>
    public class XmlAttributeCollection : XmlNodeList
    {
        /// <summary>
        /// The attribute with the given name, or null.
        /// </summary>
        public XmlAttribute this[string _Name]
        {
            get { return (XmlAttribute)GetNamedItem(_Name); }
        }

        protected override XmlNode CreateEmptyItem(string _Name)
        {
            XmlAttribute _Attribute = new XmlAttribute(null);
            _Attribute.Name = _Name;
            return _Attribute;
        }
    }
}
