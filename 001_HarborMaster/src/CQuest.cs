using System.Reflection;
using Dralavia;
using UnityEngine;
using System.Linq;
using Dralavia.VSL;
using Dralavia.Xml;
using static CRTypes;
using HarborMaster.KPI;
using RailWorld;
using RailWorld.VSL;

[Obfuscation(Exclude=true)]
public class CQuest : CVslBehaviour
{
    /// <summary>
    ///     The game logic VSL behaviour responible for handling this quest
    /// </summary>
    public CVslBehaviour VSLBehaviour 
    {
        get { return m_VSLBehaviour; }
        set { m_VSLBehaviour = value; }
    }

    /// <summary>
    ///     The quest's XML graph asset, taken from the VSL behaviour.
    /// </summary>
    public TextAsset XMLPath 
    {
        get { return m_VSLBehaviour.XMLAsset; }
        set { m_VSLBehaviour.XMLAsset = value; }
    }
    /// <summary>
    ///     The node container holding the quest's graph.
    /// </summary>
    public CRailWorldNodeContainer NodeContainer
    {
        get { return m_NodeContainer; }
    }
    
    /// <summary>
    ///     true if the quest has a finished ending, otherwise false.
    /// </summary>
    public bool IsDone
    {
        get { return m_bIsDone; }
    }

    /// <summary>
    ///     true if the quest has a successful end or is still working, otherwise false.
    ///     The type of ending is specified with a quest end node.
    /// </summary>
    public bool IsSuccessfull
    {
        get { return m_EndNode == null || m_EndNode.IsSuccessfull; }
    }

