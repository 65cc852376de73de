using System;
using System.Collections.Generic;

using HarborMaster;

using Dralavia;

using UnityEngine;


/// <summary>
/// States the Terrain for the whole game
/// </summary>
public class CTerrain
{

  /// <summary>
  /// Terrain instance, only one is allowed and will be automatically created.
  /// </summary>
  private static CTerrain s_Instance;

  /// <summary>
  /// The highlight rectangles and their root (Used for harbor space highlightning)
  /// </summary>
  GameObject m_HighlightRectangleRoot;

  /// <summary>
  /// Does the terrain currently have buildable area restrictions due to the player having selected something to be built.
  /// </summary>
  bool m_bHasPlacementRestrictions = false;

  /// <summary>
  /// Grid renderer instance
  /// </summary>
  private CGridRenderer m_GridRenderer;

  /// <summary>
  /// Tilemap instance of the scene
  /// </summary>
  private static tk2dTileMap m_TileMap;

  /// <summary>
  /// Grid instance
  /// </summary>
  private CGrid m_Grid;

  public CTerrain()
  {

  }

  /// <summary>
  /// Current instance of the terrain
  /// </summary>
  public static CTerrain Current
  {
    get
    {
      return s_Instance;
    }
  }

  /// <summary>
  /// Return the grid renderer instance
  /// </summary>
  public CGridRenderer GridRenderer
  {
    get
    {
      return m_GridRenderer;
    }
  }

  /// <summary>
  /// Return the grid instance
  /// </summary>
  public CGrid Grid
  {
    get
    {
      return m_Grid;
    }
    set
    {
      m_Grid = value;
    }
  }

  /// <summary>
  /// Return the tilemap instance
  /// </summary>
  public static tk2dTileMap TileMap
  {
    get
    {
      if (m_TileMap == null)
      {
        m_TileMap = GameObject.Find("TileMap").GetComponent<tk2dTileMap>();

        CDralaviaDebug.Assert(m_TileMap != null, "TileMap is missing!");
      }

      return m_TileMap;
    }
  }

  /// <summary>
  /// The root for the highlight rectangle gameobjects
  /// </summary>
  public GameObject HighlightRectangleRoot
  {
    get
    {
      if (m_HighlightRectangleRoot == null)
      {
        m_HighlightRectangleRoot = GameObject.Find("HighlightRectangles");

        CDralaviaDebug.Assert(m_HighlightRectangleRoot != null, "HighlightRectangles is missing!");
      }

      return m_HighlightRectangleRoot;
    }
  }


  /// <summary>
  /// initializing method
  /// </summary>
  public void Init()
  {
    // The grid must exist before the renderer is initialised with it and before Current is
    // published.
    m_Grid = new CGrid(TileMap);

    // Create global terrain and grid render
    GameObject terrain = TileMap.renderData;

    // Get the renderers of every part of the terrain
    Renderer[] renderers = terrain.GetComponentsInChildren<Renderer>();

    // Set the render queue of every terrain part
    foreach (Renderer bp in renderers)
      bp.material.renderQueue = 2990;

    m_GridRenderer = terrain.AddComponent<CGridRenderer>();
    m_GridRenderer.Init(m_Grid);

    // Published last so Current stays null until the grid and renderer are ready.
    s_Instance = this;
  }

  public void DeInit()
  {
    m_TileMap = null;
    s_Instance = null;
  }

  // Start looking for path from start position to find a target position. But make job async
  // And call the delegate after the path is done
  public CPathfindingManager.CPathfindingJob SearchAsync(IPathNode _Start, IPathNode _End, Action<CPathfindingManager.CPathfindingJob> _Callback)
  {
    return CPathfindingManager.Instance.SearchAsync(m_Grid, _Start, _End, _Callback);
  }

  public CPathfindingManager.CPathfindingJob SearchAsync(IPathNode _Start, IPathNode _End, Action<CPathfindingManager.CPathfindingJob> _Callback, bool _CalcPositions)
  {
    return CPathfindingManager.Instance.SearchAsync(m_Grid, _Start, _End, _Callback, _CalcPositions, Vector2.zero);
  }

