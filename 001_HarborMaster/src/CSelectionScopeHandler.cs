/*
 * Builds and recolors a placement marker: a hidden "Scope" object that holds a grid mesh with one
 * colored quad per tile, plus four arrow objects. SelectedScope creates it lazily at 1x1.
 * CreateSelectionScope rebuilds it by destroying the old hierarchy, calling CreateSubMesh, and
 * then adding the arrows. CheckScopeStatus asks the grid which blocks an entity may occupy and
 * passes the answer to SetScopeColor. SetScopeColor writes red or green into the shared array
 * m_SubMeshColors and reassigns it to m_SubMesh.
 */
using UnityEngine;
using System;

public class CSelectionScopeHandler {

	/// <summary>
	/// Translucent tints for m_SelectedScopeMaterial when it is set: green when placement is
	/// allowed, red when it is forbidden.
	/// </summary>
	protected Color			    m_SelectedScopeColorAllowed		    = new Color(0.0f,1.0f,0.0f,0.3f);
	protected Color 		    m_SelectedScopeColorForbidden	    = new Color(1.0f,0.0f,0.0f,0.3f);

	protected GameObject		m_SelectedScope						= null;
	/// <summary>
	/// Four arrows, rebuilt with the scope; the arrow at index i is turned 90*i degrees about Y.
	/// </summary>
	protected GameObject[]		m_SelectedScopeArrows				= null;
	protected Material		    m_SelectedScopeMaterial			    = null;
	protected GameObject		m_SubMeshObject						= null;
	protected Mesh              m_SubMesh							= null;
	protected Material          m_SubMeshMaterial                   = null;
    /// <summary>
    /// Holds four entries per grid quad, in mesh vertex order; SetScopeColor edits the array in
    /// place and reassigns it, because changing the array alone does not update the mesh.
    /// </summary>
    protected Color32[]         m_SubMeshColors                     = null;
	/// <summary>
	/// Unit directions for arrows 0 to 3; CreateSelectionScope scales each one by the block count.
	/// </summary>
	private static Vector3[]	SCOPE_ARROW_OFFSETS					= new Vector3[4]{	new Vector3( 1.0f, 0.0f,  0.0f ),
																						new Vector3( 0.0f, 0.0f, -1.0f ),
																						new Vector3(-1.0f, 0.0f,  0.0f ),
																						new Vector3( 0.0f, 0.0f,  1.0f ) };

	public GameObject SelectedScope {
		get {
			// Lazy creation lets DisableScope and other callers use the property before any
			// explicit build.
			if (m_SelectedScope == null) {
                CreateSelectionScope(1,1);
			}
			return m_SelectedScope;
		}
	}

	public void DisableScope() {
		SelectedScope.SetActive(false);
		// Once detached, destroying the former parent no longer destroys the scope.
		SelectedScope.transform.SetParent(null);
		EnableScopeArrows(false);
	}

	public void SetScopeColor(bool bIsAllowed, bool[] gridElementAllowed) {
        if (m_SelectedScopeMaterial != null)
        {
            m_SelectedScopeMaterial.color = (!bIsAllowed) ? m_SelectedScopeColorForbidden : m_SelectedScopeColorAllowed;
        }
        if (m_SubMeshColors != null && m_SubMesh != null)
        {
            // Null means there is no per-block data, so every vertex gets the overall result.
            if (gridElementAllowed == null)
            {
                for (int i = 0; i < m_SubMeshColors.Length; ++i)
                    m_SubMeshColors[i] = (Color32)(!bIsAllowed ? Color.red : Color.green);
                m_SubMesh.colors32 = m_SubMeshColors;
            }
            else if (gridElementAllowed.Length * 4 != m_SubMeshColors.Length)
            {
                CDralaviaDebug.LogWarning("Array length of MeshColors differs Array Length of Grid Blocks !!!");
                SetScopeColor(bIsAllowed, null);
            }
            else
            {
                // Vertex i belongs to element i / 4; for example, vertex 13 takes flag 3.
                for (int i = 0; i < m_SubMeshColors.Length; ++i)
                    m_SubMeshColors[i] = (Color32)(!gridElementAllowed[i / 4] ? Color.red : Color.green);
                m_SubMesh.colors32 = m_SubMeshColors;
            }
        }
	}

