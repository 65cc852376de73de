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
	public sealed partial class ExecuteAlways : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed partial class DisallowMultipleComponent : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed partial class SelectionBase : Attribute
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
		public int order { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed partial class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public partial class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;

		public TooltipAttribute(string tooltip)
		{
			this.tooltip = tooltip;
		}
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public partial class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;

		public HeaderAttribute(string header)
		{
			this.header = header;
		}
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public partial class SpaceAttribute : PropertyAttribute
	{
		public readonly float height;

		public SpaceAttribute()
		{
			height = 8f;
		}

		public SpaceAttribute(float height)
		{
			this.height = height;
		}
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed partial class MultilineAttribute : PropertyAttribute
	{
		public readonly int lines;

		public MultilineAttribute()
		{
			lines = 3;
		}

		public MultilineAttribute(int lines)
		{
			this.lines = lines;
		}
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed partial class TextAreaAttribute : PropertyAttribute
	{
		public readonly int minLines;
		public readonly int maxLines;

		public TextAreaAttribute()
		{
			minLines = 3;
			maxLines = 3;
		}

		public TextAreaAttribute(int minLines, int maxLines)
		{
			this.minLines = minLines;
			this.maxLines = maxLines;
		}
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
