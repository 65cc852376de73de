// Stand-in for UnityEngine.ParticleSystem and the legacy ParticleEmitter: hold their settings and play state (a system plays for its duration, or for ever when looping); no particles are simulated.
namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1,
		Custom = 2
	}

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public sealed partial class ParticleSystem : Component
	{
		float m_StartTime = -1f;
		bool m_Paused;

		public float startDelay { get; set; }
		public float duration { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startRotation { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float gravityModifier { get; set; }
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float playbackSpeed { get; set; } = 1f;
		public int maxParticles { get; set; } = 1000;
		public uint randomSeed { get; set; }
		public ParticleSystemSimulationSpace simulationSpace { get; set; }
		public int particleCount { get { return 0; } }

		public float time
		{
			get { return m_StartTime < 0f ? 0f : Time.time - m_StartTime; }
			set { m_StartTime = Time.time - value; }
		}

		public bool isPlaying
		{
			get
			{
				if (m_StartTime < 0f || m_Paused || !gameObject.activeInHierarchy)
					return false;
				if (!loop && Time.time - m_StartTime >= startDelay + duration + startLifetime)
					m_StartTime = -1f;
				return m_StartTime >= 0f;
			}
		}

		public bool isStopped
		{
			get { return !isPlaying && !m_Paused; }
		}

		public bool isPaused
		{
			get { return m_Paused; }
		}

		public bool isEmitting
		{
			get { return isPlaying; }
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			if (!m_Paused || m_StartTime < 0f)
				m_StartTime = Time.time;
			m_Paused = false;
			if (withChildren)
				foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
					if (ps != this)
						ps.Play(false);
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			m_StartTime = -1f;
			m_Paused = false;
			if (withChildren)
				foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
					if (ps != this)
						ps.Stop(false);
		}

		public void Pause()
		{
			Pause(true);
		}

		public void Pause(bool withChildren)
		{
			if (m_StartTime >= 0f)
				m_Paused = true;
			if (withChildren)
				foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
					if (ps != this)
						ps.Pause(false);
		}

		public void Clear()
		{
		}

		public void Clear(bool withChildren)
		{
		}

		public void Emit(int count)
		{
		}

		public void Simulate(float t)
		{
		}

		public void Simulate(float t, bool withChildren)
		{
		}

		public bool IsAlive()
		{
			return isPlaying;
		}

		public bool IsAlive(bool withChildren)
		{
			return isPlaying;
		}
	}

	public sealed partial class ParticleSystemRenderer : Renderer
	{
	}

	public partial class ParticleEmitter : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool emit { get; set; } = true;
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;
		public float minEnergy { get; set; } = 3f;
		public float maxEnergy { get; set; } = 3f;
		public float minSize { get; set; } = 0.1f;
		public float maxSize { get; set; } = 0.1f;
		public int particleCount { get { return 0; } }

		public void ClearParticles()
		{
		}

		public void Emit()
		{
		}

		public void Emit(int count)
		{
		}
	}
}
