/*
 * Turns GUI mode changes into trigger events for a visual scripting graph. At runtime Initialize
 * subscribes to the GUI handler's mode-changed delegate. Each change is queued as event data, and
 * ProcessEvent later writes the mode to the "Mode" output as an integer. OnFinished removes the
 * subscription.
 */
using Dralavia.VSL;
using UnityEngine;

[VSLNode("Gui Mode Changed", "Events/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
public class CGuiModeChangedEventNode : CEventNodeBase
{
	#region EventData
	//==========================================================
	// Inner Classes
	//==========================================================
	// Event Data
	public class CGuiModeChangedEventData : IEventData
	{
		public CGuiHandler.MODE Mode; 

		public CGuiModeChangedEventData(CGuiHandler.MODE _mode)
		{
			Mode = _mode;
		}
	}
	#endregion

	// Output Contacts
	[NodeOutputContactField("Mode")]
	private CIntContact m_OutputMode;

	// Methods -------------------------------------------------------------
	public override void Initialize(int id, string name)
	{
		base.Initialize(id, name);
		// Only do Init if we are at runtime
		if (Application.isPlaying)
		{
			CGuiHandler.Instance.delegateModeChanged += OnGuiModeChanged;
		}
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Unsubscribing is skipped when no handler instance exists.
		if (CGuiHandler.Instance != null)
		{
			CGuiHandler.Instance.delegateModeChanged -= OnGuiModeChanged;
		}
	}

	// Message Callbacks --------------------------------------------------
	private void OnGuiModeChanged(CGuiHandler.MODE _mode)
	{
		CGuiModeChangedEventData data = new CGuiModeChangedEventData(_mode);
		AddEventData(data);
	}

	// Overriden Methods ---------------------------------------------------
	protected override void ProcessEvent(IEventData _evt)
	{
		// Cast to event data types and appropriately update the outputs
		CGuiModeChangedEventData data = (CGuiModeChangedEventData)_evt;
		// The enum is stored as its integer value because the output contact holds an int.
		m_OutputMode.Value = (int)data.Mode;
	}
}
