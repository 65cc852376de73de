/// <summary>
/// Describes a human character; reading its XML is left entirely to the character base.
/// </summary>
public class CEntityDescriptionHuman : CEntityDescriptionCharacter
{
	public CEntityDescriptionHuman(Dralavia.Xml.XmlNode _Node) 
	{
		FromXmlNode(_Node);
	}
	
	public override void FromXmlNode(Dralavia.Xml.XmlNode _Node) 
	{
		base.FromXmlNode(_Node);
	}
}
