using System;
using System.Collections.Generic;
using UnityEngine;

// Mostly untested and probably wrong path implementation: Movement is not uniformily distributed yet.
public class CPath
{
	private List<Vector3> m_Path;
	private float m_CurrentPosition	= 0.0f;
	private float m_SegmentLength	= 0.0f;
	private float m_NormalizedSpeed = 1.0f;

	public CPath( List<Vector3> _Path )
	{
		m_Path = _Path;

		Init();
	}

	/// <summary>
	/// Puts the start position in front of the waypoints, so movement starts there.
	/// </summary>
	public CPath(Vector3 _vStartPos, List<Vector3> _Path )
	{
		m_Path = new List<Vector3>(_Path.Count + 1);
		m_Path.Add(_vStartPos);
		for (int i = 0; i < _Path.Count; ++i)
		{
			m_Path.Add(_Path[i]);
		}

		Init();
	}

	public float CurrentPosition
	{
		get { return m_CurrentPosition; }
		set { m_CurrentPosition = Mathf.Clamp01( value ); }
	}

	/// <summary>
	/// With fewer than two points the segment length stays 0 and GetPosition does not use it. The
	/// speed stays 1.
	/// </summary>
	public void Init()
	{
		// Calculate length of segment
		if(m_Path.Count >= 2)
		{
			// Every segment has an uniform segment length of 1 / number of waypoints
            m_SegmentLength = 1.0f / (m_Path.Count - 1);

            // This is how many far the horse will move inn one second (given an _fDeltaT parameter.
            m_NormalizedSpeed = 1.0f / (m_Path.Count -1);
		}
	}

	public int CalcSegmentBegin( float _Position )
	{
		int begin = Mathf.FloorToInt( _Position / m_SegmentLength );
		// Clamped to the last segment, so position 1.0 maps to the end of segment Count-2 and not
		// past it.
		begin = Math.Min( Math.Max( begin, 0 ), m_Path.Count - 2 );
		return begin;
	}

	public Vector3 GetPosition( float _Position )
	{
		if(m_Path.Count >= 2)
		{
			int nSegmentBegin = CalcSegmentBegin( _Position );
			float fPositionInSegment = ( _Position - m_SegmentLength * nSegmentBegin ) / m_SegmentLength;
			Vector3 vIntermediatePosition = Vector3.Lerp( m_Path[ nSegmentBegin ], m_Path[ nSegmentBegin + 1 ], fPositionInSegment );
			return vIntermediatePosition;
		}
		else if( m_Path.Count == 1 )
		{
			return m_Path[ 0 ];
		}
		else
		{
			return Vector3.zero;
		}
	}
	
	// m_CurrentPosition gets incremented by fDeltaT * m_NormalizedSpeed
	public void Update(float _fDeltaT)
    {
		// The setter clamps to 0 to 1, so the object stops at the last waypoint.
		CurrentPosition += _fDeltaT * m_NormalizedSpeed;
    }

	// Converts the current path position [0.0 - 1.0] into a world position
	public Vector3 GetCurrentPosition()
    {
		return GetPosition( m_CurrentPosition );
    }

	public void DrawGizmos( Color _GizmoColor )
	{
		Color oldGizmoColor = Gizmos.color;
		Gizmos.color = _GizmoColor;
		for( int i = 0; i < m_Path.Count - 1; ++i )
		{
			Gizmos.DrawLine( m_Path[ i ], m_Path[ i + 1 ] );
		}

		// The sphere radius of 30 is in world units.
		Gizmos.DrawSphere(GetCurrentPosition(), 30.0f);

		Gizmos.color = oldGizmoColor;
	}
}
