/*
 * Publishes one value, chosen by ValueType, on its int, float and string outputs. Constant types
 * hold a number or string loaded from XML. Live types read a game manager in UpdateValue: player
 * currencies, level, prestige, statistics counters, street and expansion-zone counts, or the daily
 * login bonus level. In play mode Initialize subscribes to the manager event for the live type,
 * and its handler only asks the container for an Update; OnFinished unsubscribes. With
 * UseStartupValue, the first computed value is frozen as StartupValue and saved in the savegame,
 * so outputs keep showing the value from that moment.
 */
using System.Collections.Generic;
using Dralavia.VSL;
using Dralavia.Xml;
using UnityEngine;

[VSLNode("Value Provider", "Value Provider/")]
[NodeOutputContact("Value", typeof (CIntContact))]
[NodeOutputContact("Value Float", typeof (CFloatContact))]
[NodeOutputContact("Value String", typeof (CStringContact))]
public class CQuestValueProvider : CVSLNode
{
  private int m_tmpProductSum;
  private CRTypes.EResourceType m_tmpProduct = CRTypes.EResourceType.NONE;
  /// <summary>
  /// When false, Initialize subscribes to no manager event, so live values refresh only when the
  /// node is updated for another reason.
  /// </summary>
  public bool TriggerOnValueChange = true;
  /// <summary>
  /// Holds the constant, or the last value read from a manager.
  /// </summary>
  private float m_Value;
  private bool m_UseStartupValue;
  private float m_StartupValue;
  /// <summary>
  /// Set by the StartupValue setter or by savegame loading; Update captures a startup value only
  /// while this is false.
  /// </summary>
  private bool m_bHasStartupValue;
  private string m_StringValue;

  public CQuestValueProvider.ValueTypeEnum ValueType { get; set; }

  public bool IsCurrentValueTypeIntConstant()
  {
    // These six types carry a number that is stored and serialized as "constantValue".
    return this.ValueType == CQuestValueProvider.ValueTypeEnum.ConstantValue || this.ValueType == CQuestValueProvider.ValueTypeEnum.SlotType || (this.ValueType == CQuestValueProvider.ValueTypeEnum.HorseType || this.ValueType == CQuestValueProvider.ValueTypeEnum.ResourceType) || (this.ValueType == CQuestValueProvider.ValueTypeEnum.ExhibitionCategory || this.ValueType == CQuestValueProvider.ValueTypeEnum.GuiMode);
  }

  public bool IsCurrentValueTypeStringConstant()
  {
    // These two types carry text that is stored and serialized as "StringValue".
    return this.ValueType == CQuestValueProvider.ValueTypeEnum.String || this.ValueType == CQuestValueProvider.ValueTypeEnum.EntityTypeName;
  }

  public float Value
  {
    get
    {
      // While UseStartupValue is on, the frozen startup value is returned, and m_Value has no
      // visible effect.
      return !this.UseStartupValue ? this.m_Value : this.m_StartupValue;
    }
    private set
    {
      this.m_Value = value;
    }
  }

  public bool UseStartupValue
  {
    get
    {
      return this.m_UseStartupValue;
    }
    set
    {
      this.m_UseStartupValue = value;
    }
  }

  public float StartupValue
  {
    get
    {
      return this.m_StartupValue;
    }
    set
    {
      this.m_StartupValue = value;
      this.m_bHasStartupValue = true;
      // Besides storing the value, this marks it as captured and dirties the container, so it
      // requires ParentContainer to be set.
      this.ParentContainer.SetDirty();
    }
  }

  private bool HasStartupValue
  {
    get
    {
      return this.m_bHasStartupValue;
    }
  }

  public string StringValue
  {
    get
    {
      // String types return the stored text, turning null into an empty string. Every other type
      // returns the numeric Value formatted with float.ToString, e.g. 12.5 becomes "12.5".
      if (this.IsCurrentValueTypeStringConstant())
      {
        if (this.m_StringValue == null)
          this.m_StringValue = string.Empty;
        return this.m_StringValue;
      }
      return this.Value.ToString();
    }
    set
    {
      this.m_StringValue = value;
    }
  }

  public override void OnVSLStarted(bool _isNew)
  {
    base.OnVSLStarted(_isNew);
    // Constant types receive no manager events, so they request one Update at start to push their
    // value to the outputs.
    if (!this.IsCurrentValueTypeIntConstant() && !this.IsCurrentValueTypeStringConstant())
      return;
    this.ParentContainer.NotifyNodeNeedsUpdate(this);
  }

