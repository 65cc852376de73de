/// <summary>
/// One street change between the last sync and the tile map: the street group before and after
/// (-1 for an added or removed street) and the grid position of the tile.
/// </summary>
public class StreetDifData
{
    public int oldGroupId;
    public int newGroupId;
    public SGridPos gridPos;

    public StreetDifData(int _oldGroupId, int _newGroupId, SGridPos _gridPos)
    {
        oldGroupId = _oldGroupId;
        newGroupId = _newGroupId;
        gridPos = _gridPos;
    }
}
