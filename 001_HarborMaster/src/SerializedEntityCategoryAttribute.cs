using System;
using System.Reflection;

/// <summary>
/// Gives an ESerializedEntityCategory its storage key and the serialized type of its entries.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class SerializedEntityCategoryAttribute : Attribute
{
	private string m_Id;
	private Type m_SerializableType;

	public SerializedEntityCategoryAttribute(string _Id, Type _SerializableType)
	{
		m_Id = _Id;
		m_SerializableType = _SerializableType;
	}

	private static SerializedEntityCategoryAttribute Get(ESerializedEntityCategory _Category)
	{
		FieldInfo field = typeof(ESerializedEntityCategory).GetField(_Category.ToString());
		return (SerializedEntityCategoryAttribute)Attribute.GetCustomAttribute(field, typeof(SerializedEntityCategoryAttribute));
	}

	/// <summary>
	/// The key the category is stored under, e.g. "d" for PLAYER.
	/// </summary>
	public static string GetId(ESerializedEntityCategory _Category)
	{
		return Get(_Category).m_Id;
	}

	public static Type GetSerializableType(ESerializedEntityCategory _Category)
	{
		return Get(_Category).m_SerializableType;
	}
}
