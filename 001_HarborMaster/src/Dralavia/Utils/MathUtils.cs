using System;
using System.Collections.Generic;

using UnityEngine;

namespace Dralavia.Utils
{
	/// <summary>
	/// Interpolation helpers: linear, cubic Hermite and Bezier curves.
	/// </summary>
	public static class MathUtils
	{
		/// <summary>
		/// _from + (_to - _from) * _t with _t clamped to [0, 1].
		/// </summary>
		public static double Lerp(double _from, double _to, double _t)
		{
			return _from + (_to - _from) * Clamp(_t, 0.0, 1.0);
		}

		public static Vector2 LerpUnclamped(Vector2 _from, Vector2 _to, float _t)
		{
			return new Vector2(_from.x + (_to.x - _from.x) * _t, _from.y + (_to.y - _from.y) * _t);
		}

		public static double Clamp(double _value, double _min, double _max)
		{
			return _value < _min ? _min : (_value > _max ? _max : _value);
		}

		/// <summary>
		/// The angle moved into [0, 360).
		/// </summary>
		public static float NormalizeAngleInDegree(float _angle)
		{
			_angle %= 360f;
			return _angle < 0f ? _angle + 360f : _angle;
		}

		/// <summary>
		/// Cubic Hermite curve from _p0 (tangent _t0) to _p1 (tangent _t1) at _t in [0, 1].
		/// </summary>
		public static double GetHermite(double _p0, double _t0, double _p1, double _t1, double _t)
		{
			double t2 = _t * _t;
			double t3 = t2 * _t;
			return (2 * t3 - 3 * t2 + 1) * _p0 + (t3 - 2 * t2 + _t) * _t0 + (-2 * t3 + 3 * t2) * _p1 + (t3 - t2) * _t1;
		}

		/// <summary>
		/// As GetHermite, also giving the derivative of the curve at _t.
		/// </summary>
		public static double GetHermite(double _p0, double _t0, double _p1, double _t1, double _t, out double _tangent)
		{
			double t2 = _t * _t;
			_tangent = (6 * t2 - 6 * _t) * _p0 + (3 * t2 - 4 * _t + 1) * _t0 + (-6 * t2 + 6 * _t) * _p1 + (3 * t2 - 2 * _t) * _t1;
			return GetHermite(_p0, _t0, _p1, _t1, _t);
		}

		/// <summary>
		/// Bezier curve from _start to _end over the given control points, at _t in [0, 1]
		/// (de Casteljau).
		/// </summary>
		public static float GetBezier(float _start, float _end, float _t, List<float> _controlPoints)
		{
			float[] points = new float[_controlPoints.Count + 2];
			points[0] = _start;
			for (int i = 0; i < _controlPoints.Count; ++i)
			{
				points[i + 1] = _controlPoints[i];
			}
			points[points.Length - 1] = _end;
			for (int n = points.Length - 1; n > 0; --n)
			{
				for (int i = 0; i < n; ++i)
				{
					points[i] = points[i] + (points[i + 1] - points[i]) * _t;
				}
			}
			return points[0];
		}
	}
}
