/*
 * Tracks help actions while visiting another player: a list of producers chosen for help, each
 * with a claimed flag, and a count of actions done. InitRandomizedHelpAction fills the list from a
 * candidate list up to a maximum. UpdateProducerDataClaimed marks a producer claimed and sends a
 * help-action sync, and the query methods read the list. VisitedPlayer must be set before a sync,
 * because its Id goes into the sync record.
 */
namespace HarborMaster
{
using System.Collections.Generic;

public class CVisitData
{
	private Friend visitedPlayer           = null;

	private int numHelpActionsDone;

	public class ProducerData
	{
		public CForeignGameProducer producer;
		public bool claimed;
	}

	private List<ProducerData> helpProducers = new List<ProducerData>();

	public
	CVisitData()
	{
		// empty
	}

	public void ForeachProducer(System.Action<CForeignGameProducer> _Action)
	{
		for(int i = 0; i < helpProducers.Count; i++)
		{
			if(helpProducers[i].producer != null)
				_Action(helpProducers[i].producer);
		}
	}

	public void SyncGameDataForProducer(CForeignGameProducer _producer, List<CResourceItemData> _resourceList)
	{
		if (_producer == null)
		{
			return;
		}

		if (_resourceList == null)
		{
			// A null resource list is sent as an empty list.
			_resourceList = new List<CResourceItemData>();
		}

		// Only the first matching entry is synced, and an unknown producer sends nothing.
		foreach (var helpData in helpProducers)
		{
			if (helpData.producer == _producer)
			{
				CSerializedHelpAction action = new CSerializedHelpAction();
				action.localClaimed = helpData.claimed;
				action.helpedEntityOwnerID = VisitedPlayer.Id;
				action.helpedEntityUID = helpData.producer.Owner.uid;
				action.helperID = CUserInfoManager.Instance.userId.ToString();
				action.resourceItemList = _resourceList;
				CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.HELP_ACTION, action);

				break;
			}
		}
	}

	public Friend VisitedPlayer {
		get { return visitedPlayer; }
		set { visitedPlayer = value; }
	}
	
	public int NumHelpActionsDone {
		get { return numHelpActionsDone; }
		set { numHelpActionsDone = value; }
	}
	public int NumHelpActionsDefined {
		get { return helpProducers.Count; }
	}
	
	public bool HasProducer(CForeignGameProducer _producer) {
		if (_producer == null) return false;

		foreach (ProducerData producerData in helpProducers)
		{
			if (producerData.producer == _producer)
			{
				return true;
			}
		}

		return false;
	}

	public bool GetProducerClaimed(CForeignGameProducer _producer)
	{
		if (_producer == null) return true; // default true as unknown producer can not be claimable

		foreach (ProducerData producerData in helpProducers)
		{
			if (producerData.producer == _producer)
			{
				return producerData.claimed;
			}
		}

		return true; // default true as unknown producer can not be claimable
	}

	public void AddProducerData(CForeignGameProducer _producer)
	{
		if (_producer == null) return;

		foreach (ProducerData data in helpProducers)
		{
			if (data.producer == _producer)
			{
				// Duplicates throw instead of being ignored.
				throw new GameConfigException("Producer data already Registered in VisitData");
			}
		}
		
		ProducerData newData = new ProducerData();
		newData.producer = _producer;
		newData.claimed = false;
		helpProducers.Add(newData);
	}

	private void RemoveProducerData(CForeignGameProducer _producer)
	{
		if (_producer == null) return;

		foreach (ProducerData data in helpProducers)
		{
			if (data.producer == _producer)
			{
				// The break right after the removal ends the loop before the enumerator would see
				// the changed list.
				helpProducers.Remove(data);
				break;
			}
		}
	}

	public void UpdateProducerDataClaimed(CForeignGameProducer _producer, List<CResourceItemData> _resourceItems)
	{
		if (_producer == null) return;

		foreach (ProducerData data in helpProducers)
		{
			if (data.producer == _producer)
			{
				// numHelpActionsDone rises only on the first claim, and repeat claims still
				// resync.
				if (!data.claimed)
				{
					numHelpActionsDone++;
					data.claimed = true;
				}
			
				SyncGameDataForProducer(_producer, _resourceItems);

				return;
			}
		}

		// An unlisted producer is added as already claimed and counted, but not synced.
		ProducerData newData = new ProducerData();
		newData.producer = _producer;
		newData.claimed = true;
		numHelpActionsDone++;
		helpProducers.Add(newData);
	}

	private List<ProducerData> GetDataList(bool _bClaimed)
	{
		List<ProducerData> dataList = new List<ProducerData>();
		foreach (ProducerData data in helpProducers)
		{
			if(data.claimed == _bClaimed)
			{
				dataList.Add(data);
			}
		}
		return dataList;
	}

	public void InitRandomizedHelpAction(List<CForeignGameProducer> _helpProducerList, int _max)
	{
		List<CForeignGameProducer> helpAbleProducers = new List<CForeignGameProducer>();
		foreach (CForeignGameProducer producer in _helpProducerList)
		{
			if (producer != null)
			{
				helpAbleProducers.Add(producer);
			}
		}

		// An empty candidate list or a non-positive maximum resets all help state.
		if (_helpProducerList.Count == 0 || _max <= 0)
		{
			helpProducers.Clear();
			numHelpActionsDone = 0;
			return;
		}

		// diffCount is how many new producers to add: the maximum minus claims already made, minus
		// unclaimed entries that are still valid.
		int diffCount = _max - numHelpActionsDone;

		List<ProducerData> unclaimedProducerDataList = GetDataList(false);
		List<ProducerData> claimedProducerDataList = GetDataList(true);

		// Claimed producers stay in the list but cannot be picked again.
		foreach (ProducerData data in claimedProducerDataList)
		{
			if (data.producer != null)
			{
				helpAbleProducers.Remove(data.producer);
			}
		}

		// Unclaimed entries still among the candidates are kept and use up one slot, and the
		// others are dropped. Example: max 3, 1 done and one still-valid unclaimed entry give
		// diffCount 3 - 1 - 1 = 1.
		foreach (ProducerData data in unclaimedProducerDataList)
		{
			if (helpAbleProducers.Contains(data.producer))
			{
				diffCount--;
				helpAbleProducers.Remove(data.producer);
				continue;
			}
			// Removing here works because the loop walks a copy made by GetDataList, not
			// helpProducers itself.
			RemoveProducerData(data.producer);
		}

		CDralaviaDebug.Log("Init Random Help count:  " + diffCount);
		for (int i = 0; i < diffCount; i++)
		{
			// Picks a random remaining candidate and takes it out so it is not assigned twice,
			// since the int overload of RandomRange excludes the upper bound.
			if (helpAbleProducers.Count > 1)
			{
				int rndIndex = UnityEngine.Random.RandomRange(0, helpAbleProducers.Count);
				CForeignGameProducer newProducer = helpAbleProducers[rndIndex];
				AddProducerData(newProducer);
				helpAbleProducers.Remove(newProducer);
			}
			else if (helpAbleProducers.Count == 1)
			{
				AddProducerData(helpAbleProducers[0]);
				helpAbleProducers.Clear();
			}
			else
			{
				// Once candidates run out, each remaining iteration only logs a warning.
				CDralaviaDebug.LogWarning("No Help Action left to Assign .....");
			}

		}
	}

}
}
