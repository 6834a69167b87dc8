// Stand-in for the Unity engine (UnityEngine): ParticleSystem as a state holder. No particles
// are simulated; a non-looping system stops playing by itself after its duration (scaled time).
namespace UnityEngine
{
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		[SerializeField] bool m_Loop = true, m_EnableEmission = true;
		[SerializeField] float m_StartRotation, m_StartSize = 1;
		bool m_Playing;
		float m_PlayTime;

		public struct Particle
		{
			public Vector3 velocity;
			public Color32 color;
			public float startLifetime, lifetime;
		}

		public float duration { get { return 5; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool enableEmission { get { return m_EnableEmission; } set { m_EnableEmission = value; } }
		public float startRotation { get { return m_StartRotation; } set { m_StartRotation = value; } }
		public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
		public int particleCount { get { return 0; } }
		public bool isPlaying { get { return m_Playing && (m_Loop || Time.time - m_PlayTime < duration); } }

		public void Play()
		{
			if (!isPlaying)
				m_PlayTime = Time.time;
			m_Playing = true;
		}

		public void Stop() { m_Playing = false; }
		public void Pause() { m_Playing = false; }
		public void Clear() { }
		public int GetParticles(Particle[] particles) { return 0; }
		public void SetParticles(Particle[] particles, int size) { }
	}

	// A particle system's renderer: a small fixed size.
	public class ParticleSystemRenderer : Renderer
	{
		internal override Bounds LocalBounds() { return new Bounds(Vector3.zero, new Vector3(16, 16)); }
	}
}