  public override void Initialize(int id, string name)
  {
    base.Initialize(id, name);
    // Nothing is subscribed outside play mode or when change triggering is off. Types without a
    // case below, such as the constants and DailyLoginBonusLevel, never subscribe.
    if (!this.TriggerOnValueChange || !Application.isPlaying)
      return;
    switch (this.ValueType)
    {
      case CQuestValueProvider.ValueTypeEnum.VC:
      case CQuestValueProvider.ValueTypeEnum.RC:
      case CQuestValueProvider.ValueTypeEnum.XP:
        // VC, RC and XP share one event; OnPlayerDataChanged picks out the resource that matches
        // ValueType.
        CPlayerManager.Instance.delegatePlayerDataChanged += new System.Action<CRTypes.EResourceType, int, int>(this.OnPlayerDataChanged);
        break;
      case CQuestValueProvider.ValueTypeEnum.NumStreets:
        CStreetManager.Instance.delegateStreetsChanged += new System.Action(this.OnStreetsChanged);
        break;
      case CQuestValueProvider.ValueTypeEnum.LEVEL:
        CPlayerManager.Instance.delegateLevelUp += new System.Action(this.OnPlayerLevelChanged);
        break;
      case CQuestValueProvider.ValueTypeEnum.PRESTIGE:
        CPlayerManager.Instance.delegateHarborValuesChanged += new System.Action<Dictionary<CRTypes.EHarborValue, float>>(this.OnHarborValuesChanged);
        break;
      case CQuestValueProvider.ValueTypeEnum.NumUnlockedExpansionZones:
        CHomeTownManager.Instance.ExpansionZoneUnlocked += new System.Action<int>(this.OnExpansionZoneUnlocked);
        break;
      case CQuestValueProvider.ValueTypeEnum.TotalGuestsDeparted:
      case CQuestValueProvider.ValueTypeEnum.TotalGuestWishesFulfilled:
      case CQuestValueProvider.ValueTypeEnum.TotalHorseWishesFulfilled:
        CStatisticsManager.Instance.OnDataChanged += new System.Action<string>(this.OnStatisticDataChanged);
        break;
    }
  }

  public override void OnFinished()
  {
    base.OnFinished();
    // Every handler is removed whatever ValueType is. A manager whose Instance is null is skipped.
    if (CPlayerManager.Instance != null)
    {
      CPlayerManager.Instance.delegatePlayerDataChanged -= new System.Action<CRTypes.EResourceType, int, int>(this.OnPlayerDataChanged);
      CPlayerManager.Instance.delegateHarborValuesChanged -= new System.Action<Dictionary<CRTypes.EHarborValue, float>>(this.OnHarborValuesChanged);
      CPlayerManager.Instance.delegateLevelUp -= new System.Action(this.OnPlayerLevelChanged);
    }
    if (CProductionManager.Instance != null)
    {
      CProductionManager.Instance.OnResourceProduced -= new System.Action<HarborMaster.CProducedResource>(this.OnResourceProduced);
      CProductionManager.Instance.OnResourceProductionFinished -= new System.Action<CResourceProducer>(this.OnResourceProductionFinished);
    }
    if (CHomeTownManager.Instance != null)
      CHomeTownManager.Instance.ExpansionZoneUnlocked -= new System.Action<int>(this.OnExpansionZoneUnlocked);
    if (CStatisticsManager.Instance != null)
      CStatisticsManager.Instance.OnDataChanged -= new System.Action<string>(this.OnStatisticDataChanged);
    if (!(CStreetManager.Instance != null))
      return;
    CStreetManager.Instance.delegateStreetsChanged -= new System.Action(this.OnStreetsChanged);
  }

  private void OnStreetsChanged()
  {
    this.ParentContainer.NotifyNodeNeedsUpdate(this);
  }

  private void OnStatisticDataChanged(string _key)
  {
    // An Update is requested only when the changed key is the statistic this ValueType reads. For
    // example, TotalGuestsDeparted reacts only to KEY_TOTAL_GUESTS_DEPARTED.
    if ((this.ValueType != CQuestValueProvider.ValueTypeEnum.TotalGuestsDeparted || !(_key == CStatisticsManager.KEY_TOTAL_GUESTS_DEPARTED)) && (this.ValueType != CQuestValueProvider.ValueTypeEnum.TotalGuestWishesFulfilled || !(_key == CStatisticsManager.KEY_TOTAL_GUEST_WISHES_FULFILLED)) && (this.ValueType != CQuestValueProvider.ValueTypeEnum.TotalHorseWishesFulfilled || !(_key == CStatisticsManager.KEY_TOTAL_HORSE_WISHES_FULFILLED)))
      return;
    this.ParentContainer.NotifyNodeNeedsUpdate(this);
  }

