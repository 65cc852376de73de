// Stands in for HOTween's HOTween class: starts and kills tweens; a hidden GameObject's Update advances them every frame.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public static class HOTween
	{
		private static readonly List<Tweener> s_Tweens = new List<Tweener>();
		private static HOTweenUpdater s_Updater;
		private static bool s_UseTimeScale = true;

		/// <summary>Creates the hidden object that advances the tweens; To does this itself when needed.</summary>
		public static void Init(bool _useTimeScale)
		{
			s_UseTimeScale = _useTimeScale;
			EnsureUpdater();
		}

		public static Tweener To(object _target, float _duration, string _propName, object _endValue, bool _isRelative, EaseType _easeType, float _delay)
		{
			TweenParms parms = new TweenParms().Prop(_propName, _endValue, _isRelative).Ease(_easeType);
			parms.m_Delay = _delay;
			return To(_target, _duration, parms);
		}

		public static Tweener To(object _target, float _duration, TweenParms _parms)
		{
			EnsureUpdater();
			Tweener tweener = new Tweener(_target, _duration, _parms);
			s_Tweens.Add(tweener);
			return tweener;
		}

		/// <summary>Kills every tween, without calling back; returns how many were killed.</summary>
		public static int Kill()
		{
			return KillWhere(t => true);
		}

		/// <summary>Kills the given tweener, or every tween of the given target; returns how many were killed.</summary>
		public static int Kill(object _tweenerOrTarget)
		{
			return KillWhere(t => ReferenceEquals(t, _tweenerOrTarget) || ReferenceEquals(t.m_Target, _tweenerOrTarget));
		}

		private static int KillWhere(System.Predicate<Tweener> _match)
		{
			List<Tweener> killed = s_Tweens.FindAll(_match);
			foreach (Tweener t in killed)
			{
				t.Kill();
			}
			return killed.Count;
		}

		internal static void Remove(Tweener _tweener)
		{
			s_Tweens.Remove(_tweener);
		}

		private static void EnsureUpdater()
		{
			if (s_Updater != null)
			{
				return;
			}
			// The scene was reset (or this is the first use): tweens of the old scene are gone.
			s_Tweens.Clear();
			GameObject go = new GameObject("HOTween");
			go.hideFlags = HideFlags.HideInHierarchy;
			Object.DontDestroyOnLoad(go);
			s_Updater = go.AddComponent<HOTweenUpdater>();
		}

		internal static void Advance()
		{
			float deltaTime = s_UseTimeScale ? Time.deltaTime : Time.unscaledDeltaTime;
			// Tweens started by a callback during this pass begin with the next frame.
			foreach (Tweener t in s_Tweens.ToArray())
			{
				t.Advance(deltaTime);
			}
		}

		internal static void OnUpdaterDestroyed(HOTweenUpdater _updater)
		{
			if (ReferenceEquals(s_Updater, _updater))
			{
				s_Updater = null;
				s_Tweens.Clear();
			}
		}
	}

	/// <summary>The hidden behaviour whose Update advances all tweens by the frame's time.</summary>
	internal class HOTweenUpdater : MonoBehaviour
	{
		private void Update()
		{
			HOTween.Advance();
		}

		private void OnDestroy()
		{
			HOTween.OnUpdaterDestroyed(this);
		}
	}
}
