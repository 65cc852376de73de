/*
 * Holds a home town's name and its unlocked zone IDs and converts them to and from
 * CSerializedHomeTownData, copying the zone list in each direction.
 */
using System;
using System.Collections.Generic;

namespace HarborMaster
{
    public class CHomeTownData
    {
        private string            m_TownName      = string.Empty;
        private List<int>         m_UnlockedZoneIds = new List<int>();

        // ========================================

        public CHomeTownData()
        {
        }

        // ========================================

        public string TownName
        {
            get { return m_TownName; }
            set { m_TownName = value; }
        }

        /// <summary>
        /// The getter returns the live list and the setter stores the given list as is, so outside
        /// changes to either list affect this object.
        /// </summary>
        public List<Int32> UnlockedZoneIds
        {
            get { return m_UnlockedZoneIds; }
            set { m_UnlockedZoneIds = value; }
        }

        public void Clear()
        {
            m_TownName = string.Empty;
            m_UnlockedZoneIds = new List<int>();
        }

        public CSerializedHomeTownData Serialize()
        {
            CSerializedHomeTownData ret = new CSerializedHomeTownData();

            ret.townName = m_TownName;
            // ToArray copies the list, so the serialized data doesn't change when the list changes
            // later.
            ret.unlockedZoneIDs = m_UnlockedZoneIds.ToArray();

            return ret;
        }

        // ========================================
        
        public void DeSerialize(CSerializedHomeTownData _data)
        {
            m_TownName          = _data.townName;
            // Copies the array into a new list. A null unlockedZoneIDs makes the List constructor
            // throw ArgumentNullException.
            m_UnlockedZoneIds   = new List<Int32>(_data.unlockedZoneIDs);
        }

    }
}
