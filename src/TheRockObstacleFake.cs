/*
 * Drives a hidden work site belonging to a parent TheRock. When creatures arrive it blocks its
 * field and revives the rock, and once all have arrived it starts the rock's fade with the current
 * action time. When the work finishes it asks the rock to switch destroy type by this object's
 * name and records that it was built. Toggling fast work mid-action reschedules both the finish
 * and the fade.
 */
using System;
using System.Linq;
using UnityEngine;

public class TheRockObstacleFake : Obstacle
{
	private TheRock m_Rock;
	private bool m_WasBuild;

	public bool WasBuild
	{
		get
		{
			return m_WasBuild;
		}
	}

	protected override void Start()
	{
		base.Start();
		Utils.SetVisible(base.gameObject, false);
		m_WasBuild = false;
		// The parent must carry a TheRock component, since every later handler calls into it.
		m_Rock = base.transform.parent.GetComponent<TheRock>();
	}

	protected override void OnActionFinish()
	{
		base.OnActionFinish();
		m_BlockParentField = true;
		m_Rock.onSwitchDestroyType(name);
		ParentField.IsReachable = false;
		m_WasBuild = true;
	}

	public override void OnCreatureArrived(CreatureBase creature)
	{
		m_Rock.Dead = false;
		m_BlockParentField = true;
		ParentField.IsReachable = false;
		base.OnCreatureArrived(creature);

		if (haveAllCreaturesArrived())
		{
			m_Rock.ActivateFade(name, m_CurrentActionTime);
		}
	}

	protected override void OnBonusFastWork()
	{
		if (IsInvoking("OnActionFinish"))
		{
			CancelInvoke("OnActionFinish");

			for (int i = 0; i < m_CreaturesArrived; ++i)
			{
				if (BonusMenu.FastWork)
				{
					m_CreaturesArrivedTable[i].setAnimation(getObjectWorkAnimation(), null, BonusMenu.Instance.GetModifier("fastWork"), 0.0f);
				}
				else
				{
					m_CreaturesArrivedTable[i].setAnimation(getObjectWorkAnimation(), null, 1.0f, 0.0f);
				}
			}

			float currentTime = Time.timeSinceLevelLoad;
			// Keeps only the remaining time, e.g. 6 s planned with 2 s elapsed leaves 4 s.
			m_CurrentActionTime -= currentTime - m_ActionStartTime;

			if (BonusMenu.FastWork)
			{
				m_CurrentActionTime *= BonusMenu.Instance.GetModifier("fastWork");
			}
			else
			{
				m_CurrentActionTime /= BonusMenu.Instance.GetModifier("fastWork");
			}

			// Clamps between zero and the full work time, which getWorkTime gives in milliseconds.
			m_CurrentActionTime = System.Math.Min(System.Math.Max(0.0f, m_CurrentActionTime), getWorkTime() / 1000.0f);
			// The rescaled time runs from now, so another toggle subtracts only the time since.
			m_ActionStartTime = currentTime;

			if (m_ProgressBar != null)
			{
				m_ProgressBar.SetTime(m_CurrentActionTime);
			}

			m_Rock.ActivateFade(name, m_CurrentActionTime);

			Invoke("OnActionFinish", m_CurrentActionTime);
		}
	}
}
