/*
 * Moves one visual character over the terrain grid as a state machine driven by OnUpdate each
 * frame. While idle it counts down a delay, then picks a random destination (StartWayToDestination
 * supplies a fixed one instead) and requests an asynchronous path search. When OnPathCalcDone
 * receives the result, UpdateMove walks the returned points along a spline. BreakWay enters the
 * pause states, and they end once CInputManager reports no click. The path, segment index and
 * interpolation time are shared by OnPathCalcDone, UpdateMove and CalcSplinePos. When a fixed
 * destination is released on arrival, failure or stop, delegateFixedPosReached is told whether it
 * was reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dralavia;
using Dralavia.Utils;

public class CCharacterGridMover
{
	/// <summary>
	/// Raised only by the State setter, before the new value is stored, so a listener reading State
	/// during the call still sees the old state; StartWay and StartWayToDestination assign m_eState
	/// directly and raise nothing.
	/// </summary>
	public CDralaviaGenericDelegate<Action<CCharacterGridMover.eSTATE>> delegateStateChanged;

	/// <summary>
	/// Receives true only when a walk to a fixed destination ends on that grid position; stopping,
	/// grid snapping in RefinePos and failed searches pass false.
	/// </summary>
	public CDralaviaGenericDelegate<Action<bool>> delegateFixedPosReached;


    private CVisualCharacter 					m_Visual = null;
	/// <summary>
	/// Identifies the pending search; OnPathCalcDone drops any result whose job differs, so nulling
	/// this makes an outstanding search have no effect.
	/// </summary>
	private CPathfindingManager.CPathfindingJob m_PathJob = null;

	private SGridPos							m_DstGridPos = SGridPos.Invalid;
	/// <summary>
	/// Set only for walks started through StartWayToDestination; invalid means a random wander.
	/// </summary>
	private SGridPos 							m_FixedDstGridPos = SGridPos.Invalid;

	private List<Vector3> 						m_Path = null;
	/// <summary>
	/// Index of the path point that starts the segment being walked; a path of N points has
	/// segments 0 to N-2.
	/// </summary>
	private int 								m_iCurPathIdx = 0;
	/// <summary>
	/// Progress through the current segment from 0 to 1; the remainder carries over when a segment
	/// is crossed.
	/// </summary>
	public float 								m_fInterpolateTime = 0.0f;

	public eSTATE 								m_eState = eSTATE.DISABLED;
	/// <summary>
	/// Seconds of idling before each random walk; the running countdown m_fIdleDelay is restored to
	/// this whenever it expires or StopWay runs.
	/// </summary>
	public float 								m_fInitialIdleDelay = 5.0f;
	public float 								m_fIdleDelay = 5.0f;
	/// <summary>
	/// Segments per second: each frame adds deltaTime times this to m_fInterpolateTime, so 3.0
	/// crosses a segment in about a third of a second.
	/// </summary>
	public float 								m_fMoveSpeed = 3.0f ;

    /// <summary>
    /// Counts RefinePos calls; the grid check runs on each 25th non-immediate call, after which the
    /// counter is set back to 25.
    /// </summary>
    private int                                 m_iRefineDelay = 25;

	
	/// <summary>
	/// INACTIVATEABLE makes StartWay, StartWayToDestination, StopWay and BreakWay return without
	/// effect, so only assigning State or m_eState leaves it; each PAUSE state mirrors the running
	/// state before it.
	/// </summary>
	public enum eSTATE
	{
		INACTIVATEABLE = -2,
		DISABLED = -1,
		IDLE = 0,
		IDLE_PAUSE,
		CALC_WAY,
		CALCWAY_PAUSE,
		MOVE_WAY,
		MOVE_PAUSE,
	}
	
	
	public CCharacterGridMover( CVisualCharacter _vis):
        base()
	{
        this.m_Visual = _vis;
	}

	public bool	IsWayEnabled
	{
		get
		{
			return	m_eState != eSTATE.DISABLED && m_eState != eSTATE.INACTIVATEABLE;
		}
	}

	public float DelayTime
	{
		get
		{
			return	m_fIdleDelay;
		}
		set
		{
			// The delay can be changed only while stopped and non-positive values are ignored, so
			// a zero delay comes only from StartWay(true).
			if( m_eState == eSTATE.DISABLED || m_eState == eSTATE.INACTIVATEABLE )
			{
				if( value > 0.0f )
				{
					 m_fIdleDelay = value;
				}
			}
		}
	}

	public eSTATE State
	{
		get { return m_eState; }
		set
		{
			if (m_eState != value)
			{
				if (delegateStateChanged != null && delegateStateChanged.Valid)
				{
					delegateStateChanged.Invoke(value);
				}
			}
			m_eState = value;
		}
	}

	public void	StartWay()
	{
		if( m_eState == eSTATE.INACTIVATEABLE )
			return;

		StartWay( false );
	}

	public void	StartWay( bool bImmediately )
	{
		if( m_eState == eSTATE.INACTIVATEABLE )
			return;

		// Only a stopped mover with a visual is started; one that is idling, searching or walking
		// is left as it is.
		if( m_eState == eSTATE.DISABLED && m_Visual != null )
		{
			m_eState = eSTATE.IDLE;
			// StopWay left the initial delay, unless DelayTime set another while stopped.
			if( bImmediately )
				m_fIdleDelay = 0.0f;
		}
	}

	public bool StartWayToDestination(SGridPos _pos) 
	{
		if( m_eState == eSTATE.INACTIVATEABLE )
			return false;

		// Cleared before StopWay, so a previous fixed destination is dropped without a false
		// callback.
		m_FixedDstGridPos = SGridPos.Invalid;

		StopWay();
		if( m_eState == eSTATE.DISABLED && m_Visual != null )
		{
			m_eState = eSTATE.IDLE;
			m_fIdleDelay = m_fInitialIdleDelay;
		}
		
		// On failure the mover is left in IDLE, so after the idle delay it wanders to a random
		// point instead.
		if( !InitNewPath( _pos ))
		{
			return false;
		}
		return true;
	}

	public void	StopWay()
	{
		if( m_eState == eSTATE.INACTIVATEABLE )
			return;

		//ensure freed fixed pos
		if( m_FixedDstGridPos.IsValid() )
		{
			m_FixedDstGridPos = SGridPos.Invalid;
			//tell way finished to destination pos
			if (delegateFixedPosReached != null && delegateFixedPosReached.Valid)
			{
				delegateFixedPosReached.Invoke(false);
			}
		}

		//invalidate current states
		switch( m_eState )
		{
		case eSTATE.IDLE:
		case eSTATE.IDLE_PAUSE:
			m_fIdleDelay = m_fInitialIdleDelay;
			break;

		case eSTATE.CALC_WAY:
		case eSTATE.CALCWAY_PAUSE:
			m_fIdleDelay = m_fInitialIdleDelay;
			// Dropping the job reference makes OnPathCalcDone ignore the search result when it
			// arrives.
			m_PathJob = null;
			m_Path = null;
			break;

		case eSTATE.MOVE_WAY:
		case eSTATE.MOVE_PAUSE:
			m_fIdleDelay = m_fInitialIdleDelay;
			m_PathJob = null;
			m_Path = null;
			//do ensure character is at valid pos
			CEntityCharacterCore core = m_Visual.Entity as CEntityCharacterCore;
			// The cell comes from the transform because mid-segment the character stands between
			// cells.
			core.SnapToGridInternal(CTerrainManager.Instance.Terrain.Grid.TileMap, m_Visual.CalcGridPos(m_Visual.transform.position));
			break;
		}
		State = eSTATE.DISABLED;
	}

	public void	StopWayInactivateable()
	{
		this.StopWay();
		// If already INACTIVATEABLE, StopWay returns at once and this assignment changes nothing.
		State = eSTATE.INACTIVATEABLE;
	}

	public void	BreakWay()
	{
		if( m_eState == eSTATE.INACTIVATEABLE )
			return;

		// Pausing keeps all path data; IDLE_PAUSE and MOVE_PAUSE resume by themselves, while
		// CALCWAY_PAUSE waits for OnPathCalcDone to turn it into IDLE_PAUSE or MOVE_PAUSE.
		switch( m_eState )
		{
		case eSTATE.DISABLED:
			break;

		case eSTATE.IDLE:
			State = eSTATE.IDLE_PAUSE;
			break;

		case eSTATE.CALC_WAY:
			State = eSTATE.CALCWAY_PAUSE;
			break;

		case eSTATE.MOVE_WAY:
			State = eSTATE.MOVE_PAUSE;
			break;
		}
	}
	
	public void OnUpdate()
	{
		switch( m_eState )
		{
		case eSTATE.INACTIVATEABLE:
		case eSTATE.DISABLED:
			break;

		case eSTATE.IDLE:
			m_fIdleDelay -= Time.deltaTime;
			if( m_fIdleDelay < 0.0f )
			{
				// Restored before the search, so a failed search or a finished walk waits a full
				// delay again.
				m_fIdleDelay = m_fInitialIdleDelay;
				if (m_Visual != null)
				{
					RefinePos(true);
				}
				// Without a destination or a job the state stays IDLE and the countdown repeats.
				InitNewPath();
			}
			else
			{
				if (m_Visual != null)
				{
					RefinePos(false);
				}
			}
			break;

		case eSTATE.IDLE_PAUSE:
			if (!CInputManager.Instance.InputClick)
			{
				State = eSTATE.IDLE;
			}
			break;
			
		case eSTATE.CALC_WAY:
		case eSTATE.CALCWAY_PAUSE:
			break;

		case eSTATE.MOVE_WAY:
		case eSTATE.MOVE_PAUSE:
			UpdateMove();
			break;
		}
	}

	/// <summary>
	/// Keeps the character on a valid grid cell: if the nearest valid cell differs, the entity is
	/// snapped there, a fixed destination is released with false and a running walk is restarted;
	/// with no valid cell at all the way is stopped.
	/// </summary>
	private void RefinePos(bool bImmediately)
	{
		if (m_Visual == null || m_eState == eSTATE.INACTIVATEABLE)
		{
			return;
		}

		// Example: from 25, the 25th call lowers the counter to 0 and runs the check; an immediate
		// call runs it at once and also resets the counter.
		if (m_iRefineDelay > 0) { m_iRefineDelay--; }

		if (m_iRefineDelay != 0 && !bImmediately)
		{
			return;
		}

		m_iRefineDelay = 25;

		SGridPos charPos = m_Visual.GridPosition;
		if (m_eState == eSTATE.MOVE_PAUSE || m_eState == eSTATE.MOVE_WAY)
		{
			// While moving, the stored grid position lags the spline, so the cell is computed from
			// the transform.
			charPos = m_Visual.CalcGridPos(m_Visual.transform.position);
		}


		SGridPos newPos = CCharacterManager.Instance.FindNearestValidGridPos(charPos);
		
		if (newPos != charPos)
		{
			CEntityCharacterCore core = m_Visual.Entity as CEntityCharacterCore;
			if (core != null)
			{
				if (newPos.IsValid())
				{
					//ensure use new pos
					if (m_FixedDstGridPos.IsValid())
					{
						//free fixed pos
						m_FixedDstGridPos = SGridPos.Invalid;
						//way ended
						if (delegateFixedPosReached != null && delegateFixedPosReached.Valid)
						{
							delegateFixedPosReached.Invoke(false);
						}
					}
					core.SnapToGridInternal(CTerrain.TileMap, newPos);
					
					if (m_eState == eSTATE.MOVE_PAUSE || m_eState == eSTATE.MOVE_WAY)
					{
						//stop current movement and recalculate
						StopWay();
						// StopWay leaves the mover DISABLED with the initial delay and StartWay
						// returns it to IDLE, so a new random walk follows after that delay.
						StartWay(); 
					}
				}
				else
				{
					StopWay();
				}
			}
		}
	}

	/// <summary>
	/// Progress advances only in MOVE_WAY; in MOVE_PAUSE the same spline point is evaluated again,
	/// holding position and facing.
	/// </summary>
	private void UpdateMove() 
	{
		if( m_eState == eSTATE.INACTIVATEABLE )
			return;

		if (m_eState != eSTATE.MOVE_WAY && m_eState != eSTATE.MOVE_PAUSE && m_Path != null)
		{
			return;
		}

		if (m_eState == eSTATE.MOVE_WAY)
		{
			m_fInterpolateTime += Time.deltaTime * m_fMoveSpeed;
			
			bool bPointReached = false;
			// Example: speed 3 and a 0.5 s frame add 1.5, so 0.2 becomes 1.7, the loop leaves 0.7
			// and the index moves on.
			while (m_fInterpolateTime > 1.0f)
			{
				m_fInterpolateTime -= 1.0f;
				bPointReached = true;
			}
			
			if (bPointReached)
			{
				m_iCurPathIdx += 1;
				//check if way ended
				if (m_iCurPathIdx >= m_Path.Count - 1)
				{
					// With N points the walk ends when the index reaches N-1, e.g. after segments
					// 0, 1 and 2 of a 4-point path.
					m_Visual.transform.position = m_Path[m_Path.Count - 1];
					
					//ensure destination pos fits grid
					CEntityCharacterCore core = m_Visual.Entity as CEntityCharacterCore;
					core.SnapToGridInternal(CTerrainManager.Instance.Terrain.Grid.TileMap, m_DstGridPos);
					
					//save temp for call
					bool bFixedReached = false;
					if (m_FixedDstGridPos.IsValid())
					{
						//calculate reachness
						bFixedReached = (m_FixedDstGridPos == m_DstGridPos);
					}
					
					//free way
					m_Path = null;
					m_iCurPathIdx = 0;
					m_fInterpolateTime = 0.0f;
					m_DstGridPos = SGridPos.Invalid;
					// The state is IDLE and the fixed position already cleared when the
					// fixed-destination callback below runs, so a listener can start a new walk
					// from it.
					State = eSTATE.IDLE;
					
					//free the fixed pos
					if (m_FixedDstGridPos.IsValid())
					{
						//free fixed pos
						m_FixedDstGridPos = SGridPos.Invalid;

						//tell way finished to destination pos
						if (delegateFixedPosReached != null && delegateFixedPosReached.Valid)
						{
							delegateFixedPosReached.Invoke(bFixedReached);
						}
					}
					return;
				}
			}
		}

		SSplineCalcOut calcOut = CalcSplinePos(m_iCurPathIdx, m_fInterpolateTime,true );
		m_Visual.transform.position = calcOut.vPos;
		m_Visual.transform.rotation = Quaternion.LookRotation(calcOut.vTangent);



		// Called on every moving frame, but the grid check itself runs only on each 25th call.
		RefinePos(false);

		if (m_eState == eSTATE.MOVE_PAUSE && !CInputManager.Instance.InputClick)
		{
			State = eSTATE.MOVE_WAY;
		}
	}

	private struct SSplineCalcOut
	{
		public Vector3 vPos;
		public Vector3 vTangent;	
	};

	/// <summary>
	/// Evaluates segment iCurIdx as a Hermite curve in x and z with tangents aT, half the span from
	/// the previous to the next point, and aTC, half the span from this point to the one after
	/// next, using the path's end points at its ends. Example: points (0,0,0), (2,0,0), (4,0,2) at
	/// index 1 give aT = (2,0,1) and aTC = (1,0,1).
	/// </summary>
	private SSplineCalcOut CalcSplinePos(int iCurIdx, float t, bool bCalcTangent)
	{
		SSplineCalcOut result;
		result.vPos = Vector3.zero;
		result.vTangent = Vector3.zero;

		// Fewer than two points give a zero position and tangent.
		if (m_Path == null || m_Path.Count < 2)
		{
			return result;
		}

		int ncCount = m_Path.Count;

		int nEntries = m_Path.Count - 1;
		float fT = 0.5f;
		Vector3 aT = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 aTC = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 P0 = Vector3.zero;
		Vector3 P1 = Vector3.zero;

		// Calculate spline tangent/T positions
		if ( iCurIdx <= 0 )
			P0 = m_Path[iCurIdx];

		else
			P0 = m_Path[iCurIdx - 1];

		iCurIdx = Mathf.Clamp(iCurIdx, 0, m_Path.Count - 1);
		int	next = Mathf.Clamp( iCurIdx+1, 0, m_Path.Count - 1);
	
		// Read before any bound check, so callers must pass an index no higher than Count-2, as
		// UpdateMove and OnDrawGizmos do.
		P1 = m_Path[iCurIdx + 1];

		aT.x = fT * (P1.x - P0.x);
		aT.z = fT * (P1.z - P0.z);
		P0 = m_Path[iCurIdx];

		if ( iCurIdx + 1 >= nEntries )
			P1 = m_Path[nEntries];

		else
			P1 = m_Path[iCurIdx + 2];

		aTC.x = fT * (P1.x - P0.x);
		aTC.z = fT * (P1.z - P0.z);

		// Perform spline interpolation
		if (iCurIdx < 0)
		{
			result.vPos = m_Path[0];
			result.vTangent = aT;
			result.vTangent.Normalize();
			return result;
		}
		
		if (iCurIdx >= nEntries)
		{
			result.vPos = m_Path[nEntries];
			result.vTangent = aTC;
			result.vTangent.Normalize();
			return result;
		}

        // Progress above 1 is held at the segment end.
        t = Mathf.Clamp(t, 0.0f, 1.0f );

        if (bCalcTangent)
        {
            double dTangentX = 0;
            double dTangentZ = 0;
            result.vPos.x = (float)MathUtils.GetHermite(
                m_Path[iCurIdx].x, aT.x, m_Path[iCurIdx + 1].x, aTC.x,
                t, out dTangentX
            );
            result.vPos.z = (float)MathUtils.GetHermite(
                m_Path[iCurIdx].z, aT.z, m_Path[iCurIdx + 1].z, aTC.z,
                t, out dTangentZ
            );
            // Only the horizontal plane is interpolated, so y stays 0 in both position and
            // tangent.
            result.vTangent = new Vector3((float)dTangentX, 0.0f, (float)dTangentZ);
            result.vTangent.Normalize();

        }
        else
        {
            result.vPos.x = (float)MathUtils.GetHermite(
                m_Path[iCurIdx].x, aT.x, m_Path[iCurIdx + 1].x, aTC.x,
                t
            );
            result.vPos.z = (float)MathUtils.GetHermite(
                m_Path[iCurIdx].z, aT.z, m_Path[iCurIdx + 1].z, aTC.z,
                t
            );
        }

		return result;
	}

	/// <summary>
	/// Starts a random wander only from IDLE and from a valid cell, moving to CALC_WAY once a
	/// search job exists; otherwise the state is left unchanged.
	/// </summary>
	private void	InitNewPath()
	{
		//ensure way is free
		m_FixedDstGridPos = SGridPos.Invalid;

		//does path already exist
		if (m_eState != eSTATE.IDLE)
		{
			return;
		}

		if (m_Visual.GridPosition.IsValid())
		{
			//take new random destination
			m_DstGridPos = CCharacterManager.Instance.GetRandomPoint();

			if (m_DstGridPos.IsValid())
			{
				//do search
				m_PathJob = CPathfindingManager.Instance.SearchAsync(
					CTerrainManager.Instance.Terrain.Grid,
					new CPathNode(m_Visual.GridPosition),
					new CPathNode(m_DstGridPos),
					OnPathCalcDone,
					true,
					new Vector2(0.0f, 0.0f)
				);

				if (m_PathJob != null)
				{
					State = eSTATE.CALC_WAY;
				}
			}
		}
	}

	/// <summary>
	/// Like the random version but for a given target, recorded as the fixed destination before the
	/// search; returns true only when a job was created.
	/// </summary>
	private bool InitNewPath(SGridPos _pos) 
	{
		//ensure way is free
		m_FixedDstGridPos = SGridPos.Invalid;

		//does path already exist
		if (m_eState != eSTATE.IDLE)
		{
			return false;
		}

		if (m_Visual.GridPosition.IsValid())
		{
			m_DstGridPos = _pos;

			if (m_DstGridPos.IsValid())
			{
				//ensure way is enabled untill reached
				m_FixedDstGridPos = m_DstGridPos;

				//do search
				m_PathJob = CPathfindingManager.Instance.SearchAsync(
					CTerrainManager.Instance.Terrain.Grid,
					new CPathNode(m_Visual.GridPosition),
					new CPathNode(m_DstGridPos),
					OnPathCalcDone,
					true,
					new Vector2(0.0f, 0.0f)
					);

				if (m_PathJob != null)
				{
					State = eSTATE.CALC_WAY;
					return	true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Results for other jobs or arriving outside the calc states are ignored; fewer than two
	/// points count as failure and return to idle, and otherwise walking begins from the path
	/// start, with any pause kept in both cases.
	/// </summary>
	void OnPathCalcDone(CPathfindingManager.CPathfindingJob _Job) 
	{
		if( m_eState == eSTATE.INACTIVATEABLE )
			return;

		if ((m_eState != eSTATE.CALC_WAY && m_eState != eSTATE.CALCWAY_PAUSE) ||
			_Job != m_PathJob)
		{
			return;
		}
		
		if (_Job.m_Positions == null || _Job.m_Positions.Count < 2)
		{
			//calc way error
			if (m_eState == eSTATE.CALCWAY_PAUSE)
			{
				State = eSTATE.IDLE_PAUSE;
			}
			else
			{
				State = eSTATE.IDLE;
			}

			//free way
			if (m_FixedDstGridPos.IsValid())
			{
				//free fixed dst
				m_FixedDstGridPos = SGridPos.Invalid;

				//tell way finished to destination pos
				if (delegateFixedPosReached != null && delegateFixedPosReached.Valid)
				{
					delegateFixedPosReached.Invoke(false);
				}
			}
			return;
		}
		
		// The mover holds the job's own list, which UpdateMove, CalcSplinePos and OnDrawGizmos
		// read.
		m_Path = _Job.m_Positions;
		
		m_iCurPathIdx = 0;
		m_fInterpolateTime = 0.0f;
		
		if (m_eState == eSTATE.CALCWAY_PAUSE)
		{
			State = eSTATE.MOVE_PAUSE;
		}
		else
		{
			State = eSTATE.MOVE_WAY;
		}
	}

	/// <summary>
	/// Draws each segment as 9 lines through 10 spline samples at t = 0, 1/9 … 1, blue for a random
	/// wander and red for a fixed destination.
	/// </summary>
	public void OnDrawGizmos()
	{
		Color old = Gizmos.color;

		if (m_Path != null && m_Path.Count > 2)
		{
			for (int i = 0; i < m_Path.Count - 1; ++i)
			{
				int ncEntries = 10;
				float step = 1.0f / (ncEntries - 1);
				Vector3 vPos = Vector3.zero;
				for (int j = 0; j < ncEntries; ++j)
				{
					float t = j * step;
					if (j == 0)
					{
						SSplineCalcOut calcOut = CalcSplinePos(i, t, false);
						vPos = calcOut.vPos;
					}
					else
					{
						Vector3 vNext = CalcSplinePos(i, t, false).vPos;
                        if (m_FixedDstGridPos == SGridPos.Invalid)
                        {
						    Gizmos.color = Color.blue;
                        }
                        else
                        {
                            Gizmos.color = Color.red;
                        }
						Gizmos.DrawLine(vPos, vNext);
						vPos = vNext;
					}
				}
			}
		}

		Gizmos.color = old;
	}

};
