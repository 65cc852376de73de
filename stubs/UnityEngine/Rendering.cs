// Stand-in for Unity's rendering components (Renderer, MeshRenderer, MeshFilter, Mesh, Collider, ...): plain holders of their values, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		public Material material
		{
			// Unity hands back an instantiated copy of the shared material on first access, but
			// this getter returns the shared object itself, so changes through material also show
			// through sharedMaterial; with no material set it creates one with a null shader.
			get
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[] { new Material((Shader)null) };
				return m_Materials[0];
			}
			set
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { material = value; }
		}

		public Material[] materials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		internal override void AfterClone(Component original)
		{
			m_Materials = (Material[])m_Materials.Clone();
		}
	}

	public partial class MeshRenderer : Renderer
	{
	}

	public partial class SkinnedMeshRenderer : Renderer
	{
	}

	public sealed partial class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh mesh
		{
			// Unity's mesh getter instantiates a copy of the shared mesh on first access, but here
			// it returns the same object as sharedMesh and only creates a new Mesh when none is
			// set.
			get
			{
				if (m_Mesh == null)
					m_Mesh = new Mesh();
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}
	}

	public enum MeshTopology
	{
		Triangles = 0,
		Quads = 2,
		Lines = 3,
		LineStrip = 4,
		Points = 5
	}

	public partial struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public sealed partial class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		Vector2[] m_UV2 = new Vector2[0];
		Color[] m_Colors = new Color[0];
		Color32[] m_Colors32 = new Color32[0];
		Vector4[] m_Tangents = new Vector4[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
		List<MeshTopology> m_Topologies = new List<MeshTopology> { MeshTopology.Triangles };

		public Mesh()
		{
		}

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); } }
		public Color32[] colors32 { get { return (Color32[])m_Colors32.Clone(); } set { m_Colors32 = value == null ? new Color32[0] : (Color32[])value.Clone(); } }
		public int vertexCount { get { return m_Vertices.Length; } }
		public Bounds bounds { get; set; }

		public int[] triangles
		{
			get { return (int[])m_SubMeshes[0].Clone(); }
			set { SetTriangles(value, 0); }
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count < value)
				{
					m_SubMeshes.Add(new int[0]);
					m_Topologies.Add(MeshTopology.Triangles);
				}
				while (m_SubMeshes.Count > value && m_SubMeshes.Count > 1)
				{
					m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
					m_Topologies.RemoveAt(m_Topologies.Count - 1);
				}
			}
		}

		internal override Object CloneAsset()
		{
			Mesh m = (Mesh)base.CloneAsset();
			m.m_SubMeshes = new List<int[]>(m_SubMeshes);
			m.m_Topologies = new List<MeshTopology>(m_Topologies);
			return m;
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_UV = new Vector2[0];
			m_UV2 = new Vector2[0];
			m_Colors = new Color[0];
			m_Colors32 = new Color32[0];
			m_Tangents = new Vector4[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			m_Topologies = new List<MeshTopology> { MeshTopology.Triangles };
		}

		public int[] GetTriangles(int submesh)
		{
			return (int[])m_SubMeshes[submesh].Clone();
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh >= m_SubMeshes.Count)
				subMeshCount = submesh + 1;
			m_SubMeshes[submesh] = triangles == null ? new int[0] : (int[])triangles.Clone();
			m_Topologies[submesh] = MeshTopology.Triangles;
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			SetTriangles(indices, submesh);
			m_Topologies[submesh] = topology;
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}

			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices)
				b.Encapsulate(v);
			bounds = b;
		}

		public void RecalculateNormals()
		{
			// Every normal is set to Vector3.back here, whereas Unity computes the normals from
			// the triangles and vertices.
			m_Normals = new Vector3[m_Vertices.Length];
			for (int i = 0; i < m_Normals.Length; i++)
				m_Normals[i] = Vector3.back;
		}

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> verts = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<Color> cols = new List<Color>();
			List<int[]> subs = new List<int[]>();
			List<int> merged = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null)
					continue;
				int offset = verts.Count;
				foreach (Vector3 v in ci.mesh.m_Vertices)
					verts.Add(useMatrices ? ci.transform.MultiplyPoint(v) : v);
				uvs.AddRange(ci.mesh.m_UV);
				cols.AddRange(ci.mesh.m_Colors);
				int[] tris = ci.mesh.GetTriangles(ci.subMeshIndex);
				for (int i = 0; i < tris.Length; i++)
					tris[i] += offset;
				if (mergeSubMeshes)
					merged.AddRange(tris);
				else
					subs.Add(tris);
			}
			Clear();
			m_Vertices = verts.ToArray();
			m_UV = uvs.ToArray();
			m_Colors = cols.ToArray();
			if (mergeSubMeshes)
				SetTriangles(merged.ToArray(), 0);
			else
			{
				subMeshCount = Math.Max(1, subs.Count);
				for (int i = 0; i < subs.Count; i++)
					SetTriangles(subs[i], i);
			}
			RecalculateBounds();
		}
	}

}
