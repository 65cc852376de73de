using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// A cell of the terrain grid as a path node. Characters walk on free land (CGrid.IsLandAndFree:
/// land without a building, or any AlwaysWalkable cell) and step to the four side neighbours.
/// The start and end nodes that callers pass only carry the position; the search works on the
/// nodes InitializePathNodes puts into the container, one per cell.
/// </summary>
public class CPathNode : IPathNode
{
	/// <summary>
	/// One node per grid cell, indexed by CacheId (y * width + x).
	/// </summary>
	private class CPathNodeContainer : IPathNodeContainer
	{
		private IPathNode[] m_Nodes = new IPathNode[0];

		public void Init(int _Size)
		{
			if (m_Nodes.Length != _Size)
			{
				m_Nodes = new IPathNode[_Size];
			}
		}

		public IPathNode this[int index]
		{
			get { return m_Nodes[index]; }
			set { m_Nodes[index] = value; }
		}
	}

	private static readonly int[] NEIGHBOR_DX = { 1, 0, -1, 0 };
	private static readonly int[] NEIGHBOR_DY = { 0, 1, 0, -1 };

	private SGridPos m_Pos;
	private CGrid m_Grid;

	public CPathNode(SGridPos _Pos)
	{
		m_Pos = _Pos;
	}

	private CPathNode(SGridPos _Pos, CGrid _Grid)
	{
		m_Pos = _Pos;
		m_Grid = _Grid;
	}

	public IPathNode Parent { get; set; }
	public int Flags { get; set; }
	public float F { get; set; }
	public float G { get; set; }
	public float H { get; set; }
	public EPathNodeState State { get; set; }

	/// <summary>
	/// Index of the cell in the container; valid once the node knows its grid.
	/// </summary>
	public int CacheId
	{
		get { return m_Pos.y * m_Grid.Width + m_Pos.x; }
	}

	public int CompareTo(IPathNode _Other)
	{
		int result = F.CompareTo(_Other.F);
		return result != 0 ? result : H.CompareTo(_Other.H);
	}

	public float GetNodeCostFactor(IPathNode _FromNode)
	{
		return 1.0f;
	}

	public float Distance(IPathNode _Other)
	{
		CPathNode other = (CPathNode)_Other;
		int dx = other.m_Pos.x - m_Pos.x;
		int dy = other.m_Pos.y - m_Pos.y;
		return Mathf.Sqrt(dx * dx + dy * dy);
	}

	public bool IsWalkable(IPathNode _From)
	{
		return m_Grid.IsLandAndFree(m_Pos.x, m_Pos.y);
	}

	public void GetNeighbors(CPathfindingManager.CPathfindingJob _Job, IPathNodeContainer pathFindingGrid, List<IPathNode> neighbours)
	{
		for (int i = 0; i < NEIGHBOR_DX.Length; ++i)
		{
			int x = m_Pos.x + NEIGHBOR_DX[i];
			int y = m_Pos.y + NEIGHBOR_DY[i];
			if (x >= 0 && y >= 0 && x < m_Grid.Width && y < m_Grid.Height)
			{
				neighbours.Add(pathFindingGrid[y * m_Grid.Width + x]);
			}
		}
	}

	public bool PosEqual(IPathNode _Other)
	{
		CPathNode other = _Other as CPathNode;
		return other != null && other.m_Pos == m_Pos;
	}

	/// <summary>
	/// Manhattan distance, which never overestimates a walk over side neighbours.
	/// </summary>
	public float Heuristic(IPathNode _End)
	{
		CPathNode end = (CPathNode)_End;
		return Math.Abs(end.m_Pos.x - m_Pos.x) + Math.Abs(end.m_Pos.y - m_Pos.y);
	}

	/// <summary>
	/// Binds this node to the job's grid and gives the container a fresh node for every cell.
	/// </summary>
	public void InitializePathNodes(CPathfindingManager.CPathfindingJob _Job, IPathNodeContainer pathfindingGrid)
	{
		m_Grid = _Job.m_Grid;
		int width = m_Grid.Width;
		int height = m_Grid.Height;
		pathfindingGrid.Init(width * height);
		for (int y = 0; y < height; ++y)
		{
			for (int x = 0; x < width; ++x)
			{
				pathfindingGrid[y * width + x] = new CPathNode(new SGridPos(x, y), m_Grid);
			}
		}
	}

	/// <summary>
	/// The world position of the cell centre, moved by the job's offset (x, z).
	/// </summary>
	public Vector3 CalcPosition(CPathfindingManager.CPathfindingJob _Job)
	{
		Vector3 position = m_Grid.GetTileCenterPosition(m_Pos);
		position.x += _Job.m_Offset.x;
		position.z += _Job.m_Offset.y;
		return position;
	}

	public IPathNodeContainer CreateContainer()
	{
		return new CPathNodeContainer();
	}

	public string DebugInfo()
	{
		return "CPathNode " + m_Pos + " F=" + F + " G=" + G + " H=" + H + " " + State;
	}
}
