// Stand-in for UnityEngine.ParticleSystem and the legacy ParticleEmitter: hold their settings and play state (a system plays for its duration, or for ever when looping); no particles are simulated.
namespace UnityEngine
{
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public sealed partial class ParticleSystem : Component
	{
		float m_StartTime = -1f;
		bool m_Paused;

		public float startDelay { get; set; }
		public float duration { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float emissionRate { get; set; } = 10f;
		public bool playOnAwake { get; set; } = true;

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

		public void Clear()
		{
		}
	}

	public sealed partial class ParticleSystemRenderer : Renderer
	{
	}

	public partial class ParticleEmitter : Component
	{
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;
	}
}
