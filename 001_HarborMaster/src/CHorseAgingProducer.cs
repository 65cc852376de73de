/*
 * Runs a resource producer whose timer is started by hand with a caller-given id and duration; it
 * does not auto-claim and hides its progress bar. Starting it also requires a quest named in
 * static data to be completed, unless no quest manager exists. On load, if the last update is at
 * least a day old, the production start is pushed forward by the time beyond one day, but never
 * past now.
 */
using UnityEngine;
using SimpleJSON;

public class CHorseAgingProducer : CResourceProducer {

	public CHorseAgingProducer() {}
	
    protected override void OnClaim() {
        // Claiming through this path only logs an error.
        CDralaviaDebug.LogError("OnClaim Disabled for CHorseAgingProducer !!!");
    }

    public override void Init(CEntity _Owner) {

        m_bAutoClaim = false;
        m_bUseProgressBar = false;
        m_fIconAutoClaimTime = 1.0f;
		base.Init(_Owner);

		SetHasProgressBarVisible( false );
    }

    public override void OnDeSerialize(CSerializedProducer _serialData) {

        base.OnDeSerialize(_serialData);
        int seconds = CGameLogic.currentInstance.LastUpdateTimeInSeconds;
        // Example: seconds = 90000 gives offlineTime = 3600, so the start moves one hour later. If
        // that is later than now, addTime becomes the elapsed seconds minus one.
        if ((seconds >= 24 * 3600) && IsRunning) {
            int offlineTime = seconds - 24 * 3600;
            SDateTime now = SDateTime.Now();
            SDateTime start = m_ProductionBegin + new STimeSpan(offlineTime);
            SDateTime end = m_ProductionBegin + m_TimeSpan;
            int addTime = offlineTime;
            if (start > now) {
                addTime = (now - m_ProductionBegin).SecondsTotal - 1;
            }
            if (addTime > 0) {
                m_ProductionBegin = m_ProductionBegin + new STimeSpan(addTime);
                dirty = true;
            }
        }


    }

    public void StartAgingProducerProducer(int userDataId, int iProductionTime) {

        if (!IsAvailable())
            return;
        m_ProducedValue = 0.0f;
        m_ProducedValueClaimed = 0.0f;
        m_ProductionBegin = CProductionManager.Instance.CurrentFrameTime;
        // The user data id is kept in the production amount field and read back by GetUserDataId.
        m_iProductionAmount = userDataId;
        m_iProductionDataset = 0;
        m_TimeSpan = new STimeSpan(iProductionTime);
        CDralaviaDebug.Log("StartAgingProducer uid: " + uid);

        State = CRProducerBase.EState.RUNNING;
        OnStarted();
        m_Owner.OnProducerStarted(this);
        UpdateProgressBar(SDateTime.Now());
        if (m_bUseProgressBar) {
            SetProgressBarPercentage(-1f, true);
            m_ProgressBarPercentage = 0;
        }
    }

    public override bool IsAvailable() {

        bool available = base.IsAvailable();

        if (!available)
            return false;


        bool questCompleted = false;
        if (CQuestManager.Instance == null)
			return true;

        string questTitle = CStaticDataManager.Instance.GetString("HorseAgeStartQuest");

        {
            questCompleted = CQuestManager.Instance.IsQuestCompleted(CQuestManager.Instance.GetQuestId(questTitle));
        }
        return questCompleted;
    }

    public int GetUserDataId() {
        return m_iProductionAmount;
    }
}
