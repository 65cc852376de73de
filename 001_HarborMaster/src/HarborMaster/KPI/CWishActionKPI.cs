/*
 * KPI record for a wish action that links the wish, guest, horse, building, producer and their
 * slot indices. All fields are public and set by the caller after construction, and
 * CheckForCompleteness requires none of them.
 */
using SimpleJSON;

namespace HarborMaster.KPI
{
    public class CWishActionKPI : CKPI
    {

        public int WishID = -1;
        public int GuestUID = -1;
        public int GuestSlotIdx = -1;
        public int HorseUID = -1;
        public int HorseSlotIdx = -1;
        public int BuildingUID = -1;
        public int BuildingID = -1;
        public int ProducerUID = -1;
        public int WishLinkUID = -1;

        public CWishActionKPI(EKPIType _type) : base(_type)
        {
        }

        public override void CheckForCompleteness()
        {
        }

        public override CSerializedKPI Serialize()
        {
            CSerializedKPI data = base.Serialize();
            // Only fields other than -1 are written, under short keys: guest "c" and its slot
            // "cs", horse "h" and its slot "hs", building uid "b" and id "bi", producer "p", link
            // "wlk". Example: WishID 4 and HorseUID 9 give "id":4 and "h":9.
            if (WishID != -1)
            {
                data.userdata["id"] = WishID;
            }
            if (GuestUID != -1)
            {
                data.userdata["c"] = GuestUID;
            }
            if (HorseUID != -1)
            {
                data.userdata["h"] = HorseUID;
            }
            if (BuildingUID != -1)
            {
                data.userdata["b"] = BuildingUID;
            }
            if (BuildingID != -1)
            {
                data.userdata["bi"] = BuildingID;
            }
            if (ProducerUID != -1)
            {
                data.userdata["p"] = ProducerUID;
            }
            if (WishLinkUID != -1)
            {
                data.userdata["wlk"] = WishLinkUID;
            }
            if (GuestSlotIdx != -1)
            {
                data.userdata["cs"] = GuestSlotIdx;
            }
            if (HorseSlotIdx != -1)
            {
                data.userdata["hs"] = HorseSlotIdx;
            }
            return data;
        }
    }
}
