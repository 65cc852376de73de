using Dralavia;
using Dralavia.Xml;
using Dralavia.VSL;
using HarborMaster;

/// <summary>
/// Quest-state input; completion is the connected bool value or a forced override.
/// </summary>
[ContactFactory("State Input Contact")]
public class CStateInputContact : CGenericNodeContactValue<bool>
{
    public int TextLocaID { get; set; }

    public int TipTextLocaID { get { return m_TipTextLocaId; } set { m_TipTextLocaId = value; } }

    public bool IsHidden
    {
        get { return m_IsHidden; }
        set { m_IsHidden = value; }
    } 

    public bool StayCompleted
    {
        get { return m_StayCompleted; }
        set { m_StayCompleted = value; }
    } 

    private int m_TipTextLocaId = -1;
    private bool m_IsHidden = false;

    private bool m_StayCompleted = false;
    private bool m_IsCompletedOverride = false;
    /// <summary>
    /// Only StayCompleted states mark the quest container dirty, and only when the override
    /// actually changes; setting the same value twice does nothing.
    /// </summary>
    public void SetCompletedOverride(bool value)
    {
        bool oldValue = m_IsCompletedOverride;
        m_IsCompletedOverride = value;

        // Mark QuestContainer as dirty if the status has changed
        // so next Quest.ValidateStates() call can detect it
        if(StayCompleted && oldValue != value)
        {
            ((CVSLNode)Parent).ParentContainer.SetDirty();
        }
    }

    public bool IsCompleted()
    {
        return base.Value || m_IsCompletedOverride;
    }

    public string GetFormattedText()
    {
        string formattedText = CDralaviaLocaManager.GetInstance().Get(TextLocaID);
        return formattedText;
    }

    public string GetTipText()
    {
        // -1 means no tip, and GetTipText returns an empty string.
        if (TipTextLocaID == -1)
            return string.Empty;

        string tipText = CDralaviaLocaManager.GetInstance().Get(TipTextLocaID);
        return tipText;
    }

    /// <summary>
    /// Returns the formatted progress text for the first (commonly the only) connection of this Quest state.
    /// </summary>
    /// <returns></returns>
    public string GetFormattedProgress()
    {
        // Ensure we have one connection (we won't display the progress for nodes with multiple input connections)
        CDralaviaDebug.Assert(Connections != null && Connections.Count > 0, "QuestState Input is missing a connection!");

        string locaText;
        if(IsCompleted())
        {
            // Loca 39999 is the completed progress text and 40000 the in-progress text; both are
            // filled from the first connection's start node.
            locaText = CDralaviaLocaManager.GetInstance().Get(39999);
        }
        else
        {
            locaText = CDralaviaLocaManager.GetInstance().Get(40000);
        }
        
        string formattedProgressText = CNodeStringFormatter.GetFormattedText(locaText, this.Connections[0].StartNode);

        return formattedProgressText;
    }

    // Helper method to retrieve progress percentage calculated by comparing inputs A and B
    // e.g. if there are 5 Centaur visitors happy and goal is to have 20 Centaur visitors happy,
    // we return 0,25 (= 25% progress towards quest state completion)
    public float GetProgressPercentage()
    {
        // Ensure we have one connection (we won't display the progress for nodes with multiple input connections)
        CDralaviaDebug.Assert(Connections != null && Connections.Count > 0, "QuestState Input is missing a connection!");

        // Return 1f if this state is already completed
        if(IsCompleted())
        {
            return 1f;
        }
        
        // Get the start node of the first connection. This is the node we want to read the progress from.
        CNode startNode = Connections[0].StartNode;

        // Calc the progress as a float.
        int currentValue = 0, goalValue = 0;

        // A = Current progress (e.g. 5 Happy Centaurs)
        CTypedNodeContact inputA = startNode.GetInput("Input A") as CTypedNodeContact;
        var resultA = inputA.GetValueAsObject();
        // A value that fails to cast is logged and counted as 0 instead of throwing; a null value
        // also passes, because unboxing null to int throws a NullReferenceException that is not
        // caught here.
        try
        {
            currentValue = (int)resultA;
        }
        catch (System.InvalidCastException)
        {
            CDralaviaDebug.LogWarning("CStateInputContact: Could not cast Input A " + resultA + " to int.");
        }

        // B = Max Progress (e.g. 20 Happy Centaurs)
        CTypedNodeContact inputB = startNode.GetInput("Input B") as CTypedNodeContact;
        var resultB = inputB.GetValueAsObject();
        try
        {
            goalValue = (int)resultB;
        }
        catch (System.InvalidCastException)
        {
            CDralaviaDebug.LogWarning("CStateInputContact: Could not cast Input B " + resultB + " to int.");
        }

        // Float division: 5/20 gives 0.25, and a goal of 0 gives Infinity, or NaN when the current
        // value is also 0. The result is not clamped, so 30/20 gives 1.5.
        float percentage = (float)currentValue / goalValue;

        return percentage;
    }

    public override void Serialize(XmlNode myNode)
    {
        base.Serialize(myNode);

        XmlAttribute xmlAttribute = new XmlAttribute(myNode);
        xmlAttribute.Name = "TextLocaID";
        xmlAttribute.InnerText = TextLocaID.ToString();
        myNode.AddAttribute(xmlAttribute);

        xmlAttribute = new XmlAttribute(myNode);
        xmlAttribute.Name = "TipTextLocaID";
        xmlAttribute.InnerText = TipTextLocaID.ToString();
        myNode.AddAttribute(xmlAttribute);

        XmlHelper.AddAttribute(myNode, "isHidden", IsHidden.ToString());

        XmlHelper.AddAttribute(myNode, "stayCompleted", StayCompleted.ToString());
    }

    public override void DeSerialize(XmlNode myNode)
    {
        base.DeSerialize(myNode);

        int locaId;
        if (XmlHelper.ParseInt(myNode, "TextLocaID", out locaId))
        {
            TextLocaID = locaId;
        }

        if (XmlHelper.ParseInt(myNode, "TipTextLocaID", out locaId))
        {
            TipTextLocaID = locaId;
        }

        // A missing attribute leaves the bool at whatever value ParseBool writes through its out
        // parameter, not at the field's previous value.
        XmlHelper.ParseBool(myNode, "isHidden", out m_IsHidden);

        XmlHelper.ParseBool(myNode, "stayCompleted", out m_StayCompleted);
    }
};
