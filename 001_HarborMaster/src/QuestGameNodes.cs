/*
 * Quest visual-scripting nodes that connect the node graph to game state: entity iteration,
 * function-asset lookup, resource tables for costs and rewards, and named quest triggers. The
 * reward node reads its table from an input contact in Update, before each trigger, and whenever
 * its Update Reward exec fires. The trigger-event node subscribes to trigger changes only while
 * playing. When its named trigger changes, it asks its container for an update, and Update then
 * re-reads the value and fires OnEvent.
 */
using System.Collections.Generic;
using RailWorld.VSL;
using UnityEngine;

[Dralavia.VSL.VSLNode("For Each Horse", "Quest/")]
public class CQuestForeachHorseNode : Dralavia.VSL.CVSLNode
{
  [Dralavia.VSL.NodeOutputContactField("Horse")] private CHorseContact m_HorseContact;

  //! Executed once for every horse

  [Dralavia.VSL.NodeOutputContactField("Loop")]
  private Dralavia.VSL.CExecContact m_LoopContact;


  public override void Update()
  {
    base.Update();
    // ForEachHorse runs once per horse entity, and each call executes the Loop output before the
    // next horse is visited.
    CEntityManager.Instance.ForEachEntityOfType<CEntityHorse>(ForEachHorse);
  }

  void ForEachHorse(CEntityHorse horse)
  {
    // The Horse output is set before Loop runs, so nodes reached through Loop read the horse of
    // the current pass.
    m_HorseContact.Value = horse;
    m_LoopContact.Execute();
  }
}

[Dralavia.VSL.VSLNode("Function", "Functions/")]
public class CQuestFunctionNode : Dralavia.VSL.CFunctionNode
{
  public override Dralavia.VSL.CVSLNodeContainer GetNodeContainer()
  {
    return new CRailWorldNodeContainer();
  }

  public override TextAsset GetFunctionAssetByName(string name)
  {
    return (CVSLFunctionManager.GetFunctionAssetByName(name));
  }
}

public class CQuestGenericCostsNode : CQuestDynamicResourcesNode
{
  //! item data for display / edit purposes
  List<CResourceItemData> m_ItemData;


  //! Expose quest costs resources 
  public List<CResourceItemData> CostsData
  {
    get
    {
      return m_ItemData;
    }
  }

  protected override void AdjustResources()
  {
    // generate the resource item table using the costs data
    m_ItemData = ResourceTable.GenerateResourceItems();
  }
}

[Dralavia.VSL.VSLNode("Generic Reward", "Generic/")]
public class CQuestGenericRewardNode : CQuestCollectRewardNode
{
  
  [Dralavia.VSL.NodeInputContactField("Resources")]
  CResourceContact m_ResourceContact;

  [Dralavia.VSL.NodeInputContactField("Update Reward")]
  Dralavia.VSL.CExecContact m_UpdateReward;

  public override void Initialize(int id, string name)
  {
    base.Initialize(id, name);

    if (m_UpdateReward != null)
    {
      m_UpdateReward.OnExec += () => UpdateTable();
      m_UpdateReward.UpdateNode = false;
    }
  }

  public override void Update()
  {
    base.Update();
    UpdateTable();
  }

  /// <summary>
  /// The table is refreshed before the base trigger logic runs, so that logic uses the current
  /// Resources input rather than a value from an earlier update.
  /// </summary>
  protected override void OnTrigger()
  {
    UpdateTable();
    base.OnTrigger();
  }

  void UpdateTable()
  {
    // The table reference is taken directly from the input contact each time, replacing whatever
    // m_ResourceTable held before.
    m_ResourceTable = m_ResourceContact.Value;
  }

  /// <summary>
  /// Returns false: the table is re-read from the Resources input, so the node reports that it
  /// should not be written out with the node.
  /// </summary>
  protected override bool SerializeResourceTable
  {
    get
    {
      return false;
    }
  }

}

[Dralavia.VSL.VSLNode("Generic Trigger Event", "Events/")]
public class CQuestGenericTriggerEventNode : Dralavia.VSL.CVSLNode
{
  [Dralavia.VSL.NodeInputContactField("TriggerName")]
  private Dralavia.VSL.CStringContact m_InputTriggerName;

  [Dralavia.VSL.NodeOutputContactField("Value")]
  private Dralavia.VSL.CFloatContact m_OutputValue;

  [Dralavia.VSL.NodeOutputContactField("Int Value")]
  private Dralavia.VSL.CIntContact m_OutputValueInt;

  [Dralavia.VSL.NodeOutputContactField("OnEvent")]
  private Dralavia.VSL.CExecContact m_OnEvent;
 
  public override void Initialize(int id, string name)
  {
    base.Initialize(id, name);

    // Subscribing only in play mode keeps edit-time graphs from listening. OnFinished removes the
    // handler, and only if CQuestTriggers still exists.
    if (Application.isPlaying)
    {
      CQuestTriggers.Instance.TriggerReceivers += OnQuestTriggerChanged;
    }
  }

  public override void OnFinished()
  {
    base.OnFinished();
    if (CQuestTriggers.Instance != null)
    {
      CQuestTriggers.Instance.TriggerReceivers -= OnQuestTriggerChanged;
    }
  }

  public override void Update()
  {
    base.Update();
    float value = 0f;
    // Outputs and OnEvent change only when the lookup succeeds; otherwise they keep their previous
    // values. For example, a value of 2.7 gives Value 2.7 and Int Value 2, while -0.5 gives Int
    // Value -1, since FloorToInt rounds down.
    if (CQuestTriggers.Instance.GetTriggerValue(m_InputTriggerName.Value, out value))
    {
      m_OutputValue.Value = value;
      m_OutputValueInt.Value = Mathf.FloorToInt(value);
      m_OnEvent.Execute();
    }
  }

  private void OnQuestTriggerChanged(string _TriggerName, float _Value)
  {
    // Only changes to the trigger named on the input request an update. The passed value is only
    // logged, because Update fetches it again from CQuestTriggers.
    if (_TriggerName == m_InputTriggerName.Value)
    {
      CDralaviaDebug.Log("OnQuestTriggerChanged: " + _TriggerName + " Value: " + _Value);
      ParentContainer.NotifyNodeNeedsUpdate(this);
    }
  }

}
