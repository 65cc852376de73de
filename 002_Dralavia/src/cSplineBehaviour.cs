/*
 * Wraps a Catmull-Rom spline on a GameObject, optionally mapping its points through the object's
 * transform, and builds a flat ribbon mesh along it. The mesh code samples the curve at evenly
 * spaced parameters, or at evenly spaced lengths when m_Equidistant is set, and places two
 * vertices per sample to form a quad strip with matching indices and UVs. m_ArcLengths caches a
 * cumulative length table used for that length-to-parameter mapping. The table is rebuilt lazily
 * and cleared by the methods here that change points or normals. Optional per-point normals are
 * kept index-aligned with the control points when points are added, removed or resampled.
 */
using System;
using UnityEngine;

public class CSplineBehaviour : MonoBehaviour
{
    [UnityEngine.SerializeField]
    protected CSplineCatmullRom m_Spline;
    public CSplineCatmullRom Spline
    {
        get
        {
            return(m_Spline);
        }
        set
        {
            m_Spline = value;
        }
    }

    [System.Flags]
    public enum EFlags
    {
        /// <summary>
        /// LOCALSPACE makes Interpolate and InterpolateNormalized transform points from this
        /// object's local space into world space.
        /// </summary>
        LOCALSPACE      = 1 << 0,
    }
    
    [UnityEngine.SerializeField]
    protected EFlags m_Flags;
    public EFlags Flags
    {
        get
        {
            return(m_Flags);
        }
        set
        {
            m_Flags = value;
        }
    }
    
    [System.Serializable]
    public class CMeshParameters
    {
        /// <summary>
        /// Full ribbon width, split by m_Offset; width 3 with offset 0.5 puts 1.5 on each side of
        /// the curve.
        /// </summary>
        public float m_Width = 3.0f;
        /// <summary>
        /// Number of quads along the strip; 200 gives 201 sample rows, 402 vertices and 1200
        /// indices.
        /// </summary>
        public int m_Subdivisions = 200;
        /// <summary>
        /// U coordinate of the odd vertex in each row; m_UVRight goes to the even one and m_UVScale
        /// stretches V along the strip.
        /// </summary>
        public float m_UVLeft = 0.0f;
        public float m_UVRight = 1.0f;                
        public float m_UVScale = 1.0f;
        /// <summary>
        /// Fraction of m_Width placed on the positive right side of the curve; the rest goes to the
        /// opposite side.
        /// </summary>
        public float m_Offset = 0.5f;
        /// <summary>
        /// CreateMesh() does nothing unless this is set.
        /// </summary>
        public bool m_Enabled = false;

        /// <summary>
        /// Samples by arc length instead of raw spline parameter, so rows are evenly spaced along
        /// the curve.
        /// </summary>
        public bool m_Equidistant = false;
        
        // mesh needs recalculation
        private bool m_MeshDirty = true;
        /// <summary>
        /// Cleared when CreateMesh builds a mesh from these parameters.
        /// </summary>
        public bool MeshDirty
        {
            get{ return m_MeshDirty;}
            set{m_MeshDirty = value;}
        }
        /// <summary>
        /// Copies every public setting into a new instance; the clone starts with MeshDirty true
        /// from its field initialiser.
        /// </summary>
        public CMeshParameters CreateClone()
        {
            CMeshParameters clone = new CMeshParameters();
            clone.m_Width = m_Width;
            clone.m_Subdivisions = m_Subdivisions;
            clone.m_UVLeft = m_UVLeft;
            clone.m_UVRight = m_UVRight;            
            clone.m_UVScale = m_UVScale;
            clone.m_Offset = m_Offset;
            clone.m_Enabled = m_Enabled;
            clone.m_Equidistant = m_Equidistant;
            m_MeshDirty = true;
            return(clone);
        }
    }
    [UnityEngine.SerializeField]
    protected CMeshParameters m_MeshParameters = new CMeshParameters();
    public CMeshParameters MeshParameters
    {
        get
        {
            return(m_MeshParameters);
        }
        set
        {
            m_MeshParameters = value;
        }
    }


