/*
 * Fires the "On Triggered" exec output once the game's edit mode equals the "BuildMode Enabled"
 * input. The first Update subscribes to edit-mode changes and also compares against the current
 * mode. A matching state sets the finished flag, either at once or later in the change handler,
 * which asks the container for another Update. That Update executes the output, unsubscribes and
 * clears both flags, so the node can wait again. Only the finished flag goes into the savegame.
 */
using Dralavia.VSL;

[VSLNode("Wait for BuildMode", "Tutorial/")]
[NodeOutputContact("On Triggered", typeof (CExecContact))]
public class CQuestTutorialWaitForBuildModeNode : CQuestTutorialNode
{
  [NodeInputContactField("BuildMode Enabled")]
  private CBoolContact m_InputBuildModeTarget;
  /// <summary>
  /// Set once listeners are attached, so later Updates don't subscribe again.
  /// </summary>
  private bool m_Triggered;
  private bool m_TransitionFinished;

  public bool Triggered
  {
    get
    {
      return this.m_Triggered;
    }
    set
    {
      this.m_Triggered = value;
    }
  }

  private void AttachEventListeners()
  {
    CEntityManager.Instance.OnEditModeChanged += new System.Action<bool>(this.OnEditModeChanged);
  }

  private void DetachEventListeners()
  {
    CEntityManager.Instance.OnEditModeChanged -= new System.Action<bool>(this.OnEditModeChanged);
  }

  private void WaitForBuildMode()
  {
    if (this.m_Triggered)
      return;
    this.AttachEventListeners();
    // The current mode is checked directly because no change event arrives if the mode already
    // matches when waiting starts.
    if ((this.m_InputBuildModeTarget as CGenericNodeContactValue<bool>).Value == CEntityManager.Instance.EditModeEnabled)
      this.m_TransitionFinished = true;
    this.m_Triggered = true;
  }

  public override void Update()
  {
    base.Update();
    CExecContact output = this.GetOutput("On Triggered") as CExecContact;
    this.WaitForBuildMode();
    if (!this.m_TransitionFinished)
      return;
    output.Execute();
    this.DetachEventListeners();
    // Clearing both flags makes the next Update attach listeners again and start a fresh wait.
    this.m_Triggered = false;
    this.m_TransitionFinished = false;
  }

  private void OnEditModeChanged(bool _enabled)
  {
    this.HandleEditModeChanged(_enabled);
  }

  private void HandleEditModeChanged(bool _enabled)
  {
    if ((this.m_InputBuildModeTarget as CGenericNodeContactValue<bool>).Value != _enabled)
      return;
    this.m_TransitionFinished = true;
    // Marks the container dirty only when TriggerSaving is on, so the finished state can be saved
    // before the follow-up Update runs.
    if (this.TriggerSaving)
      this.ParentContainer.SetDirty();
    this.ParentContainer.NotifyNodeNeedsUpdate(this);
  }

  public override void SerializeToSavegame(IVSLSerializable serialized)
  {
    serialized.Set("t", this.m_TransitionFinished);
  }

  public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
  {
    this.m_TransitionFinished = serialized.GetBool("t");
    // A restored finished state also counts as triggered, so the next Update fires without
    // subscribing. An unfinished one leaves Triggered false, so waiting starts again.
    this.m_Triggered = this.m_TransitionFinished;
  }

  public override bool HasSavegameSerialization
  {
    get
    {
      return true;
    }
  }
}
