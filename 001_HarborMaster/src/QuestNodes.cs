/*
 * Value-provider nodes that count or describe entities for quest graphs. The count nodes reset a
 * counter in Update and pass every entity of one type from CEntityManager through optional
 * filters, then write the total to their Count output. The guest counter requests one update when
 * the VSL starts, if configured to. The horse counter also requests an update on every horse added
 * or removed. Filter options round-trip through XML attributes, and the info nodes set -1 on their
 * outputs when the entity is not of the expected type.
 */
using System.Collections.Generic;

[Dralavia.VSL.NodeOutputContact("Count", typeof(Dralavia.VSL.CIntContact))]
[Dralavia.VSL.VSLNode("Guest Count", "Value Provider/")]
public class CQuestGuestCountNode : Dralavia.VSL.CVSLNode
{
  /// <summary>
  /// Scratch total, reset at the start of each Update and incremented by the Count callback.
  /// </summary>
  int m_TmpCount = 0;

  public bool UpdateOnStartup = true;

  public bool FilterAcceptedEnabled = true;

  public bool FilterReadyForDepartureEnabled = true;

  public CQuestGuestCountNode()
  {
  }

  public override void Initialize(int id, string name)
  {
    base.Initialize(id, name);
  }

  public override void OnVSLStarted(bool _isNew)
  {
    base.OnVSLStarted(_isNew);

    if (UpdateOnStartup)
    {
      ParentContainer.NotifyNodeNeedsUpdate(this);
    }
  }

  public override void OnFinished()
  {
    base.OnFinished();
  }

  public override void Update()
  {
    base.Update();
    m_TmpCount = 0;

    CEntityManager.Instance.ForEachEntityOfType<CEntityHuman>(Count);
    
    // The Count output is declared by the class attribute and fetched by name. If the cast fails,
    // the total is computed but not written.
    CGenericNodeContactValue<int> outputCountContact = GetOutput("Count") as CGenericNodeContactValue<int>;
    if (outputCountContact != null)
    {
      outputCountContact.Value = m_TmpCount;
    }

  }

  private void Count (CEntityHuman ent)
  {
    // With both filters on, out of three humans (one linked to the main building, one with a
    // departure wish, one with another wish), only the departure-wish human is counted, giving 1.
    if (FilterAcceptedEnabled && ent.LinkedEntity is CEntityMainBuilding)
    {
      return;
    }

    if (FilterReadyForDepartureEnabled && !CCharacterWishManager.Instance.IsWishDepature(ent.WishId))
    {
      return;
    }

    m_TmpCount++;
  }

  public override void Serialize(Dralavia.Xml.XmlNode myNode, Dictionary<CNodeContact, Dralavia.Xml.XmlElement> serializedContacts, bool useReflection)
  {
    base.Serialize(myNode, serializedContacts, useReflection);

    Dralavia.Xml.XmlHelper.AddAttribute(myNode, "updateOnStartup", UpdateOnStartup.ToString());
    Dralavia.Xml.XmlHelper.AddAttribute(myNode, "filterAccepted", FilterAcceptedEnabled.ToString());
    Dralavia.Xml.XmlHelper.AddAttribute(myNode, "filterReadyForDeparture", FilterReadyForDepartureEnabled.ToString());
  }

  public override void DeSerialize(Dralavia.Xml.XmlNode myNode)
  {
    base.DeSerialize(myNode);

    // The attribute names must match those written in Serialize for the options to round-trip.
    Dralavia.Xml.XmlHelper.ParseBool(myNode, "updateOnStartup", out UpdateOnStartup);
    Dralavia.Xml.XmlHelper.ParseBool(myNode, "filterAccepted", out FilterAcceptedEnabled);
    Dralavia.Xml.XmlHelper.ParseBool(myNode, "filterReadyForDeparture", out FilterReadyForDepartureEnabled);
  }
}

[Dralavia.VSL.VSLNode("Guest Info", "Value Provider/")]
public class CQuestGuestInfo : CQuestCharacterInfo
{
  [Dralavia.VSL.NodeOutputContactField("Level")]
  private Dralavia.VSL.CIntContact m_LevelContact;

  [Dralavia.VSL.NodeOutputContactField("Budget")]
  private Dralavia.VSL.CIntContact m_Budget;

  [Dralavia.VSL.NodeOutputContactField("Budget Left")]
  private Dralavia.VSL.CIntContact m_BudgetLeft;

  [Dralavia.VSL.NodeOutputContactField("Departure Factor")]
  private Dralavia.VSL.CFloatContact m_DepartureFactor;

  public override void Update()
  {
    base.Update();
  }

  protected override void UpdateOutputs(CEntity _entity)
  {
    base.UpdateOutputs(_entity);

    // The outputs are read from the entity input, m_Entity.Value, not from the _entity argument.
    CEntityHuman human = m_Entity.Value as CEntityHuman;

    if (human != null)
    {
      m_LevelContact.Value = human.Level;
      m_BudgetLeft.Value = human.WishBudgetLeft;
      m_Budget.Value = human.WishBudget;
      m_DepartureFactor.Value = human.DepatureFactor;
    }
    else
    {
      // -1 on every output marks that no guest entity is connected.
      m_LevelContact.Value = -1;
      m_BudgetLeft.Value = -1;
      m_Budget.Value = -1;
      m_DepartureFactor.Value = -1f;
    }

  }
}

