/*
 * Derives a level and progress figures from a total XP value using an ILevelTable. Setting Xp only
 * stores the value and marks the cache stale with m_Level = -1. The next read of Level or of a
 * progress property runs CalcValues once, which refills every cached field.
 */
using UnityEngine;

public class CPlayerLevel
{
    public int XpTotalNeededNextLevel
    {
        get
        {
            if (m_Level < 0)
            {
                CalcValues(m_Xp);
            }
            return m_XpTotalNeededNextLevel;
        }
    }

    public int XpThisLevel
    {
        get
        {
            if (m_Level < 0)
            {
                CalcValues(m_Xp);
            }
            return m_XpEarnedThisLevel;
        }
    }

    public int XpNeededThisLevel
    {
        get
        {
            if (m_Level < 0)
            {
                CalcValues(m_Xp);
            }
            return m_XpNeededThisLevel;
        }
    }
    public float PercentLevelDone
    {
        get
        {
            // Converts to float before dividing, so 30 of 120 gives 0.25; a zero denominator
            // yields Infinity or NaN rather than an exception.
            return (float)XpThisLevel / XpNeededThisLevel;
        }
    }

    public int Xp
    {
        get
        {
            return m_Xp;
        }
        set
        {
            m_Level = -1;
            m_Xp = value;
        }
    }
    public int Level
    {
        get
        {
            if (m_Level < 0)
            {
                CalcValues(m_Xp);
            }
            return m_Level;
        }
    }

    // member
    ILevelTable m_table = null;
    int m_Xp = 0;
    int m_Level = -1;
    int m_XpEarnedThisLevel = -1;
    int m_XpNeededThisLevel = -1;
    int m_XpTotalNeededNextLevel = -1;

    // methods
    public CPlayerLevel(ILevelTable _table)
    {
        m_table = _table;
    }

    private void CalcValues(int _Xp)
    {
        int level = 0;

        // Counts the levels whose threshold is reached. With thresholds 0, 100, 250 and 500, an XP
        // of 300 stops at level 2.
        while (level < m_table.GetMaxPlayableLevel() && _Xp >= m_table.GetXPRequiredForLevel(level + 1))
        {
            ++level;
        }

        // Below the second-to-last playable level, progress is measured between this level's
        // threshold and the next. In the example above that gives 500 total, 250 needed and 50
        // earned. Otherwise all three fields take the table's max XP.
        if (level < m_table.GetMaxPlayableLevel() - 1)
        {
            int xpToNextLevel = m_table.GetXPRequiredForLevel(level);

            m_XpTotalNeededNextLevel = m_table.GetXPRequiredForLevel(level + 1);
            m_XpNeededThisLevel = m_XpTotalNeededNextLevel - xpToNextLevel;
            m_XpEarnedThisLevel = _Xp - xpToNextLevel;
        }
        else
        {
            m_XpTotalNeededNextLevel = m_table.GetMaxXP();
            m_XpNeededThisLevel = m_table.GetMaxXP();
            m_XpEarnedThisLevel = m_table.GetMaxXP();
        }

        m_Level = Mathf.Clamp(level, 0, m_table.GetMaxPlayableLevel());
    }
}
