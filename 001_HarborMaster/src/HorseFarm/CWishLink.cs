/*
 * Save-game record linking a character, a horse and a building by id, with -1 meaning no link.
 * Serialize copies the uid, the three ids and the destroyed flag into a CSerializedWishLink.
 * OnDeserialize reads them back, except that a destroyed link has its three ids reset to -1. The
 * Dirty flag is not part of the serialized form.
 */
namespace HorseFarm
{
    using UnityEngine;

    public class CWishLink : Dralavia.IUIDObject
    {
        #region Members
        public int uid
        {
            get { return m_uid; }

            set
            {
                m_uid = value;
            }
        }

        public int CharId
        {
            get { return m_CharId; }

            set { m_CharId = value; }
        }

        public int HorseId
        {
            get { return m_HorseId; }

            set { m_HorseId = value; }
        }

        public int BuildingId
        {
            get { return m_BuildingId; }

            set { m_BuildingId = value; }
        }

        public bool Dirty
        {
            get { return m_bDirty; }

            set { m_bDirty = value; }
        }

        public bool Destroyed
        {
            get { return m_bDestroyed; }

            set { m_bDestroyed = value; }
        }
        #endregion

        #region Members

        private bool m_bDirty;
        private bool m_bDestroyed;

        /// <summary>
        /// -1 marks an unassigned uid until one is set or read from a save.
        /// </summary>
        private int m_uid = -1;

        private int m_CharId = -1;
        private int m_HorseId = -1;
        private int m_BuildingId = -1;
        #endregion Members
        #region Functions

        public CSerializedWishLink Serialize()
        {
            CSerializedWishLink ret = new CSerializedWishLink();
            ret.uid = uid;
            ret.charuid = CharId;
            ret.horseuid = HorseId;
            ret.buildinguid = BuildingId;
            ret.destroyed = Destroyed;
            return ret;
        }

        public void OnDeserialize(CSerializedWishLink _link)
        {
            uid = _link.uid;
            Destroyed = _link.destroyed;

            if (Destroyed)
            {
                CharId = -1;
                HorseId = -1;
                BuildingId = -1;
            }
            else
            {
                CharId = _link.charuid;
                HorseId = _link.horseuid;
                BuildingId = _link.buildinguid;
            }
        }

        /// <summary>
        /// Declared with new rather than override, so it applies only when called through a
        /// CWishLink-typed reference. Example output: " [Char: 3 Horse: -1 Bld: 7]", including the
        /// leading space.
        /// </summary>
        public new string ToString()
        {
            string ret = string.Empty;

            ret += " [Char: " + CharId.ToString();
            ret += " Horse: " + HorseId.ToString();
            ret += " Bld: " + BuildingId.ToString();
            ret += "]";

            return ret;
        }

        #endregion Functions
    }
}
