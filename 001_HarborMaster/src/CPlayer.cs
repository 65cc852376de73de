/*
 * Holds the player's two currency counters, experience and friendship points with their derived
 * levels, and a per-type table of harbor values. Init must run before Clear or any XP or FP
 * access, because it creates both CPlayerLevel objects from static level tables. Setting XP or FP
 * fires a level-up delegate when the level rises and a change delegate on every write. Harbor
 * values are rebuilt on demand: they are zeroed, collected from stationary entities and streets,
 * then clamped to caps for the player manager's level.
 */
using System.Collections.Generic;
using UnityEngine;

public class CPlayer
{
    public int VC = 0;
    public int RC = 0;

    public CPlayerLevel m_PlayerXPLevel = null;
    public CPlayerLevel m_PlayerFPLevel = null;

    /// <summary>
    /// Keyed by every EHarborValue except NONE. Clear and RecalcHarborValues create the keys, so
    /// GetHarborValueFloat throws KeyNotFoundException for NONE or before either has run.
    /// </summary>
    private Dictionary<CRTypes.EHarborValue, float> m_HarborValues = new Dictionary<CRTypes.EHarborValue, float>();

    public CDralaviaGenericDelegate<System.Action> delegateLevelUp;
    public CDralaviaGenericDelegate<System.Action<int, float>> delegateXPChanged;
    public CDralaviaGenericDelegate<System.Action> delegateFriendshipLevelUp;
    public CDralaviaGenericDelegate<System.Action<int, float>> delegateFPChanged;

    public CPlayer()
    {
    }

    public void Init()
    {
        ILevelTable xpLevelTable = CStaticDataManager.Instance.GetXPLevelTable();
        m_PlayerXPLevel = new CPlayerLevel(xpLevelTable);
        ILevelTable fpLevelTable = CStaticDataManager.Instance.GetFPLevelTable();
        m_PlayerFPLevel = new CPlayerLevel(fpLevelTable);

        Clear();
    }

    public void Clear()
    {
        VC = 0;
        RC = 0;

        // Writing Xp on the level objects bypasses the XP and FP properties, so no delegates fire
        // during Clear.
        m_PlayerXPLevel.Xp = 0;
        m_PlayerFPLevel.Xp = 0;

        // clear harbor values
        m_HarborValues.Clear();
        foreach (CRTypes.EHarborValue harborValue in System.Enum.GetValues(typeof(CRTypes.EHarborValue)))
        {
            if (harborValue == CRTypes.EHarborValue.NONE)
            {
                continue;
            }

            m_HarborValues[harborValue] = 0f;
        }
    }

    #region Experience

    public int XP
    {
        get
        {
            return m_PlayerXPLevel.Xp;
        }
        set
        {
            // The level is read before the write so that a rise can be detected. Going from level
            // 2 to 4 fires delegateLevelUp once, and lowering XP fires none.
            int level = m_PlayerXPLevel.Level;
            m_PlayerXPLevel.Xp = value;

            if (m_PlayerXPLevel.Level > level)
            {
                if (delegateLevelUp != null && delegateLevelUp.Valid)
                {
                    delegateLevelUp.Invoke();
                }
            }

            if (delegateXPChanged != null && delegateXPChanged.Valid)
            {
                delegateXPChanged.Invoke(m_PlayerXPLevel.Xp, m_PlayerXPLevel.PercentLevelDone);
            }
        }
    }
    public int Level
    {
        get
        {
            return m_PlayerXPLevel.Level;
        }
    }

    #endregion

    #region Friendship

    public int FP
    {
        get
        {
            return m_PlayerFPLevel.Xp;
        }
        set
        {
            int level = m_PlayerFPLevel.Level;
            m_PlayerFPLevel.Xp = value;

            if (m_PlayerFPLevel.Level > level)
            {
                if (delegateFriendshipLevelUp != null && delegateFriendshipLevelUp.Valid)
                {
                    delegateFriendshipLevelUp.Invoke();
                }
            }

            if (delegateFPChanged != null && delegateFPChanged.Valid)
            {
                delegateFPChanged.Invoke(m_PlayerFPLevel.Xp, m_PlayerFPLevel.PercentLevelDone);
            }
        }
    }
    public int FriendshipLevel
    {
        get
        {
            return m_PlayerFPLevel.Level;
        }
    }

    #endregion

    #region Serialization

    public CSerializedPlayer Serialize()
    {
        CSerializedPlayer data = new CSerializedPlayer();

        data.m_Vc = VC;
        data.m_Rc = RC;
        data.m_Xp = m_PlayerXPLevel.Xp;
        data.m_Fp = m_PlayerFPLevel.Xp;
        // Levels are saved, but DeSerialize does not read them back, because CPlayerLevel derives
        // them again from the point totals.
        data.m_Level = m_PlayerXPLevel.Level;
        data.m_FriendLevel = m_PlayerFPLevel.Level;
        return data;
    }

    public void DeSerialize(CSerializedPlayer _data)
    {
        VC = _data.m_Vc;
        RC = _data.m_Rc;
        // Restoring through the level objects instead of the XP and FP properties keeps the
        // delegates silent.
        m_PlayerXPLevel.Xp = _data.m_Xp;
        m_PlayerFPLevel.Xp = _data.m_Fp;
    }

    #endregion

    #region Harbor values

    internal float GetHarborValueFloat(CRTypes.EHarborValue _Type)
    {
        return m_HarborValues[_Type];
    }

    internal void RecalcHarborValues()
    {
        // clear current values
        foreach (CRTypes.EHarborValue harborValue in System.Enum.GetValues(typeof(CRTypes.EHarborValue)))
        {
            if (harborValue == CRTypes.EHarborValue.NONE)
            {
                continue;
            }

            m_HarborValues[harborValue] = 0f;
        }

        // collect all HVs
        CEntityManager.Instance.ForEachEntityOfType<CEntityStationary>(CollectHarborValues);

        // Entities and streets write into the same dictionary before capping, so the caps apply to
        // whatever both leave there.
        CStreetManager.Instance.CollectHarborValues(m_HarborValues);

        // cap all HVs
        CHarborValuesDescription hvsCap = CStaticDataManager.Instance.GetHarborValuesCaps(CPlayerManager.Instance.Level);

        foreach (CRTypes.EHarborValue harborValue in System.Enum.GetValues(typeof(CRTypes.EHarborValue)))
        {
            if (harborValue == CRTypes.EHarborValue.NONE)
            {
                continue;
            }

            float cap = float.MaxValue;
            // Types without a cap entry keep their collected value unclamped. Capped ones are
            // clamped to 0..cap, so with cap 100 a collected -5 becomes 0 and 140 becomes 100.
            if (hvsCap.GetHarborValue(harborValue, ref cap))
            {
                m_HarborValues[harborValue] = Mathf.Clamp(m_HarborValues[harborValue], 0, cap);
            }
        }
    }

    private void CollectHarborValues(CEntityStationary _Entity)
    {
        _Entity.CollectHarborValues(m_HarborValues);
    }

    #endregion
}
