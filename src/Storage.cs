/*
 * A drop-off obstacle: creatures that carry something deliver it with the storage's boost, and the
 * rest get the base handling. It cannot be damaged, counts as dead at frame 0 while not attacked,
 * and shows its build icon only while dead.
 */
using UnityEngine;

public class Storage : LevelingObstacle
{
	public GameObject m_BuildIcon;

	protected override void Start()
	{
		base.Start();
		Utils.SetVisible(m_BuildIcon, isDead());
	}

	public override void OnCreatureArrived(CreatureBase creature)
	{
		if (creature.isCarrying())
		{
			creature.OnStorageArrival(m_Boosted, m_BoostValue);
		}
		else
		{
			base.OnCreatureArrived(creature);
		}
	}

	protected override void OnActionFinish()
	{
		base.OnActionFinish();
		Utils.SetVisible(m_BuildIcon, false);
	}

	public override bool IsDamageable()
	{
		return false;
	}

	public override bool isDead()
	{
		return m_FrameAssist.Frame == 0 &&
		       !IsAttacked;
	}
}
