/*
 * Evaluates a uniform Catmull-Rom spline whose first and last control points only shape the end
 * tangents. A parameter t from 0 to 1 is spread over the Length-3 segments, and each segment
 * blends four consecutive points, passing through the second at its start and the third at its
 * end.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CSplineCatmullRom
{
    [UnityEngine.SerializeField]
    private Vector3[] m_Points;

    /// <summary>
    /// Copies the given points; the Points setter instead keeps whatever array it is given.
    /// </summary>
    public CSplineCatmullRom(params Vector3[] _Points)
    {
        m_Points = new Vector3[_Points.Length];
        Array.Copy(_Points, m_Points, _Points.Length);
    }
        
    public Vector3[] Points
    {
        get
        {
            return(m_Points);
        }
        set
        {
            m_Points = value;
        }
    }

    // P0 - p3: spline points param
    // t: current position on spline

    public Vector3 Interpolate(float t)
    {
        int size = m_Points.Length - 3;   
        // Needs at least 4 points. The segment index is clamped so t = 1 lands at the end of the
        // last segment; e.g. 7 points and t = 0.6 give segment 2 at local position 0.4, blending
        // points 2 to 5.
        int cur = Mathf.Min(Mathf.FloorToInt(t * size), size - 1);
        float cur_t = t * size - cur;
        Vector3 p0 = m_Points[cur];
        Vector3 p1 = m_Points[cur + 1];
        Vector3 p2 = m_Points[cur + 2];
        Vector3 p3 = m_Points[cur + 3];
        
        return 0.5f * (
                   (-p0 + 3f * p1 - 3f * p2 + p3) * (cur_t * cur_t * cur_t)
                 + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (cur_t * cur_t)
                 + (-p0 + p2) * cur_t
                 + 2f * p1);
    }

    // with segment pos

    public Vector3 Interpolate(float t, out int _Segment, out float _SegmentPos)
    {
        int size = m_Points.Length - 3;   
        int cur = Mathf.Min(Mathf.FloorToInt(t * size), size - 1);
        float cur_t = t * size - cur;
        Vector3 p0 = m_Points[cur];
        Vector3 p1 = m_Points[cur + 1];
        Vector3 p2 = m_Points[cur + 2];
        Vector3 p3 = m_Points[cur + 3];

        _Segment = cur;
        _SegmentPos = cur_t;
        
        return 0.5f * (
                    (-p0 + 3f * p1 - 3f * p2 + p3) * (cur_t * cur_t * cur_t)
                    + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (cur_t * cur_t)
                    + (-p0 + p2) * cur_t
                    + 2f * p1);
    }



    /// <summary>
    /// Derivative with respect to the local segment position, not t, so its length depends on the
    /// segment count; CSplineBehaviour only uses its direction.
    /// </summary>
    public Vector3 Velocity(float t)
    {
        int size = m_Points.Length - 3;   
        int cur = Mathf.Min(Mathf.FloorToInt(t * size), size - 1);
        float cur_t = t * size - cur;
        Vector3 p0 = m_Points[cur];
        Vector3 p1 = m_Points[cur + 1];
        Vector3 p2 = m_Points[cur + 2];
        Vector3 p3 = m_Points[cur + 3];
    
        return 1.5f * (-p0 + 3f * p1 - 3f * p2 + p3) * (cur_t * cur_t) + (2f * p0 - 5f * p1 + 4f * p2 - p3) * cur_t + 0.5f * p2 - 0.5f * p0;
    }

        
}
