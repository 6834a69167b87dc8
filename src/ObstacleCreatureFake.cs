using UnityEngine;

public class ObstacleCreatureFake : Obstacle
{
	private bool m_FakeDead;

	protected bool m_IsLockedToField;


	public bool FakeDead
	{
		get { return m_FakeDead; }
		set { m_FakeDead = value; }
	}

	protected override void Awake()
	{
		base.Awake();

		m_FakeDead = false;
		m_IsLockedToField = true;
	}

	public void updatePosition()
	{
		transform.position = m_ControllingCreature.transform.position;
		if (m_ChainTick != null) {
			m_ChainTick.transform.position = transform.position;
		}
	}

	public void clearFieldLock()
	{
		// The flag makes repeated calls do nothing, so the object is removed from its field at
		// most once.
		if (m_IsLockedToField) {
			m_IsLockedToField = false;
			ParentField.RemoveObject(this);
		}
	}

	public override bool isDead()
	{
		return m_FakeDead;
	}
}
