using System;
using System.Collections.Generic;

/// <summary>
/// Input for CMultiChoiceDialog. The callback receives m_Identifier and the released button's event
/// id.
/// </summary>
public class CMultiChoiceDialogParams : CLogicParams{
  /// <summary>
  /// The identifier passed back to the dialog callback.
  /// </summary>
  public string m_Identifier;

    /// <summary>
    /// The title loca identifier.
    /// </summary>
    public int m_TitleLocaId;

    /// <summary>
    /// Empty arrays by default, so the loca lookup never gets null parameters.
    /// </summary>
    public object[] m_TitleLocaParams = new object[0];

    /// <summary>
    /// The desc loca identifier.
    /// </summary>
    public int m_DescLocaId;
    public object[] m_DescriptionLocaParams = new object[0];
    /// <summary>
    /// Override this to reuse the dialog logic with a different scene layout.
    /// </summary>
    public string m_Scene = "MultiChoiceDialog";

    /// <summary>
    /// The button text element names with their loca identifiers.
    /// </summary>
    public KeyValuePair<string, int>[] m_ButtonTexts;

  public Action<string, string> DialogCallback;

  public CMultiChoiceDialogParams() {
  }
}
