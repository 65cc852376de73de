// Stands in for HOTween's Tweener: one running tween that moves its target's fields or properties from their values at start to the end values.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener
	{
		private class PropTween
		{
			public FieldInfo m_Field;
			public PropertyInfo m_Property;
			public TweenParms.PropEntry m_Entry;
			public object m_Start;
			public object m_End;

			public Type ValueType
			{
				get { return m_Field != null ? m_Field.FieldType : m_Property.PropertyType; }
			}

			public object Get(object _target)
			{
				return m_Field != null ? m_Field.GetValue(_target) : m_Property.GetValue(_target, null);
			}

			public void Set(object _target, object _value)
			{
				if (m_Field != null)
					m_Field.SetValue(_target, _value);
				else
					m_Property.SetValue(_target, _value, null);
			}
		}

		private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal readonly object m_Target;
		private readonly float m_Duration;
		private readonly float m_Delay;
		private readonly EaseType m_Ease;
		private readonly List<PropTween> m_Props = new List<PropTween>();
		private TweenDelegate.TweenCallback m_OnComplete;
		private float m_Elapsed;
		private float m_DelayElapsed;
		private bool m_Started;
		private bool m_Finished;

		internal Tweener(object _target, float _duration, TweenParms _parms)
		{
			m_Target = _target;
			m_Duration = _duration;
			m_Delay = _parms.m_Delay;
			m_Ease = _parms.m_Ease;
			m_OnComplete = _parms.m_OnComplete;
			Type type = _target.GetType();
			foreach (TweenParms.PropEntry entry in _parms.m_Props)
			{
				PropTween prop = new PropTween();
				prop.m_Entry = entry;
				prop.m_Property = type.GetProperty(entry.m_Name, MemberFlags);
				if (prop.m_Property == null || !prop.m_Property.CanRead || !prop.m_Property.CanWrite)
				{
					prop.m_Property = null;
					prop.m_Field = type.GetField(entry.m_Name, MemberFlags);
				}
				if (prop.m_Field == null && prop.m_Property == null)
				{
					Debug.LogWarning("HOTween: " + type.Name + " has no field or property \"" + entry.m_Name + "\" to tween");
					continue;
				}
				// Only float, int, Vector2, Vector3 and Quaternion members are tweened in this
				// stub, and any other type is logged and skipped; HOTween also tweens types such
				// as Color, Vector4, Rect and string through its plugins.
				if (!CanTween(prop.ValueType))
				{
					Debug.LogWarning("HOTween: \"" + entry.m_Name + "\" of " + type.Name + " is a " + prop.ValueType.Name + ", which cannot be tweened");
					continue;
				}
				m_Props.Add(prop);
			}
		}

		/// <summary>Time run so far, the delay not counted.</summary>
		public float elapsed
		{
			get { return m_Elapsed; }
		}

		public List<object> GetTweenTargets()
		{
			return new List<object> { m_Target };
		}

		/// <summary>True while this tween runs (or waits out its delay) on _target.</summary>
		public bool IsTweening(object _target)
		{
			return !m_Finished && ReferenceEquals(_target, m_Target);
		}

		/// <summary>
		/// Only OnComplete is kept in this stub and every other callback type is ignored, whereas
		/// HOTween calls those callbacks at their own points, such as start, update and step
		/// complete.
		/// </summary>
		public void ApplyCallback(CallbackType _callbackType, TweenDelegate.TweenCallback _callback)
		{
			if (_callbackType == CallbackType.OnComplete)
			{
				m_OnComplete = _callback;
			}
		}

		/// <summary>Sets the end values at once and calls back as if the time had run out.</summary>
		public void Complete()
		{
			if (m_Finished)
			{
				return;
			}
			if (!m_Started)
			{
				Startup();
			}
			m_Elapsed = m_Duration;
			Apply(1f);
			Finish();
		}

		/// <summary>Stops the tween where it is, without calling back.</summary>
		public void Kill()
		{
			m_Finished = true;
			HOTween.Remove(this);
		}

		internal void Advance(float _deltaTime)
		{
			if (m_Finished)
			{
				return;
			}
			UnityEngine.Object unityTarget = m_Target as UnityEngine.Object;
			if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
			{
				// The target was destroyed: the tween ends without calling back.
				Kill();
				return;
			}
			if (m_DelayElapsed < m_Delay)
			{
				m_DelayElapsed += _deltaTime;
				if (m_DelayElapsed < m_Delay)
				{
					return;
				}
				_deltaTime = m_DelayElapsed - m_Delay;
			}
			if (!m_Started)
			{
				Startup();
			}
			m_Elapsed += _deltaTime;
			if (m_Elapsed >= m_Duration)
			{
				m_Elapsed = m_Duration;
				Apply(1f);
				Finish();
			}
			else
			{
				Apply(m_Elapsed / m_Duration);
			}
		}

		private void Startup()
		{
			m_Started = true;
			foreach (PropTween prop in m_Props)
			{
				prop.m_Start = prop.Get(m_Target);
				object end = ConvertTo(prop.m_Entry.m_EndValue, prop.ValueType);
				prop.m_End = prop.m_Entry.m_IsRelative ? Add(prop.m_Start, end) : end;
			}
		}

		private void Apply(float _fraction)
		{
			foreach (PropTween prop in m_Props)
			{
				float t = Ease.Evaluate(prop.m_Entry.m_Ease ?? m_Ease, _fraction);
				prop.Set(m_Target, _fraction >= 1f ? prop.m_End : Lerp(prop.m_Start, prop.m_End, t));
			}
		}

		private void Finish()
		{
			m_Finished = true;
			HOTween.Remove(this);
			if (m_OnComplete != null)
			{
				m_OnComplete();
			}
		}

		private static bool CanTween(Type _type)
		{
			return _type == typeof(float) || _type == typeof(int)
				|| _type == typeof(Vector2) || _type == typeof(Vector3) || _type == typeof(Quaternion);
		}

		private static object ConvertTo(object _value, Type _type)
		{
			if (_value != null && _value.GetType() != _type && _value is IConvertible && _type.IsPrimitive)
			{
				return Convert.ChangeType(_value, _type, System.Globalization.CultureInfo.InvariantCulture);
			}
			return _value;
		}

		private static object Add(object _a, object _b)
		{
			if (_a is float) return (float)_a + (float)_b;
			if (_a is int) return (int)_a + (int)_b;
			if (_a is Vector2) return (Vector2)_a + (Vector2)_b;
			if (_a is Vector3) return (Vector3)_a + (Vector3)_b;
			return (Quaternion)_a * (Quaternion)_b;
		}

		private static object Lerp(object _a, object _b, float _t)
		{
			if (_a is float) return (float)_a + ((float)_b - (float)_a) * _t;
			if (_a is int) return (int)Math.Round((int)_a + ((int)_b - (int)_a) * (double)_t);
			if (_a is Vector2) return Vector2.LerpUnclamped((Vector2)_a, (Vector2)_b, _t);
			if (_a is Vector3) return Vector3.LerpUnclamped((Vector3)_a, (Vector3)_b, _t);
			return Quaternion.SlerpUnclamped((Quaternion)_a, (Quaternion)_b, _t);
		}
	}
}