    /// <summary>
    /// One normal per control point, used as the ribbon's up direction; when null or empty,
    /// Vector3.up is used instead.
    /// </summary>
    [UnityEngine.SerializeField]
    protected Vector3[] m_SplineNormals;
    public Vector3[] SplineNormals
    {
        get
        {
            return m_SplineNormals;
        }
        set
        {
            m_SplineNormals = value;
            m_ArcLengths = null;
        }
    }

    /// <summary>
    /// Cumulative arc length at 101 evenly spaced parameters. Null marks it stale, and it is
    /// rebuilt on next use; SegmentSpeed exposes it directly.
    /// </summary>
    protected float[] m_ArcLengths;
    public float[] SegmentSpeed
    {
        get
        {
            return m_ArcLengths;
        }
        set
        {
            m_ArcLengths = value;
        }
    }

    public bool IsLocalSpace
    {
        get
        {
            return ((Flags & EFlags.LOCALSPACE) != 0);
        }
    }

    /// <summary>
    /// Samples by raw spline parameter, so equal steps in _Value are not equal distances when
    /// control points are unevenly spaced.
    /// </summary>
    public Vector3 Interpolate(float _Value)
    {
        Vector3 point = m_Spline.Interpolate(_Value);
        if (IsLocalSpace)
        {
            point = this.transform.TransformPoint(point);
        }
        return(point);
    }

    /// <summary>
    /// Adds a MeshFilter and a MeshRenderer if they are missing, then assigns a newly built mesh on
    /// each call.
    /// </summary>
    public void CreateMesh()
    {
        if (m_MeshParameters != null && m_MeshParameters.m_Enabled)
        {
            MeshFilter mf = GetComponent<MeshFilter>();
            if (mf == null)
            {
                mf = this.gameObject.AddComponent<MeshFilter>();
            }

            MeshRenderer mr = GetComponent<MeshRenderer>();
            if (mr == null)
            {
                mr = this.gameObject.AddComponent<MeshRenderer>();
            }

            mf.mesh = CreateMesh(m_Spline, m_MeshParameters, true);
        }
    }

    /// <summary>
    /// Builds vertices, then triangle indices, then optional UVs, and recomputes normals from the
    /// triangles. The helper arrays are only filled when the spline has at least 4 points.
    /// </summary>
    public Mesh CreateMesh(CSplineCatmullRom _Spline, CMeshParameters _Params, bool _IncludeUVs)
    {
        Mesh mesh = new Mesh();
        Vector3[] vertices = CalcSplineVertices(_Spline, _Params);
        int[] indices = CalcSplineIndices(_Spline, _Params);
        mesh.vertices = vertices;
        mesh.SetIndices(indices, MeshTopology.Triangles, 0);
        if (_IncludeUVs)
        {
            Vector2[] uvs = CalcSplineUVs(_Spline, _Params);
            mesh.uv = uvs;
        }
        mesh.RecalculateNormals();

        _Params.MeshDirty = false;

        return(mesh);
    }
        
    /// <summary>
    /// V advances by uv_stepping*m_UVScale per row; the 0.5 offsets n counting two vertices per
    /// row. With 200 subdivisions and scale 1, the last row (n = 400) gets V = 1.0.
    /// </summary>
    private Vector2[] CalcSplineUVs(CSplineCatmullRom _Spline, CMeshParameters _Params)
    {
        Vector2[] uvs = null;
        if (_Spline.Points != null && _Spline.Points.Length >= 4)
        {
            uvs = new Vector2[(_Params.m_Subdivisions + 1) * 2];

            // uv
            float uv_stepping = 1.0f / _Params.m_Subdivisions;            
            float uv_step_y = uv_stepping * _Params.m_UVScale * 0.5f; // spline control points should fit if scale = 1
            for(int n = 0; n < uvs.Length; n += 2)
            {
                uvs[n] = new Vector2(_Params.m_UVRight, uv_step_y * n);
                uvs[n + 1] = new Vector2(_Params.m_UVLeft, uv_step_y * n);                
            }            
        }

        return(uvs);
    }

