// Stand-in for the Unity engine (UnityEngine): AudioSource and AudioClip as state holders.
// Nothing is heard; a non-looping clip stops playing once its length has passed (real time).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1;
		[SerializeField] bool m_Loop, m_Mute;
		bool m_Playing;
		float m_Played, m_Since;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }

		float Position { get { return m_Played + (m_Playing ? Time.realtimeSinceStartup - m_Since : 0); } }

		public bool isPlaying { get { return m_Playing && m_Clip != null && (m_Loop || Position < m_Clip.length); } }

		public void Play()
		{
			m_Played = 0;
			m_Since = Time.realtimeSinceStartup;
			m_Playing = true;
		}

		public void Pause()
		{
			m_Played = Position;
			m_Playing = false;
		}

		public void Stop()
		{
			m_Played = 0;
			m_Playing = false;
		}
	}
}
