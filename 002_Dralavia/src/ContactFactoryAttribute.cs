/// <summary>
/// Marks a contact type with its factory name; since it derives from NodeFactoryAttribute, lookups
/// for that attribute also match it.
/// </summary>
public class ContactFactoryAttribute : NodeFactoryAttribute 
{
	public ContactFactoryAttribute( string factoryName ) : base( factoryName )
	{
	
	}
}
