/*
 * Builds one child component for each GuiStatePanelAttribute on the concrete class and shows only
 * the panel that matches GuiState. During element init each panel type is created through its
 * parameterless constructor and parented to this component. It is then bound, lazy and inactive,
 * to the child transform named in the attribute and registered with the GUI logic.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

public abstract class CGuiLogicComponentWithStatePanels : CGuiLogicComponent
{
	// Fields ==========================================================================
	private int m_GuiState = -1;
	/// <summary>
	/// Keyed by PanelId; a repeated id replaces the earlier entry here, though both panels were
	/// created and registered.
	/// </summary>
	private Dictionary<int, CGuiLogicComponent> m_StatePanels = new Dictionary<int, CGuiLogicComponent>();

    // Methods =========================================================================
    // Overriden Methods -----------------------------------------------
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();
        // Fill in all state panels
        object[] CustomAttributes = GetType().GetCustomAttributes(typeof(GuiStatePanelAttribute), false);
		if (CustomAttributes != null)
		{
			foreach (object CustomAttr in CustomAttributes)
			{
				GuiStatePanelAttribute guiStatePanel = CustomAttr as GuiStatePanelAttribute;
				CGuiLogicComponent logicPanel = System.Activator.CreateInstance(guiStatePanel.PanelType) as CGuiLogicComponent;
				logicPanel.Parent = this;
				RectTransform panelTransform = FindTransform(guiStatePanel.RootName, true);
				logicPanel.Init(GuiLogic, panelTransform, true, false);
                GuiLogic.AddGuiComponent(logicPanel);
				m_StatePanels[guiStatePanel.PanelId] = logicPanel;
			}
		}
    }

    public int GuiState
	{
		set
		{
			// Starting at -1 lets the first real state take effect; setting the current state
			// again does nothing, and a state with no panel deactivates all of them.
			if (m_GuiState != value)
			{
				foreach(KeyValuePair<int, CGuiLogicComponent> statePanel in m_StatePanels)
				{
					if (statePanel.Value.RootElement != null)
            		{
						statePanel.Value.Active = (statePanel.Key == value);
					}
				}
				m_GuiState = value;
			}
		}
		get
		{
			return m_GuiState;
		}
	}
}
