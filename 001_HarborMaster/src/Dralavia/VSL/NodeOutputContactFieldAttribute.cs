using System;

namespace Dralavia.VSL
{
	/// <summary>
	/// Declares a node field as an output contact of the given name; the contact type is the
	/// field's type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class NodeOutputContactFieldAttribute : NodeContactAttribute
	{
		public NodeOutputContactFieldAttribute(string name) : base(name, CNodeContact.ContactTypeEnum.Output, null)
		{
		}

		/// <summary>
		/// With the editor's tooltip and default value, which the running game does not use.
		/// </summary>
		public NodeOutputContactFieldAttribute(string name, string tooltip, object defaultValue) : this(name)
		{
		}
	}
}