    /// <summary>
    /// Each quad joins rows k and k+1, that is, vertices 2k, 2k+1, 2k+2 and 2k+3. The first quad
    /// gives triangles 0,1,2 and 2,1,3, which share the 1-2 diagonal.
    /// </summary>
    private int[] CalcSplineIndices(CSplineCatmullRom _Spline, CMeshParameters _Params)
    {
        int[] indices = null;
        if (_Spline.Points != null && _Spline.Points.Length >= 4)
        {
            indices = new int[_Params.m_Subdivisions * 6];
            int idx = 0;
            for (int n = 0; n < indices.Length; n += 6)
            {
                // TRI 1
                indices[n] = idx;                
                indices[n + 1] = idx + 1;
                indices[n + 2] = idx + 2;
                // TRI 2
                indices[n + 3] = idx + 2;
                indices[n + 4] = idx + 1;
                indices[n + 5] = idx + 3;

                idx += 2;
            }
        }
        return(indices);
    }

    /// <summary>
    /// Row n sits at parameter n/m_Subdivisions. Its side direction is the cross product of the up
    /// vector and the spline velocity, so the ribbon lies flat across the up direction.
    /// </summary>
    private Vector3[] CalcSplineVertices(CSplineCatmullRom _Spline, CMeshParameters _Params)
    {
        Vector3[] quads = null;
        if (_Spline.Points != null && _Spline.Points.Length >= 4)
        {                
            quads = new Vector3[(_Params.m_Subdivisions + 1) * 2];

            float stepping = 1.0f / _Params.m_Subdivisions;
            float offL = _Params.m_Width * _Params.m_Offset;
            float offR = _Params.m_Width * (1.0f - _Params.m_Offset);

            for (int n = 0; n <= _Params.m_Subdivisions; n++)
            {
                float val = stepping * n;
                if (_Params.m_Equidistant)
                {
                    val = GetNormalizedValue(val);
                }

                Vector3 up;
                Vector3 psn;
                if (m_SplineNormals != null && m_SplineNormals.Length > 0)
                {
                    int segment;
                    float spos;
                    psn = _Spline.Interpolate(val, out segment, out spos);

                    up = m_SplineNormals[segment];
                    // Segment cur spans control points cur+1 and cur+2, so up is blended between
                    // those two points' normals by the position within the segment.
                    up = Vector3.Lerp(m_SplineNormals[segment + 1], m_SplineNormals[segment + 2], spos);
                }
                else
                {
                    psn = _Spline.Interpolate(val);
                    up = Vector3.up; // dummy
                }

                Vector3 forward = _Spline.Velocity(val);

                Vector3 right = Vector3.Cross(up, forward).normalized;
                // Even vertices go along +right by offL and odd ones along -right by offR,
                // matching the index and UV layout.
                quads[n * 2] = psn + right * offL;
                quads[n * 2 + 1] = psn - right * offR;
            }
        }


        return(quads);
    }

    /// <summary>
    /// Inserts a point lying on the curve at _AtSplinePos, between the two points of the segment
    /// that contains it. Example: with 6 points, t = 0.5 falls in segment 1, so the point goes in
    /// at index 3, between points 2 and 3, and its normal is copied from the point before it.
    /// </summary>
    public void AddControlPoint(float _AtSplinePos)
    {
        int segment;
        float segPos;
        Vector3 newPos = m_Spline.Interpolate(_AtSplinePos, out segment, out segPos);
        segment += 2;

        AddControlPoint(segment, newPos);
        m_ArcLengths = null;
        if (m_SplineNormals != null && m_SplineNormals.Length > 0)
        {
            AddControlNormal(segment, m_SplineNormals[segment - 1]);
        }
    }

    /// <summary>
    /// Rebuilds the array one element longer, with point at index segment and every later point
    /// shifted up by one; segment must lie between 0 and the current length.
    /// </summary>
    private void AddControlPoint(int segment, Vector3 point)
    {
        Vector3[] temp = new Vector3[m_Spline.Points.Length + 1];
        for (int n = 0; n < segment; n++)
        {
            temp[n] = m_Spline.Points[n];
        }
        temp[segment] = point;
        for (int n = segment + 1; n < temp.Length; n++)
        {
            temp[n] = m_Spline.Points[n - 1];
        }
        m_Spline.Points = temp;       
    }

