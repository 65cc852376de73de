/// <summary>
/// Defines the button layout.
/// </summary>
public enum KeyboardType
{
	/// <summary>
	/// Chooses a keyboard layout with letters (all special characters on the same or less buttons)
	/// </summary>
	Alphabetic,
	/// <summary>
	/// Chooses the rudimentary numeric keyboard layout
	/// </summary>
	Numeric
}
