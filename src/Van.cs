using UnityEngine;

/// <summary>
/// The van: home of the plain workers ("worker1", "worker2", ...), one per level. The field
/// network becomes reachable from here when the level starts. While the "+1 worker" bonus is on,
/// the van has one worker more.
/// </summary>
public class Van : Creaturestand
{
	private Worker m_BonusWorker;

	protected override void Start()
	{
		m_WorkerName = "worker";
		m_WorkerType = HumanResourceType.Worker;
		base.Start();
		// after every object of the level has taken its field
		Invoke("makeHomeReachable", 0f);
		Singleton<EventManager>.Instance.Bind(GameEvent.BonusAddOneWorker, this, delegate(object param) { OnBonusAddOneWorker(); });
	}

	private void makeHomeReachable()
	{
		ParentField.makeReachable();
	}

	/// <summary>
	/// Sets the level directly, spawning the inhabitants up to it.
	/// </summary>
	public void setExactLevel(int level, bool init)
	{
		for (int i = m_level; i < level; ++i)
		{
			SpawnCreature(init);
		}
		setLevel(level, init);
	}

	/// <summary>
	/// The finish button appeared beside the van; the van does nothing then.
	/// </summary>
	public void OnFinishButtonAppeared()
	{
	}

	/// <summary>
	/// Level start in normal mode; the van generates nothing.
	/// </summary>
	public void triggerResgen()
	{
	}

	/// <summary>
	/// The bonus brings one more worker; when it ends, that worker leaves at once if it is at
	/// home, otherwise the next worker to come home is taken away (Creaturestand's boost-off).
	/// </summary>
	private void OnBonusAddOneWorker()
	{
		if (BonusMenu.AddOneWorker)
		{
			if (m_BonusWorker == null && m_level > 0)
			{
				SpawnCreature(false);
				m_BonusWorker = m_inhabitants[m_inhabitants.Count - 1] as Worker;
				if (m_BonusWorker != null)
				{
					m_BonusWorker.IsBonusWorker = true;
				}
			}
		}
		else if (m_BonusWorker != null)
		{
			if (m_BonusWorker.IsAtHome)
			{
				RemoveCreature(m_BonusWorker);
			}
			else
			{
				m_WaitForBoostOff = true;
			}
			m_BonusWorker = null;
		}
	}
}