    /// <summary>
    /// Same insertion as for points, so normals stay index-aligned with them; does nothing when
    /// there are no normals.
    /// </summary>
    private void AddControlNormal(int segment, Vector3 _Normal)
    {
        if (m_SplineNormals != null && m_SplineNormals.Length > 0)
        {
            Vector3[] temp = new Vector3[m_SplineNormals.Length + 1];
            for (int n = 0; n < segment; n++)
            {
                temp[n] = m_SplineNormals[n];
            }
            temp[segment] = _Normal;
            for (int n = segment + 1; n < temp.Length; n++)
            {
                temp[n] = m_SplineNormals[n - 1];
            }
            m_SplineNormals = temp;
        }
    }

    /// <summary>
    /// Removes control point segment+2, the end point of the segment that contains _AtSplinePos.
    /// </summary>
    public void RemoveControlPoint(float _AtSplinePos)
    {
        int segment;
        float segPos;
        Vector3 newPos = m_Spline.Interpolate(_AtSplinePos, out segment, out segPos);
        segment += 2;
        RemoveControlPoint(segment);
    }

    private void RemoveNormal(int _Idx)
    {
        if (m_SplineNormals != null && m_SplineNormals.Length > 0)
        {
            Vector3[] temp = new Vector3[m_SplineNormals.Length - 1];            
            int cnt = 0;
            for (int n = 0; n < m_SplineNormals.Length; n++)
            {
                if (n != _Idx)
                {
                    temp[cnt] = m_SplineNormals[n];
                    cnt++;
                }
            }
            m_SplineNormals = temp;
        }
    }

    /// <summary>
    /// _Idx must be a valid index, otherwise no element is skipped and the copy runs past the
    /// shorter array. The arc-length cache is cleared and the matching normal is removed.
    /// </summary>
    public void RemoveControlPoint(int _Idx)
    {        
        Vector3[] temp = new Vector3[m_Spline.Points.Length - 1];            
        int cnt = 0;
        for (int n = 0; n < m_Spline.Points.Length; n++)
        {
            if (n != _Idx)
            {
                temp[cnt] = m_Spline.Points[n];
                cnt++;
            }
        }
        m_Spline.Points = temp;    

        m_ArcLengths = null;
        RemoveNormal(_Idx);
    }

    /// <summary>
    /// Resamples the curve into _NumSegments+1 points at evenly spaced parameters and keeps the old
    /// first and last points as end tangent controls. That gives _NumSegments+3 points and so
    /// _NumSegments segments. Example: 4 segments samples t = 0, 0.25, 0.5, 0.75 and 1 into indices
    /// 1 to 5 of a 7-point array. All sampling reads the old points before they are replaced.
    /// </summary>
    public void RecreateControlPoints(int _NumSegments, bool _EquiDistant)
    {
        // At least one segment keeps the 1/_NumSegments step finite.
        CDralaviaDebug.Assert(_NumSegments >= 1);

        Vector3[] newPoints = new Vector3[_NumSegments + 3];

        // for easier eval, start and finish points, wo control with direct neighbours
        newPoints[0] = m_Spline.Points[0];
        newPoints[newPoints.Length - 1] = m_Spline.Points[m_Spline.Points.Length - 1];
        Vector3[] newNormals = null;
        if (m_SplineNormals != null && m_SplineNormals.Length > 0)
        {
            newNormals = new Vector3[_NumSegments + 3];
            newNormals[0] = m_SplineNormals[0];
            newNormals[newNormals.Length - 1] = m_SplineNormals[m_SplineNormals.Length - 1];
        }
        float _stepval = 1.0f / _NumSegments;
        for (int n = 0; n <= _NumSegments; n++)
        {
            float _val = _stepval * n;
            int segment;
            float spos;
            newPoints[n + 1] = m_Spline.Interpolate(_val, out segment, out spos);
            if (newNormals != null)
            {
                newNormals[n + 1] = Vector3.Lerp(m_SplineNormals[segment + 1], m_SplineNormals[segment + 2], spos);
            }
        }

        m_Spline.Points = newPoints;
        if (newNormals != null)
        {
            m_SplineNormals = newNormals;
        }
        m_ArcLengths = null;
    }

