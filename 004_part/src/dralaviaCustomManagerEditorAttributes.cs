using System;

/// <summary>
/// Marks an editor type as the custom editor for a manager type (found by
/// CDralaviaMasterManager.SearchCustomEditorType).
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class dralaviaCustomManagerEditorAttributes : Attribute
{
    private Type m_IsEditorFor;

    public dralaviaCustomManagerEditorAttributes(Type _IsEditorFor)
    {
        m_IsEditorFor = _IsEditorFor;
    }

    /// <summary>
    /// The manager type the marked editor is made for.
    /// </summary>
    public Type IsEditorFor
    {
        get { return m_IsEditorFor; }
    }
}
