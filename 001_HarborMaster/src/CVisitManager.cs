/*
 * Tracks help actions during a visit to another player's island. The visit state lives in one
 * CVisitData, and the action limit is read from static data when the manager is added. DeSerialize
 * rebuilds claimed and open producers from saved help actions. Later, once the foreign game is
 * loaded, InitHelpActions collects every foreign producer, sets up the help actions and
 * deactivates the claimed ones. Each claim goes through SetHelpActionClaimed, which updates the
 * friend's count and the GUI and may show the no-actions-left dialog. Clear resets everything,
 * including whether that dialog was shown.
 */
using System.Collections.Generic;
using HarborMaster;
using UnityEngine;

/// <summary>
/// Manager for visits, which are the helpActions when players worked on other players' islands
/// </summary>
public class CVisitManager : CDralaviaManagerBase
{
    private static CVisitManager s_Instance;
    public static CVisitManager Instance
    {
        get
        {
            return s_Instance;
        }
    }

    protected override void OnAddManager()
    {
        base.OnAddManager();
        m_maxNumHelpActions = CStaticDataManager.Instance.GetMaxFriendHelpActions();
        s_Instance = this;
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
        Clear();
        s_Instance = null;
    }

    public void Clear()
    {
        m_bHelpInitialized = false;
        m_visitData = new CVisitData();
        m_bNoHelpActionLeftDialogShown = false;
    }

    public Friend visitedPlayer
    {
        get { return m_visitData.VisitedPlayer; }
        set { m_visitData.VisitedPlayer = value; }
    }

    public int maxNumHelpActions => m_maxNumHelpActions;
    /// <summary>
    /// For example, a limit of 5 with 2 actions done leaves 3. The limit is -1 until the manager is
    /// added.
    /// </summary>
    public int numHelpActionsLeft => (m_maxNumHelpActions - m_visitData.NumHelpActionsDone);
    public int numHelpActionsDone => m_visitData.NumHelpActionsDone;

    /// <summary>
    /// Check if we visit anyone, and actions are left
    /// This shows information dialog if not
    /// </summary>
    /// <returns>Whether there is an action left</returns>
    public bool CheckHelpActionLeft(bool _forceWarningDialog = false)
    {
        if (IsHelpActionLeft())
        {
            return true;
        }

        // The warning appears once per Clear or DeSerialize unless _forceWarningDialog is set; the
        // result is false either way.
        if(!m_bNoHelpActionLeftDialogShown || _forceWarningDialog)
        {
            m_bNoHelpActionLeftDialogShown = true;

            CDialogHelper.ShowNoHelpActionLeftDialog();
        }
        return false;
    }


    public bool IsHelpActionLeft()
    {
        return m_visitData.NumHelpActionsDone < m_maxNumHelpActions;
    }



    public void SetHelpActionClaimed(CForeignGameProducer _producer, List<CResourceItemData> _resourceItems)
    {
        m_visitData.UpdateProducerDataClaimed(_producer, _resourceItems);

        // The visited friend's HelpActions mirrors the claimed count after every claim.
        m_visitData.VisitedPlayer.HelpActions = m_visitData.NumHelpActionsDone;

        CMainGUI.Instance.ShowNumHelpActions(numHelpActionsLeft, maxNumHelpActions);

        CheckHelpActionLeft(false);
    }


    public void DeSerialize(CSerializedVisitData _serializedData, Friend _visitedPlayer)
    {
        Clear();
        m_visitData.VisitedPlayer = _visitedPlayer;


        int numHelpActions = 0;
        // Claimed actions are counted even when their entity or producer can't be found. For
        // example, three saved actions, two of them claimed and one of those with a missing
        // entity, give NumHelpActionsDone = 2.
        for (int i = 0; i < _serializedData.helpActions.Count; ++i)
        {
            CSerializedHelpAction helpAction = (CSerializedHelpAction)_serializedData.helpActions[i];
            if (helpAction.localClaimed)
            {
                ++numHelpActions;
            }

            CEntityGridObject entity = CEntityManager.Instance.GetEntityByUIDOrNull(helpAction.helpedEntityUID) as CEntityGridObject;

            if (entity != null)
            {
                CForeignGameProducer producer = entity.GetProducerOrNull<CForeignGameProducer>();
                if(producer != null)
                {
                    if (helpAction.localClaimed)
                    {
                        m_visitData.UpdateProducerDataClaimed(producer, helpAction.resourceItemList);
                    }
                    else
                    {
                        m_visitData.AddProducerData(producer);
                    }
                }
            }
        }

        m_visitData.NumHelpActionsDone = numHelpActions;
    }

    /// <summary>
    /// Initialize happens after both characters are there, all is ready to be rendered
    /// </summary>
    public void InitHelpActions()
    {
        // Runs once per Clear. A call made before the foreign game is loaded returns without
        // setting the flag, so it can be retried later.
        if(m_bHelpInitialized)
        {
            return;
        }

        // It's too early to call this now.
        if (!CEntityManager.Instance.isForeignGameLoaded)
        {
            return;
        }

        List<CForeignGameProducer> helpProducerList = new List<CForeignGameProducer>();
        CEntityManager.Instance.ForEachEntity((CEntity _entity) =>
        {
            List<CForeignGameProducer> producerList = _entity.GetProducers<CForeignGameProducer>();
            foreach (CForeignGameProducer producer in producerList)
            {
                helpProducerList.Add(producer);
            }
        });

        // The limit is read again from static data here, not taken from m_maxNumHelpActions.
        m_visitData.InitRandomizedHelpAction(helpProducerList, CStaticDataManager.Instance.GetMaxFriendHelpActions());

        foreach (CForeignGameProducer producer in helpProducerList)
        {
            if (m_visitData.GetProducerClaimed(producer))
            {
                producer.SetHelpInactive();
            }
        }

        m_bHelpInitialized = true;

        // Open producers are synced with an empty resource list; claimed ones are not synced.
        m_visitData.ForeachProducer(_producer =>
        {
            if (!m_visitData.GetProducerClaimed(_producer))
            {
                // Sync up the server with the game data.
                m_visitData.SyncGameDataForProducer(_producer, new List<CResourceItemData>());
            }
        });
        m_visitData.VisitedPlayer.HelpActions = m_visitData.NumHelpActionsDone;
    }
    bool m_bHelpInitialized = false;
    CVisitData m_visitData = new CVisitData();
    int m_maxNumHelpActions = -1;


    bool m_bNoHelpActionLeftDialogShown = false;
}
