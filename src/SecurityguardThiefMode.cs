/*
 * Walks a looped route of goal fields, pausing a random number of seconds at each, and chases the
 * thief-mode worker away when it comes near. AddGoal fills three parallel lists by 1-based id.
 * OnArrival advances a wrapping index and moves on at once or after an Invoke delay. Each Step
 * checks the distance to the worker. A catch cancels pending moves, sends the worker escaping and
 * restarts the patrol after a pause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SecurityguardThiefMode : CreatureBase
{
	protected Field m_PrevRandomField;
	private bool m_ActingRandomly;
	private int m_CurrentPathId;
	private bool m_IsPatroling;
	private List<Field> m_SecGGoals;
	private List<int> m_SecGWaitTimesMin;
	private List<int> m_SecGWaitTimesMax;
	
	private static float SECURITY_MIN_IDLE = 2f;
	private static float SECURITY_MAX_IDLE = 10f;
	private static float SECURITY_CATCH_IDLE = 2f;
	private static float SECURITY_CATCH_TOLERATION = 45f;
	
	override protected void Awake()
	{
		base.Awake();
		m_IsPatroling = false;
		ChangeVisibility(true);
		
		Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, delegate (object param) {
			OnLevelFinished();
		});
		
		if (ParentField == null)
		{
			ParentField = Field.FindNearest(this);
		}
		
		Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, delegate (object param) {
			OnLevelFinished();
		});
		Singleton<EventManager>.Instance.Bind(GameEvent.OutroDialogue, this, delegate (object param) {
			OnOutroDialogue();
		});
	}
	
	private void Start()
	{
		m_CurrentPathId = 0;
		BeginPatroling();
	}
	
	private void BeginPatroling()
	{
		m_IsPatroling = true;
		MoveToTheNextGoal();
	}
	
	public void AddGoal(int id, int waitTimeMin, int waitTimeMax, Field goalField)
	{
		// Ids are 1-based. Each list is padded with null or 0 up to the id, so AddGoal(3, ...) on
		// empty lists makes three entries with the first two empty.
		id--;
		if (m_SecGGoals == null)
			m_SecGGoals = new List<Field>();
		if (m_SecGWaitTimesMin == null)
			m_SecGWaitTimesMin = new List<int>();
		if (m_SecGWaitTimesMax == null)
			m_SecGWaitTimesMax = new List<int>();
		
		while (m_SecGGoals.Count - 1 < id)
			m_SecGGoals.Add(null);
		while (m_SecGWaitTimesMin.Count - 1 < id)
			m_SecGWaitTimesMin.Add(0);
		while (m_SecGWaitTimesMax.Count - 1 < id)
			m_SecGWaitTimesMax.Add(0);
		
		m_SecGGoals[id] = goalField;
		m_SecGWaitTimesMin[id] = waitTimeMin;
		m_SecGWaitTimesMax[id] = waitTimeMax;
	}
	
	private void MoveToTheNextGoal()
	{
		// A pending delayed move is cancelled so a direct call doesn't leave a second move queued.
		if (IsInvoking("MoveToTheNextGoal"))
			CancelInvoke("MoveToTheNextGoal");
		Goto(m_SecGGoals[m_CurrentPathId]);
	}
	
	override protected void Step()
	{
		CheckCatchToleration();
		base.Step();
	}
	
	public override void OnArrival(Field target)
	{
		base.OnArrival(target);
		if (m_ActingRandomly)
		{
			RandomMove(false);
		}
		else if (m_IsPatroling)
		{
			// The bounds are read for the goal just reached, before the index moves. With three
			// goals the index goes 0, 1, 2, then wraps to 0.
			int waitMin = m_SecGWaitTimesMin[m_CurrentPathId];
			int waitMax = m_SecGWaitTimesMax[m_CurrentPathId];
			m_CurrentPathId++;
			if (m_CurrentPathId >= m_SecGGoals.Count)
				m_CurrentPathId = 0;
			
			// A zero in either bound means no pause. Random.Range with ints excludes the maximum,
			// so min 2 and max 5 waits 2, 3 or 4 seconds.
			if (waitMin != 0 && waitMax != 0)
			{
				int waitTime = UnityEngine.Random.Range(waitMin, waitMax);
				setIdle();
				Invoke("MoveToTheNextGoal", waitTime);
			}
			else
			{
				MoveToTheNextGoal();
			}
		}
	}
	
	public void CheckCatchToleration()
	{
		if (!GameWorld.Instance.ThiefModeWorker.Busy && !GameWorld.Instance.ThiefModeWorker.ThiefModeEscaping &&
			Vector3.Distance(transform.position, GameWorld.Instance.ThiefModeWorker.transform.position) < SECURITY_CATCH_TOLERATION)
		{
			PerformAIAction("chaseaway");
		}
	}
	
	private void PerformAIAction(string action)
	{
		if (action == "chaseaway")
		{
			// Clearing the path, the data and both mode flags means any OnArrival before the
			// patrol restarts neither waits nor moves on.
			m_path.Clear();
			m_data = null;
			m_IsPatroling = false;
			m_ActingRandomly = false;
			if (IsInvoking("MoveToTheNextGoal"))
				CancelInvoke("MoveToTheNextGoal");
			if (IsInvoking("BeginPatroling"))
				CancelInvoke("BeginPatroling");
			LookAt(GameWorld.Instance.ThiefModeWorker.ParentField);
			setAnimation("Catch", null, 1f, 0f);
			GameWorld.Instance.ThiefModeWorker.ThiefModeEscape();
			// The patrol resumes at m_CurrentPathId, the goal the guard was last heading for.
			Invoke("BeginPatroling", SECURITY_CATCH_IDLE);
		}
		else if (action == "idle")
		{
			setIdle();
			float idleTime = UnityEngine.Random.Range(SECURITY_MIN_IDLE, SECURITY_MAX_IDLE);
			Invoke("EndIdleAction", idleTime);
		}
	}
	
	private void EndIdleAction()
	{
		SwitchToRandomMove();
	}
	
	private void SwitchToRandomMove()
	{
		m_ActingRandomly = true;
		RandomMove(true);
	}
	
	override protected void OnLevelFinished()
	{
		if (IsInvoking("EndIdleAction"))
			CancelInvoke("EndIdleAction");
		if (IsInvoking("MoveToTheNextGoal"))
			CancelInvoke("MoveToTheNextGoal");
		if (IsInvoking("BeginPatroling"))
			CancelInvoke("BeginPatroling");
		m_IsPatroling = false;
		m_ActingRandomly = false;
		m_path.Clear();
		m_data = null;
		setIdle();
	}
	
	public void RandomMove(bool dontRandomize = false)
	{
		if (!m_ActingRandomly)
			return;
		if (m_ParentField == null)
			return;
		
		setAnimation("Run", null, 1f, 0f);
		// With dontRandomize false, a roll below ActionChance runs the balance's random behavior,
		// such as idle, instead of moving. An empty behavior name falls through to a move.
		if (!dontRandomize && UnityEngine.Random.value < m_CreatureData.Balance.ActionChance)
		{
			string behavior = m_CreatureData.Balance.RandomBehavior;
			if (!string.IsNullOrEmpty(behavior))
			{
				PerformAIAction(behavior);
				return;
			}
		}
		
		// A null neighbour sends the guard back to the previous field. The current field then
		// becomes the previous one for the next pick.
		Field nextField = m_ParentField.getRandomNeighbor(m_PrevRandomField, this, false);
		if (nextField == null)
			nextField = m_PrevRandomField;
		m_PrevRandomField = m_ParentField;
		Goto_simple(nextField);
	}
	
	override protected void OnDestroy()
	{
		base.OnDestroy();
		// These lists stay null if AddGoal was never called; AddGoal creates all three.
		if (m_SecGGoals != null)
		{
			m_SecGGoals.Clear();
			m_SecGWaitTimesMin.Clear();
			m_SecGWaitTimesMax.Clear();
		}
	}
}