    /// <summary>
    /// Approximates the length with a 100-step polyline. Entry 0 is 0 because the first sample
    /// equals the starting point, and the last entry is the total length in the spline's own point
    /// coordinates, without the transform.
    /// </summary>
    public void CalcSegmentLength()
    {
        int NumSamples = 100;

        m_ArcLengths = new float[NumSamples + 1];        
        float stepping = 1.0f / NumSamples;        
        Vector3 laststep = m_Spline.Interpolate(0.0f);
        float arclength = 0.0f;
        for (int n = 0; n < NumSamples + 1; n++)
        {
            Vector3 step = m_Spline.Interpolate(n * stepping);
            arclength += ((step - laststep)).magnitude;
            m_ArcLengths[n] = arclength;
            laststep = step;
        }
    }

    /// <summary>
    /// Equal steps of _Value move equal distances along the curve, because the fraction of total
    /// length is mapped to a spline parameter first.
    /// </summary>
    public Vector3 InterpolateNormalized(float _Value)
    {
        float newval = GetNormalizedValue(_Value);
        Vector3 point = m_Spline.Interpolate(newval);
        if (IsLocalSpace)
        {
            point = this.transform.TransformPoint(point);
        }
        return(point);
    }


    /// <summary>
    /// Inverts the arc-length table: finds the first entry at or beyond _Value times the total
    /// length, then interpolates linearly between that entry's parameter and the previous one's.
    /// Example: total 10 and _Value 0.25 give a target of 2.5; if entries 20 and 21 are 2.4 and
    /// 2.55, the result is 0.20 + (0.1/0.15)*0.01 ≈ 0.2067. A _Value of 0 or less returns 0, and
    /// _Value is expected to be at most 1.
    /// </summary>
    private float GetNormalizedValue(float _Value)
    {            
        if (m_ArcLengths == null || m_ArcLengths.Length == 0)
        {
            CalcSegmentLength();            
        }

        float newval = 0.0f;
        float absval = _Value * m_ArcLengths[m_ArcLengths.Length - 1];
        int n = 0; 
        for (; n < m_ArcLengths.Length && absval > m_ArcLengths[n]; n++)
        {}

        if (n > 0)
        {
            float oldrange = 1.0f / (m_ArcLengths.Length - 1) * (n - 1);
            float newrange = 1.0f / (m_ArcLengths.Length - 1) * n;
                
            float a2a3 = m_ArcLengths[n - 1];
            float b2b3 = m_ArcLengths[n];

            float newoffs = (absval - a2a3) / (b2b3 - a2a3);
            float newval2 = newoffs * (newrange - oldrange) + oldrange;
            newval = newval2;
        }

        return(newval);
    }    

    /// <summary>
    /// Arc-length version of the spline's Interpolate that also reports segment and position;
    /// unlike InterpolateNormalized, it does not apply the LOCALSPACE transform.
    /// </summary>
    private Vector3 _InterpolateNormalized(float _Value, out int segment, out float segPos)
    {
        float newval = GetNormalizedValue(_Value);
        Vector3 point = m_Spline.Interpolate(newval, out segment, out segPos);

        return(point);
    }

    private Vector3 _InterpolateNormalized(float _Value)
    {
        float newval = GetNormalizedValue(_Value);
        Vector3 point = m_Spline.Interpolate(newval);

        return(point);
    }    


    /// <summary>
    /// Total arc length from the cached table, built first if needed.
    /// </summary>
    public float GetSplineLength()
    {
        if (m_ArcLengths == null || m_ArcLengths.Length == 0)
        {
            CalcSegmentLength();            
        }
        return(m_ArcLengths[m_ArcLengths.Length - 1]);
    }

    /// <summary>
    /// Needed after editing Spline.Points directly, since that path does not clear the cache.
    /// </summary>
    public void ResetArcLengths()
    {
        m_ArcLengths = null;
    }
}
