/// <summary>
/// Holds a street's unique id and tile id, both -1 until set, and copies them to and from a
/// CSerializedStreet for saving and loading. The static helpers do not touch any instance: they set
/// or clear the Street flag on one grid tile and always return true.
/// </summary>
public class CEntityStreet
{
    public int m_iUniqueId = -1;
    public int m_iTileId = -1;

    public CEntityStreet()
    {
    }

    public CEntityStreet(CSerializedStreet _data)
    {
        DeSerialize(_data);
    }

    public CSerializedStreet Serialize()
    {
        CSerializedStreet d = new CSerializedStreet();

        d.m_iUniqueId = this.m_iUniqueId;
        d.m_iTileId = this.m_iTileId;

        return d;
    }

    public void DeSerialize( CSerializedStreet _data )
    {
        m_iUniqueId = _data.m_iUniqueId;
        m_iTileId = _data.m_iTileId;
    }

    static public bool PlaceOnGrid( CGrid _Grid, SGridPos _gridPos )
    {
        _Grid.AddTileFlag( _gridPos.x, _gridPos.y, CGrid.EMapFlags.Street );
        return true;
    }

    static public bool RemoveFromGrid( CGrid _Grid, SGridPos _gridPos )
    {
        _Grid.RemoveTileFlag( _gridPos.x, _gridPos.y, CGrid.EMapFlags.Street );
        return true;
    }
}
