/*
 * Contract for a pathfinding node. It holds a parent link, flags, a state and F, G and H scores,
 * and it can be ordered against other nodes. It measures distance, heuristic cost and cost factor
 * from another node, and tests walkability from a given node. It lists its neighbours for a job,
 * sets up nodes and computes its position, and creates the container that stores nodes.
 */
using System;
using System.Collections.Generic;
using Object = System.Object;

using UnityEngine;


public interface IPathNode : IComparable<IPathNode>
{
    IPathNode Parent
    {
        get;
        set;
    }

    int Flags
    {
        get;
        set;
    }

    float F
    {
        get;
        set;
    }

    float G
    {
        get;
        set;
    }

    float H
    {
        get;
        set;
    }

    EPathNodeState State
    {
        get;
        set;
    }

	float GetNodeCostFactor(IPathNode _FromNode);
    int CacheId { get; }

    float Distance(IPathNode _Other);

    bool IsWalkable(IPathNode _From);
    void GetNeighbors(CPathfindingManager.CPathfindingJob _Job, IPathNodeContainer pathFindingGrid, List<IPathNode> neighbours);

    bool PosEqual(IPathNode _Other);

    float Heuristic(IPathNode _End);

    void InitializePathNodes(CPathfindingManager.CPathfindingJob _Job, IPathNodeContainer pathfindingGrid);

    Vector3 CalcPosition(CPathfindingManager.CPathfindingJob _Job);

    IPathNodeContainer CreateContainer();

    string DebugInfo();
}
