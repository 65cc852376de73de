/*
 * Stores quest chains as ordered lists of quest ids keyed by chain id, built once from a JSON
 * object whose values are integer arrays. Lookups by chain go straight to m_chainData. The reverse
 * lookup FindChainOfQuest scans all chains and caches its answer in m_chainIdByQuestId.
 */
using System;
using System.Collections.Generic;

using SimpleJSON;

namespace HarborMaster
{
	public class CQuestChainsData
	{
		private Dictionary<string, List<int>> m_chainData = new Dictionary<string, List<int>>();
        /// <summary>
        /// The cache also stores misses as an empty string, so repeated lookups of unknown quests
        /// skip the scan.
        /// </summary>
        private Dictionary<int, string> m_chainIdByQuestId = new Dictionary<int, string>();

        public CQuestChainsData(JSONNode _data)
		{
			FromJSON(_data);
		}

		public bool IsQuestInChain(int _questId, string _chainId)
		{
            // The indexer throws KeyNotFoundException for an unknown chain id, unlike
            // GetChainLength, which returns 0.
            return m_chainData[_chainId].Contains(_questId);
		}

		public int FindIndexOfQuestInChain(int _questId, string _chainId)
		{
			if(!IsQuestInChain(_questId, _chainId))
				return -1;

			List<int> questIds = m_chainData[_chainId];
			for (int i = 0; i < questIds.Count; i++)
			{
				if(questIds[i] == _questId)
					return i;
			}
			return -1;
		}

		public int GetChainLength(string _chainId)
		{
			List<int> questIds;
			if(m_chainData.TryGetValue(_chainId, out questIds))
			{
                return questIds.Count;
			}
			return 0;
		}

        public int GetQuestOfChain(string _chainId, int _idx)
        {
            // Throws for an unknown chain or for an index outside 0..length-1.
            return m_chainData[_chainId][_idx];
        }

        public string FindChainOfQuest(int _questId)
		{
            if (m_chainIdByQuestId.ContainsKey(_questId))
            {
                return m_chainIdByQuestId[_questId];
            }

            // If a quest appears in several chains, the first chain the dictionary enumerates is
            // returned and cached.
            foreach(KeyValuePair<string, List<int>> kvp in m_chainData)
            {
                foreach(int i in kvp.Value)
                {
                    if(i == _questId)
                    {
                        m_chainIdByQuestId[_questId] = kvp.Key;
                        return kvp.Key;
                    }
                }
            }
            m_chainIdByQuestId[_questId] = string.Empty;
            return string.Empty;
		}

		private void FromJSON(JSONNode _data)
		{
			foreach(string chainId in _data.Keys)
			{
				JSONArray array = _data[chainId].AsArray;
				m_chainData[chainId] = new List<int>();
				for(int idx = 0; idx < array.Count; ++idx)
				{
					m_chainData[chainId].Add(array[idx].AsInt);
				}
			}
		}


	}

}
