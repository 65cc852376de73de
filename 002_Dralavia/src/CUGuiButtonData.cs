using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Data of a Unity UI button: the identifier its logic gets instead of the object name, user
/// data, and the sound played when it is pressed.
/// </summary>
public class CUGuiButtonData : MonoBehaviour
{
	/// <summary>
	/// Played for buttons that configure no sound of their own.
	/// </summary>
	public static string SfxPressDefault;

	public string m_ButtonIdentifier;
	/// <summary>
	/// "#NONE#" keeps the button silent, without falling back to the default.
	/// </summary>
	public string m_SfxPress;

	public object UserData { get; set; }

	public static void PlayConfiguredPressSfx(Selectable _Button)
	{
		CUGuiButtonData data = _Button.GetComponent<CUGuiButtonData>();
		string sfx = (data != null && !string.IsNullOrEmpty(data.m_SfxPress)) ? data.m_SfxPress : SfxPressDefault;
		if (!string.IsNullOrEmpty(sfx) && sfx != "#NONE#" && CAudioManager.Instance != null)
		{
			CAudioManager.Instance.Play(sfx, PlayType.Once);
		}
	}
}
