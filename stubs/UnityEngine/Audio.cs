// Stand-in for UnityEngine.AudioSource and AudioListener: hold their settings; a played clip counts as playing for its length (time advances with the frames), nothing is heard.
namespace UnityEngine
{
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

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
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

		public void Play()
		{
			m_StartTime = Time.time;
			m_PausedAt = -1f;
		}

		public void Stop()
		{
			m_StartTime = -1f;
			m_PausedAt = -1f;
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
	}
}
