/*
 * Generic bit-flag helpers for enums, working on Int32 conversions of the values.
 */
using UnityEngine;
namespace HorseFarm
{
    public static class FlagExtensions
    {
        public static bool HasFlag<T>(this T e, T flag) where T : struct, System.IConvertible, System.IComparable, System.IFormattable
        {
            // True when any bit is shared, e.g. 5 and 4 give 4, so true; a zero flag always gives
            // false.
            return (System.Convert.ToInt32(e) & System.Convert.ToInt32(flag)) != 0;
        }

        public static T SetFlag<T>(this T e, T flag) where T : struct, System.IConvertible, System.IComparable, System.IFormattable
        {
            // The int result is boxed and then unboxed to T, e.g. 1 | 4 = 5.
            return (T)(object)(System.Convert.ToInt32(e) | System.Convert.ToInt32(flag));
        }

        public static T ClearFlag<T>(this T e, T flag) where T : struct, System.IConvertible, System.IComparable, System.IFormattable
        {
            // Example: 5 with flag 4 gives 5 & ~4 = 1.
            return (T)(object)(System.Convert.ToInt32(e) & ~System.Convert.ToInt32(flag));
        }

        public static T ApplyMask<T>(this T e, T mask) where T : struct, System.IConvertible, System.IComparable, System.IFormattable
        {
            return (T)(object)(System.Convert.ToInt32(e) & System.Convert.ToInt32(mask));
        }
    }
}
