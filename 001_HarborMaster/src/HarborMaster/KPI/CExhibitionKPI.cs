/*
 * KPI record for an exhibition action, carrying the exhibition's id, uid and link uid and, for
 * claims only, whether the claim succeeded.
 */
using SimpleJSON;

namespace HarborMaster.KPI
{
    public class CExhibitionKPI : CKPI
    {
        private int m_exhibId = -1;
        private int m_exhibUid = -1;
        private int m_exhibLinkUid = -1;
        private bool m_bSuccessful = false;

        /// <summary>
        /// Passes false for success, which Serialize writes only for EXHIBITION_CLAIMED.
        /// </summary>
        public CExhibitionKPI(EKPIType _type, int _exhibId, int _exhibUID, int _exhibLinkUID) : this(_type, _exhibId, _exhibUID, _exhibLinkUID, false)
        {
        }
        
        public CExhibitionKPI(EKPIType _type, int _exhibId, int _exhibUID, int _exhibLinkUID, bool _bSuccessful) : base(_type)
        {
            m_exhibId = _exhibId;
            m_exhibUid = _exhibUID;
            m_exhibLinkUid = _exhibLinkUID;
            m_bSuccessful = _bSuccessful;
        }

        public override void CheckForCompleteness()
        {
            // nothing to do here
        }
        
        public override CSerializedKPI Serialize()
        {
            CSerializedKPI data = base.Serialize();
            // The three ids are always written, -1 included, unlike the optional fields of the
            // other KPI records.
            data.userdata["u"] = m_exhibUid;
            data.userdata["i"] = m_exhibId;
            data.userdata["lnk"] = m_exhibLinkUid;
            if ((EKPIType.EXHIBITION_CLAIMED == this.type)) 
            {
                // Success is stored as 1 or 0 under "c".
                data.userdata["c"] = m_bSuccessful ? 1 : 0;
            }  
            return data;
        }
    }
}
