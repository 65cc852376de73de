/*
 * KPI record about one entity, written with short keys: "u" for the uid, "id" for the entity id,
 * "s" for stage and "q" for quest.
 */
using SimpleJSON;

namespace HarborMaster.KPI
{
    public class CEntityKPI : CKPI
    {
        private int m_uid = -1;
        private int m_entityId = -1;
        public int stage = -1;
        public int quest = -1;

        public CEntityKPI(EKPIType _type, int _uid, int _entityId) : base(_type)
        {
            m_uid = _uid;
            m_entityId = _entityId;
        }

        public override void CheckForCompleteness()
        {
            // nothing to do here
        }
        
        public override CSerializedKPI Serialize()
        {
            CSerializedKPI data = base.Serialize();
            // -1 means unset, and that key is left out. For example, uid 12 with stage 3 and the
            // rest unset adds only "u":12 and "s":3.
            if (m_uid != -1)
            {
                data.userdata["u"] = m_uid;
            }
            if (m_entityId != -1)
            {
                data.userdata["id"] = m_entityId;
            }
            if (this.stage != -1)
            {
                data.userdata["s"] = this.stage;
            }
            if (this.quest != -1)
            {
                data.userdata["q"] = this.quest;
            }
            return data;
        }
    }
}
