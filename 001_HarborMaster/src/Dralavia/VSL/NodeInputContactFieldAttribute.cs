using System;

namespace Dralavia.VSL
{
	/// <summary>
	/// Declares a node field as an input contact of the given name; the contact type is the
	/// field's type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class NodeInputContactFieldAttribute : NodeContactAttribute
	{
		public NodeInputContactFieldAttribute(string name) : base(name, CNodeContact.ContactTypeEnum.Input, null)
		{
		}

		/// <summary>
		/// With the editor's tooltip and default value, which the running game does not use.
		/// </summary>
		public NodeInputContactFieldAttribute(string name, string tooltip, object defaultValue) : this(name)
		{
		}
	}
}