  private void OnExpansionZoneUnlocked(int _zoneId)
  {
    this.ParentContainer.NotifyNodeNeedsUpdate(this);
  }

  private void OnResourceProduced(HarborMaster.CProducedResource _resource)
  {
    this.ParentContainer.NotifyNodeNeedsUpdate(this);
  }

  private void OnResourceProductionFinished(CResourceProducer _producer)
  {
    this.ParentContainer.NotifyNodeNeedsUpdate(this);
  }

  private void OnPlayerDataChanged(CRTypes.EResourceType _resource, int _oldValue, int _newValue)
  {
    // An Update is requested only when the changed resource matches ValueType, e.g. a VC change
    // for a VC provider.
    if ((this.ValueType != CQuestValueProvider.ValueTypeEnum.VC || _resource != CRTypes.EResourceType.VC) && (this.ValueType != CQuestValueProvider.ValueTypeEnum.RC || _resource != CRTypes.EResourceType.RC) && (this.ValueType != CQuestValueProvider.ValueTypeEnum.XP || _resource != CRTypes.EResourceType.XP))
      return;
    this.ParentContainer.NotifyNodeNeedsUpdate(this);
  }

  private void OnPlayerLevelChanged()
  {
    this.ParentContainer.NotifyNodeNeedsUpdate(this);
  }

  private void OnHarborValuesChanged(Dictionary<CRTypes.EHarborValue, float> _diffValues)
  {
    // Reacts only for PRESTIGE providers, and only when the changed harbor values include
    // PRESTIGE.
    if (this.ValueType != CQuestValueProvider.ValueTypeEnum.PRESTIGE || !_diffValues.ContainsKey(CRTypes.EHarborValue.PRESTIGE))
      return;
    this.ParentContainer.NotifyNodeNeedsUpdate(this);
  }

  public void SetConstantValue(float value)
  {
    // Only the six int-constant types accept a number here; string constants go through
    // StringValue.
    if (!this.IsCurrentValueTypeIntConstant())
      return;
    this.Value = value;
  }

  public override void Update()
  {
    base.Update();
    // The first Update with UseStartupValue and no captured value reads the live value and stores
    // it. The setter dirties the container so the value gets saved. Example: VC is 500 at that
    // moment and later rises to 800, yet the outputs keep showing 500.
    if (this.UseStartupValue && !this.HasStartupValue)
    {
      this.UpdateValue();
      this.StartupValue = this.m_Value;
    }
    // Without a startup value, the live value is reread on every Update. Constant types match no
    // case in UpdateValue and keep their stored value.
    if (!this.UseStartupValue)
      this.UpdateValue();
    // Each output receives the form that fits its type. The int output truncates toward zero, so
    // 7.9 becomes 7. String outputs are checked before float ones.
    foreach (CNodeContact output in this.m_Outputs)
    {
      CGenericNodeContactValue<int> genericNodeContactValue1 = output as CGenericNodeContactValue<int>;
      CGenericNodeContactValue<float> genericNodeContactValue2 = output as CGenericNodeContactValue<float>;
      CGenericNodeContactValue<string> genericNodeContactValue3 = output as CGenericNodeContactValue<string>;
      if (genericNodeContactValue1 != null)
        genericNodeContactValue1.Value = (int) this.Value;
      else if (genericNodeContactValue3 != null)
        genericNodeContactValue3.Value = this.StringValue;
      else if (genericNodeContactValue2 != null)
        genericNodeContactValue2.Value = this.Value;
    }
  }

