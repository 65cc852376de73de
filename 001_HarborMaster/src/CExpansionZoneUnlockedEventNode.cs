/*
 * Turns the home-town manager's expansion-zone-unlocked event into a visual-script trigger.
 * Initialize subscribes to the event, and each zone id raised is wrapped in a CEventData and
 * queued with AddEventData. ProcessEvent later writes that id to the Zone Id output contact.
 * OnFinished unsubscribes when a manager instance exists, so a finished node stops queuing events.
 */
using UnityEngine;
using Dralavia.VSL;

[VSLNode("Expansion Zone Unlocked", "Events/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
public class CExpansionZoneUnlockedEventNode : CEventNodeBase {	
	public class CEventData : IEventData {
		public int zoneId;
		
	    public CEventData(int _zoneId) {
	        zoneId = _zoneId;
	    }
	}
	
	[NodeOutputContactField("Zone Id")]
	private CIntContact m_OutputContactZoneId;
	
	///////////////////////////////
    // CONSTRUCTOR
    ///////////////////////////////
    public CExpansionZoneUnlockedEventNode() {
    }

    ///////////////////////////////
    // INITIALITAION
    ///////////////////////////////
	public override void Initialize(int id, string name) {
		base.Initialize(id, name);
		
		// The subscription happens only in play mode, so node setup outside play never touches the
		// manager instance.
		if (Application.isPlaying) {
			CHomeTownManager.Instance.ExpansionZoneUnlocked += OnExpansionZoneUnlocked;
		}
	}

    public override void OnFinished() {
        base.OnFinished();

        if (CHomeTownManager.Instance != null) {
            CHomeTownManager.Instance.ExpansionZoneUnlocked -= OnExpansionZoneUnlocked;
        }
    }

    ///////////////////////////////
    // EVENT PROCESSING
    ///////////////////////////////

    private void OnExpansionZoneUnlocked(int _zoneId) {
        var evtData = new CEventData(_zoneId);
	    AddEventData(evtData);
	}

    protected override void ProcessEvent(IEventData _evt) {
        var expansionUnlockEvent = (CEventData) _evt;

		m_OutputContactZoneId.Value = expansionUnlockEvent.zoneId;
    }
}
