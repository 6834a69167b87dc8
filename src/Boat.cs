using UnityEngine;

/// <summary>
/// A boat on a water field. A creature stepping from land onto the boat's field rides it (the boat
/// is assigned to it), the boat follows it over the water and stays on the last water field when
/// the creature goes back on land. With piers, each pier level spawns one boat; without piers the
/// boats placed in the level are there from the start. A boat is never worked on itself.
/// </summary>
public class Boat : ObjectBase
{
	private bool m_Spawned;
	private CreatureBase m_User;
	private int m_Direction;

	protected override void Start()
	{
		base.Start();
		if (!m_Spawned)
		{
			if (GameWorld.Instance != null && GameWorld.Instance.PiersPresent)
			{
				// waits for its pier
				Utils.SetVisible(gameObject, false);
			}
			else
			{
				spawnBoat(true);
			}
		}
	}

	public override bool isDead()
	{
		return false;
	}

	public bool isSpawned()
	{
		return m_Spawned;
	}

	/// <summary>
	/// Shows the boat on its water field, where creatures can now board it.
	/// </summary>
	public void spawnBoat(bool dontMakeReachable)
	{
		m_Spawned = true;
		Utils.SetVisible(gameObject, true);
		ParentField.setHasBoat(this);
		if (!dontMakeReachable)
		{
			ParentField.makeReachable();
		}
	}

	public bool isUserAssigned()
	{
		return m_User != null;
	}

	public bool isThisUserAssigned(CreatureBase creature)
	{
		return m_User != null && m_User == creature;
	}

	public void assignUser(CreatureBase creature)
	{
		m_User = creature;
	}

	public void releaseUser()
	{
		m_User = null;
	}

	/// <summary>
	/// Moves the boat (with its rider) to another water field.
	/// </summary>
	public void moveTo(Field field)
	{
		Field old = ParentField;
		if (old == field)
		{
			return;
		}
		old.RemoveObject(this);
		old.setHasBoat(null);
		ParentField = field;
		field.AssignObject(this);
		field.setHasBoat(this);
	}

	/// <summary>
	/// Turns the boat to one of the 16 directions (0 = north, clockwise).
	/// </summary>
	public void setDirection(int direction)
	{
		m_Direction = ((direction % 16) + 16) % 16;
		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			animator.SetFloat("dir", m_Direction);
		}
	}

	/// <summary>
	/// A quarter turn, so that the rider faces its job over the side of the boat.
	/// </summary>
	public void rotateForJobBy90Deg()
	{
		setDirection(m_Direction + 4);
	}
}
