/*
 * KPI record for a LEVELUP event; Serialize adds the level given to the constructor under the key
 * "l".
 */
using SimpleJSON;

namespace HarborMaster.KPI
{
    public class CLevelupKPI : CKPI
    {
        private int m_level = -1;
        
        public CLevelupKPI(int _level) : base(EKPIType.LEVELUP)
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
