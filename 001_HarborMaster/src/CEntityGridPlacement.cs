using UnityEngine;

/// <summary>
/// Stores the current grid position plus some states for a grid entity
/// This way grid entities contains some more data and we can compare them for changes
/// </summary>
public class CEntityGridPlacement
{
    public CEntityGridPlacement() { }

    public CEntityGridPlacement(SGridPos _pos, bool _flipped)
    {
        GridPosition = _pos;
        Flipped = _flipped;
    }

    public CEntityGridPlacement(CEntityGridPlacement _other)
    {
        // The position is copied so the two placements do not share position state.
        GridPosition = new SGridPos(_other.GridPosition);
        Flipped = _other.Flipped;
    }

    /// <summary>
    /// The setter stores a copy, so changing the SGridPos passed in afterwards does not change this
    /// placement.
    /// </summary>
    public SGridPos GridPosition { get { return m_GridPosition; } set { m_GridPosition = new SGridPos(value); } }
    public bool Flipped { get { return m_bFlipped; } set { m_bFlipped = value; } }

    public CEntityGridPlacement Clone()
    {
        return new CEntityGridPlacement(m_GridPosition, m_bFlipped);
    }

    /// <summary>
    /// True if either the flip or the position differs. A null argument throws instead of counting
    /// as a change.
    /// </summary>
    public bool HasChanged(CEntityGridPlacement _other)
    {
        if (_other == null)
        {
            throw new GameConfigException("CEntityGridPlacement->HasChanged: Other is NULL");
        }

        if (_other.Flipped != Flipped)
        {
            return true;
        }
        if (_other.GridPosition != GridPosition)
        {
            return true;
        }

        return false;
    }

    public string ToString()
    {
        return "Pos: " + m_GridPosition.ToString() + " Flipped: " + m_bFlipped.ToString();
    }

    bool m_bFlipped;
    /// <summary>
    /// A default-constructed placement starts at SGridPos.Invalid, so any real position compares as
    /// changed.
    /// </summary>
    SGridPos m_GridPosition = SGridPos.Invalid;
}
