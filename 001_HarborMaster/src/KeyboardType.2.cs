/// <summary>
/// Which on-screen keyboard to open for input.
/// </summary>
public enum KeyboardType
{
	Alphabetic,
	Numeric
}
