// Stand-in for the Unity engine (UnityEngine): Animator as a state holder. It plays no clips;
// the current state's normalized time advances with scaled time * speed (one second per loop).
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1;
		public float frameRate { get; set; } = 60;
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime;
	}

	public struct AnimationInfo
	{
		public AnimationClip clip;
	}

	public class Animator : Behaviour
	{
		[SerializeField] RuntimeAnimatorController m_Controller;
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		string m_State;
		float m_Speed = 1, m_Normalized, m_Since;

		public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

		public float speed
		{
			get { return m_Speed; }
			set { Rebase(); m_Speed = value; }
		}

		void Rebase()
		{
			m_Normalized += (Time.time - m_Since) * m_Speed;
			m_Since = Time.time;
		}

		public void Play(string stateName) { Play(stateName, -1, 0); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (stateName != null)
				m_State = stateName;
			m_Normalized = normalizedTime;
			m_Since = Time.time;
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Rebase();
			// Before any Play, the normalized time here reads 0, whereas Unity runs the
			// controller's default state from the start.
			return new AnimatorStateInfo { normalizedTime = m_State == null ? 0 : m_Normalized };
		}

		// No clips are modelled.
		public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex) { return new AnimationInfo[0]; }
	}
}
