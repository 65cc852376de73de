/*
 * Visual-script trigger node that fires when a horse is sold. Initialize subscribes to
 * CEntityManager.OnHorseSold only in play mode, and OnFinished unsubscribes. Each sale whose horse
 * passes EntityMatchesFilter is queued as event data, and ProcessEvent puts that sale's profit
 * table on the "Gained Resources" output.
 */
using UnityEngine;
using Dralavia.VSL;

[VSLNode("Horse Sold Event", "Events/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
public class CHorseSoldEventNode : CEntityEventNodeBase
{
  public class CHorseSoldEventData : CEntityEventData
  {
    public CResourceTable profit;

    public CHorseSoldEventData(CEntity _entity, CResourceTable _profit) : base (_entity)
    {
      profit = _profit;
    }
  }

  [NodeOutputContactField("Gained Resources")]
  private CResourceContact m_OutputContactProfit;

  public override void Initialize(int id, string name)
  {
    base.Initialize(id, name);

    if (UnityEngine.Application.isPlaying)
      CEntityManager.Instance.OnHorseSold += OnHorseSold;
  }

  public override void OnFinished()
  {
    base.OnFinished();

    // The null check covers the manager already being gone when the node finishes.
    if (CEntityManager.Instance != null)
      CEntityManager.Instance.OnHorseSold -= OnHorseSold;
  }

  private void OnHorseSold(CEntityHorse _horse, CResourceTable _profit)
  {
    if ( EntityMatchesFilter(_horse) )
    {
      CHorseSoldEventData evt = new CHorseSoldEventData(_horse, _profit);
      AddEventData(evt);
    }
  }

  protected override void ProcessEvent(IEventData _evt)
  {
    base.ProcessEvent(_evt);

    CHorseSoldEventData evt = (CHorseSoldEventData)_evt;

    m_OutputContactProfit.Value = evt.profit;
  }
}
