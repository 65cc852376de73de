/*
 * Moves a point along a Curve built from a list of 2D nodes at a controllable speed and turns it
 * to face its travel direction. CurveMap samples the curve at evenly spaced parameters, stores
 * running chord lengths, and maps a fraction of the total length back to a curve parameter by
 * binary search, so equal steps in the fraction give roughly equal distances. SplineInterpolator
 * uses straight distances between nodes as node times and total time, builds a CurveMap, and on
 * each Update advances current time by speed times speed factor times CUtils.DeltaTime, samples
 * the position, updates the angle and fires the node-reached, rotation-finished and
 * movement-finished delegates. It starts in RESET, which Update ignores, so StartInterpolation
 * must be called before Update does anything.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Dralavia.Utils;
using HarborMaster;

namespace HarborMaster.Spline
{
	/// <summary>
	/// Arc-length table for a Curve: entry i holds the summed chord length from parameter 0 to
	/// parameter (i+1)/resolution, so resolution 4 samples the curve at 0.25, 0.5, 0.75 and 1.
	/// </summary>
	internal class CurveMap
	{
		private readonly float[] _arcLengths;
		private readonly float _ratio;
		
		public CurveMap(int resolution)
		{
			_arcLengths = new float[resolution];
			// Curve-parameter step covered by each table entry.
			_ratio = 1f / resolution;
			
			// NaN marks that no curve has been set yet; isSet tests for it.
			length = float.NaN;
		}
		
		public float length { get; private set; }
		public Curve curve { get; private set; }
		
		public bool isSet
		{
			get{ return !float.IsNaN(length); }
		}
		
		public int resolution
		{
			get{ return _arcLengths.Length; }
		}
		
		/// <summary>
		/// Fills the table by walking the curve in resolution steps and adding the straight
		/// distance between each pair of consecutive samples; length ends as the last running
		/// total, so a higher resolution follows bends more closely.
		/// </summary>
		public void SetCurve(Curve c)
		{
			curve = c;
			
			var pos = c.Sample(0f);
			float prevX = pos.x;
			float prevY = pos.y;
			float prevDeltaLength = 0;
			int resCount = _arcLengths.Length;
			
			for (int i = 0; i < resCount; ++i)
			{
				float ratio = (i + 1) * _ratio;
				var pos2 = c.Sample(ratio);
				
				float diffX = prevX - pos2.x;
				float diffY = prevY - pos2.y;
				prevDeltaLength += (float)Math.Sqrt(diffX * diffX + diffY * diffY);
				
				_arcLengths[i] = prevDeltaLength;
				
				prevX = pos2.x;
				prevY = pos2.y;
			}
			
			length = prevDeltaLength;
		}
		
		/// <summary>
		/// Maps u, a fraction of the total length, to a point; u at or below 0 and at or above 1
		/// return the curve's end points without searching.
		/// </summary>
		public Vector2 Sample(float u)
		{
			if (u <= 0f)
			{
				return curve.Sample(0);
			}
			else
			if (u >= 1f)
			{
				return curve.Sample(1f);
			}
			
			int found = -1;
			int center = 0;
			int min = 0;
			int max = resolution - 1;
			float arcLength = u * length;
			
			// Binary search for the entry whose interval [previous entry, this entry) contains the
			// target length; entry 0's lower bound is 0.
			while (min <= max)
			{
				center = min + (max - min) / 2;
				float l = _arcLengths[center];
				float l2 = center <= 0 ? 0 : _arcLengths[center - 1];

				if (arcLength < l && arcLength >= l2)
				{
					found = center;
					break;
				}
				else
				if (arcLength < l)
				{
					max = center - 1;
				}
				else
				{
					min = center + 1;
				}
			}
			
			CDralaviaDebug.Assert(found != -1);

			// Interpolates linearly inside the found interval. Example: table [3,5,8,10]
			// (resolution 4), u = 0.6 gives arcLength 6; center 1 has 6 >= 5 so min = 2, center 2
			// brackets [5,8), remainder = (6-5)/3 = 0.333, parameter = (2+0.333)*0.25 = 0.583.
			float floor = found != 0 ? _arcLengths[found - 1] : 0;
			float ceil = _arcLengths[found];
			
			CDralaviaDebug.Assert(floor <= arcLength && ceil >= arcLength);
			
			float remainder = (arcLength - floor) / (ceil - floor);
			CDralaviaDebug.Assert(remainder >= 0f && remainder <= 1f);
			
			return curve.Sample((found + remainder) * _ratio);
		}
	}
	
	public class SplineInterpolator
	{
		public CDralaviaGenericDelegate<Action> delegateNextNodeReached; //call when spline reached next node
		public CDralaviaGenericDelegate<Action> delegateMovementFinished; //call when spline reached last node
		public CDralaviaGenericDelegate<Action> delegateRotationFinished;
		public Vector2 position;
		public float rotationAngle;
		public bool doAutoRotate;
		public bool rotateBeforeStartMoving;
		/// <summary>
		/// Position before this frame's move; its difference to the new position gives the
		/// auto-rotate direction.
		/// </summary>
		private Vector2 m_lastPosition;
		public float rotationSpeed;
		/// <summary>
		/// Non-null while an explicit rotation is being interpolated.
		/// </summary>
		private float? m_targetRotationAngle;
		private float m_rotationStartAngle;
		private float m_rotationLerpProgress;
		private float m_speed;
		private float m_speedFactor;
		private CurveMap m_curveMap; 
		/// <summary>
		/// Running straight-line distance from the first node to each node; compared against
		/// m_currentTime to detect node arrival.
		/// </summary>
		private List<float> m_nodeTimes;
		private int m_currentNode;
		/// <summary>
		/// Speed-factor tween state set by ChangeSpeedOverTime and advanced in Update.
		/// </summary>
		private float m_speedFactorTweenStart;
		private float m_speedFactorTweenEnd;
		private float m_speedFactorTweenTimeLeft;
		private float m_speedFactorTweenDuration;

		public enum EState
		{
			NONE,
			RESET,
			MOVING,
			ROTATING,
			FINISHED
		}
		
		//state machine
		private EState m_state;
		
		//timing
		private float m_currentTime;
		/// <summary>
		/// Sum of straight distances between nodes; m_currentTime / m_totalTime is the length
		/// fraction passed to the curve map.
		/// </summary>
		private float m_totalTime;
		
		/// <summary>
		/// aNodes must hold at least one node. Example: nodes (0,0), (30,40), (30,100) give node
		/// times 0, 50, 110 and total time 110.
		/// </summary>
		public SplineInterpolator(List<Vector2> aNodes, float aStartRotationAngle)
		{
			position = aNodes[0];
			rotationAngle = aStartRotationAngle;
			doAutoRotate = true;
			rotationSpeed = 60.0f;
			m_speed = 125.0f;
			m_speedFactor = 1.0f;
			rotateBeforeStartMoving = true;
			m_currentNode = -1;

			//collect the node times
			m_totalTime = 0;
			m_nodeTimes = new List<float>(aNodes.Count);
			for (int i = 0; i < aNodes.Count; i++)
			{
				m_nodeTimes.Add(m_totalTime);

				//add the time to the distance to the next node
				if (i < aNodes.Count - 1)
				{
					Vector2 distance = aNodes[i+1] - aNodes[i];
					m_totalTime += distance.magnitude;
				}
			}
			
			var curve = new Curve(aNodes);
			// About one table entry per 20 units of path, at least one; 110 / 20 gives resolution
			// 5.
			int resolution = (int)(m_totalTime / 20);
			if (resolution < 1) { resolution = 1; }
			m_curveMap = new CurveMap(resolution);
			m_curveMap.SetCurve(curve);

			Reset();
		}

		public float speed
		{
			get	{ return m_speed; }
			set { m_speed = value; }
		}

		public float speedFactor
		{
			get { return m_speedFactor; }
			set { m_speedFactor = value; }
		}

		public int numNodes
		{
			get { return m_nodeTimes.Count; }
		}

		public int currentNode
		{
			get { return m_currentNode; }
		}

		public float currentTime
		{
			get	{ return m_currentTime; }
		}

		public float totalTime
		{
			get { return m_totalTime; }
		}

		/// <summary>
		/// Reading throws when no target is set, because Nullable.Value throws; setting restarts
		/// the interpolation from the current angle at progress 0.
		/// </summary>
		public float targetRotationAngle
		{
			get { return m_targetRotationAngle.Value; }
			set	{
				m_targetRotationAngle = value;
				m_rotationStartAngle = rotationAngle; 
				m_rotationLerpProgress = 0; 
			}
		}

		public bool hasTargetRotationAngle
		{
			get { return m_targetRotationAngle != null; }
		}

		public void Reset()
		{
			m_state = EState.RESET;
			m_currentTime = 0;
			m_currentNode = -1;
		}

		/// <summary>
		/// With fewer than two nodes it finishes at once and fires the finished delegate. With
		/// auto-rotate on and no explicit target, it first rotates toward the first segment's
		/// heading when the current angle differs, and position does not advance until that
		/// rotation ends.
		/// </summary>
		public void StartInterpolation()
		{
			if (m_curveMap.curve.nodes.Count < 2)
			{
				FinishInterpolation();
				return;
			}
			
			if (doAutoRotate && !hasTargetRotationAngle)
			{
				Vector2 directionAtStart = m_curveMap.curve.nodes[1] - m_curveMap.curve.nodes[0];
				float? initialAngle = CalculateRotationFromDirection(directionAtStart);
				//rotate first if the initial rotation differs
				if (initialAngle != null && !Mathf.Approximately(initialAngle.Value, rotationAngle))
				{
					RotateTo(initialAngle.Value);
				}
				else
				{
					m_state = EState.MOVING;
				}
			}
			else
			{
				m_state = EState.MOVING;
			}
		}

		/// <summary>
		/// Linear tween of the speed factor from its current value; a zero or negative duration
		/// starts no tween and leaves the factor unchanged.
		/// </summary>
		public void ChangeSpeedOverTime(float aDestSpeedFactor, float aDuration)
		{
			m_speedFactorTweenStart = m_speedFactor;
			m_speedFactorTweenEnd = aDestSpeedFactor;
			m_speedFactorTweenTimeLeft = aDuration;
			m_speedFactorTweenDuration = aDuration;
		}

		public void FinishInterpolation()
		{
			m_state = EState.FINISHED;			
			if (delegateMovementFinished != null && delegateMovementFinished.Valid) 
			{
				delegateMovementFinished.Invoke();
			}
		}
		
		public bool IsFinished()
		{
			return m_state == EState.FINISHED;
		}

		/// <summary>
		/// Snaps the angle at once, without interpolation, to point from the current position to
		/// the next node; it does nothing when already at or past the second-to-last node.
		/// </summary>
		public void SetToCurrentPathDirection()
		{
			int currentNode = m_currentNode;
			if (currentNode < 0) { currentNode = 0; }

			if (currentNode >= numNodes - 1)
			{
				// no possible target
				return;
			}

			Vector2 p1 = m_curveMap.curve.nodes[currentNode];
			Vector2 p2 = m_curveMap.curve.nodes[currentNode + 1];
			Vector2 aDir = p2 - position;
			float? initialAngle = CalculateRotationFromDirection(aDir);
			if (initialAngle != null && !Mathf.Approximately(initialAngle.Value, rotationAngle))
			{
				rotationAngle = initialAngle.Value;
			}
		}

		public void RotateTo(float aAngle)
		{
			targetRotationAngle = aAngle;
			m_state = EState.ROTATING;
		}

		public void Update()
		{
			//extra interpolation states, steady (Finished) and idle (reset)
			if (m_state == EState.RESET || m_state == EState.FINISHED) { return; }

			// update speed factor
			if (m_speedFactorTweenTimeLeft > 0)
			{
				m_speedFactorTweenTimeLeft -= CUtils.DeltaTime;
				if (m_speedFactorTweenTimeLeft < 0) { m_speedFactorTweenTimeLeft = 0; }
				// Example: duration 2, time left 1.5 gives progression 0.25, a quarter of the way
				// from start to end factor.
				float progression = 1.0f - m_speedFactorTweenTimeLeft / m_speedFactorTweenDuration;
				m_speedFactor = m_speedFactorTweenStart + (m_speedFactorTweenEnd - m_speedFactorTweenStart) * progression;
			}
			
			m_lastPosition = new Vector2(position.x, position.y);
			
			//update the current position
			if (m_state == EState.MOVING)
			{
				m_currentTime += m_speed * m_speedFactor * CUtils.DeltaTime;
				
				if (m_currentTime > m_totalTime)
				{
					m_currentTime = m_totalTime;
				}
				
				//sample the arc length map, should work if we have enough resolution
				position = m_curveMap.Sample(m_totalTime > 0f ? m_currentTime / m_totalTime : 1f);
			}
			
			//update rotation angle
			if (hasTargetRotationAngle)
			{
				// Quaternions around z give the shorter way round; progress grows by 0.005 *
				// rotationSpeed per time unit, so at 60 any rotation takes about 3.33 units,
				// whatever its size.
				Quaternion fromQ = Quaternion.Euler(new Vector3(0, 0, m_rotationStartAngle));
				Quaternion toQ = Quaternion.Euler(new Vector3(0, 0, targetRotationAngle));
				
				m_rotationLerpProgress += (0.005f * rotationSpeed * CUtils.DeltaTime);
				m_rotationLerpProgress = Mathf.Clamp(m_rotationLerpProgress, 0.0f, 1.0f);
				
				Quaternion newRotation = Quaternion.Lerp(fromQ, toQ, m_rotationLerpProgress);
				rotationAngle = newRotation.eulerAngles.z;
				// Exact comparison holds because Clamp returns exactly 1 at the top.
				if (m_rotationLerpProgress == 1.0f)
				{
					CDralaviaDebug.Log("rotation finished");
					m_targetRotationAngle = null;
					// Only the pre-move rotation switches to MOVING; a rotation requested while
					// moving runs alongside the motion.
					if (m_state == EState.ROTATING)
					{
						m_state = EState.MOVING;
					}
					if (delegateRotationFinished != null && delegateRotationFinished.Valid) 
					{
						delegateRotationFinished.Invoke();
					}
				}
			}
			else if (doAutoRotate)
			{
				// Without an explicit target, turns toward the travel direction by at most
				// rotationSpeed * DeltaTime degrees; a zero move changes nothing.
				Vector2 newDir = position - m_lastPosition;
				SetRotationByDirection(newDir, CUtils.DeltaTime * rotationSpeed);
			}
			

			//update the current node
			while ((m_currentNode < numNodes - 1) && (m_nodeTimes[m_currentNode + 1] <= m_currentTime))
			{
				m_currentNode++;
				if (delegateNextNodeReached != null && delegateNextNodeReached.Valid) 
				{
					delegateNextNodeReached.Invoke();
				}
			}
			
			if (m_currentTime >= m_totalTime)
			{
				FinishInterpolation();
			}
		}

		public void SetTargetRotationByDirection(Vector2 aDir)
		{
			float? newAngle = CalculateRotationFromDirection(aDir);
			if (newAngle != null)
			{
				targetRotationAngle = newAngle.Value;
			}
		}

		private void SetRotationByDirection(Vector2 aDir, float aMaxDeltaToCurrentAngle)
		{
			float? newAngle = CalculateRotationFromDirection(aDir);
			if (newAngle != null)
			{
				rotationAngle = Mathf.MoveTowardsAngle(rotationAngle, newAngle.Value, aMaxDeltaToCurrentAngle);
			}
		}

		/// <summary>
		/// Acos of y gives the angle from +y in 0..180 degrees, negated for negative x: (0,1) gives
		/// 0, (1,0) gives 90, (-1,0) gives -90 before normalization. A near-zero vector returns
		/// null.
		/// </summary>
		public float? CalculateRotationFromDirection(Vector2 aDir)
		{
			if (Mathf.Approximately(aDir.magnitude, 0.0f))
			{
				return null;
			}

			aDir.Normalize();
			float sign = Mathf.Acos(aDir.y);
			
			if (aDir.x < 0.0f)
			{
				sign = -sign;
			}
			
			sign *= Mathf.Rad2Deg;
			sign = MathUtils.NormalizeAngleInDegree(sign);

			return sign;
		}
	}
}
