using System;

/// <summary>
/// Registers a link type with CNodeFactory under a factory name, like NodeFactoryAttribute does
/// for nodes.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class LinkFactoryAttribute : NodeFactoryAttribute
{
	public LinkFactoryAttribute(string factoryName) : base(factoryName)
	{
	}
}
