/*
 * KPI record for a FRIENDSHIP_LEVELUP event; Serialize adds the level given to the constructor
 * under the key "l".
 */
using SimpleJSON;

namespace HarborMaster.KPI
{
    public class CFriendshipLevelupKPI : CKPI
    {
        private int m_level = -1;
        
        public CFriendshipLevelupKPI(int _level) : base(EKPIType.FRIENDSHIP_LEVELUP)
        {
            m_level = _level;
        }

        public override void CheckForCompleteness()
        {
            //Nothing to do here
        }
        
        public override CSerializedKPI Serialize()
        {
            CSerializedKPI data = base.Serialize();
            data.userdata["l"] = m_level;
            return data;
        }
    }
}
