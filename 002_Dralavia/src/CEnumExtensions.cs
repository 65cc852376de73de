using System;

namespace EnumExtensions
{
	/// <summary>
	/// Parses enum values from their names.
	/// </summary>
	public static class CEnumExtensions
	{
		/// <summary>
		/// Throws when the string names no value of T.
		/// </summary>
		public static T ToEnum<T>(this string _Value) where T : struct
		{
			return (T)Enum.Parse(typeof(T), _Value);
		}

		/// <summary>
		/// Gives _Default when the string is empty or names no value of T.
		/// </summary>
		public static T ToEnum<T>(this string _Value, T _Default) where T : struct
		{
			T result;
			if (string.IsNullOrEmpty(_Value) || !Enum.TryParse<T>(_Value, out result))
			{
				return _Default;
			}
			return result;
		}
	}
}