	public void EnableScopeArrows(bool bEnable) {
		if (m_SelectedScopeArrows != null) {
			for(int i = 0; i < m_SelectedScopeArrows.Length; ++i) {
				m_SelectedScopeArrows[i].SetActive(bEnable);
			}
		}
	}

    public void CheckScopeStatus(CGrid _grid, SGridPos _gridPos, CEntityStationary _entity)
    {
        // With nothing to color, the grid query is skipped.
        if (m_SelectedScopeMaterial != null || (m_SubMesh != null && m_SubMeshColors != null))
        {
            if (_entity != null)
            {
                bool bAllBlocksAllowed = false;
                // The grid returns one flag per block and an overall result in bAllBlocksAllowed;
                // the flipped state and level design mode feed into the check.
                bool[] gridElementAllowed = _grid.IsEntityPlaceable(out bAllBlocksAllowed, _gridPos, _entity, _entity.VisualStationary.Flipped, CEntityManager.Instance.LevelDesignModeEnabled);
                SetScopeColor(bAllBlocksAllowed, gridElementAllowed);
            }
        }
    }

    protected void CreateSelectionScope(int width, int height) {

        // Rebuilding discards the previous scope, its grid mesh and their references, so only one
        // scope exists at a time.
        if (m_SelectedScope != null)
        {
            if (m_SubMeshObject != null)
                GameObject.Destroy(m_SubMeshObject);
            m_SubMeshObject = null;
            m_SubMeshColors = null;
            m_SubMesh = null;
            GameObject.Destroy(m_SelectedScope);
            m_SelectedScope = null;
        }
        // A negative size leaves no scope object at all.
        if (width < 0 || height < 0)
            return;

        m_SelectedScope = new GameObject("Scope");
		// Built inactive, so it stays invisible until a caller activates it.
		m_SelectedScope.SetActive(false);
		
        CreateSubMesh(width, height);

		GameObject scopeArrows = new GameObject ("ScaleInverse");
		scopeArrows.transform.SetParent(m_SelectedScope.transform,false);
		scopeArrows.transform.localPosition = new Vector3(40, 32, -40);
		scopeArrows.transform.eulerAngles = new Vector3(0,90,0);

		// Arrows
		m_SelectedScopeArrows = new GameObject[4];
		for(int i = 0; i < m_SelectedScopeArrows.Length; ++i) {
			m_SelectedScopeArrows[i] = (GameObject)GameObject.Instantiate(Resources.Load("Effects/MoveArrow", typeof(GameObject)));
			m_SelectedScopeArrows[i].transform.SetParent(scopeArrows.transform,false);
			// Odd arrows spread by width and even arrows by height, 100 local units per extra
			// block: in a 3x1 scope, arrows 1 and 3 sit 200 units out (20 after scaling) and
			// arrows 0 and 2 sit at 0.
			float fArrowOffsetModifier = 100f * (((i%2) != 0) ? width - 1 : height - 1);
			m_SelectedScopeArrows[i].transform.localPosition = SCOPE_ARROW_OFFSETS[i] * fArrowOffsetModifier;
			// Keeps the prefab's X and Z euler angles and sets only the yaw, to 0, 90, 180 or 270
			// degrees.
			m_SelectedScopeArrows[i].transform.localRotation = Quaternion.Euler(new Vector3(m_SelectedScopeArrows[i].transform.eulerAngles.x, 90 * i, m_SelectedScopeArrows[i].transform.eulerAngles.z));
		}

		// Applied after positioning, so the arrow offsets above are also multiplied by 0.1.
		scopeArrows.transform.localScale = new Vector3(0.1f,0.1f,0.1f);

		// Set Layer
		CUnityUtils.SetLayerRecursive(m_SelectedScope.gameObject, CRGlobals.TerrainLayer);
	}

