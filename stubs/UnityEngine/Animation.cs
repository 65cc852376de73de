// Stand-in for UnityEngine.Animation, AnimationClip, AnimationState and Animator: playing marks a clip as playing for its length (time advances with the frames); an Animator has finished whatever it was asked; no pose is computed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}

	public sealed partial class AnimationClip : Object
	{
		public AnimationClip()
		{
		}

		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	public sealed partial class AnimationEvent
	{
	}

	public sealed partial class AnimationState
	{
		internal Animation m_Owner;

		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public WrapMode wrapMode { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public int layer { get; set; }

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public sealed partial class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();

		AnimationClip m_Clip;

		// The animation of a placeholder has a blank default clip, held under its object's name.
		public AnimationClip clip
		{
			get
			{
				if (m_Clip == null && gameObject != null && gameObject.m_Placeholder)
					m_Clip = StateFor(gameObject.name).clip;
				return m_Clip;
			}
			set { m_Clip = value; }
		}
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		// The animation of a placeholder (a prefab or scene object that is not written) holds every clip asked for, blank.
		public AnimationState this[string name]
		{
			get { return gameObject != null && gameObject.m_Placeholder ? StateFor(name) : GetState(name); }
		}

		internal AnimationState GetState(string name)
		{
			foreach (AnimationState s in m_States)
				if (s.name == name)
					return s;
			return null;
		}

		public bool isPlaying
		{
			get
			{
				Tick();
				foreach (AnimationState s in m_States)
					if (s.enabled)
						return true;
				return false;
			}
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = GetState(name);
			return s != null ? s.clip : null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AddClip(clip, newName, 0, int.MaxValue, false);
		}

		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame)
		{
			RemoveClip(newName);
			m_States.Add(new AnimationState { name = newName, clip = clip, m_Owner = this, wrapMode = clip != null ? clip.wrapMode : WrapMode.Default });
		}

		public void RemoveClip(string clipName)
		{
			m_States.RemoveAll(s => s.name == clipName);
		}

		// An animation asked for by a name it does not hold: a blank clip of one second under that name (art is not part of the stand-in).
		AnimationState StateFor(string name)
		{
			AnimationState s = GetState(name);
			if (s == null)
			{
				AnimationClip c = new AnimationClip();
				c.name = name;
				AddClip(c, name);
				s = GetState(name);
			}
			return s;
		}

		float m_LastTick = -1f;

		// Advances the playing states by the time passed since the last look; a non-looping state stops at its end.
		void Tick()
		{
			float now = Time.time;
			if (m_LastTick < 0f)
				m_LastTick = now;
			float dt = now - m_LastTick;
			m_LastTick = now;
			if (dt <= 0f)
				return;
			foreach (AnimationState s in m_States)
			{
				if (!s.enabled)
					continue;
				s.time += dt * s.speed;
				WrapMode wm = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if ((wm == WrapMode.Once || wm == WrapMode.Default) && s.time >= s.length)
				{
					s.enabled = false;
					s.time = 0f;
				}
			}
		}

		public bool Play()
		{
			return Play(PlayMode.StopSameLayer);
		}

		public bool Play(PlayMode mode)
		{
			if (clip != null)
				return Play(clip.name, mode);
			if (m_States.Count > 0)
				return Play(m_States[0].name, mode);
			return false;
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		public bool Play(string animation, PlayMode mode)
		{
			Tick();
			AnimationState target = StateFor(animation);
			foreach (AnimationState s in m_States)
				if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer))
					s.enabled = false;
			target.enabled = true;
			target.weight = 1f;
			if (target.speed >= 0f)
				target.time = target.time >= target.length ? 0f : target.time;
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
		{
			Play(animation, mode);
			return GetState(animation);
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_States)
				s.time = 0f;
		}

		public void Sample()
		{
		}

		public bool IsPlaying(string name)
		{
			Tick();
			AnimationState s = GetState(name);
			return s != null && s.enabled;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(m_States).GetEnumerator();
		}

		internal override void AfterClone(Component original)
		{
			List<AnimationState> states = new List<AnimationState>();
			foreach (AnimationState s in m_States)
				states.Add(new AnimationState { name = s.name, clip = s.clip, m_Owner = this, wrapMode = s.wrapMode, speed = s.speed, layer = s.layer });
			m_States = states;
			m_LastTick = -1f;
		}

		void OnEnable()
		{
			if (playAutomatically && clip != null)
			{
				if (GetState(clip.name) == null)
					AddClip(clip, clip.name);
				Play(clip.name);
			}
		}
	}

	public partial struct AnimatorStateInfo
	{
		internal bool m_AnyName;

		public bool IsName(string name)
		{
			return m_AnyName;
		}
	}

	// No state machine is read (controllers are art): the Animator keeps its parameters, and Play/CrossFade set the current state by name; a state lasts one second.
	// No state machine is read (controllers are art): triggers are kept, and the animator counts as having finished
	// whatever it was asked to play, so its current state answers to any name (no transition is ever running).
	public partial class Animator : Behaviour
	{
		HashSet<int> m_Triggers = new HashSet<int>();

		public static int StringToHash(string name)
		{
			if (name == null)
				return 0;
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name)
					h = (h ^ c) * 16777619;
				return h;
			}
		}

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { m_Triggers.Add(id); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { m_Triggers.Remove(id); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_AnyName = true };
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public void StopPlayback()
		{
		}

		internal override void AfterClone(Component original)
		{
			m_Triggers = new HashSet<int>(m_Triggers);
		}
	}
}
