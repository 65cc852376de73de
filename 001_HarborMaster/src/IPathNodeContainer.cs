/*
 * Indexed store of path nodes whose size Init sets.
 */
using UnityEngine;

public interface IPathNodeContainer
{
    void Init(int _Size);

    IPathNode this[int index]
    {
        get;
        set;
    }
}
