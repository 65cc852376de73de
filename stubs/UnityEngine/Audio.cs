// Stand-in for UnityEngine.AudioSource and AudioListener: hold their settings; a played clip counts as playing for its length (time advances with the frames), nothing is heard.
namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}

	public sealed partial class AudioSource : Behaviour
	{
		float m_StartTime = -1f;
		float m_PausedAt = -1f;
		float m_Volume = 1f;
		float m_Pitch = 1f;

		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerVolume { get; set; }
		public bool ignoreListenerPause { get; set; }
		public bool bypassEffects { get; set; }
		public int priority { get; set; } = 128;
		public float panStereo { get; set; }
		public float spatialBlend { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_Pitch; }
			set { m_Pitch = value; }
		}

		float Length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public bool isPlaying
		{
			get
			{
				if (m_StartTime < 0f || m_PausedAt >= 0f || !isActiveAndEnabled)
					return false;
				if (loop)
					return true;
				if (Time.time - m_StartTime >= Length / Mathf.Max(0.01f, Mathf.Abs(m_Pitch)))
				{
					m_StartTime = -1f;
					return false;
				}
				return true;
			}
		}

		public float time
		{
			get
			{
				if (m_StartTime < 0f)
					return 0f;
				float t = (m_PausedAt >= 0f ? m_PausedAt : Time.time) - m_StartTime;
				return Length > 0f && loop ? t % Length : Mathf.Min(t, Length);
			}
			set
			{
				if (m_StartTime >= 0f)
					m_StartTime = Time.time - value;
			}
		}

		public void Play()
		{
			m_StartTime = Time.time;
			m_PausedAt = -1f;
		}

		public void Play(ulong delay)
		{
			Play();
		}

		public void PlayDelayed(float delay)
		{
			m_StartTime = Time.time + delay;
			m_PausedAt = -1f;
		}

		public void PlayOneShot(AudioClip clip)
		{
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}

		public void Stop()
		{
			m_StartTime = -1f;
			m_PausedAt = -1f;
		}

		public void Pause()
		{
			if (m_StartTime >= 0f && m_PausedAt < 0f)
				m_PausedAt = Time.time;
		}

		public void UnPause()
		{
			if (m_PausedAt >= 0f)
			{
				m_StartTime += Time.time - m_PausedAt;
				m_PausedAt = -1f;
			}
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
		}

		void OnEnable()
		{
			if (playOnAwake && clip != null && m_StartTime < 0f)
				Play();
		}

		void OnDisable()
		{
			Stop();
		}
	}

	public sealed partial class AudioListener : Behaviour
	{
		static float s_Volume = 1f;

		public static float volume
		{
			get { return s_Volume; }
			set { s_Volume = Mathf.Clamp01(value); }
		}

		public static bool pause { get; set; }
	}
}