  /// <summary>
  /// Find a random position that is in the placement zone
  /// </summary>
  /// <param name="_requiredFlag">Flags that need to be set</param>
  /// <param name="_requiredWidth">Required width</param>
  /// <param name="_requiredHeight">Required height</param>
  /// <param name="_positionLimits">Rectangle of x and y coordinates that should be checked, if null it will check the whole terrain</param>
  /// <param name="_numRetries">How many different places should be checked before abort</param>
  /// <returns>Return an SDirection2D class which includes the position, but is bound to a direction</returns>
  public SGridPos FindPosition(CGrid.EMapFlags _requiredFlag, int _requiredWidth, int _requiredHeight, Rect? _positionLimits, int _numRetries)
  {
    if (_positionLimits == null)
      _positionLimits = new Rect(0, 0, Current.Grid.Width, Current.Grid.Height);

    // Find a random position that is in the placement zone
    SGridPos samplingPos = new SGridPos(0, 0);
    int numTries = 0;

    // Fixed for intoduction, to make u able to spawn on some niceLookingArea manually, there needes to be a better solution later ;-)
    do
    {
      // The sample stays away from the upper limits by half the required size plus 3 cells so the
      // area grown from it has room, e.g. xMax 50 and width 4 give x below 45.
      samplingPos = new SGridPos(UnityEngine.Random.Range((int)_positionLimits.Value.xMin, (int)_positionLimits.Value.xMax - _requiredWidth / 2 - 3),
                                 UnityEngine.Random.Range((int)_positionLimits.Value.yMin, (int)_positionLimits.Value.yMax - _requiredHeight / 2 - 3));
      numTries++;
    }
    while ((!Grid.IsInBuildableArea(samplingPos) || !Grid.IsLand(samplingPos.x, samplingPos.y)) && numTries < _numRetries);

    // Only an invalid last sample counts as failure.
    if (!Grid.IsInBuildableArea(samplingPos) || !Grid.IsLand(samplingPos.x, samplingPos.y))
    {
      CDralaviaDebug.LogWarning("Found no free position even after " + _numRetries + " tries!");
      return SGridPos.Invalid;              // found no free position
    }

    // Try to expand the found location to a full building location with the accuracy of the required width/height
    int x = samplingPos.x;
    int y = samplingPos.y;
    // x and y carry the sampled position in and the expanded location out.
    Grid.FindBuildableArea(_requiredWidth, _requiredHeight, _requiredFlag, /*growToRight*/ false, ref x, ref y);

    return new SGridPos(x, y);
  }


  /// <summary>
  /// Check if the placement is restricted to certain places
  /// </summary>
  /// <returns>True if the placement is restricted, false otherwise</returns>
  public bool HasActivePlacementRestrictions()
  {
    return m_bHasPlacementRestrictions;
  }

  /// <summary>
  /// Add a placement restriction and visual feedback using highlight rects
  /// </summary>
  /// <param name="_gridPos">The first point of the rect, on which the rect starts</param>
  /// <param name="_width">Width of the rect</param>
  /// <param name="_height">Height of the rect</param>
  public void AddPlacementRestrictionRectangle(SGridPos _gridPos, int _width, int _height)
  {
    // Each call adds to the restricted cells; only RemoveAllPlacementRestrictions clears them and
    // resets the flag.
    m_bHasPlacementRestrictions = true;

    AddHighlightRect(_gridPos, _width, _height, Color.blue);

    for (int i = 0; i < _width; i++)
    {
      for (int j = 0; j < _height; j++)
      {
        SGridPos relPos = _gridPos.GetRelativePosition(i, j);

        m_Grid.AddTileFlag(relPos.x, relPos.y, CGrid.EMapFlags.PlacementRestriction);
      }
    }
  }

