/*
 * Drives a crow obstacle that sits idle, tries to take a seed resource and flies off the screen.
 * PerformAIAction picks the errand: steal flies to the nearest free seedRes object, and escape
 * flies to a random point at a screen edge. Step then either ends the crow, returning it to its
 * CrowSpawner pool or calling killYourself, or idles it and schedules StealAction 10 to 15 seconds
 * later. Crows can form a group under a mother crow whose fake obstacle they share, and finishing
 * the fake action on any of them sends the whole group away and counts each crow toward the
 * real-animals trophy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Creature/Crow")]
public class Crow : ObstacleCreature 
{

	private bool			m_IsAlive;
	private CrowSpawner 	m_Spawner;
	private string 			m_CurrentAction;
	private ObjectBase 		m_StealItem;
	private CircleCollider2D m_Collider;

	private bool			m_CorrectDir;
	private bool			m_CrowMini;
	private bool			m_CrowNoSteal;

	/// <summary>
	/// Indexed 0–3 for the x = -800, x = 800, y = -500 and y = 500 edge targets in SwitchToEscape;
	/// a spawner hands its own array object to every crow it makes.
	/// </summary>
	private bool[]			m_CrowEscapeSections = new bool[4];
	private int				m_EscapeSectionsTrueCount;

	private Crow			m_MotherCrow;
	private List<Crow>		m_AttachedCrows;

	private int				m_ForceIdleDir;

	private static float 	CROW_MIN_WAIT_FOR_STEAL = 10.0f;	/// Time to wait while idling on resource before continueing
	private static float 	CROW_MAX_WAIT_FOR_STEAL = 15.0f;



	public bool IsAlive
	{
		get { return m_IsAlive; }
		set { m_IsAlive = value; }
	}

	public bool CrowMini
	{
		get { return m_CrowMini; }
		set { m_CrowMini = value; }
	}

	public bool CrowNoSteal
	{
		get { return m_CrowNoSteal; }
		set { m_CrowNoSteal = value; }
	}

	public bool[] CrowEscapeSections
	{
		get { return m_CrowEscapeSections; }
		set { m_CrowEscapeSections = value; }
	}

	public Crow MotherCrow
	{
		get { return m_MotherCrow; }
		set { m_MotherCrow = value; }
	}

	protected override void Awake() 
	{
		base.Awake();

		m_CurrentAction = null;
		m_CorrectDir = false;

		DynamicFields fields = GetComponent<DynamicFields>();
		if( fields != null )
		{
			if( fields.HasField("crowattachedto") )
			{
				// The mother is found by game object name from the crowattachedto field and adds
				// this crow to its group.
				Crow mother = GameObject.Find ( fields.GetValue("crowattachedto") ).GetComponent<Crow>();
				mother.AddAttachedCrow( this );
			}

			if( fields.HasField("forceidledir") )
			{
				string direction = fields.GetValue("forceidledir");
				switch( direction)
				{
					// Compass names map to the even direction indices 0–14, going round from N = 0
					// in steps of 2 (E = 4, S = 8); an unknown name leaves 0.
					case "N":
						m_ForceIdleDir = 0;
						break;
					case "NE":
						m_ForceIdleDir = 2;
						break;
					case "E":
						m_ForceIdleDir = 4;
						break;
					case "SE":
						m_ForceIdleDir = 6;
						break;
					case "S":
						m_ForceIdleDir = 8;
						break;
					case "SW":
						m_ForceIdleDir = 10;
						break;
					case "W":
						m_ForceIdleDir = 12;
						break;
					case "NW":
						m_ForceIdleDir = 14;
						break;
				}
			}
		}

		m_Collider = GetComponent<CircleCollider2D>();
		// The collider stays off while flying and is enabled only in SwitchToIdle, so it is active
		// only while the crow sits idle.
		m_Collider.enabled = false;

		m_IsAlive = true;
		IsAtHome = false;
		ChangeVisibility(true);

		StartCoroutine( PostInitialize() );

		_sfx.SFX = "g_bird";
		_sfx.Interval = new Vector2( 15f , 30f );

	}

	private IEnumerator PostInitialize()
	{

		// Waits one frame because CrowSpawner sets CrowMini, CrowNoSteal and the escape sections
		// after Instantiate has already run Awake, so speed, idle and the section count must be
		// read after that.
		yield return null;

		UpdateSpeed();

		if( !m_CrowMini )
			SwitchToIdle( m_ForceIdleDir );

		m_EscapeSectionsTrueCount = 0;
		for(int i = 0; i < 4; ++i) 
		{
			if (m_CrowEscapeSections[i])
				++m_EscapeSectionsTrueCount;
		}

		float indicatorMod = m_FakeObstacle.ObjectLevelObject.Balance.IndicatorWidthSizeMod;

		// A modifier of 0 counts as 1, giving an indicator width of 0.5; the offset is applied
		// with its y sign flipped.
		if( indicatorMod == 0 ) indicatorMod = 1;

		m_FakeObstacle.IndicatorWidth = indicatorMod/2;
		m_FakeObstacle.IndicatorPosition = transform.position + Vector3.Scale(m_FakeObstacle.ObjectLevelObject.Balance.IndicatorOffset, new Vector3(1,-1,1));
	}

	public override string UniqueID
	{
		get
		{
			// Crows from a spawner get no ID of their own; a placed crow's ID is built from its
			// name and x and y position.
			if(m_Spawner != null)
				return null;
			return string.Format("{0}_{1}_{2}_creature", name, transform.position.x, transform.position.y);
		}
	}

	public override void StateContextNotFound()
	{
		// With a home set nothing happens; otherwise a spawner crow goes back to its spawner's
		// pool and a standalone crow kills itself.
		if (m_Home != null) 
			return;

		if (m_Spawner != null) 
		{
			m_Spawner.CrowKilled (this);			
		} 
		else 
		{
			killYourself ();
		}
	}

	private void SwitchToIdle(int forceIdleDir = -1 )
	{
		m_Collider.enabled = true;
		m_FakeObstacle.FakeDead = true;
		setIdle( forceIdleDir );
	}

	private void AddAttachedCrow(Crow crow)
	{
		if( m_AttachedCrows == null )
			m_AttachedCrows = new List<Crow>();

		// The group setup starts only when the first crow is attached; since it waits a frame,
		// crows attached later in the same frame are included.
		if( m_AttachedCrows.Count == 0)
			StartCoroutine( PrepareCrowGroup() );
			
		m_AttachedCrows.Add( crow );
	}

	//from the first update loop on, the mother crow 
	private IEnumerator PrepareCrowGroup()
	{
		// Waits a frame so every attached crow has run Awake and been added. It then moves each
		// one onto the mother's field and points its fake at the mother's fake, which from then on
		// answers for Chained, creatures sent and clicks.
		yield return null;

		foreach( Crow crow in m_AttachedCrows )
		{
			crow.m_FakeObstacle.clearFieldLock();
			crow.m_FakeObstacle.ParentField = crow.ParentField = m_FakeObstacle.ParentField;
			crow.MotherCrow = this;
			(crow.m_FakeObstacle as CrowFake).MotherCrowFake = m_FakeObstacle as CrowFake;
		}
	}

	public override void PerformAIAction(string action)
	{
		m_CurrentAction = action;
		if( action == "escape" )
		{
			// Leaving makes the fake obstacle count as alive again and turns the collider off for
			// the flight.
			m_FakeObstacle.FakeDead = false;
			m_Collider.enabled = false;
			SwitchToEscape();
			Singleton<AudioManager>.Instance.PlayFX( "g_bird_steal_seeds", transform, 1f);
		}
		else if( action == "steal" )
		{
			m_FakeObstacle.FakeDead = false;
			m_Collider.enabled = false;
			// A no-steal crow turns the steal into an escape, as does a crow that finds no free
			// resource.
			if( m_CrowNoSteal ) {
				PerformAIAction("escape");
				return;
			}
			ObjectBase resource = FindNearestStealableResource();
			Singleton<AudioManager>.Instance.PlayFX( "g_bird_steal_seeds", transform, 1f);
			if( resource != null )
			{
				FlyTo(resource);
				m_StealItem = resource;
				// The flag keeps other crows from picking the same resource in
				// FindNearestStealableResource.
				m_StealItem.IsBeingStolen = true;
			}
			else
			{
				PerformAIAction("escape");
			}
		}
	}

	private void setIdle( int forceIdleDir )
	{
		renderer.sortingLayerName = "Elements";
		// -1 means no forced direction, so a random one is picked.
		if( forceIdleDir == -1 ) forceIdleDir = RandomizeIdleDir();

		setAnimation("Idle", null, 1.0f, UnityEngine.Random.value );
		m_CreatureData.Direction = forceIdleDir;
	}

	private int RandomizeIdleDir()
	{
		// Range(0, 8) excludes 8, so this gives one of the eight directions 0–14.
		return UnityEngine.Random.Range(0, 8) * 2;
	}

	public void SetSpawner(CrowSpawner spawner)
	{
		m_Spawner = spawner;
	}

	protected override void UpdateSpeed()
	{
		if( m_CrowMini )
		{
			m_Speed = Singleton<BalanceManager>.Instance.GetCreatureById("crowMini").Speed;
		}
		else
		{
			m_Speed = Singleton<BalanceManager>.Instance.GetCreatureById("crow").Speed;
		}
	}

	protected override void FixedUpdate () 
	{
		base.FixedUpdate();
		// Faces the move target once, on the first physics tick of a flight that has a controller.
		if( !m_CorrectDir && m_data != null && m_CreatureData.CurrentController != null ) {
			LookAt( m_data.End-Offset );
			m_CorrectDir = true;
		}
	}

	public override string getRunAnimationName()
	{
		return "Fly";
	}

	public void SwitchToAttackMode()
	{
		// Switches the fake to the balance entry whose ID is its own with Evil appended, and frees
		// its field lock.
		m_FakeObstacle.switchSubType (m_FakeObstacle.ObjectLevelObject.BalanceID + "Evil", false, false);
		m_FakeObstacle.clearFieldLock ();
	}

	public void ResetAttackCrow()
	{
		// Clears state from the last flight and sets out to steal again; the spawner calls this
		// when it reuses a pooled crow.
		m_IsAlive = true;
		m_CurrentAction = null;
		m_FakeObstacle.FakeDead = true;
		m_FakeObstacle.resetCreatureCounters();

		PerformAIAction("steal");
	}

	public override void OnFakeActionStarted()
	{
		// Starting an action on the crow stops any pending steal or idle end and releases its
		// target so another crow can take it.
		if( IsInvoking("StealAction") )
			CancelInvoke("StealAction");
		if( IsInvoking("EndIdleAction") )
			CancelInvoke("EndIdleAction");
		if (m_StealItem != null)
		{
			m_StealItem.IsBeingStolen = false;
			m_StealItem = null;
		}
	}

	public override void OnFakeActionFinished()
	{
		// An attached crow hands the finish to its mother, so the group is scored and sent away
		// only once.
		if ( m_MotherCrow != null)
		{
			m_MotherCrow.OnFakeActionFinished();
			return;
		}
		base.OnFakeActionFinished();

		PerformAIAction("escape");

		SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
		int prevTrophyAnimalCount = profile.TrophyAnimalCount;
		// The mother counts one and each attached crow one more. A trophy level unlocks only when
		// this finish crosses its threshold: a count of 18 with two attached crows goes to 21 and
		// unlocks level 2 at 20. The achievement report always adds 1.
		profile.TrophyAnimalCount++;
		Singleton<SocialManager>.Instance.ReportAchievement( "trophyRealAnimals", 1);

		if ( m_AttachedCrows != null && m_AttachedCrows.Count > 0 )
		{
			foreach ( Crow crow in m_AttachedCrows )
			{
				crow.PerformAIAction("escape");
				profile.TrophyAnimalCount++;
			}
		}

		if (prevTrophyAnimalCount < 1 && profile.TrophyAnimalCount >= 1)
		{
			profile.UnlockTrophy("trophyRealAnimals", 1);
		}

		if (prevTrophyAnimalCount < 20 && profile.TrophyAnimalCount >= 20)
		{
			profile.UnlockTrophy("trophyRealAnimals", 2);
		}

		if (prevTrophyAnimalCount < 50 && profile.TrophyAnimalCount >= 50)
		{
			profile.UnlockTrophy("trophyRealAnimals", 3);
		}
	}

	private void SwitchToEscape()
	{
		int x = 0;
		int y = 0;

		int section = 1;
		if (m_EscapeSectionsTrueCount > 0) 
		{
			// Picks the r-th set section: r runs from 1 to the count, and each set section counts
			// r down until it reaches 0. With sections 0 and 2 set and r = 2, index 0 brings r to
			// 1 and index 2 brings it to 0, so section 2 is chosen. With none set, Range(1, 4)
			// yields only 1 to 3.
			int r = UnityEngine.Random.Range(1, m_EscapeSectionsTrueCount + 1);
			for(int i = 0; i < 4; ++i) 
			{
				if (m_CrowEscapeSections[i])
				{
					--r;
					if (r == 0)
					{
						section = i;
						break;
					}
				}
			}
		} 
		else 
		{
			section = UnityEngine.Random.Range(1, 4);
		}

		switch (section)
		{
		// Each section fixes one coordinate at an edge value (x = ±800 or y = ±500) and draws the
		// other at random along that edge.
		case 0:
			x = -800;
			y = UnityEngine.Random.Range(-500, 500);
			break;
		case 1:
			x = 800;
			y = UnityEngine.Random.Range(-500, 500);
			break;
		case 2:
			x = UnityEngine.Random.Range(-600, 600);
			y = -500;
			break;
		case 3:
			x = UnityEngine.Random.Range(-600, 600);
			y = 500;
			break;
		}

		FlyTo(new Vector3(x, y, transform.position.z));
	}

	private void FlyTo(ObjectBase target)
	{
		FlyTo(target.transform.position);
	}

	private void FlyTo(Vector3 goal)
	{
		// Flying releases the field lock and moves the crow to the Particle sorting layer; setIdle
		// puts it back on Elements.
		m_FakeObstacle.clearFieldLock();
		renderer.sortingLayerName = "Particle";
		
		//Setting up base data
		m_data = new MoveData();
		m_data.Begin = transform.position;
		// Offset is added to the stored end, and FixedUpdate subtracts it again to face the real
		// goal.
		m_data.End = goal + Offset;
		m_data.StartTime = Time.time;
		m_data.Length = Vector3.Distance(m_data.Begin, m_data.End);
		
		//Creature sprite initialization
		setAnimation(getRunAnimationName(), null, 1f, 0f);
		LookAt(goal);
	}
	
	protected override void Step()
	{
    	if (m_StealItem != null) 
		{
			// While a steal target exists, the crow and its fake follow the target's field on each
			// step.
			Field field = m_StealItem.ParentField;
			m_FakeObstacle.ParentField = field;
			ParentField = field;
		}
		base.Step();
		// After an escape flight the crow ends: it is marked not alive and either returned to its
		// spawner or destroyed.
		if (m_CurrentAction == "escape") 
		{
			m_IsAlive = false;
			if (m_Spawner != null) 
			{
				m_Spawner.CrowKilled (this);
			} else 
			{
				killYourself ();
			}
		} 
		else if (m_CurrentAction == "steal") 
		{
			// After a steal flight the crow sits idle on the resource, and StealAction runs 10 to
			// 15 seconds later unless OnFakeActionStarted cancels it.
			SwitchToIdle();
			float time = UnityEngine.Random.Range(CROW_MIN_WAIT_FOR_STEAL, CROW_MAX_WAIT_FOR_STEAL);
			Invoke("StealAction", time);
		}
	}

	private void StealAction()
	{
		m_StealItem.IsBeingStolen = false;
		// The resource is taken only if it is still dead and no creatures are on the way to it. It
		// then leaves any chain along with the crow's fake, makeAlive is called on it and the crow
		// escapes.
		if( m_StealItem.isDead() && !m_StealItem.areAnyCreaturesSent() ) {
			if (m_StealItem.Chained) 
				Singleton<ChainManager>.Instance.RemoveFromChainList (m_StealItem);

			if (m_FakeObstacle.Chained) 
				Singleton<ChainManager>.Instance.RemoveFromChainList (m_FakeObstacle);
			
			m_StealItem.makeAlive();
			PerformAIAction("escape");
		}
		else
		{
			// Otherwise the crow gives up; its fake leaves the chain only if no creatures were
			// sent to it.
			if ( !m_FakeObstacle.areAnyCreaturesSent () && m_FakeObstacle.Chained ) Singleton<ChainManager>.Instance.RemoveFromChainList (m_FakeObstacle);
			m_StealItem.IsBeingStolen = false;
			m_StealItem = null;
			PerformAIAction("escape");
		}
	}

	private ObjectBase FindNearestStealableResource()
	{
		GameObject[] objects = GameObject.FindGameObjectsWithTag("Stealable");
		float nearestDistance = 0.0f;
		ObjectBase currentNearest = null;
		ObjectBase currentObject = null;
		float distance = 0.0f;
		foreach (GameObject go in objects) 
		{
			// Only Stealable-tagged objects whose names contain seedRes count, and of those only
			// ones that are dead, not already targeted and have no creatures sent. The first match
			// sets the starting distance and only a strictly closer one replaces it, so on equal
			// distances the earlier object stays.
			if( !go.name.Contains("seedRes") ) continue;
			currentObject = go.GetComponent<ObjectBase>();
			if (!currentObject.IsBeingStolen && currentObject.isDead() && !currentObject.areAnyCreaturesSent())
			{
				if (currentNearest != null )
				{
					distance = Vector3.Distance(transform.position, currentObject.transform.position);
					if (distance < nearestDistance)
					{
						currentNearest = currentObject;
						nearestDistance = distance;
					}
				}
				else
				{
					currentNearest = currentObject;
					nearestDistance = Vector3.Distance(transform.position, currentObject.transform.position);
				}
			}
		}
		return currentNearest;
	}

	public override int GetRaycastPriority()
	{
		return 3;
	}

}
