/*
 * Plays Idle until the LevelFinished event, then plays Run and tweens the object to m_Goal over
 * m_Time seconds. It unbinds from the event manager when destroyed.
 */
using UnityEngine;

public class NicoleBoatB02 : MonoBehaviour
{
	public GameObject m_Goal;

	public float m_Time;

	private Animator m_Animator;

	private void Awake()
	{
		this.m_Animator = base.GetComponent<Animator>();
		this.m_Animator.Play("Idle");
		Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, delegate(object param)
		{
			this.OnLevelFinish();
		});
	}

	private void OnLevelFinish()
	{
		if (this.m_Animator == null)
		{
			this.m_Animator = base.GetComponent<Animator>();
		}
		this.m_Animator.Play("Run");
		iTween.MoveTo(base.gameObject, this.m_Goal.transform.position, this.m_Time);
	}

	public void OnDestroy()
	{
		// Unbinding is skipped when no event manager instance exists.
		if (this == null || Singleton<EventManager>.Instance == null)
		{
			return;
		}
		Singleton<EventManager>.Instance.Unbind(this);
	}
}