    /// <summary>
    ///     true if the quest state is i.e new.
    /// </summary>
    public bool IsNew
    {
        get { return m_IsNew; }
        set 
        { 
            if(m_IsNew != value)
            {
                m_IsNew = value;
                this.SetDirty();
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="CQuest"/> is dirty.
    /// </summary>
    public bool IsDirty
    {
        get{ return m_NodeContainer.Dirty; }
    }
    
    /// <summary>
    /// Gets a value indicating whether this <see cref="CQuest"/> is persistent.
    /// </summary>
    public bool IsPersistent
    {
        get { return m_Perstistent; }
    }

    /// <summary>
    ///   The State node used in this Quest.
    /// </summary>
    public CQuestStateNode StateNode
    {
        get { return m_State; }
    }
    
    /// <summary>
    ///   The CollectReward node used in this Quest.
    /// </summary>
    public CQuestCollectRewardNode RewardNode
    {
        get { return m_RewardNode; }
    }

    /// <summary>
    /// Gets the version number of the XML file.
    /// </summary>
    public int VersionNumer
    {
        get { return m_VersionNumer; }
    }

    /// <summary>
    /// True only after the reward node has been triggered and before it is activated; false when
    /// the quest has no reward node.
    /// </summary>
    public bool IsRewardCollectable
    {
        get 
        { 
            return (m_RewardNode != null) ? m_RewardNode.Triggered && !m_RewardNode.Activated : false ; 
        }
    }

    /// <summary>
    /// Accepts the quest. The player must do this before the quest will become active.
    /// </summary>
    public void AcceptQuest()
    {
        this.IsNew = false;
        CQuestManager.Instance.NotifyQuestAccepted(this);
    }

    public void CollectReward()
    {
        // Does nothing unless the reward is collectable. Activating the node last clears
        // IsRewardCollectable, so a second call grants nothing more.
        if(IsRewardCollectable == true)
        {
            var items = m_RewardNode.ResourceTable.GenerateResourceItems();
            CPlayerManager.Instance.AdjustResourceAmount(items, true,
                new CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_QUEST,uid));
            // Persistent quests report a different generation cause from ordinary ones.
            CPlayerManager.Instance.NotifyResourceGenerated((m_Perstistent) ? EResourceGenerationCause.QuestGenericReward : EResourceGenerationCause.QuestReward, items);

            m_RewardNode.Activate();
        }
    }
    
    /// <summary>
    /// Gets the resource table or <c>null</c> if reward node is <c>null</c>.
    /// </summary>
    /// <returns>The rewards or <c>null</c> if reward node is <c>null</c>.</returns>
    public CResourceTable GetRewardsOrNull()
    {
        if(m_RewardNode != null)
        {
            return m_RewardNode.ResourceTable;
        }
        return null;
    }

    public CQuestGenericCostsNode GetGenericCosts()
    {
        return m_NodeContainer.GetNode<CQuestGenericCostsNode>();
    }

    /// <summary>
    /// Gets the id of the text displayed on the play button (or open yard button) with a reward node or <c>0</c> if the reward node is <c>null</c>.
    /// </summary>
    /// <returns>The quest button text loca I.D or <c>0</c>.</returns>
    public int QuestButtonLocaID
    {
        get{ return (m_RewardNode != null) ? m_RewardNode.ButtonLocaID : 0; }
    }

    /// <summary>
    /// called when quest is added to the questmanager.
    /// </summary>
    /// <param name="_isNew"></param>
    public void OnQuestAdded(bool _isNew)
    {
        m_NodeContainer.OnVSLStarted(_isNew);
    }

    /// <summary>
    /// Marks the quest as dirty.
    /// </summary>
    public void SetDirty()
    {
        m_NodeContainer.SetDirty();
    }

    #region state node functions
    /// <summary>
    /// Requires a state node; unlike the text getters it does not check HasState first. -1 means
    /// there is no finished description.
    /// </summary>
    public bool HasFinishedDescription
    {
        get{ return m_State.QuestDescriptionFinishedLocaId != -1;}
    }

    public string GetDescriptionFinished()
    {
        if(m_State != null)
        {
            return m_State.DescriptionFinished;
        }
        return string.Empty;
    }

    public string GetDescription()
    {
        if(m_State != null)
        {
            return m_State.Description;
        }
        return string.Empty;
    }

    public string GetTitle()
    {
        if(m_State != null)
        {
            return m_State.Title;
        }
        return string.Empty;
    }

    /// <summary>
    /// These array getters return null, not an empty array, when there is no state node.
    /// </summary>
    public string[] GetStateTexts()
    {
        if(m_State != null)
        {
	        var texts = m_State.GetInputTexts();
	        return texts;
        }
        return null;
    }

    public string[] GetStateTipTexts()
    {
        if(m_State != null)
        {
	        var texts = m_State.GetTipTexts();
	        return texts;
        }
        return null;
    }

    public string[] GetStateProgressTexts()
    {
        if(m_State != null)
        {
	        var texts = m_State.GetInputProgressTexts();
	        return texts;
        }
        return null;
    }

    public float[] GetStateProgressPercentages()
    {
        if(m_State != null)
        {
	        var percentages = m_State.GetInputProgressPercentages();
	        return percentages;
        }
        return null;
    }

    public Sprite[] GetImages()
    {
        if(m_State != null)
        {
            return m_State.GetImages();
        }
        return null;
    }
    
    public Sprite[] GetTipImages()
    {
        if(m_State != null)
        {
            return m_State.GetTipImages();
        }
        return null;
    }

    public bool[] GetStates()
    {
        if(m_State != null)
        {
	        var stateList = m_State.GetInputStates();
	        return stateList;
        }
        return null;
    }

    /// <summary>
    /// Requires a state node; check HasState first.
    /// </summary>
    public EQuestGiver GetQuestGiver()
    {
        return m_State.QuestGiver;
    }
    
    public EQuestCategory GetQuestCategory()
    {
        return m_State.QuestCategory;
    }

    public bool HasState
    {
        get{ return m_State != null; }
    }
		
    #endregion
    
    /// <summary>
    /// Auto completes the quest.
    /// </summary>
    public void AutoComplete()
    {
        // Sets only the state node's override. The field is written directly, not through IsNew,
        // so this does not mark the container dirty.
        if(HasState)
        {
            m_State.OverrideQuestCompleted = true;
        }
        else
        {
            CDralaviaDebug.LogWarning("Cannot autocomplete quest " + uid + " because it has no state node.");
        }
        m_IsNew = false;
    }

    public void Abort()
    {
        m_bAborted = true;
    }

    /// <summary>
    /// Requires a state node.
    /// </summary>
    public bool IsAutoCompleted()
    {
        return m_State.OverrideQuestCompleted;
    }

    /// <summary>
    /// Must run before any other member that touches the node container. XMLPath reads through
    /// m_VSLBehaviour, so VSLBehaviour must be set first.
    /// </summary>
    public void Init()
    {
        m_NodeContainer = new CRailWorldNodeContainer();
        m_NodeContainer.VslBehaviour = m_VSLBehaviour;
        m_NodeContainer.Quest = this;

        if (XMLPath != null)
        {
            m_NodeContainer.ParseXML(XMLPath);
        }
        else
        {
            // use the gameobject name as the xml path
            m_NodeContainer.ParseXML("/Data/Resources/Data/Quests/" + gameObject.name + ".xml");
        }

        // The version is read from the root element and written into every save of this quest.
        XmlHelper.ParseInt(m_NodeContainer.XmlDocument.DocumentElement, "version", out m_VersionNumer);

        // get quest nodes
        m_EndNode = m_NodeContainer.GetNode("End") as CQuestEndNode;
        // Missing nodes only log a warning. Members that use these nodes either check for null or
        // assume the node exists.
        if (m_EndNode == null)
        {
            CDralaviaDebug.LogWarning("Could not find EndNode in quest XML: " + gameObject.name);
        }

        m_State = m_NodeContainer.GetNode("State") as CQuestStateNode;
        if (m_State == null)
        {
            CDralaviaDebug.LogWarning("Could not find StateNode in quest XML: " + gameObject.name);
        }

        m_RewardNode = m_NodeContainer.GetNode<CQuestCollectRewardNode>();
        if (m_RewardNode == null)
        {
            CDralaviaDebug.LogWarning("Could not find RewardNode in quest XML: " + gameObject.name);
        }

        // The quest counts as persistent if any node in its graph is persistent.
        m_Perstistent = false;
        foreach (var node in m_NodeContainer.Nodes)
        {
            var vslNode = node as CVSLNode;
            m_Perstistent = m_Perstistent || vslNode.IsPersistent;
        }
    }

    public void OnFinished()
    {
        if (m_NodeContainer != null)
            m_NodeContainer.OnFinished();
    }

    // Update is called once per frame
    public void Update()
    {
        try
        {
	    	m_FirstUpdate = false;
            m_NodeContainer.Update();
        }
        catch(System.Exception e)
        {
            // Wraps the error so the failing quest uid is reported.
            throw new HarborMaster.GameLogicException("Error while updating CQuest " + uid, e);
        }
        // Abort only sets a flag, so IsDone reflects it after the next Update, not immediately.
        m_bIsDone = (m_EndNode != null && m_EndNode.IsDone) || m_bAborted;
    }

    public CSerializedQuest Serialize()
    {
        // uid -1 means it was never assigned.
        CDralaviaDebug.Assert(uid != -1, "Quest uid is not set!");

        CSerializedQuest data = new CSerializedQuest();
        data.uid = uid;
        data.versionNumber = m_VersionNumer;
        data.isDone = m_bIsDone;
        data.isPersistent = m_Perstistent;
        data.isNew = IsNew;
        m_NodeContainer.SerializeToSaveGame(data);

        // done
        return data;
    }

    public void DeSerialize(CSerializedQuest _data)
    {
        try
        {
            // Assigning through the property marks the container dirty when the loaded value
            // differs.
            IsNew = _data.isNew;
            m_NodeContainer.DeSerializeFromSaveGame(_data);
        }
        catch(System.Exception e)
        {
            throw new GameConfigException("Failed deserializing quest " + _data.uid, e);
        }
    }

    CVslBehaviour  m_VSLBehaviour;  
    CRailWorldNodeContainer m_NodeContainer;
    bool m_bIsDone;
    bool m_IsNew;
    bool m_Perstistent;
	public int uid;
    CQuestEndNode m_EndNode;
    CQuestStateNode m_State;
    CQuestCollectRewardNode m_RewardNode;
    int m_VersionNumer;
    bool m_bAborted;
    
    private bool m_FirstUpdate = true;
}
