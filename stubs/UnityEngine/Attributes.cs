// Stand-in for Unity's script attributes (SerializeField, HideInInspector, RequireComponent, ...): plain markers; RequireComponent is honoured by AddComponent.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true)]
	public sealed partial class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
	public sealed partial class HideInInspector : Attribute
	{
	}

	public sealed partial class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed partial class DisallowMultipleComponent : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed partial class RequireComponent : Attribute
	{
		internal Type m_Type0;
		internal Type m_Type1;
		internal Type m_Type2;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
			m_Type2 = requiredComponent3;
		}
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed partial class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
			componentMenu = menuName;
		}

		public AddComponentMenu(string menuName, int order)
		{
			componentMenu = menuName;
			componentOrder = order;
		}

		public string componentMenu { get; private set; }
		public int componentOrder { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed partial class ContextMenu : Attribute
	{
		public ContextMenu(string itemName)
		{
			menuItem = itemName;
		}

		/// <summary>
		/// isValidateFunction and, below, priority are dropped, whereas Unity's ContextMenu keeps
		/// them in fields of their own.
		/// </summary>
		public ContextMenu(string itemName, bool isValidateFunction)
		{
			menuItem = itemName;
		}

		public ContextMenu(string itemName, bool isValidateFunction, int priority)
		{
			menuItem = itemName;
		}

		public readonly string menuItem;
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract partial class PropertyAttribute : Attribute
	{
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
	public partial class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName)
		{
			this.oldName = oldName;
		}

		public string oldName { get; private set; }
	}
}