  private void UpdateValue()
  {
    switch (this.ValueType)
    {
      case CQuestValueProvider.ValueTypeEnum.VC:
        this.Value = CPlayerManager.Instance.VC;
        break;
      case CQuestValueProvider.ValueTypeEnum.XP:
        this.Value = CPlayerManager.Instance.XP;
        break;
      case CQuestValueProvider.ValueTypeEnum.RC:
        this.Value = CPlayerManager.Instance.RC;
        break;
      case CQuestValueProvider.ValueTypeEnum.LEVEL:
        this.Value = (float) CPlayerManager.Instance.Level;
        break;
      case CQuestValueProvider.ValueTypeEnum.DailyLoginBonusLevel:
        // Without a current game logic instance, the previous value is kept.
        if (!(CGameLogic.currentInstance != null))
          break;
        this.Value = (float) CGameLogic.currentInstance.dailyLoginData.currentBonusLevel;
        break;
      case CQuestValueProvider.ValueTypeEnum.PRESTIGE:
        this.Value = CStaticDataManager.Instance.GetGuestGenerationTable().GetPrestigeAbsolutValue();
        break;
      case CQuestValueProvider.ValueTypeEnum.TotalGuestsDeparted:
        this.Value = (float) CStatisticsManager.Instance.GetStatisticValueInt(CStatisticsManager.KEY_TOTAL_GUESTS_DEPARTED);
        break;
      case CQuestValueProvider.ValueTypeEnum.TotalGuestWishesFulfilled:
        this.Value = (float) CStatisticsManager.Instance.GetStatisticValueInt(CStatisticsManager.KEY_TOTAL_GUEST_WISHES_FULFILLED);
        break;
      case CQuestValueProvider.ValueTypeEnum.TotalHorseWishesFulfilled:
        this.Value = (float) CStatisticsManager.Instance.GetStatisticValueInt(CStatisticsManager.KEY_TOTAL_HORSE_WISHES_FULFILLED);
        break;
      case CQuestValueProvider.ValueTypeEnum.NumStreets:
        this.Value = (float) CStreetManager.Instance.NumStreets;
        break;
      case CQuestValueProvider.ValueTypeEnum.NumUnlockedExpansionZones:
        this.Value = (float) CHomeTownManager.Instance.GetUnlockedExpansionZones().Count;
        break;
    }
  }

  public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
  {
    base.Serialize(myNode, serializedContacts, useReflection);
    XmlAttribute attribute = new XmlAttribute(myNode);
    attribute.Name = "valueType";
    attribute.InnerText = this.ValueType.ToString();
    myNode.AddAttribute(attribute);
    // Only one of the two value attributes is written, chosen by type; live types write neither.
    if (this.IsCurrentValueTypeIntConstant())
    {
      attribute = new XmlAttribute(myNode);
      attribute.Name = "constantValue";
      attribute.InnerText = this.Value.ToString();
      myNode.AddAttribute(attribute);
    }
    else if (this.IsCurrentValueTypeStringConstant())
    {
      attribute = new XmlAttribute(myNode);
      attribute.Name = "StringValue";
      attribute.InnerText = this.StringValue.ToString();
      myNode.AddAttribute(attribute);
    }
    XmlHelper.AddAttribute(myNode, "useStartupValue", this.m_UseStartupValue.ToString());
    XmlHelper.AddAttribute(myNode, "triggerOnValueChange", this.TriggerOnValueChange.ToString());
  }

  public override void DeSerialize(XmlNode myNode)
  {
    base.DeSerialize(myNode);
    string s;
    if (!XmlHelper.ParseString(myNode, "valueType", out s))
      return;
    this.ValueType = EnumExtensions.CEnumExtensions.ToEnum<CQuestValueProvider.ValueTypeEnum>(s);
    if (this.IsCurrentValueTypeIntConstant())
    {
      float result;
      // A missing constant or string attribute also returns early, so useStartupValue and
      // triggerOnValueChange are then not read.
      if (!XmlHelper.ParseFloat(myNode, "constantValue", out result))
        return;
      this.Value = result;
    }
    else if (this.IsCurrentValueTypeStringConstant())
    {
      string result;
      if (!XmlHelper.ParseString(myNode, "StringValue", out result))
        return;
      this.StringValue = result;
    }
    XmlHelper.ParseBool(myNode, "useStartupValue", out this.m_UseStartupValue);
    bool result1 = false;
    if (!XmlHelper.ParseBool(myNode, "triggerOnValueChange", out result1))
      return;
    this.TriggerOnValueChange = result1;
  }

  public override void SerializeToSavegame(IVSLSerializable serialized)
  {
    base.SerializeToSavegame(serialized);
    // The savegame holds only the startup value; the live value is read again after loading.
    serialized.Set("s", this.m_StartupValue);
  }

  public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
  {
    base.DeSerializeFromSaveGame(serialized);
    this.m_StartupValue = serialized.GetFloat("s");
    // After a load the startup value counts as captured, so Update never overwrites it.
    this.m_bHasStartupValue = true;
  }

  public override bool HasSavegameSerialization
  {
    get
    {
      return true;
    }
  }

  /// <summary>
  /// Types are stored in XML by name through ToString and ToEnum, so renaming a member breaks
  /// existing data.
  /// </summary>
  public enum ValueTypeEnum
  {
    String,
    EntityTypeName,
    ConstantValue,
    SlotType,
    HorseType,
    ResourceType,
    ExhibitionCategory,
    GuiMode,
    VC,
    RC,
    XP,
    LEVEL,
    PRESTIGE,
    DailyLoginBonusLevel,
    TotalGuestsDeparted,
    TotalGuestWishesFulfilled,
    TotalHorseWishesFulfilled,
    NumStreets,
    NumUnlockedExpansionZones,
  }
}
