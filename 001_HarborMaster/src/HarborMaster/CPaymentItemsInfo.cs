/*
 * Maps payment categories to reward thresholds, each pairing a threshold value RC with the garage
 * entities it grants. FromJSON builds the map from a JSON object keyed by category, and
 * FetchAllBonusItemsForRC then collects every item whose threshold the given value reaches.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace HarborMaster
{
    public class CPaymentItemsInfo
    {
        /**
            * CategoryID -> ThresholdInfo
            */
        private Dictionary<string, List<CThreshold>> m_Data = new Dictionary<string, List<CThreshold>>();

        public CPaymentItemsInfo()
        {
        }

        public void FromJSON(JSONNode _node)
        {
            foreach (string category in _node.Keys)
            {
                // Calling FromJSON again replaces the list for each category the node contains and
                // keeps the other categories.
                m_Data[category] = new List<CThreshold>();
                JSONNode categoryNode = _node[category];
                // Each category is a flat array of pairs, with an RC string at an even index and
                // its item array at the next, e.g. ["100", [...], "500", [...]].
                for (int i = 0; i < categoryNode.Count; i += 2)
                {
                    CThreshold thresh = new CThreshold();
                    thresh.RC = int.Parse(categoryNode[i].Value);
                    thresh.Items = new List<CGarageEntity>();
                    JSONNode thresholdNode = categoryNode[i + 1];
                    for (int j = 0; j < thresholdNode.Count; j++)
                    {
                        CSerializedGarageEntity data = new CSerializedGarageEntity(thresholdNode[j]);
                        CGarageEntity garageEntity = new CGarageEntity();
                        garageEntity.DeSerialize(data);
                        thresh.Items.Add(garageEntity);
                    }
                    m_Data[category].Add(thresh);
                }
            }
        }

        public List<CGarageEntity> FetchAllBonusItemsForRC(string _category, int _thresholdRC)
        {
            List<CGarageEntity> list = new List<CGarageEntity>();
            if (m_Data.ContainsKey(_category))
            {
                var thresholds = m_Data[_category];
                for (int i = 0; i < thresholds.Count; i++)
                {
                    CThreshold t = thresholds[i];
                    // Thresholds are cumulative: with thresholds 100 and 500, a value of 300 gets
                    // the 100 items only and 500 gets both. An unknown category gives an empty
                    // list.
                    if (_thresholdRC >= t.RC)
                    {
                        list.AddRange(t.Items);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns an instance with no categories, so every fetch yields an empty list.
        /// </summary>
        public static CPaymentItemsInfo CreateDebugTestData()
        {
            return new CPaymentItemsInfo();
        }

        public class CThreshold
        {
            public int RC;
            public List<CGarageEntity> Items = new List<CGarageEntity>();

            public CThreshold()
            {
            }
        }
    }

}
