/*
 * Builds vertex colors for a tile overlay from grid flags and switches the overlay object on and
 * off. Init finds the scene object "GridRenderNew" and hides it, and Show switches it together
 * with this component. For each stored mesh, UpdateColors gets one color per quad from
 * CreateColors, chosen by the tile under the quad's center, then records the flags and mask used.
 * Meshes are read as runs of four vertices per tile.
 */
using UnityEngine;
using System.Reflection;
using System;

[ObfuscationAttribute(Exclude = true)]
public class CGridRenderer : MonoBehaviour
{
	private Material m_Material;
	private CGrid m_Grid;
	private CMeshData[] m_MeshDatas;
	/// <summary>
	/// Last mask passed to UpdateColors; starts at All.
	/// </summary>
	private CGrid.EMapFlags m_LastGridTestMask = CGrid.EMapFlags.All;
	private CGrid.EMapFlags m_LastUsedFlags;
	private GameObject m_GridRendererNew;

	Color32 m_DefaultGridColor = new Color32(64, 64, 64, 255);

	public Color32 DefaultGridColor
		{
		get
			{
				return (m_DefaultGridColor);
			}
		}

  Color32 m_DefaultSelectColor = new Color32(64, 64, 64, 255);

	public Color32 DefaultSelectColor
		{
		get
			{
				return (m_DefaultSelectColor);
			}
		}

  public void Init(CGrid _Grid)
	{
		// An active object named "GridRenderNew" must exist in the scene; it stays hidden until
		// Show(true).
		m_GridRendererNew = GameObject.Find("GridRenderNew");
		m_GridRendererNew.SetActive(false);
	}

	void UpdateColors(CGrid.EMapFlags _Flags, CGrid.EMapFlags _Mask)
	{
		for (int i = 0; i < m_MeshDatas.Length; i++)
		{
			if (m_MeshDatas[i] == null)
				continue;

			m_MeshDatas[i].m_Colors = CreateColors(m_MeshDatas[i].m_Matrix, m_MeshDatas[i].m_Vertices, _Flags, _Mask);

			m_MeshDatas[i].m_Mesh.colors32 = m_MeshDatas[i].m_Colors;
		}

		m_LastUsedFlags = _Flags;
		m_LastGridTestMask = _Mask;
	}

	/// <summary>
	/// The world-space midpoint of vertices 0 and 3 finds the tile. Tiles outside the buildable
	/// area get transparent black. Otherwise the quad gets the select color if any one flag under
	/// _Mask has the state _Flags asks for, and the grid color if none does or no tile is hit.
	/// </summary>
	Color32[] CreateColors(Matrix4x4 mat, Vector3[] _Vertices, CGrid.EMapFlags _Flags, CGrid.EMapFlags _Mask)
	{
		Color32[] Colors = new Color32[_Vertices.Length];

		for (int i = 0; i < _Vertices.Length; i += 4)
		{
			Vector3 Center = mat.MultiplyPoint(Vector3.Lerp(_Vertices[i], _Vertices[i + 3], 0.5f));
			int Tx, Ty;
			bool FlagMatch = false;
			bool TileExists = true;
			if (m_Grid.TileMap.GetTileAtPosition(Center, out Tx, out Ty))
			{
				if (!CTerrainManager.Instance.Terrain.Grid.IsInBuildableArea(new SGridPos(Tx, Ty)))
				{
					TileExists = false;
				}
				else
				{
					foreach (CGrid.EMapFlags TestFlag in Enum.GetValues(typeof(CGrid.EMapFlags)))
					{
						if (Convert.ToInt32(TestFlag & _Mask) > 0)
						{
							if (TestFlag == CGrid.EMapFlags.All) continue;

							int WantedState = Convert.ToInt32(TestFlag & _Flags);
							bool ActualState = m_Grid.IsFlagSet(Tx, Ty, TestFlag);

							if (ActualState == (WantedState > 0))
							{
								FlagMatch = true;
							}
						}
					}
				}
			}

			if (!TileExists)
			{
				Color32 NoColor = new Color32(0, 0, 0, 0);
				Colors[i]     = NoColor;
				Colors[i + 1] = NoColor;
				Colors[i + 2] = NoColor;
				Colors[i + 3] = NoColor;
			}
			else if (FlagMatch)
			{
				Colors[i]     = m_DefaultSelectColor;
				Colors[i + 1] = m_DefaultSelectColor;
				Colors[i + 2] = m_DefaultSelectColor;
				Colors[i + 3] = m_DefaultSelectColor;
			}
			else
			{
				Colors[i]     = m_DefaultGridColor;
				Colors[i + 1] = m_DefaultGridColor;
				Colors[i + 2] = m_DefaultGridColor;
				Colors[i + 3] = m_DefaultGridColor;
			}
		}

		return (Colors);
	}

	Vector3[] CreateVertices(Vector3[] _OrigVertices)
	{
		Vector3[] Vertices = new Vector3[_OrigVertices.Length];
		float Factor = 0.01f;

		// Moves each corner 1% of the way toward the quad's average, leaving a thin gap between
		// tiles.
		for (int i = 0; i < _OrigVertices.Length; i += 4)
		{
			Vector3 aCenter = 0.25f * (_OrigVertices[i] + _OrigVertices[i + 1] + _OrigVertices[i + 2] + _OrigVertices[i + 3]);

			for (int j=0;j<4;j++)
				{
				Vertices[i + j] = Vector3.zero;
			}

			Vertices[i] = Vector3.Lerp(_OrigVertices[i], aCenter, Factor);
			Vertices[i + 1] = Vector3.Lerp(_OrigVertices[i + 1], aCenter, Factor);
			Vertices[i + 2] = Vector3.Lerp(_OrigVertices[i + 2], aCenter, Factor);
			Vertices[i + 3] = Vector3.Lerp(_OrigVertices[i + 3], aCenter, Factor);
		}

		return (Vertices);
	}

		public void Show(bool _Show)
		{
			m_GridRendererNew.SetActive(_Show);
			if (_Show)
			{
				enabled = true;
			}
			else
			{
				enabled = false;
			}
		}

		/// <summary>
		/// Here the flags also serve as the mask.
		/// </summary>
		public void SelectMapFlags(CGrid.EMapFlags _Flags)
		{
			SelectMapFlags(_Flags, _Flags, false);
		}

		public void SelectMapFlags(CGrid.EMapFlags _Flags, CGrid.EMapFlags _Mask)
		{
			SelectMapFlags(_Flags, _Mask, false);
		}

		public void SelectMapFlags(CGrid.EMapFlags _Flags, CGrid.EMapFlags _Mask, bool bRefresh)
		{
		}

		public void ModifyColor(int x, int y, Color32 color)
		{
		}

		public void ApplyModifiedColors()
		{
		}

		public void ResetColors()
		{
		}


		void LateUpdate()
		{
		}

		/// <summary>
		/// One overlay mesh with its transform, vertices, colors and owning object.
		/// </summary>
		private class CMeshData
		{
			public Matrix4x4 m_Matrix;
			public Mesh      m_Mesh;
			public Vector3[] m_Vertices;
			public Color32[] m_Colors;
			public GameObject m_GameObject;
		}
	}
