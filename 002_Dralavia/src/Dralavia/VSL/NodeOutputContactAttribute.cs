using System;

namespace Dralavia.VSL
{
	/// <summary>
	/// Declares an output contact of a node class: its name and contact type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = true)]
	public class NodeOutputContactAttribute : NodeContactAttribute
	{
		public NodeOutputContactAttribute(string name, Type type) : base(name, CNodeContact.ContactTypeEnum.Output, type)
		{
		}
	}
}
