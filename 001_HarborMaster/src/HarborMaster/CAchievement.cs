using System.Collections.Generic;
using System.Reflection;
using Dralavia.Xml;
using HarborMaster.KPI;
using HarborMaster;
using RailWorld.VSL;

//============================================================
/// <summary>
/// One achievement: a VSL graph (Data/Achievements/&lt;name&gt;.xml) whose "Achievement
/// Achieved" node names the title, description, image and reward and gathers the conditions.
/// The achievement is done once every condition has been completed, and its reward can then be
/// claimed once. The component sits on the achievement's object of the preloaded achievements
/// scene; CAchievementManager adds, updates and saves it.
/// </summary>
//============================================================
[Obfuscation(Exclude = true)]
public class CAchievement : CVslBehaviour
{
    public int uid = -1;
    public string AchievementName;
    public CAchievementInfo achievementInfo;

    private CRailWorldNodeContainer m_NodeContainer;
    private CAchievementAchievedNode m_AchievedNode;
    private bool m_bIsDone;
    private bool m_bIsClaimed;
    private int m_VersionNumber;

    public CRailWorldNodeContainer NodeContainer
    {
        get { return m_NodeContainer; }
    }

    public bool IsDone
    {
        get { return m_bIsDone; }
    }

    public bool IsClaimed
    {
        get { return m_bIsClaimed; }
    }

    public bool IsDirty
    {
        get { return m_NodeContainer != null && m_NodeContainer.Dirty; }
    }

    public int TitleLocaId
    {
        get { return m_AchievedNode != null ? m_AchievedNode.TitleLocaId : 0; }
    }

    public int DescriptionLocaId
    {
        get { return m_AchievedNode != null ? m_AchievedNode.DescriptionLocaId : 0; }
    }

    public CResourceTable Reward
    {
        get { return m_AchievedNode != null ? m_AchievedNode.Reward : null; }
    }

    public List<CAchievementCondition> GetConditions()
    {
        if (m_AchievedNode == null)
        {
            return new List<CAchievementCondition>();
        }
        return m_AchievedNode.GetConditions();
    }

    //==========================================================
    /// <summary>
    /// Builds the graph afresh, so an achievement added again starts over (not done, not
    /// claimed) until saved data is applied.
    /// </summary>
    //==========================================================
    public void OnAchievementAdded()
    {
        if (m_NodeContainer != null)
        {
            // The old graph's event nodes stop listening.
            m_NodeContainer.OnFinished();
        }

        m_NodeContainer = new CRailWorldNodeContainer();
        m_NodeContainer.VslBehaviour = this;
        m_NodeContainer.Achievement = this;

        if (XMLAsset != null)
        {
            m_NodeContainer.ParseXML(XMLAsset);
        }
        else
        {
            m_NodeContainer.ParseXML(CAchievementRegistry.AchievementDirAssetPathPrefix + AchievementName + ".xml");
        }

        XmlHelper.ParseInt(m_NodeContainer.XmlDocument.DocumentElement, "version", out m_VersionNumber);

        m_AchievedNode = m_NodeContainer.GetNode<CAchievementAchievedNode>();
        if (m_AchievedNode == null)
        {
            CDralaviaDebug.LogWarning("Could not find Achievement Achieved node in achievement XML: " + AchievementName);
        }

        m_bIsDone = false;
        m_bIsClaimed = false;

        m_NodeContainer.OnVSLStarted(true);
    }

    //==========================================================
    /// <summary>
    /// Runs the graph; the achievement becomes done (and stays done) in the update in which
    /// its last condition is completed.
    /// </summary>
    //==========================================================
    public void OnUpdate()
    {
        if (m_NodeContainer == null)
        {
            return;
        }

        try
        {
            m_NodeContainer.Update();
        }
        catch (System.Exception e)
        {
            throw new GameLogicException("Error while updating CAchievement " + AchievementName, e);
        }

        if (!m_bIsDone)
        {
            List<CAchievementCondition> conditions = GetConditions();
            if (conditions.Count > 0 && conditions.TrueForAll(_condition => _condition.ConditionCompleted))
            {
                m_bIsDone = true;
                m_NodeContainer.SetDirty();
            }
        }
    }

    //==========================================================
    /// <summary>
    /// Pays the reward of a done achievement once. Returns false when it is not done or was
    /// already claimed.
    /// </summary>
    //==========================================================
    public bool Claim()
    {
        if (!m_bIsDone || m_bIsClaimed)
        {
            return false;
        }

        m_bIsClaimed = true;
        m_NodeContainer.SetDirty();

        CResourceTable reward = Reward;
        if (reward != null)
        {
            CPlayerManager.Instance.GainResources(reward, new CResourceKPI(EKPIReason.REASON_ACHIEVEMENT));
        }

        CAchievementManager.Instance.NotifyAchievementClaimed(this);
        return true;
    }

    //==========================================================
    //==========================================================
    public CSerializedAchievement Serialize()
    {
        CDralaviaDebug.Assert(uid != -1, "Achievement uid is not set!");

        CSerializedAchievement data = new CSerializedAchievement();
        data.uid = uid;
        data.versionNumber = m_VersionNumber;
        data.isDone = m_bIsDone;
        data.isClaimed = m_bIsClaimed;
        data.alvarioId = achievementInfo != null ? achievementInfo.AlvarioId : -1;
        m_NodeContainer.SerializeToSaveGame(data);

        return data;
    }

    //==========================================================
    /// <summary>
    /// Restores done and claimed, and the node states when the save holds any.
    /// </summary>
    //==========================================================
    public void DeSerialize(CSerializedAchievement _data)
    {
        m_bIsDone = _data.isDone;
        m_bIsClaimed = _data.isClaimed;

        SimpleJSON.JSONNode nodes = _data.GetNodes();
        if (nodes != null && nodes.Count > 0)
        {
            m_NodeContainer.DeSerializeFromSaveGame(_data);
        }
    }
}
