namespace HorseFarm
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Placed on enum members to name the serializable type created for each entry and whether it
    /// claims automatically.
    /// </summary>
    public class GarageEntryTypeAttribute : Attribute
    {
        public Type SerializableType;
        public bool AutoClaim;

        public GarageEntryTypeAttribute() { }

        /// <summary>
        /// Determines whether the specified _Value is autoclaim.
        /// </summary>
        /// <returns><c>true</c> if the specified _Value is autoclaim; otherwise, <c>false</c>.</returns>
        /// <param name="_Value">_ value.</param>
        public static bool IsAutoClaim(Enum _value)
        {
            GarageEntryTypeAttribute myAttribute = FindAttribute(_value);

            // Members without the attribute are not autoclaim.
            return myAttribute != null && myAttribute.AutoClaim;

        }

        /// <summary>
        /// Gets the type of the serializable.
        /// </summary>
        /// <returns>The serializable type.</returns>
        /// <param name="_Value">_ value.</param>
        public static Type GetSerializableType(Enum _value)
        {
            GarageEntryTypeAttribute myAttribute = FindAttribute(_value);
            if (myAttribute != null)
            {
                return myAttribute.SerializableType;
            }

            return null;
        }

        /// <summary>
        /// Creates the serializable instance.
        /// </summary>
        /// <returns>The serializable instance.</returns>
        /// <param name="_Value">_ value.</param>
        public static IJsonParseable CreateSerializableInstance(Enum _value)
        {
            Type serializableType = GetSerializableType(_value);
            if (serializableType != null)
            {
                // The type must have a public parameterless constructor and implement
                // IJsonParseable, otherwise creation or the cast throws.
                IJsonParseable ret = (IJsonParseable)Activator.CreateInstance(serializableType);
                return ret;
            }

            return null;
        }

        /// <summary>
        /// Finds the attribute.
        /// </summary>
        /// <returns>The attribute.</returns>
        /// <param name="_Value">_ value.</param>
        private static GarageEntryTypeAttribute FindAttribute(Enum _value)
        {
            // Looks the member up by its name, so combined flag values or values with no named
            // member give a null field and throw.
            FieldInfo info = _value.GetType().GetField(_value.ToString());
            var attributes = (GarageEntryTypeAttribute[])info.GetCustomAttributes(typeof(GarageEntryTypeAttribute), false);

            if (attributes != null && attributes.Length > 0)
            {
                // Only the first attribute is used if several are present.
                return attributes[0];
            }

            return null;
        }
    }
}
