/*
 * Waits for a logic-manager event of a chosen action, optionally limited to a logic class name and
 * to quest parameters. It then executes the "On Triggered" exec output, or sets the "Triggered"
 * bool output once the "Trigger" input has armed it. Update arms the node by registering it as a
 * listener. OnLogicAction filters each event and calls SetLogicAdded on a match, which asks the
 * container for an Update; that Update removes the listener and produces the output. The filter
 * settings round-trip through XML, and the savegame keeps only the match flag.
 */
using System.Collections.Generic;
using Dralavia.VSL;
using Dralavia.Xml;

[VSLNode("Wait for Dialog", "Tutorial/")]
[NodeOutputContact("On Triggered", typeof (CExecContact))]
public class CQuestTutorialWaitForDialogNode : CQuestTutorialNode, ILogicManagerListener
{
  /// <summary>
  /// Parameters an event must carry; an empty or null entry matches anything.
  /// </summary>
  private string[] m_Params = new string[0];
  /// <summary>
  /// Set when a matching event has arrived; Update reacts to it.
  /// </summary>
  private bool m_LogicAdded;
  /// <summary>
  /// Set once the node has registered as a listener, so it registers only once per wait.
  /// </summary>
  private bool m_Triggered;
  private bool m_FilterByClassName;
  private string m_ClassName;
  private int m_NumQuestParameters;
  private CLogicManager.EAction m_Action;

  public bool LogicAdded
  {
    get
    {
      return this.m_LogicAdded;
    }
    set
    {
      this.m_LogicAdded = value;
    }
  }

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

  public bool FilterByClassName
  {
    get
    {
      return this.m_FilterByClassName;
    }
    set
    {
      this.m_FilterByClassName = value;
    }
  }

  public string ClassName
  {
    get
    {
      return this.m_ClassName;
    }
    set
    {
      this.m_ClassName = value;
    }
  }

  public int NumQuestParameters
  {
    get
    {
      return this.m_NumQuestParameters;
    }
    set
    {
      this.m_NumQuestParameters = value;
    }
  }

  public string[] Params
  {
    get
    {
      return this.m_Params;
    }
    set
    {
      this.m_Params = value;
    }
  }

  public CLogicManager.EAction Action
  {
    get
    {
      return this.m_Action;
    }
    set
    {
      this.m_Action = value;
    }
  }

  public override void Update()
  {
    base.Update();
    CGenericNodeContactValue<bool> input = this.GetInput("Trigger") as CGenericNodeContactValue<bool>;
    CGenericNodeContactValue<bool> output1 = this.GetOutput("Triggered") as CGenericNodeContactValue<bool>;
    CExecContact output2 = this.GetOutput("On Triggered") as CExecContact;
    // Exec path: the first Update registers the listener. Once a match has been recorded, each
    // Update removes the listener and executes the output.
    if (output2 != null)
    {
      if (!this.m_Triggered)
      {
        this.m_Triggered = true;
        CLogicManager.Instance.AddListener(this);
      }
      if (this.m_LogicAdded)
      {
        CLogicManager.Instance.RemoveListener(this);
        output2.Execute();
      }
    }
    if (input == null)
      return;
    // Bool path: the node is armed only while the "Trigger" input is true.
    if (!this.m_Triggered && input != null && input.Value)
    {
      this.m_Triggered = true;
      CLogicManager.Instance.AddListener(this);
    }
    if (!this.m_Triggered || !this.m_LogicAdded)
      return;
    CLogicManager.Instance.RemoveListener(this);
    // The bool output is written only when it exists and is still false.
    if (output1 == null || output1.Value)
      return;
    output1.Value = true;
  }

  /// <summary>
  /// Counts how many configured parameters are satisfied. An empty entry adds one, and a non-empty
  /// entry adds one for each equal string in the event's list. Example: configured {"A", ""} with
  /// event {"A", "B"} gives 1 + 1 = 2.
  /// </summary>
  private int CheckParams(List<string> _Params)
  {
    int num = 0;
    for (int index1 = 0; index1 < this.m_Params.Length; ++index1)
    {
      if (string.IsNullOrEmpty(this.m_Params[index1]))
      {
        ++num;
      }
      else
      {
        for (int index2 = 0; index2 < _Params.Count; ++index2)
        {
          if (this.m_Params[index1] == _Params[index2])
            ++num;
        }
      }
    }
    return num;
  }

