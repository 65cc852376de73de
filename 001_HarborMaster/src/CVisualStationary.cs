using UnityEngine;

/// <summary>
/// Visual of a building or decoration on the grid. Besides the grid position, size and flip kept
/// by CVisualGridObject it knows the visit points where characters stand (child transforms in
/// m_VisitPoints) and the tile flags each footprint cell needs (m_GridFlags, row by row; 0 means
/// the grid's default, land).
/// </summary>
[System.Reflection.Obfuscation(Exclude = true)]
public class CVisualStationary : CVisualGridObject
{
    [SerializeField]
    protected Transform[] m_VisitPoints = new Transform[0];

    [SerializeField]
    protected int[] m_GridFlags = new int[0];

    public override void OnInternAwake()
    {
        base.OnInternAwake();

        // Flipping turns the flip object. A visual without one (a model that is not loaded) gets
        // an empty one, so its flip state is still kept.
        if (m_FlipObject == null || !m_FlipObject.transform.IsChildOf(transform))
        {
            m_FlipObject = new GameObject("FlipObject");
            m_FlipObject.transform.SetParent(transform, false);
        }
    }

    /// <summary>
    /// Tile flags required by the footprint cell (_x, _y), counted in the unflipped footprint.
    /// </summary>
    public int GetGridFlags(int _x, int _y)
    {
        int index = _y * (int)m_Size.x + _x;
        if (_x < 0 || _y < 0 || _x >= (int)m_Size.x || index >= m_GridFlags.Length)
        {
            return 0;
        }
        return m_GridFlags[index];
    }

    public int GetNumVisitPoints()
    {
        return m_VisitPoints.Length;
    }

    public Vector3 GetVisitPointWorldPos(int _visitPointId)
    {
        return m_VisitPoints[_visitPointId].position;
    }

    /// <summary>
    /// Y rotation a character takes at the visit point; 0 for an id without a visit point.
    /// </summary>
    public float GetVisitPointYRot(int _visitPointId)
    {
        if (_visitPointId < 0 || _visitPointId >= m_VisitPoints.Length || m_VisitPoints[_visitPointId] == null)
        {
            return 0.0f;
        }
        return m_VisitPoints[_visitPointId].eulerAngles.y;
    }
}
