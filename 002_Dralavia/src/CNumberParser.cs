/*
 * Parses numbers with the invariant culture, so "1.5" reads the same whatever the system locale.
 */
using System.Globalization;

public class CNumberParser
{		
	public CNumberParser ()
	{
	}
	
	public static CultureInfo CurrentCulture = CultureInfo.InvariantCulture;
	public static NumberStyles FloatStyle = NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign;
	/// <summary>
	/// No decimal point or thousands separator: " -42 " parses, "4.0" and "1,000" fail. These
	/// statics are public and writable, so changing one affects every caller.
	/// </summary>
	public static NumberStyles IntegerStyle = NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign;
	
	public static bool TryParseFloat(string s, out float val)
	{
		return float.TryParse(s, FloatStyle, CurrentCulture, out val);
	}
	
	public static bool TryParseInt(string s, out int val)
	{
		return int.TryParse(s, IntegerStyle, CurrentCulture, out val);
	}
}