  /// <summary>
  /// Remove all placement restrictions and dissavle the highlight rects
  /// </summary>
  public void RemoveAllPlacementRestrictions()
  {
    // Remove all highlight rectangles
    ClearAllHighlightRects();

    // Clear all restricted areas
    m_Grid.ClearPlacementRestrictions();

    m_bHasPlacementRestrictions = false;
  }

  /// <summary>
  /// Add an highlight rect with the given size, coloring and position
  /// </summary>
  /// <param name="_gridPos">The first point of the rect, on which the rect starts</param>
  /// <param name="_width">Width of the rect</param>
  /// <param name="_height">Height of the rect</param>
  /// <param name="_color">The rect color</param>
  /// <returns>The highlight rect gameobject</returns>
  public GameObject AddHighlightRect(SGridPos _gridPos, int _width, int _height, Color _color)
  {
    Material tmp;
    return AddHighlightRect(_gridPos, _width, _height, _color, false, out tmp);
  }

  // Overload with an extra out
  public GameObject AddHighlightRect(SGridPos _gridPos, int _width, int _height, Color _color, out Material _mat)
  {
    return AddHighlightRect(_gridPos, _width, _height, _color, false, out _mat);
  }

  /// <summary>
  /// Add an highlight rect with the given size, coloring and position
  /// </summary>
  /// <param name="_gridPos">The first point of the rect, on which the rect starts</param>
  /// <param name="_width">Width of the rect</param>
  /// <param name="_height">Height of the rect</param>
  /// <param name="_color">The rect color</param>
  /// <param name="_filled">True if the rect should be filled</param>
  /// <returns>The highlight rect gameobject</returns>
  public GameObject AddHighlightRect(SGridPos _gridPos, int _width, int _height, Color _color, bool _filled)
  {
    Material tmp;
    return AddHighlightRect(_gridPos, _width, _height, _color, _filled, out tmp);
  }

