/*
 * Repeatable, non-inherited class attribute binding a panel id to a root name and a panel type,
 * all set through its constructor.
 */
using HorseFarm;
using System;

[AttributeUsageAttribute(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
public class GuiStatePanelAttribute : Attribute
{
    public string RootName;
    public Type PanelType;
    public int PanelId = -1;

    public GuiStatePanelAttribute(int _panelId, string _rootName, Type _type)
    {
        PanelId= _panelId;
        RootName = _rootName;
        PanelType = _type;
    }
}