  public void OnLogicAction(CLogic _Logic, CLogicManager.EAction _Action)
  {
    CDralaviaDebug.Log("Logic Event: " + _Action.ToString() + " Type: " + _Logic.GetType().Name);
    // Events with another action are dropped. When class filtering is on, events whose logic type
    // name differs from m_ClassName are dropped too.
    if (_Action != this.m_Action || this.m_FilterByClassName && !(this.m_ClassName == _Logic.GetType().Name))
      return;
    // NumQuestParameters only switches parameter matching on when it is above zero; the comparison
    // itself uses m_Params.Length.
    if (this.NumQuestParameters > 0)
    {
      ILogicQuestParameters logicQuestParameters = _Logic as ILogicQuestParameters;
      if (logicQuestParameters == null)
        return;
      int num = 0;
      List<string> questParameters = logicQuestParameters.GetQuestParameters();
      if (questParameters == null)
        return;
      num = this.CheckParams(questParameters);
      // A match needs the count to equal the number of configured parameters, e.g. 2 for two
      // entries.
      if (num != this.m_Params.Length)
        return;
    }
    this.SetLogicAdded();
  }

  private void SetLogicAdded()
  {
    this.m_LogicAdded = true;
    // Output is not produced inside the callback. The node requests an Update and fires from
    // there.
    this.ParentContainer.NotifyNodeNeedsUpdate(this);
    if (!this.TriggerSaving)
      return;
    this.ParentContainer.SetDirty();
  }

  public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
  {
    base.Serialize(myNode, serializedContacts, useReflection);
    // Writes one "param" child per entry, in array order, which DeSerialize reads back in the same
    // order.
    for (int index = 0; index < this.m_Params.Length; ++index)
    {
      string m_Param = this.m_Params[index];
      XmlElement childNode = new XmlElement(myNode);
      myNode.AddChild(childNode);
      childNode.Name = "param";
      childNode.InnerText = m_Param;
    }
    XmlHelper.AddAttribute(myNode, "action", this.m_Action.ToString());
    XmlHelper.AddAttribute(myNode, "filterClassName", this.m_FilterByClassName.ToString());
    XmlHelper.AddAttribute(myNode, "className", this.m_ClassName);
    XmlHelper.AddAttribute(myNode, "filterQuest", this.m_NumQuestParameters.ToString());
  }

  public override void DeSerialize(XmlNode myNode)
  {
    base.DeSerialize(myNode);
    // The first pass counts "param" children to size the array. The array is reallocated only when
    // the count differs.
    int length = 0;
    foreach (XmlNode childNode in (List<XmlNode>) myNode.ChildNodes)
    {
      if (childNode.Name == "param")
        ++length;
    }
    if (length != this.m_Params.Length)
      this.m_Params = new string[length];
    int index = 0;
    foreach (XmlNode childNode in (List<XmlNode>) myNode.ChildNodes)
    {
      if (childNode.Name == "param")
        this.m_Params[index++] = childNode.InnerText;
    }
    string s;
    // The action is replaced only when the attribute is present; otherwise the previous value
    // stays.
    if (XmlHelper.ParseString(myNode, "action", out s))
      this.m_Action = EnumExtensions.CEnumExtensions.ToEnum<CLogicManager.EAction>(s);
    XmlHelper.ParseBool(myNode, "filterClassName", out this.m_FilterByClassName);
    XmlHelper.ParseInt(myNode, "filterQuest", out this.m_NumQuestParameters);
    XmlHelper.ParseString(myNode, "className", out this.m_ClassName);
  }

  public override void SerializeToSavegame(IVSLSerializable serialized)
  {
    serialized.Set("t", this.m_LogicAdded);
  }

  public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
  {
    this.m_LogicAdded = serialized.GetBool("t");
    // A restored match also counts as registered, so the next Update fires at once without adding
    // a listener.
    this.m_Triggered = this.m_LogicAdded;
  }
}
