namespace HorseFarm
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Scene objects that show the slots of one slot type: entry i of m_SlotObjects belongs to
    /// slot i of the building.
    /// </summary>
    [Serializable]
    public class VisualStationarySlotDesc
    {
        /// <summary>
        /// Objects of one slot: On/Off show whether it is bought, OnUsed/OffUsed whether it is
        /// used. Any of them may be missing.
        /// </summary>
        [Serializable]
        public class SlotObjects
        {
            public UnityEngine.GameObject OnObject;
            public UnityEngine.GameObject OffObject;
            public UnityEngine.GameObject OnUsedObject;
            public UnityEngine.GameObject OffUsedObject;
        }

        public CRTypes.ESlotType m_SlotType;
        public List<SlotObjects> m_SlotObjects = new List<SlotObjects>();
    }
}
