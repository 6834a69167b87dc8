// Stand-in for the Unity engine (UnityEngine): MonoBehaviour with coroutines and Invoke by name,
// and the yield instructions. The work is done by Runtime.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal readonly int m_Id = Runtime.NextId();
		internal bool m_Awoken, m_Started;

		// Runs the body at once up to its first yield; the coroutine belongs to this behaviour.
		public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Runtime.FindMethod(GetType(), methodName, 0);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Runtime.StartCoroutine(this, (IEnumerator)Runtime.Call(this, m), methodName);
		}

		public void StopCoroutine(string methodName) { Runtime.StopCoroutines(this, methodName); }
		public void StopAllCoroutines() { Runtime.StopCoroutines(this, null); }

		public void Invoke(string methodName, float time) { Runtime.Invoke(this, methodName, time); }
		public bool IsInvoking(string methodName) { return Runtime.IsInvoking(this, methodName); }
		public void CancelInvoke() { Runtime.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Runtime.CancelInvoke(this, methodName); }
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_Name;
		internal object m_Wait;
		internal float m_Until;
		internal int m_Frame;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
}
