/*
 * Turns KPI records into CSerializedKPI objects that carry their type as an int. Quest KPIs extend
 * base.Serialize with the quest id under "q".
 */
using UnityEngine;

namespace HarborMaster.KPI
{
	public abstract class CKPI
	{
		public EKPIType type;
		
		public abstract void CheckForCompleteness();
		public CKPI( EKPIType _type ) { type = _type; }
		public virtual CSerializedKPI Serialize()
		{
			CSerializedKPI sk = new CSerializedKPI();
			sk.type = (int)type;
			return sk;
		}
	}

    public class CQuestKPI : CKPI
    {
        private int m_questId = 0;
		private bool m_bSuccessful = false;
		/// <summary>
		/// Success defaults to false when not given.
		/// </summary>
		public CQuestKPI( EKPIType _type, int _questId ) : this( _type, _questId, false ) { }
		public CQuestKPI( EKPIType _type, int _questId, bool _bSuccessful ) : base( _type ) { 
            m_questId = _questId; 
			m_bSuccessful = _bSuccessful;
		}
        /// <summary>
        /// Quest KPIs have no completeness check; this does nothing.
        /// </summary>
        public override void CheckForCompleteness() { }
        public override CSerializedKPI Serialize()
        {
            CSerializedKPI sk = base.Serialize();
            sk.userdata["q"] = m_questId;
			// Only QUEST_COMPLETED gets the "c" flag, 1 for success and 0 otherwise.
			if ( type == EKPIType.QUEST_COMPLETED ) {
				sk.userdata["c"] = m_bSuccessful ? 1 : 0;
			}
            return sk;
        }
    }
}