  /// <summary>
  /// Add an highlight rect with the given size, coloring and position
  /// </summary>
  /// <param name="_gridPos">The first point of the rect, on which the rect starts</param>
  /// <param name="_width">Width of the rect</param>
  /// <param name="_height">Height of the rect</param>
  /// <param name="_color">The rect color</param>
  /// <param name="_filled">True if the rect should be filled</param>
  /// <returns>The highlight rect gameobject</returns>
  public GameObject AddHighlightRect(SGridPos _gridPos, int _width, int _height, Color _color, bool _filled, out Material _mat)
  {
    // Builds a flat rectangle or outline mesh over _width by _height tiles as a child of
    // HighlightRectangleRoot and returns its material in _mat.
    GameObject rect = new GameObject("HighlightRect");

    // Fall back for Harbor Space Highlight, which denies raycasts on ugui.
    // Highlight Rects are no longer responsible for raycasting adding the custom CIgnoreRaycast component.
    CIgnoreRaycast raySettings = rect.GetComponent<CIgnoreRaycast>();

    if (raySettings == null)
      raySettings = rect.gameObject.AddComponent<CIgnoreRaycast>();

    // Stops the rect from blocking UI raycasts.
    raySettings.RaycastEnabled = false;

    // Create the rect
    Mesh mesh = new Mesh();

    // This is the result for the tile size 98x49 (horizontal width is 2x(width of square in map = 49))
    Vector3 x = TileMap.TileXDelta * _width;
    Vector3 y = TileMap.TileYDelta * _height;

    float thickness = 0.05f;
    float sizeMultiplicator = 1.01f;
    // Vertices span half the scaled extent around the centre; 1.01 enlarges the rect by 1 % so its
    // edges do not sit exactly on the tile borders.
    float fHalf = sizeMultiplicator * 0.5f;

    Vector3[] v = new Vector3[]  {  (-x - y) * fHalf,
                                    ( x - y) * fHalf,
                                    ( x + y) * fHalf,
                                    (-x + y) * fHalf };

    // Calculate the transparent rectangle vertices
    if (_filled)
    {
      mesh.vertices = v;

      // Change rotation because of draw direction
      mesh.triangles = new int[] { 0, 1, 2, 2, 3, 0 };
    }
    else
    {
      // Each corner gets three points 5 % of the way towards the other corners; the 16 points form
      // the border strips and corner quads of the outline.
      Vector3[] vertices = new Vector3[]{v[0], Vector3.Lerp(v[0], v[1], thickness), Vector3.Lerp(v[0], v[2], thickness), Vector3.Lerp(v[0], v[3], thickness),
                                       Vector3.Lerp(v[1], v[0], thickness), v[1], Vector3.Lerp(v[1], v[2], thickness), Vector3.Lerp(v[1], v[3], thickness),
                                       Vector3.Lerp(v[2], v[0], thickness), Vector3.Lerp(v[2], v[1], thickness), v[2], Vector3.Lerp(v[2], v[3], thickness),
                                       Vector3.Lerp(v[3], v[0], thickness), Vector3.Lerp(v[3], v[1], thickness), Vector3.Lerp(v[3], v[2], thickness), v[3]};

      mesh.vertices = vertices;
      // Change rotation because of draw direction
      mesh.triangles = new int[] { 0, 1, 2, 2, 3, 0,
                                   1, 4, 7, 7, 2, 1,
                                   4, 5, 6, 6, 7, 4,
                                   7, 6, 8, 8, 6, 9,
                                   8, 9, 10, 10, 11, 8,
                                   3, 2, 12, 12, 2, 13,
                                   12, 13, 14, 14, 15, 12,
                                   14, 13, 11, 11, 13, 8 };
    }

    mesh.RecalculateNormals();
    mesh.RecalculateBounds();
    // Renderer for the rect
    rect.AddComponent<MeshRenderer>();
    rect.AddComponent<MeshFilter>().mesh = mesh;

    MeshRenderer renderer = rect.GetComponent<MeshRenderer>();

    // A new material per rect, so colour changes through _mat affect this rect only.
    _mat = new Material(Shader.Find("Transparent/Diffuse"));
    _mat.color = _color;
    renderer.material = _mat;

    //to change placement of sign attention HighlightRectangle Scene object has to be
    // positioned at 0 0 0
    rect.transform.SetParent(HighlightRectangleRoot.transform, false);

    rect.transform.localScale = new Vector3(1, 1, 1);
    Vector3 gridSize = TileMap.data.tileSize;
    // The mesh is built around its centre, so half the extent is added to the start tile centre;
    // the extra z and y offsets lift the rect over the terrain.
    rect.transform.localPosition = TileMap.GetTileCenterPosition(_gridPos.x, _gridPos.y) + TileMap.TileXDelta * _width * 0.5f + TileMap.TileYDelta * _height * 0.5f 
                                                                                         + new Vector3(0, 0, gridSize.y) + new Vector3(0, 500, 0);

    // Enable the rect
    rect.SetActive(true);

    return rect;
  }

  // Destroy all highlight rects
  public void ClearAllHighlightRects()
  {
    // Children are collected first so the transform being iterated is not changed during the loop.
    List<GameObject> toDisable = new List<GameObject>();

    foreach (Transform child in HighlightRectangleRoot.transform)
    {
      toDisable.Add(child.gameObject);
    }

    foreach (GameObject go in toDisable)
    {
      // Destroy runs at the end of the frame, so the children are still under the root until then.
      GameObject.Destroy(go);
    }
  }

  /// <summary>
  /// Returns the result whether or not a tilemap position within the bounds of the tilemap.
  /// </summary>
  /// <param name="pos">The position</param>
  /// <returns>True if the position is valid, false otherwise</returns>
  static public bool IsGridPosValid(SGridPos pos)
  {
    if (pos.IsValid() == false)
    {
      return false;
    }

    if (pos.x < 0 || pos.y < 0)
    {
      return false;
    }

    // Uses the static tile map reference, which is filled once TileMap has been read.
    if (pos.x >= m_TileMap.width || pos.y >= m_TileMap.height)
    {
      return false;
    }

    return true;
  }

}
