namespace Dralavia.Xml
{
    /// <summary>
    /// Kind of a node in the Dralavia.Xml tree.
    /// </summary>
    public enum XmlNodeType
    {
        Element,
        Attribute,
        Text,
        Comment,
        Document,
    }
}
