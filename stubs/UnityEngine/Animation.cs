// Stand-in for UnityEngine.Animation, Animator, AnimationClip and AnimationState: hold clips, states and parameters; playing marks a clip as playing for its length (time advances with the frames), no pose is computed.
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

	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1
	}

	public sealed partial class AnimationClip : Object
	{
		List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public AnimationClip()
		{
		}

		public float length { get; set; } = 1f;
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; }
		public bool empty { get { return false; } }

		public AnimationEvent[] events
		{
			get { return m_Events.ToArray(); }
			set { m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); }
		}

		public void AddEvent(AnimationEvent evt)
		{
			m_Events.Add(evt);
		}

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (curve != null && curve.length > 0)
				length = Mathf.Max(length, curve[curve.length - 1].time);
		}

		public void ClearCurves()
		{
		}
	}

	public sealed partial class AnimationEvent
	{
		public string functionName { get; set; } = "";
		public string stringParameter { get; set; } = "";
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
		public float time { get; set; }
		public SendMessageOptions messageOptions { get; set; }
		public AnimationState animationState { get; internal set; }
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
		public AnimationBlendMode blendMode { get; set; }

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public float normalizedSpeed
		{
			get { return length > 0f ? speed / length : 0f; }
			set { speed = value * length; }
		}

		public void AddMixingTransform(Transform mix)
		{
		}

		public void AddMixingTransform(Transform mix, bool recursive)
		{
		}

		public void RemoveMixingTransform(Transform mix)
		{
		}
	}

	public sealed partial class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }
		public AnimationCullingType cullingType { get; set; }
		public Bounds localBounds { get; set; }

		public AnimationState this[string name]
		{
			get { return GetState(name); }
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

		public int GetClipCount()
		{
			return m_States.Count;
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

		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame)
		{
			AddClip(clip, newName, firstFrame, lastFrame, false);
		}

		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame)
		{
			RemoveClip(newName);
			m_States.Add(new AnimationState { name = newName, clip = clip, m_Owner = this, wrapMode = clip != null ? clip.wrapMode : WrapMode.Default });
		}

		public void RemoveClip(AnimationClip clip)
		{
			m_States.RemoveAll(s => s.clip == clip);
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

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Play(animation, mode);
		}

		public AnimationState PlayQueued(string animation)
		{
			Play(animation);
			return GetState(animation);
		}

		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			Play(animation);
			return GetState(animation);
		}

		public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
		{
			Play(animation, mode);
			return GetState(animation);
		}

		public AnimationState CrossFadeQueued(string animation)
		{
			return PlayQueued(animation);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			return PlayQueued(animation, queue);
		}

		public void Blend(string animation)
		{
		}

		public void Blend(string animation, float targetWeight)
		{
		}

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = GetState(name);
			if (s != null)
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

		public void Rewind(string name)
		{
			AnimationState s = GetState(name);
			if (s != null)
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

	[Serializable]
	public partial struct Keyframe
	{
		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}

		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	[Serializable]
	public partial class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			if (keys != null)
				m_Keys.AddRange(keys);
			m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
		}

		public AnimationCurve()
		{
		}

		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
				m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public Keyframe this[int index]
		{
			get { return m_Keys[index]; }
		}

		public int length
		{
			get { return m_Keys.Count; }
		}

		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }

		public int AddKey(float time, float value)
		{
			return AddKey(new Keyframe(time, value));
		}

		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Keys.Count && m_Keys[i].time < key.time)
				i++;
			if (i < m_Keys.Count && m_Keys[i].time == key.time)
				return -1;
			m_Keys.Insert(i, key);
			return i;
		}

		public void RemoveKey(int index)
		{
			m_Keys.RemoveAt(index);
		}

		// Hermite interpolation between the keys around time (clamped outside).
		public float Evaluate(float time)
		{
			if (m_Keys.Count == 0)
				return 0f;
			if (time <= m_Keys[0].time)
				return m_Keys[0].value;
			Keyframe last = m_Keys[m_Keys.Count - 1];
			if (time >= last.time)
				return last.value;
			for (int i = 0; i < m_Keys.Count - 1; i++)
			{
				Keyframe a = m_Keys[i];
				Keyframe b = m_Keys[i + 1];
				if (time > b.time)
					continue;
				float dt = b.time - a.time;
				if (dt <= 0f)
					return b.value;
				float t = (time - a.time) / dt;
				float t2 = t * t, t3 = t2 * t;
				float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
				return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
			}
			return last.value;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
		}
	}

	public partial struct AnimatorStateInfo
	{
		internal int m_Name;
		internal int m_Path;
		internal float m_NormalizedTime;
		internal float m_Length;
		internal int m_Tag;
		internal bool m_Loop;

		public int fullPathHash { get { return m_Path; } }
		public int nameHash { get { return m_Path; } }
		public int shortNameHash { get { return m_Name; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public float speed { get { return 1f; } }
		public float speedMultiplier { get { return 1f; } }
		public int tagHash { get { return m_Tag; } }
		public bool loop { get { return m_Loop; } }

		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == m_Name || hash == m_Path;
		}

		public bool IsTag(string tag)
		{
			return Animator.StringToHash(tag) == m_Tag;
		}
	}

	public partial struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
		public float weight { get; internal set; }
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2
	}

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2
	}

	public partial class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	// No state machine is read (controllers are art): the Animator keeps its parameters, and Play/CrossFade set the current state by name; a state lasts one second.
	public partial class Animator : Behaviour
	{
		Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		Dictionary<int, int> m_Ints = new Dictionary<int, int>();
		Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		HashSet<int> m_Triggers = new HashSet<int>();
		int m_State;
		float m_StateStart;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public bool isInitialized { get { return true; } }
		public bool hasBoundPlayables { get { return false; } }
		public int layerCount { get { return 1; } }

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

		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { m_Floats[id] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { int v; return m_Ints.TryGetValue(id, out v) ? v : 0; }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { m_Ints[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { bool v; return m_Bools.TryGetValue(id, out v) && v; }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { m_Bools[id] = value; }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { m_Triggers.Add(id); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { m_Triggers.Remove(id); }

		public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			m_State = stateNameHash;
			m_StateStart = Time.time - (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
		}

		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }
		public void CrossFade(int stateNameHash, float transitionDuration) { Play(stateNameHash); }
		public void CrossFadeInFixedTime(string stateName, float transitionDuration) { Play(stateName); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_Name = m_State, m_Path = m_State, m_NormalizedTime = (Time.time - m_StateStart) * speed, m_Length = 1f };
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			return new AnimatorClipInfo[0];
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public bool HasState(int layerIndex, int stateID)
		{
			return true;
		}

		public void Rebind()
		{
		}

		public void StartPlayback()
		{
		}

		public void StopPlayback()
		{
		}

		public void Update(float deltaTime)
		{
		}

		public string GetLayerName(int layerIndex)
		{
			return "Base Layer";
		}

		public int GetLayerIndex(string layerName)
		{
			return layerName == "Base Layer" ? 0 : -1;
		}

		public float GetLayerWeight(int layerIndex)
		{
			return 1f;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
		}

		internal override void AfterClone(Component original)
		{
			m_Floats = new Dictionary<int, float>(m_Floats);
			m_Ints = new Dictionary<int, int>(m_Ints);
			m_Bools = new Dictionary<int, bool>(m_Bools);
			m_Triggers = new HashSet<int>(m_Triggers);
		}
	}
}
