using UnityEngine;


using HarborMaster;
using Dralavia.VSL;

/// <summary>
/// Premium Packages Bar Button Clicked Event Node.
/// </summary>
[VSLNode("Sidebar Button Clicked", "Events/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
public class CPremiumPackagesBarButtonClickedNode : CEventNodeBase
{
    /// <summary>
    /// Event data we need to process
    /// </summary>
    public class CPremiumPackagesBarButtonClickedEventData : CEventNodeBase.IEventData
    {
        public CPremiumPackagesBarButtonData ButtonData;
    }

    #region Public Members
    /// <summary>
    /// Initialize method.
    /// </summary>
    /// <param name="id">Node ID</param>
    /// <param name="name">Node Name</param>
    public override void Initialize(int id, string name)
    {
        base.Initialize(id, name);

        // Subscribed only in play mode; the manager instance is not used in the editor.
        if (Application.isPlaying)
        {
            CPremiumPackageManager.Instance.delegatePackagesBarButtonPressed += OnPackagesBarButtonPressed;
        }
    }

    /// <summary>
    /// Tear-down.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        // Teardown can run after the manager is gone, so Instance is checked first.
        if (CPremiumPackageManager.Instance != null)
        {
            CPremiumPackageManager.Instance.delegatePackagesBarButtonPressed -= OnPackagesBarButtonPressed;
        }
    }
    #endregion

    #region Event Handling
    /// <summary>
    /// Delegate for Button Pressed event.
    /// </summary>
    private void OnPackagesBarButtonPressed(CPremiumPackagesBarButtonData _buttonData)
    {
        CPremiumPackagesBarButtonClickedEventData data = new CPremiumPackagesBarButtonClickedEventData();
        data.ButtonData = _buttonData;

        // Clicks are queued, and ProcessEvent later writes the tag to the output.
        this.AddEventData(data);
    }

    protected override void ProcessEvent(CEventNodeBase.IEventData _evt)
    {
        CPremiumPackagesBarButtonClickedEventData eventData = (CPremiumPackagesBarButtonClickedEventData)_evt;

        m_OutputTag.Value = eventData.ButtonData.Tag;
    }
    #endregion

    #region Node Data
    /// <summary>
    /// Node Output: Button tag
    /// </summary>
    [NodeOutputContactField("Tag")]
    CStringContact m_OutputTag = null;
    #endregion
}
