/*
 * KPI record for a change to a resource amount: which resource, why, by how much, and from which
 * old value. It can also link the entity, producer or delivery involved. Callers fill the public
 * fields after construction, CheckForCompleteness asserts that type and reason are set, and
 * Serialize writes the fields with short keys.
 */
using SimpleJSON;

namespace HarborMaster.KPI
{
    public class CResourceKPI : CKPI
    {
        public int difference = 0;
        public int oldvalue = 0;
        public CRTypes.EResourceType resourceType = CRTypes.EResourceType.NONE;
        public int subResourceType = -1;
        public EKPIReason reason = EKPIReason.NONE;
        public int entityId = -1;
        public int uid = -1;
        public int affectedProducer = -1;
        public int shortenedProducer = -1;
        public int shortenedSeconds = -1;
        public string deliveryMongoId = string.Empty;
        
        /// <summary>
        /// This constructor and the next leave resourceType as NONE, so the caller must set it
        /// before CheckForCompleteness, or the assert reports it.
        /// </summary>
        public CResourceKPI(EKPIReason _reason) : base(EKPIType.RESOURCE)
        {
            reason = _reason;
        }

        /// <summary>
        /// _entityId defaults to -1, which Serialize leaves out.
        /// </summary>
        public CResourceKPI(EKPIReason _reason, int _uid, int _entityId = -1) : base(EKPIType.RESOURCE)
        {
            reason = _reason;
            uid = _uid;
            entityId = _entityId;
        }

        public CResourceKPI(CRTypes.EResourceType _resourceType, EKPIReason _reason) : base(EKPIType.RESOURCE)
        {
            resourceType = _resourceType;
            reason = _reason;
        }

        public override void CheckForCompleteness()
        {
            CDralaviaDebug.Assert(resourceType != CRTypes.EResourceType.NONE, "resourceType must be given!");
            CDralaviaDebug.Assert(reason != EKPIReason.NONE, "Reason for resource adjustment must be given!");
        }
        
        public override CSerializedKPI Serialize()
        {
            CSerializedKPI data = base.Serialize();
            // Type, reason, difference and old value are always written. For example, difference
            // -50 and oldvalue 200 give "d":-50 and "o":200.
            data.userdata["t"] = (int)resourceType;
            // A value of -1, or an empty string for the delivery id, marks an optional field as
            // unset, and that field is left out.
            if (subResourceType != -1)
            {
                data.userdata["st"] = subResourceType;
            }
            data.userdata["r"] = (int)reason;
            data.userdata["d"] = difference;
            data.userdata["o"] = oldvalue;
            if (uid != -1)
            {
                data.userdata["u"] = uid;
            }
            if (entityId != -1)
            {
                data.userdata["id"] = entityId;
            }
            if (affectedProducer != -1)
            {
                data.userdata["p"] = affectedProducer;
            }
            if (shortenedProducer != -1)
            {
                data.userdata["sh_p"] = shortenedProducer;
            }
            if (shortenedSeconds != -1)
            {
                data.userdata["sh_t"] = shortenedSeconds;
            }
            if (!string.IsNullOrEmpty(deliveryMongoId))
            {
                data.userdata["m_id"] = deliveryMongoId;
            }
            return data;
        }
    }
}
