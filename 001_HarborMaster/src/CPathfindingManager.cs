using System;
using System.Collections.Generic;

using HarborMaster;
using UnityEngine;

/// <summary>
/// Finds paths on the terrain grid (A*) in the background of the manager updates: SearchAsync
/// queues a job and returns it, the search runs a bounded number of steps per update, and the
/// job's callback runs in the update that finishes it, with m_Positions holding the way from the
/// start to the end cell, or null when the end cannot be reached.
/// </summary>
public class CPathfindingManager : CDralaviaManagerBase
{
	/// <summary>
	/// One search. The result is reported in m_Result (CPathFoundEventData).
	/// </summary>
	public class CPathfindingJob
	{
		internal CGrid m_Grid;
		internal IPathNode m_Start;
		internal IPathNode m_End;
		internal bool m_CalcPositions;
		internal Vector2 m_Offset;
		internal Action<CPathfindingJob> m_Callback;

		/// <summary>
		/// The nodes of the found path from start to end, null when there is none.
		/// </summary>
		internal List<IPathNode> m_Path;

		public CPathFoundEventData m_Result = new CPathFoundEventData();

		/// <summary>
		/// World positions of the path (only if the job was asked to calculate them), null when
		/// no path was found.
		/// </summary>
		public List<Vector3> m_Positions
		{
			get { return m_Result.positions; }
		}

		// search state
		internal IPathNodeContainer m_Nodes;
		internal CDralaviaMinHeap<IPathNode> m_Open;
	}

	/// <summary>
	/// Nodes expanded per update over all jobs.
	/// </summary>
	private const int STEPS_PER_UPDATE = 4096;

	private static CPathfindingManager s_Instance;

	private LinkedList<CPathfindingJob> m_Jobs = new LinkedList<CPathfindingJob>();
	private bool m_bAllowNewJobs = true;
	private List<IPathNode> m_Neighbours = new List<IPathNode>(8);

	public static CPathfindingManager Instance
	{
		get { return s_Instance; }
	}

	protected override void OnAddManager()
	{
		base.OnAddManager();
		s_Instance = this;
	}

	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();
		CancelAllCurrentJobs();
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}

	/// <summary>
	/// Restarts the running searches when entities are placed or removed, so no path runs
	/// through a cell that has just been built on.
	/// </summary>
	public void AddGridChangedHandler()
	{
		CEntityManager.Instance.AddOnGridChanged(OnGridChanged);
	}

	private void OnGridChanged()
	{
		foreach (CPathfindingJob job in m_Jobs)
		{
			job.m_Nodes = null;
			job.m_Open = null;
		}
	}

	public CPathfindingJob SearchAsync(CGrid _Grid, IPathNode _Start, IPathNode _End, Action<CPathfindingJob> _Callback)
	{
		return SearchAsync(_Grid, _Start, _End, _Callback, true, Vector2.zero);
	}

	/// <summary>
	/// Queues a search from _Start to _End on _Grid; null while new jobs are not allowed.
	/// </summary>
	public CPathfindingJob SearchAsync(CGrid _Grid, IPathNode _Start, IPathNode _End, Action<CPathfindingJob> _Callback, bool _CalcPositions, Vector2 _Offset)
	{
		if (!m_bAllowNewJobs || _Grid == null)
		{
			return null;
		}
		CPathfindingJob job = new CPathfindingJob();
		job.m_Grid = _Grid;
		job.m_Start = _Start;
		job.m_End = _End;
		job.m_Callback = _Callback;
		job.m_CalcPositions = _CalcPositions;
		job.m_Offset = _Offset;
		m_Jobs.AddLast(job);
		return job;
	}

	/// <summary>
	/// Drops every queued job without calling back (their results say abortPath) and refuses new
	/// jobs until AllowNewJobs.
	/// </summary>
	public void CancelAllCurrentJobs()
	{
		foreach (CPathfindingJob job in m_Jobs)
		{
			job.m_Result.abortPath = true;
		}
		m_Jobs.Clear();
		m_bAllowNewJobs = false;
	}

	public void AllowNewJobs()
	{
		m_bAllowNewJobs = true;
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);

		int steps = STEPS_PER_UPDATE;
		while (steps > 0 && m_Jobs.Count > 0)
		{
			CPathfindingJob job = m_Jobs.First.Value;
			if (!Search(job, ref steps))
			{
				break;
			}
			m_Jobs.RemoveFirst();
			if (job.m_Callback != null)
			{
				job.m_Callback(job);
			}
		}
	}

	/// <summary>
	/// Runs the job's search for at most _Steps expansions; true when it has finished.
	/// </summary>
	private bool Search(CPathfindingJob _Job, ref int _Steps)
	{
		if (_Job.m_Nodes == null)
		{
			_Job.m_Nodes = _Job.m_Start.CreateContainer();
			_Job.m_Start.InitializePathNodes(_Job, _Job.m_Nodes);
			IPathNode start = _Job.m_Nodes[_Job.m_Start.CacheId];
			start.G = 0f;
			start.H = start.Heuristic(_Job.m_End);
			start.F = start.H;
			start.State = EPathNodeState.OPEN;
			_Job.m_Open = new CDralaviaMinHeap<IPathNode>(64);
			_Job.m_Open.Add(start);
		}

		CDralaviaMinHeap<IPathNode> open = _Job.m_Open;
		while (open.Count > 0)
		{
			if (_Steps-- <= 0)
			{
				return false;
			}
			IPathNode current = open.Top;
			open.Pop();
			current.State = EPathNodeState.CLOSED;

			if (current.PosEqual(_Job.m_End))
			{
				FinishJob(_Job, current);
				return true;
			}

			m_Neighbours.Clear();
			current.GetNeighbors(_Job, _Job.m_Nodes, m_Neighbours);
			foreach (IPathNode neighbour in m_Neighbours)
			{
				if (neighbour.State == EPathNodeState.CLOSED || !neighbour.IsWalkable(current))
				{
					continue;
				}
				float g = current.G + current.Distance(neighbour) * neighbour.GetNodeCostFactor(current);
				if (neighbour.State == EPathNodeState.OPEN)
				{
					if (g < neighbour.G)
					{
						neighbour.Parent = current;
						neighbour.G = g;
						neighbour.F = g + neighbour.H;
						open.NotifyRefItemValueChanged(neighbour);
					}
				}
				else
				{
					neighbour.Parent = current;
					neighbour.G = g;
					neighbour.H = neighbour.Heuristic(_Job.m_End);
					neighbour.F = g + neighbour.H;
					neighbour.State = EPathNodeState.OPEN;
					open.Add(neighbour);
				}
			}
		}

		// Every reachable cell was visited without meeting the end.
		FinishJob(_Job, null);
		return true;
	}

	private void FinishJob(CPathfindingJob _Job, IPathNode _EndNode)
	{
		_Job.m_Open = null;
		_Job.m_Nodes = null;
		if (_EndNode == null)
		{
			return;
		}
		List<IPathNode> path = new List<IPathNode>();
		for (IPathNode node = _EndNode; node != null; node = node.Parent)
		{
			path.Add(node);
		}
		path.Reverse();
		_Job.m_Path = path;

		if (_Job.m_CalcPositions)
		{
			List<Vector3> positions = new List<Vector3>(path.Count);
			foreach (IPathNode node in path)
			{
				positions.Add(node.CalcPosition(_Job));
			}
			_Job.m_Result.positions = positions;
		}
	}
}
