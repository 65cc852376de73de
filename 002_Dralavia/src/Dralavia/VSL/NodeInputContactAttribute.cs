using System;

namespace Dralavia.VSL
{
	/// <summary>
	/// Declares an input contact of a node class: its name and contact type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = true)]
	public class NodeInputContactAttribute : NodeContactAttribute
	{
		public NodeInputContactAttribute(string name, Type type) : base(name, CNodeContact.ContactTypeEnum.Input, type)
		{
		}
	}
}
