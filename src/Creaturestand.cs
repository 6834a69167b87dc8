/*
 * Runs a leveled stand that owns a list of spawned creatures. Start wires up the HomeObject on the
 * same object, takes the level from the frame helper and spawns one creature if that level is
 * above zero; Load and each finished action add more. Each creature is registered with
 * ResourceManager as m_WorkerType, gets the stand's water tank and, outside init, its next chained
 * task. A creature arriving home while m_WaitForBoostOff is set is removed and destroyed, which
 * also tells a waiting power-up stand to let its worker go.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Creaturestand : LevelingObstacle
{

	public GameObject m_BuildIcon;		/// build indicator childend as subobject to this level slot

	public UnityEngine.Object m_spawnPrefab;



	protected string 					m_WorkerName="Creature";
	protected HumanResourceType 		m_WorkerType;

	/// <summary>
	/// Created lazily by SpawnCreature, so it stays null until the first creature exists; the loops
	/// over it check for that.
	/// </summary>
	protected List<CreatureBase> 		m_inhabitants;
	protected HomeObject 				m_HomeObject;
	protected bool 						m_WaitForBoostOff;


	//////////////////////////////////////////////////////////////////////////


	protected override void Start() 
	{
		base.Start();

		m_HomeObject=GetComponent<HomeObject>();
		m_HomeObject.ParentField=ParentField;
		m_WaitForBoostOff = false;

		// Home arrivals call back into OnCreatureHomeArrived, which is where a pending boost-off
		// removal happens.
		m_HomeObject.RegisterOnHomeReturnDelegate(OnCreatureHomeArrived);

		setLevel(m_FrameAssist.Frame,true);
		if (m_level > 0){
			SpawnCreature(false);
		}

	}



	public override void Load(StateContext ctx)
	{

		// Spawns one creature per level between the current and the saved level before base.Load
		// applies it. For example, level 1 and a saved 3 spawn two creatures (i = 1, 2); a saved
		// level at or below the current one spawns none.
		int amount = Convert.ToInt32(ctx["level"]);
		for( int i = m_level; i < amount; ++i)
			SpawnCreature( false );

		base.Load(ctx);
	}


	protected override void OnActionFinish()
	{
		SpawnCreature(false);
		base.OnActionFinish();
	}

	protected override void setLevel(int level,bool init)
	{
		base.setLevel(level,init);

		// The build icon shows only at level 0, the same level isDead reports as dead.
		Utils.SetVisible(m_BuildIcon, level == 0);
	}

	protected virtual void OnCreatureHomeArrived(CreatureBase creature)
	{
		// One raised flag removes one creature: the flag clears on the first arrival, so later
		// arrivals are ignored until it is set again.
		if (m_WaitForBoostOff) {
			m_WaitForBoostOff = false;
			RemoveCreature(creature);
			return;
		}
	}

	protected virtual void SpawnCreature(bool init=false)
	{
		// New creatures appear at the position of the field's neighbour 0, not on the stand
		// itself.
		GameObject inhabitant = Instantiate(m_spawnPrefab, ParentField.getNeighbor(0).GetComponent<Transform>().position, Quaternion.identity) as GameObject;
		CreatureBase worker = inhabitant.GetComponent<CreatureBase>();
		worker.setHome (m_HomeObject);
		worker.ParentField = ParentField;

		if( m_inhabitants == null ) m_inhabitants = new List<CreatureBase>();
		
		m_inhabitants.Add( worker );
		worker.IsAtHome = true;

		Singleton<ResourceManager>.Instance.AddHumanResource( m_WorkerType, worker );
		// The name uses the count after this creature was added, so the third registered creature
		// of the type is named Creature3.
		inhabitant.name = m_WorkerName+Singleton<ResourceManager>.Instance.GetHumanResourceCount( m_WorkerType);

		if( m_RegisteredWaterTank != null ) worker.RegisterWaterTank( m_RegisteredWaterTank );
		if( !init )
			Singleton<ChainManager>.Instance.startNextChainedTask(worker);
	}

	public override bool isDead()
	{
		return m_level == 0;
	}

	protected override void OnLevelFinished()
	{
		base.OnLevelFinished();

		if( Singleton<LevelManager>.Instance.CurrentLevel.HappyEnd && m_inhabitants != null )
		{
			// On a happy end, only the first inhabitant that is a Worker and at home is shown and
			// made happy; the return stops the loop there.
			foreach( CreatureBase creature in m_inhabitants )
			{
				Worker worker = creature as Worker;
				if( worker != null && worker.IsAtHome )
				{
					worker.ChangeVisibility(true);
					worker.IsAtHome = false;
					worker.setHappy();
					return;
				}
			}
		}
	}


	protected override void OnOutroDialogue()
	{
		if( m_inhabitants != null )
		{
			foreach( CreatureBase creature in m_inhabitants )
			{
				// Only Workers that are away from home are dazed.
				Worker worker = creature as Worker;
				if( worker != null && !worker.IsAtHome )
					worker.Dazed = true;
			}
		}
	}

	public override void RegisterWaterTank( WaterTank tank )
	{
		base.RegisterWaterTank( tank );

		// The list is created lazily: before the first inhabitant there is no one to tell, and
		// SpawnCreature gives the tank to each new one.
		if( m_inhabitants != null )
		{
			foreach( Worker worker in m_inhabitants )
			{
				if( m_RegisteredWaterTank != null )
					worker.RegisterWaterTank( tank );
			}
		}
	}


	private CreatureBase GetClosestInhabitant()
	{
		// Expects m_inhabitants to exist. Any creature at home wins at once with distance zero;
		// otherwise path lengths counted from FindPath are compared, and on a tie the earlier
		// creature in the list stays.
		if( m_inhabitants.Count == 0 ) return null;

		CreatureBase closest = m_inhabitants[0];
		//if they are at home, their travel distance is 0 of course
		if( closest.IsAtHome ) return closest;

		int closestLen = Singleton<PathfindingManager>.Instance.FindPath( closest.ParentField, ParentField, closest, false).Count();
		//go through all of them and find the shortest path
		int fieldLen = 0;
		
		foreach( CreatureBase creature in m_inhabitants )
		{
			if( creature.IsAtHome)
				return creature;

			fieldLen = Singleton<PathfindingManager>.Instance.FindPath( creature.ParentField, ParentField, creature, false).Count();
			if(  fieldLen< closestLen )
			{
				closest = creature;
				closestLen = fieldLen;
			}
		}


		return closest;
	}



	protected virtual void RemoveCreature( CreatureBase creature )
	{
		// Undoes everything SpawnCreature set up: the list entry, the home head and the
		// ResourceManager count. It also makes the creature's field reachable again, cancels its
		// pending invokes and destroys its game object.
		m_inhabitants.Remove( creature );

		creature.ParentField.makeReachable(null);
		m_HomeObject.RemoveHead( creature );

		// make sure the powerup stand knows that worker is back

		if( m_PowerUpStand != null )
			m_PowerUpStand.LetWorkerGo();

		creature.CancelInvoke();	//this can happen of course

		Singleton<ResourceManager>.Instance.SubtractHumanResources( creature );
		Destroy( creature.gameObject );
	}

	public override bool CanWorkerLeavePowerUpStand( PowerUpStand powerUpStand )
	{
		// Remembers the stand so RemoveCreature can call LetWorkerGo on it; the worker may leave
		// only while no boost-off removal is pending.
		m_PowerUpStand = powerUpStand;
		return !m_WaitForBoostOff;
	}

	

}