[Dralavia.VSL.NodeOutputContact("Count", typeof(Dralavia.VSL.CIntContact))]
[Dralavia.VSL.VSLNode("Horse Count", "Value Provider/")]
public class CQuestHorseCountNode : Dralavia.VSL.CVSLNode
{
  int m_TmpCount = 0;

  //! whether only horses with EntityId are counted
  public bool FilterId = false;

  //! value set by XML file which entity we are interested in
  public int EntityId = 0;

  public CQuestHorseCountNode()
  {
  }

  public override void Initialize(int id, string name)
  {
    base.Initialize(id, name);
    // Subscription depends on the manager existing at initialisation, and OnFinished removes both
    // handlers with the same check.
    if (CEntityManager.Instance != null)
    {
      CEntityManager.Instance.OnEntityAdded += OnEntityAdded;
      CEntityManager.Instance.OnEntityRemoved += OnEntityRemoved;
    }
  }

  public override void OnVSLStarted(bool _isNew)
  {
    base.OnVSLStarted(_isNew);
    ParentContainer.NotifyNodeNeedsUpdate(this);
  }

  public override void OnFinished()
  {
    if (CEntityManager.Instance != null)
    {
      CEntityManager.Instance.OnEntityAdded -= OnEntityAdded;
      CEntityManager.Instance.OnEntityRemoved -= OnEntityRemoved;
    }
    base.OnFinished();
  }

  private void OnEntityAdded(CEntity _entity)
  {
    // Only horse changes mark the node for update; the count itself is recomputed in Update.
    if (_entity is CEntityHorse)
    {
      ParentContainer.NotifyNodeNeedsUpdate(this);
    }
  }

  private void OnEntityRemoved(CEntity _entity)
  {
    if (_entity is CEntityHorse)
    {
      ParentContainer.NotifyNodeNeedsUpdate(this);
    }
  }

  public override void Update()
  {
    base.Update();
    m_TmpCount = 0;

    CEntityManager.Instance.ForEachEntityOfType<CEntityHorse>(Count);

    CGenericNodeContactValue<int> outputCountContact = GetOutput("Count") as CGenericNodeContactValue<int>;
    if (outputCountContact != null)
    {
      outputCountContact.Value = m_TmpCount;
    }

  }

  private void Count(CEntityHorse ent)
  {
    // With FilterId true and EntityId 12, only horses whose description Id is 12 are counted. With
    // FilterId false, every horse counts.
    if (FilterId && ent.DescriptionContainer.Id != EntityId)
    {
      return;
    }

    m_TmpCount++;
  }

  public override void Serialize(Dralavia.Xml.XmlNode myNode, Dictionary<CNodeContact, Dralavia.Xml.XmlElement> serializedContacts, bool useReflection)
  {
    base.Serialize(myNode, serializedContacts, useReflection);
    
    Dralavia.Xml.XmlAttribute node = new Dralavia.Xml.XmlAttribute(myNode);
    node.Name = "entityId";
    node.InnerText = EntityId.ToString();
    myNode.AddAttribute(node);

    Dralavia.Xml.XmlHelper.AddAttribute(myNode, "filterId", FilterId.ToString());
  }

  public override void DeSerialize(Dralavia.Xml.XmlNode myNode)
  {
    base.DeSerialize(myNode);

    int tmpVal;
    // If entityId cannot be parsed, EntityId keeps its current value.
    if (Dralavia.Xml.XmlHelper.ParseInt(myNode, "entityId", out tmpVal))
    {
      EntityId = tmpVal;
    }

    Dralavia.Xml.XmlHelper.ParseBool(myNode, "filterId", out FilterId);
  }
}

[Dralavia.VSL.VSLNode("Horse Info", "Value Provider/")]
public class CQuestHorseInfo : CQuestCharacterInfo
{
  [System.Obsolete("Only left for backward compatibility. Use m_Entity now")]
  [Dralavia.VSL.NodeInputContactField("Horse")]
  CHorseContact m_Horse;

  [Dralavia.VSL.NodeOutputContactField("AgeGroup")]
  Dralavia.VSL.CIntContact m_AgeGroupContact;

  [Dralavia.VSL.NodeOutputContactField("Level")]
  Dralavia.VSL.CIntContact m_LevelContact;

  [Dralavia.VSL.NodeOutputContactField("Horse Type")]
  Dralavia.VSL.CIntContact m_HorseType;

  public override void Update()
  {
    base.Update();

    // The legacy Horse input takes over the entity passed to UpdateOutputs; an empty input falls
    // back to the entity input, and with neither connected every output becomes -1.
    if (m_Horse.Value != null)
    {
      UpdateOutputs(m_Horse.Value);
    }
    else
    {
      UpdateOutputs(m_Entity.Value);
    }
  }

  protected override void UpdateOutputs(CEntity _entity)
  {
    base.UpdateOutputs(_entity);

    // A null entity or one that is not a horse sets all three outputs to -1. The horse race is
    // written as its integer value.
    CEntityHorse horse = _entity as CEntityHorse;
    if (horse != null)
    {
      m_AgeGroupContact.Value = horse.GetAgingGroup();
      m_LevelContact.Value = horse.GetHorseLevel();
      m_HorseType.Value = (int)horse.GetHorseRace();
    }
    else
    {
      m_AgeGroupContact.Value = -1;
      m_LevelContact.Value = -1;
      m_HorseType.Value = -1;
    }
  }
}
