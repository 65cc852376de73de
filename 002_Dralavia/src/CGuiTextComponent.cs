using UnityEngine;

/// <summary>
/// The text of a GUI element, set directly or by loca id; a text box attached to it shows each
/// new text.
/// </summary>
public class CGuiTextComponent : MonoBehaviour
{
	private string m_Text = string.Empty;
	private int m_LocaId;

	public CGuiTextBox TextBox { get; set; }

	public string Text
	{
		get { return m_Text; }
		set
		{
			m_Text = value;
			if (TextBox != null)
			{
				TextBox.OnTextComponentChanged();
			}
		}
	}

	/// <summary>
	/// Setting a loca id sets the text to the localised string of that id.
	/// </summary>
	public int LocaId
	{
		get { return m_LocaId; }
		set
		{
			m_LocaId = value;
			Text = CDralaviaLocaManager.GetInstance().Get(value);
		}
	}
}
