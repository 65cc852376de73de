/*
 * KPI record about a garage entity. The entity id and reason are always written; the garage entry
 * uid, entity uid and delivery id are written only when the caller has set them.
 */
using SimpleJSON;

namespace HarborMaster.KPI
{
    public class CGarageEntityKPI : CKPI
    {
        public int garageEntryUID = -1;
        public int entityUID = -1;
        public string deliveryMongoId = string.Empty;
        
        private int m_entityId = -1;
        private EKPIReason m_reason = EKPIReason.NONE;

        public CGarageEntityKPI(EKPIType _type, EKPIReason _reason, int _entityId) : base(_type)
        {
            m_reason = _reason;
            m_entityId = _entityId;
        }

        public override void CheckForCompleteness()
        {
            //Nothing to do here
        }
        
        public override CSerializedKPI Serialize()
        {
            CSerializedKPI data = base.Serialize();
            data.userdata["id"] = m_entityId;
            // The reason is stored as its integer enum value, so reordering EKPIReason changes
            // what earlier records mean.
            data.userdata["r"] = (int)m_reason;
            if (garageEntryUID != -1)
            {
                data.userdata["gu"] = garageEntryUID;
            }
            if (entityUID != -1)
            {
                data.userdata["u"] = entityUID;
            }
            // Left out when null or empty.
            if (!string.IsNullOrEmpty(deliveryMongoId))
            {
                data.userdata["m_id"] = deliveryMongoId;
            }
            return data;
        }
    }
}
