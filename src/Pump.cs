/*
 * A pump obstacle that a creature builds while it counts as dead. Once it is built, an arriving
 * creature is cast to Waterguy and restarts water spawning from this pump's WaterSpawner. The
 * build icon shows only while the pump is unbuilt, and Reserved is cleared whenever the spawner
 * reports that spawning has ended.
 */
using UnityEngine;

public class Pump : Obstacle
{
	public GameObject m_BuildIcon;
	private bool m_bIsReserved;
	private WaterSpawner m_WaterSpawner;
	
	public bool Reserved
	{
		set { m_bIsReserved = value; }
		get { return m_bIsReserved; }
	}
	
	protected override void Start()   
	{
		base.Start();

		// The icon reflects the state after base.Start, so a pump that starts out built hides it
		// at once.
		Utils.SetVisible(m_BuildIcon, isDead());
	
		m_WaterSpawner = GetComponent<WaterSpawner>();
		m_WaterSpawner.RegisterOnWaterSpawnEndDelegate(OnWaterSpawnEnd);
		
		Reserved = false;
	}

	public override void OnCreatureArrived (CreatureBase creature)
	{
		if( !isDead() ) {
			Waterguy waterguy = creature as Waterguy;
			waterguy.restartSpawn(m_WaterSpawner);
		}	else	{
			base.OnCreatureArrived(creature);
		}
	}
	
	protected override void OnActionFinish ()
	{
		base.OnActionFinish ();
		Utils.SetVisible(m_BuildIcon, false);	
	}
	
	private void OnWaterSpawnEnd () {
		Reserved = false;
	}
}
