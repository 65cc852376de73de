using UnityEngine;

/// <summary>
/// Settings of the on-screen keyboard opened for a text field.
/// </summary>
public class CTextFieldModificationParams
{
	public string text;
	public TouchScreenKeyboardType keyboardType;
	public bool autocorrection;
	public bool multiline;
	public bool secure;
	public bool alert;
	public string textPlaceholder;
}
