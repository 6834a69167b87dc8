using UnityEngine;

/// <summary>
/// Worker that carries water. Each watering job spends one unit; units are filled up at a built
/// pump, where the waterguy stands on one of the pump's spots for the spawn time. A waterguy out of
/// water goes to a free pump whenever it is free.
/// </summary>
public class Waterguy : Worker
{
	private int m_Water;
	private bool m_Refilling;
	private WaterSpawner m_Spawner;

	protected override void Awake()
	{
		base.Awake();
		m_HumanResourceType = HumanResourceType.Waterguy;
		// a pump built later fills the waterguys that wait without water
		Singleton<EventManager>.Instance.Bind(GameEvent.ObjectActionFinish, this, delegate(object param)
		{
			if (param is Pump && !Busy && !Dazed && m_Water < 1)
			{
				gotoPump();
			}
		});
	}

	protected override void Start()
	{
		base.Start();
		if (!Busy && m_Water < 1)
		{
			gotoPump();
		}
	}

	/// <summary>
	/// Water units carried.
	/// </summary>
	public int GetWater()
	{
		return m_Water;
	}

	/// <summary>
	/// Cannot leave right now: it is filling up at a pump.
	/// </summary>
	public bool IsStuckHome()
	{
		return m_Refilling;
	}

	/// <summary>
	/// The object counts one unit of water for every waterguy that arrives while water is missing;
	/// the unit is spent here.
	/// </summary>
	public override void TargetReached(ObjectBase target)
	{
		if (m_Water > 0 && target.getRemainingWaterCost() > 0)
		{
			m_Water--;
		}
		base.TargetReached(target);
	}

	/// <summary>
	/// At a built pump (Pump.OnCreatureArrived): stands on a free spot of the pump for the spawn
	/// time, then takes the water.
	/// </summary>
	public void restartSpawn(WaterSpawner spawner)
	{
		m_Spawner = spawner;
		m_Refilling = true;
		Busy = true;
		transform.position = spawner.reserveSpawnPosition(this);
		setIdle();
		Invoke("onWaterSpawnEnd", spawner.getSpawnTime());
	}

	private void onWaterSpawnEnd()
	{
		m_Water += m_Spawner.WaterSpawnAmount;
		m_Spawner.clearSpawnReservation(this);
		m_Spawner.OnWaterSpawnEnd();
		m_Spawner = null;
		m_Refilling = false;
		m_TargetObj = null;
		onJobDone();
	}

	protected override void onJobDone()
	{
		if (m_Water < 1 && gotoPump())
		{
			return;
		}
		base.onJobDone();
	}

	/// <summary>
	/// Walks to the nearest built pump that nobody else is using; false when there is none.
	/// </summary>
	private bool gotoPump()
	{
		if (m_Refilling || ParentField == null)
		{
			return false;
		}
		PathfindingManager paths = Singleton<PathfindingManager>.Instance;
		Pump nearest = null;
		float nearestLength = float.MaxValue;
		foreach (Pump pump in FindObjectsOfType<Pump>())
		{
			if (pump.isDead() || pump.Reserved)
			{
				continue;
			}
			PathfindingManager.Path path = paths.FindPath(ParentField, pump.ParentField, this, false, pump);
			if (path.Count > 0 && PathfindingManager.GetLength(path) < nearestLength)
			{
				nearest = pump;
				nearestLength = PathfindingManager.GetLength(path);
			}
		}
		if (nearest == null || !Goto(nearest))
		{
			return false;
		}
		nearest.Reserved = true;
		return true;
	}
}
