/*
 * KPI record for a collection event; Serialize adds the collection id given to the constructor to
 * the base record under the key "id".
 */
using SimpleJSON;

namespace HarborMaster.KPI
{
    public class CCollectionKPI : CKPI
    {
        private int m_collectionId = -1;
        
        public CCollectionKPI(int _collectionId) : base(EKPIType.COLLECTION)
        {
            m_collectionId = _collectionId;
        }

        public override void CheckForCompleteness()
        {
            //Nothing to do here
        }
        
        public override CSerializedKPI Serialize()
        {
            CSerializedKPI data = base.Serialize();
            data.userdata["id"] = m_collectionId;
            return data;
        }
    }
}
