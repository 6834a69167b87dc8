/*
 * Drives a burglar creature that wanders at random, walks to the nearest idle "Stealable" object,
 * waits beside it, then carries it home, and takes score from workers it shares a field with.
 * Movement requests go through PerformAIAction, and the base class calls back into OnArrival,
 * OnNonPlayerCreatureArrived and OnActionFinished. Delayed steps run on Invoke timers
 * ("StealAction", "EndIdleAction") that must be cancelled whenever the plan changes. A chase
 * begins at OnFakeActionStarted, and when it finishes the burglar escapes home, where OnHomeReturn
 * hands it back to its BurglarSpawner for reuse. The static steal counters are shared by every
 * burglar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Burglar : ObstacleCreature
{
	private static float BURGLAR_MIN_IDLE = 2.0f;
	private static float BURGLAR_MAX_IDLE = 4.0f;
	
	private static float BURGLAR_MIN_WAIT_FOR_STEAL = 4.0f;
	private static float BURGLAR_MAX_WAIT_FOR_STEAL = 7.0f;
	
	public static int BURGLAR_STEAL_SCORE = 100;
	public static float BURGLAR_PICKPOCKET_COOLDOWN = 5.0f;
	
	/// <summary>
	/// Passed to SpawnResourceIndicators alongside the per-steal amounts built in DoPickpocket.
	/// </summary>
	public static int[] BURGLAR_STEAL_RES = new int[5];
	public static int[] BURGLAR_STEAL_SPEC_RES = new int[5];

	/// <summary>
	/// Static, so the running total adds up across all burglars rather than per instance.
	/// </summary>
	public static int BURGLAR_STEAL_ON_LEVEL = 0;
	
	protected override void Awake()
	{
		base.Awake();
		
		// Spawned burglars start inactive and not alive; BurglarSpawner later calls
		// ResetAttackBurglar to bring one into play.
		Offset = new Vector3(0, 15, 0);

		LookAtOffset = 11.25f;

		m_PickpocketList = new List<CreatureBase>();
		clearAllVariables();
		
		m_IsAlive = false;
		IsAtHome = false;
		ChangeVisibility(true);
		
		m_AttackMode = false;
		m_ActingRandomly = false;
		
		_sfx.SFX = "g_burglar";
		_sfx.Interval = new Vector2(30, 45);
		
		// Both handlers are bound to this instance, so level end and pickpocket requests reach
		// every live burglar.
		Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished,
			this, delegate(object param) {OnLevelFinished();});

		Singleton<EventManager>.Instance.Bind(GameEvent.ActorNotifiesBurglar,
			this, delegate(object o) {OnActorNotifiesBurglar(o as CreatureBase);});
	}
	
	private bool m_IsAlive;
	public bool IsAlive
	{
		get {return m_IsAlive;}
		set {m_IsAlive = value;}
	}
	
	private BurglarSpawner m_Spawner;
	public void SetSpawner(BurglarSpawner spawner) { m_Spawner = spawner; }
	
	protected override void UpdateSpeed()
	{
		// An escaping burglar moves at twice the speed configured for the "securityguard"
		// creature; otherwise it uses its own balance speed.
		if (m_CurrentAction == "escape")
		{
			var balance = Singleton<BalanceManager>.Instance;
			var securityGuard = balance.GetCreatureById("securityguard");
			m_Speed = securityGuard.Speed * 2;
		}
		else
		{
			m_Speed = m_CreatureData.Balance.Speed;
		}
	}
	
	
	private string m_CurrentAction;
	private bool m_IdleOnArrival;
	
	public override string getRunAnimationName()
	{
		if (isCarrying())
			return "Carry";
		else if (m_CurrentAction == "escape")
			return "Escape";
		return "Run";
	}
	
	private ObjectBase m_StealItem = null;
	
	private List<CreatureBase> m_PickpocketList;
	private bool m_CanSteal = true;
	
	/// <summary>
	/// Cancelling both pending Invokes here keeps a timer from a previous life from firing on a
	/// reused burglar.
	/// </summary>
	private void clearAllVariables()
	{
		m_CurrentAction = null;
		
		if (IsInvoking("StealAction"))
			CancelInvoke("StealAction");
		if (IsInvoking("EndIdleAction"))
			CancelInvoke("EndIdleAction");
			
		m_StealItem = null;
		m_carriedObject = null;
		m_IdleOnArrival = false;
		
		m_PickpocketList.Clear();
	}
	
	/// <summary>
	/// Called by the spawner each time a pooled burglar is brought out, so every per-life field is
	/// reset before the first random move.
	/// </summary>
	public void ResetAttackBurglar()
	{
		m_IsAlive = true;
		m_ActingRandomly = false; // hack to make sure evil stuff won't happen
		
		m_AttackMode = true;
		clearAllVariables();
		UpdateSpeed();
		
		// return to base case
		m_FakeObstacle.FakeDead = true;
		m_FakeObstacle.resetCreatureCounters();
		
		SwitchToRandomMove();
	}
	
	public void SwitchToAttackMode()
	{
		m_AttackMode = true;
		m_FakeObstacle.clearFieldLock();
	}
	
	private void SwitchToRandomMove()
	{
		// Every return to wandering re-enables pickpocketing, which undoes the block set when a
		// chase begins.
		m_CanSteal = true;
		m_CurrentAction = null;
		m_ActingRandomly = true;
		RandomMove(true);
	}
	
	public override void OnActionFinished(ObjectBase obj)
	{
		base.OnActionFinished(obj);
		if (m_IsAlive)
			SwitchToRandomMove();
	}
	
	public override void OnArrival(Field target)
	{
		if (m_IdleOnArrival)
		{
			m_IdleOnArrival = false;
			SwitchToIdle();
		}

		base.OnArrival(target);
	}
	
	protected override bool OnHomeReturn()
	{
		m_FakeObstacle.FakeDead = false;
		m_IsAlive = false;
		
		if (m_FakeObstacle.Chained)
			Singleton<ChainManager>.Instance.RemoveFromChainList(m_FakeObstacle);
		
		m_Spawner.BurglarKilled(this);
		return true;
	}
	
	/// <summary>
	/// Cancels pending steal and idle timers and releases the targeted item so other burglars may
	/// pick it. If the burglar was heading somewhere on purpose, it turns back to the field it
	/// stood on.
	/// </summary>
	public override void OnFakeActionStarted()
	{
		if (IsInvoking("StealAction"))
			CancelInvoke("StealAction");
		if (IsInvoking("EndIdleAction"))
			CancelInvoke("EndIdleAction");
		
		if (m_StealItem != null)
		{
			m_StealItem.IsBeingStolen = false;
			m_StealItem = null;
		}
		
		if (!m_ActingRandomly)
		{
			m_path.Clear();
			m_data = null;
			Goto_simple(ParentField); 	  // nothing has been stolen, go
			                              // back to the field you came from
		}
		
		// A pickpocket cooldown still waiting would allow stealing again while chased.
		StopCoroutine("StartPickpocket");
		// Stopping the cooldown coroutine alone would leave m_CanSteal at its current value, so it
		// is forced false until SwitchToRandomMove runs.
		m_CanSteal = false;
		m_IdleOnArrival = true;			  // do not idle until the action
		                      			  // stops unless nothing's been stolen
	}
	
	/// <summary>
	/// Relies on m_StealItem having been set by the "steal" action. The item is checked again
	/// because another creature may have been sent to it while the burglar walked.
	/// </summary>
	public override void OnNonPlayerCreatureArrived()
	{
		if (m_StealItem.isDead() && !m_StealItem.areAnyCreaturesSent())
		{
			setIdle();
			float tick = Random.Range(BURGLAR_MIN_WAIT_FOR_STEAL, BURGLAR_MAX_WAIT_FOR_STEAL);
			Invoke("StealAction", tick);
		}
		else
		{
			m_StealItem.IsBeingStolen = false;
			m_StealItem = null;
			SwitchToRandomMove();
		}
	}
	
	public override void OnFakeActionFinished()
	{
		base.OnFakeActionFinished();
		
		SaveData _save = Singleton<SaveManager>.Instance.ProfileData;
		_save.TrophyBurglarCount++;
		Singleton<SocialManager>.Instance.ReportAchievement("trophyRealBurglars", 1);
		
		// Trophy tiers unlock on exactly the 1st, 20th and 50th chase.
		switch (_save.TrophyBurglarCount)
		{
			case 1:  _save.UnlockTrophy("trophyRealBurglars", 1); break;
			case 20: _save.UnlockTrophy("trophyRealBurglars", 2); break;
			case 50: _save.UnlockTrophy("trophyRealBurglars", 3); break;
		}
		
		Singleton<AudioManager>.Instance.PlayFX("g_anim_security_chase", transform, 1f);
		
		// prepare to escape
		PerformAIAction("escape");
	}
	
	public void SwitchToIdle()
	{
		m_ActingRandomly = false;
		setIdle();
	}
	
	public override void PerformAIAction(string action)
	{
		// stop acting randomly
		m_ActingRandomly = false;
		m_CurrentAction = action;
		
		if (action == "steal")
		{
			// Marking the item IsBeingStolen makes FindNearestStealableResource skip it for other
			// burglars.
			var item = FindNearestStealableResource();
			if (item != null && Goto(item))
			{
				m_StealItem = item;
				m_StealItem.IsBeingStolen = true;
			}
			else
			{
				SwitchToRandomMove();
			}
		}
		else if (action == "goHome")
		{
			// purposefully return home without stealing anything
			// ie. when the level has finished
			GotoHome();
		}
		else if (action == "escape")
		{
			if (m_StealItem != null)
			{
				Singleton<AudioManager>.Instance.PlayFX("g_burglar_steal", transform, 1f);
			}
			Singleton<AudioManager>.Instance.PlayFX("g_worker_run", transform, 1f);
			
			m_FakeObstacle.FakeDead = false;
			UpdateSpeed();
			// OnHomeReturn then runs on arrival and returns the burglar to its spawner.
			GotoHome();
		}
		else if (action == "idle")
		{
			setIdle();
			
			float tick = Random.Range(BURGLAR_MIN_IDLE, BURGLAR_MAX_IDLE);
			Invoke("EndIdleAction", tick);
		}
	}

	private void EndIdleAction()
	{
		SwitchToRandomMove();
	}
	
	/// <summary>
	/// Runs after a random 4–7 second wait at the item; the item's state is checked again because
	/// it may have changed during the wait.
	/// </summary>
	private void StealAction()
	{
		m_StealItem.IsBeingStolen = false;
		if (m_StealItem.isDead() && !m_StealItem.areAnyCreaturesSent())
		{
			m_carriedObject = m_StealItem;
			if (m_StealItem.Chained)
				Singleton<ChainManager>.Instance.RemoveFromChainList(m_StealItem);
			if (m_FakeObstacle.Chained)
				Singleton<ChainManager>.Instance.RemoveFromChainList(m_FakeObstacle);
			
			// go alive again
			m_StealItem.makeAlive();
			
			// Any successful theft clears the level's "nothing destroyed" trophy flag.
			GameWorld.Instance.TrophyBurglarsNothingDestroyed = false;
			
			PerformAIAction("escape");
		}
		else
		{
			m_StealItem.IsBeingStolen = false;
			m_StealItem = null;
			SwitchToRandomMove();
		}
	}
	
	private ObjectBase FindNearestStealableResource()
	{
		GameObject[] res = GameObject.FindGameObjectsWithTag("Stealable");
		
		float distance = 0;
		ObjectBase nearest = null;
		ObjectBase candidate = null;
		float distCur = 0;
		
		foreach (GameObject r in res)
		{
			candidate = r.GetComponent<ObjectBase>();
			// Only items that are not already targeted, are dead, and have no creatures sent to
			// them qualify.
			if (!candidate.IsBeingStolen && candidate.isDead() && !candidate.areAnyCreaturesSent())
			{
				
				// The first qualifying item seeds the best distance; the strict comparison keeps
				// the earlier item when two are equally near.
				if (nearest != null)
				{
					distCur = Vector3.Distance(transform.position, candidate.transform.position);
					if (distCur < distance)
					{
						nearest = candidate;
						distance = distCur;
					}
				}
				else
				{
					nearest = candidate;
					distance = Vector3.Distance(transform.position, candidate.transform.position);
				}
			}
		}
		
		return nearest;
	}
	
	protected override void Step()
	{
		base.Step();
		// Each step broadcasts the burglar's presence; replies come back through
		// ActorNotifiesBurglar into DoPickpocket.
		Singleton<EventManager>.Instance.Trigger(GameEvent.BurglarNotifiesActor, this);
	}
	
	private void OnActorNotifiesBurglar(CreatureBase creature)
	{
		DoPickpocket(creature);
	}
	
	public void DoPickpocket(CreatureBase creature)
	{
		if (!m_IsAlive || !m_CanSteal)
			return;

		if (creature.ParentField == ParentField
				&& creature.CanBeStolenFrom
				&& creature.name.StartsWith("worker")
				&& m_CanSteal)
		{
			// The deduction is capped at the current score, so the score never goes below zero:
			// with a score of 60, 60 is taken instead of 100.
			var score = (int)GameWorld.Instance.ScoreNumber;
			var minusScore = BURGLAR_STEAL_SCORE;
			if (score < minusScore)
				minusScore = score;
			GameWorld.Instance.subtractFromScore(minusScore);

			var add_resources = new int[] {0, 0, 0, -minusScore, 0};
			IngameMenu.Instance.SpawnResourceIndicators(gameObject,
				BURGLAR_STEAL_RES, add_resources, false, false);

			BURGLAR_STEAL_ON_LEVEL += minusScore;
			// Once the shared total reaches 5000, every later steal unlocks this trophy again as
			// well.
			if (BURGLAR_STEAL_ON_LEVEL >= 5000)
			{
				var save = Singleton<SaveManager>.Instance.ProfileData;
				save.UnlockTrophy("trophyRealSucker", 3);
			}
			
			StartCoroutine(creature.Pickpocket());
			// Started by name so OnFakeActionStarted can stop it with
			// StopCoroutine("StartPickpocket").
			StartCoroutine("StartPickpocket");
			
			GameWorld.Instance.TrophyBurglarsNothingDestroyed = false;
		}
	}
	
	/// <summary>
	/// m_CanSteal stays false for the cooldown period, blocking further pickpocketing.
	/// </summary>
	private IEnumerator StartPickpocket()
	{
		m_CanSteal = false;
		yield return new WaitForSeconds(BURGLAR_PICKPOCKET_COOLDOWN);
		m_CanSteal = true;
	}

	public override bool CanWalkOn(Field field)
	{
		return !field.IsWater;
	}
	
	private void OnLevelFinished()
	{
		if (IsInvoking("StealAction"))
			CancelInvoke("StealAction");
		if (IsInvoking("EndIdleAction"))
			CancelInvoke("EndIdleAction");
		
		SwitchToIdle();
	}

	protected override void FixedUpdate()
	{
		if (m_data != null)
		{
			// Progress is elapsed time × speed × WORKER_SPEED_MOD ÷ segment length. For example,
			// with a length of 10, a speed of 5 and a modifier of 1, it reaches 1.0 after 2
			// seconds.
			var progress = (Time.time - m_data.StartTime) * m_Speed * WORKER_SPEED_MOD / m_data.Length;
			
			// On the last segment of a path, the burglar snaps to the 80% point and finishes the
			// step early instead of walking the full length.
			if (m_path != null && m_path.Count == 0 && progress >= 0.8f)
			{
				// fully step to the end of a path on the last field
				transform.position = Vector3.Lerp(m_data.Begin, m_data.End, 0.8f);
				Step();
			}
			else if (progress >= 1.0f)
			{
				Step ();
			}
			else
			{
				transform.position = Vector3.Lerp(m_data.Begin, m_data.End, progress);
			}
		}
		
		// Ambient sound only updates while the burglar is rendered, so hidden pooled burglars stay
		// silent.
		if (renderer != null && renderer.enabled)
			_sfx.Update(transform);

		m_FakeObstacle.updatePosition();
	}
}