    private void CreateSubMesh(int width, int height)
    {

        // Create Quad Mesh
        if (width < 0 || height < 0)
            return;

        m_SubMeshObject = new GameObject("SubMesh");
        Mesh mesh = new Mesh();
        m_SubMeshObject.AddComponent<MeshRenderer>();
        m_SubMeshObject.AddComponent<MeshFilter>().mesh = mesh;

        tk2dTileMap tileMap = CTerrain.TileMap;

        Vector3 width_block = tileMap.TileXDelta * width;
        Vector3 height_block = tileMap.TileYDelta * height;

        Vector3[] vertices = new Vector3[width * height * 4];
        m_SubMeshColors = new Color32[width * height * 4];
        int[] triangles = new int[width * height * 6];

        // Vertices run from centerOffset along -TileXDelta and +TileYDelta, and this offset
        // centers the grid on the origin: for 2x1, the corners span from TileXDelta -
        // 0.5*TileYDelta to -TileXDelta + 0.5*TileYDelta.
        Vector3 centerOffset = (-width_block + height_block) * -0.5f;

        int QuadIndex = 0;
        int TriangleIndex = 0;

        for (int y = 0; y < height; ++y)
        {
            for (int x = 0; x < width; ++x)
            {
                // Vertices 0 and 1 are the opposite corners (x,y) and (x+1,y+1), and 2 and 3 are
                // the other two, so both triangles share the 0-1 diagonal.
                vertices[QuadIndex] = centerOffset - (tileMap.TileXDelta * x) + (tileMap.TileYDelta * y);
                vertices[QuadIndex + 1] = centerOffset - (tileMap.TileXDelta * (x + 1)) + (tileMap.TileYDelta * (y + 1));
                vertices[QuadIndex + 2] = centerOffset - (tileMap.TileXDelta * (x + 1)) + (tileMap.TileYDelta * y);
                vertices[QuadIndex + 3] = centerOffset - (tileMap.TileXDelta * x) + (tileMap.TileYDelta * (y + 1));

                // Gray until SetScopeColor runs.
                m_SubMeshColors[QuadIndex] = (Color32)Color.gray;
                m_SubMeshColors[QuadIndex + 1] = m_SubMeshColors[QuadIndex];
                m_SubMeshColors[QuadIndex + 2] = m_SubMeshColors[QuadIndex];
                m_SubMeshColors[QuadIndex + 3] = m_SubMeshColors[QuadIndex];

                // Triangles (0,1,2) and (0,3,1) together cover the quad.
                triangles[TriangleIndex] = QuadIndex;
                triangles[TriangleIndex + 1] = QuadIndex + 1;
                triangles[TriangleIndex + 2] = QuadIndex + 2;
                triangles[TriangleIndex + 3] = QuadIndex;
                triangles[TriangleIndex + 4] = QuadIndex + 3;
                triangles[TriangleIndex + 5] = QuadIndex + 1;

                QuadIndex += 4;
                TriangleIndex += 6;
            }
        }

        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.colors32 = m_SubMeshColors;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        MeshRenderer mr = m_SubMeshObject.GetComponent<MeshRenderer>();
        m_SubMeshMaterial = new Material(Shader.Find("HorseFarm/BuildingGrid"));
        // A white tint with alpha 100 of 255 keeps the grid translucent, while the vertex colors
        // carry gray, red or green.
        m_SubMeshMaterial.color = new Color32(255, 255, 255, 100);
        mr.material = m_SubMeshMaterial;
        // Requires m_SelectedScope to exist already, which CreateSelectionScope ensures before
        // calling this.
        m_SubMeshObject.transform.parent = m_SelectedScope.transform;
        m_SubMeshObject.transform.localPosition = Vector3.zero;
        m_SubMeshObject.transform.localScale = Vector3.one;

        // Assigned last; SetScopeColor and CheckScopeStatus treat a null m_SubMesh as nothing to
        // color.
        m_SubMesh = mesh;
    }
}
