/*
 * A resource producer for visiting another player's game. Init makes it manual-claim, foreign-only
 * and free of energy, and leaves it FINISHED. Spawning uses the local player's level and reports
 * the spawned resources to the visit manager as a claimed help action.
 */
using UnityEngine;
using Dralavia;

public class CForeignGameProducer : CResourceProducer {
	public override void Init( CEntity _Owner ) {
		m_bAutoClaim = false;
		m_fIconAutoClaimTime = 1.0f;
		m_bAvailableInForeignGame = true;
		m_bAvailableInOwnGame = false;
		m_bUseProgressBar = true;
		EnergyCost = 0;
		
		base.Init(_Owner);
		
		State = EState.FINISHED;
	}

    protected override void SpawnResourcesImpl() {
        SpawnResources(CPlayerManager.Instance.Level);
        CVisitManager.Instance.SetHelpActionClaimed(this, m_lastSpawnedResources);
	}
}
