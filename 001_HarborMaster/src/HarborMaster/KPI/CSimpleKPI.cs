/*
 * KPI record that carries only its type and the base CKPI fields, with no extra data and no
 * completeness checks.
 */
using SimpleJSON;

namespace HarborMaster.KPI
{
    public class CSimpleKPI : CKPI
    {
        public CSimpleKPI(EKPIType _type) : base(_type)
        {
        }

        public override void CheckForCompleteness()
        {
            // Nothing to do here
        }

        public override CSerializedKPI Serialize()
        {
            CSerializedKPI data = base.Serialize();
            return data;
        }
    }
}
