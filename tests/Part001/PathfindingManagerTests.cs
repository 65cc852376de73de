using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Part001
{
	/// <summary>
	/// CPathfindingManager as the character movers use it: a search on the grid of CGrid reports
	/// its path through the job's callback in a later update, around blocked cells, or no path
	/// when the target is walled in.
	/// </summary>
	[Collection("StandIn")]
	public class PathfindingManagerTests : IDisposable
	{
		private const int SIZE = 5;
		private readonly string m_Dir;
		private CGrid m_Grid;

		public PathfindingManagerTests()
		{
			m_Dir = Path.Combine(Path.GetTempPath(), "part001-path-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_Dir);
			StandIn.Setup(m_Dir, Path.Combine(m_Dir, "persistent"), 800, 600);

			tk2dTileMap tileMap = new GameObject("TileMap").AddComponent<tk2dTileMap>();
			tileMap.width = SIZE;
			tileMap.height = SIZE;
			// Empty tiles: the grid starts as water, made land below.
			tileMap.data = new tk2dTileMapData();
			tileMap.Layers = new tk2dRuntime.TileMap.Layer[] { new tk2dRuntime.TileMap.Layer(SIZE, SIZE, 32, 32) };
			m_Grid = new CGrid(tileMap);
			for (int y = 0; y < SIZE; ++y)
			{
				for (int x = 0; x < SIZE; ++x)
				{
					m_Grid.RemoveTileFlag(x, y, CGrid.EMapFlags.Water);
					m_Grid.AddTileFlag(x, y, CGrid.EMapFlags.Land);
				}
			}
			CDralaviaMasterManager.Instance.AddManager<CPathfindingManager>("PathfindingManager");
		}

		public void Dispose()
		{
			CDralaviaMasterManager.Instance.RemoveManager("PathfindingManager");
			Directory.Delete(m_Dir, true);
		}

		private CPathfindingManager.CPathfindingJob Search(SGridPos _from, SGridPos _to, out int _calls)
		{
			int calls = 0;
			CPathfindingManager.CPathfindingJob job = CPathfindingManager.Instance.SearchAsync(
				m_Grid, new CPathNode(_from), new CPathNode(_to), delegate(CPathfindingManager.CPathfindingJob j) { calls++; }, true, Vector2.zero);
			Assert.NotNull(job);
			// The answer comes in an update, never from SearchAsync itself.
			Assert.Equal(0, calls);
			for (int i = 0; i < 10 && calls == 0; ++i)
			{
				CDralaviaMasterManager.Instance.OnUpdate(1f / 30f);
			}
			_calls = calls;
			return job;
		}

		[Fact]
		public void FindsTheShortestWayAroundABlockedWall()
		{
			// A wall at x = 2 with its only gap at the top row.
			for (int y = 0; y < SIZE - 1; ++y)
			{
				m_Grid.AddTileFlag(2, y, CGrid.EMapFlags.Building);
			}

			int calls;
			CPathfindingManager.CPathfindingJob job = Search(new SGridPos(0, 0), new SGridPos(4, 0), out calls);

			Assert.Equal(1, calls);
			List<Vector3> path = job.m_Positions;
			Assert.NotNull(path);
			// 6 steps up to the gap at (2, 4) and 6 down to (4, 0): 13 cells.
			Assert.Equal(13, path.Count);
			Assert.Equal(m_Grid.GetTileCenterPosition(0, 0), path[0]);
			Assert.Equal(m_Grid.GetTileCenterPosition(4, 0), path[path.Count - 1]);
			Assert.Contains(m_Grid.GetTileCenterPosition(2, 4), path);
			for (int y = 0; y < SIZE - 1; ++y)
			{
				Assert.DoesNotContain(m_Grid.GetTileCenterPosition(2, y), path);
			}
		}

		[Fact]
		public void ReportsNoPathWhenTheTargetIsWalledIn()
		{
			m_Grid.AddTileFlag(3, 0, CGrid.EMapFlags.Building);
			m_Grid.AddTileFlag(4, 1, CGrid.EMapFlags.Building);

			int calls;
			CPathfindingManager.CPathfindingJob job = Search(new SGridPos(0, 0), new SGridPos(4, 0), out calls);

			Assert.Equal(1, calls);
			Assert.Null(job.m_Positions);
		}
	}
}
