using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every moving creature, the player's workers as well as the enemies. A creature walks the
/// field network leg by leg (one MoveData per leg), goes to objects and works on them, returns to
/// its home and can be dazed. The animator wrapper (Creature) sits on the same GameObject.
/// </summary>
public class CreatureBase : StateBehaviour
{
	// global speed scale: a leg of length L takes L / (m_Speed * WORKER_SPEED_MOD) seconds
	public const float WORKER_SPEED_MOD = 1f;

	// 16 facing directions, 0 = north, counted clockwise
	private const int DIRECTIONS = 16;
	private const float DIRECTION_SECTOR = 360f / DIRECTIONS;

	protected Creature m_CreatureData;
	protected float m_Speed;
	protected MoveData m_data;
	// fields still to walk after the current leg, the next one last
	protected List<Field> m_path;
	protected Field m_ParentField;
	protected Field m_TargetField;
	protected ObjectBase m_TargetObj;
	protected bool m_workInProgress;
	protected HomeObject m_Home;
	protected ObjectBase m_carriedObject;
	// gains taken at a job and not yet delivered (5 resource slots, 6 special slots)
	protected int[] m_CarriedCosts;
	protected int[] m_CarriedSpecialCosts;
	protected Boat m_InBoat;
	protected HumanResourceType m_HumanResourceType;
	protected bool m_BlockActions;
	protected IntervalSfx _sfx;

	private Field m_PreviousField;
	private ObjectBase m_LastTargetObj;
	private bool m_IsAtHome;
	private bool m_GoingHome;
	private bool m_ArrivedAtTarget;
	private bool m_TankSlowdown;
	private bool m_PickpocketCooldown;
	private WaterTank m_RegisteredWaterTank;
	private PathfindingManager.Path m_CachedPath;
	private ObjectBase m_CachedPathTarget;
	private Field m_ReservedField;

	#region State

	public Field ParentField
	{
		get { return m_ParentField; }
		set { m_ParentField = value; }
	}

	/// <summary>
	/// The field left when the current leg started.
	/// </summary>
	public Field PreviousField
	{
		get { return m_PreviousField; }
	}

	public ObjectBase TargetObj
	{
		get { return m_TargetObj; }
	}

	/// <summary>
	/// The object of the last job; kept after the job for the animation sounds.
	/// </summary>
	public ObjectBase LastTargetObj
	{
		get { return m_LastTargetObj; }
	}

	public ObjectBase CurrentActionObject { get; set; }

	public bool WorkInProgress
	{
		get { return m_workInProgress; }
	}

	/// <summary>
	/// Has a job: walking to it, working or delivering. Busy creatures are not picked for jobs.
	/// </summary>
	public bool Busy { get; set; }

	public bool BlockActions
	{
		get { return m_BlockActions; }
	}

	public bool Dazed { get; set; }

	public bool CanBeDazed { get; set; }

	public HomeObject Home
	{
		get { return m_Home; }
	}

	/// <summary>
	/// Inside the home: hidden, its head shown on the home.
	/// </summary>
	public bool IsAtHome
	{
		get { return m_IsAtHome; }
		set
		{
			m_IsAtHome = value;
			if (m_Home != null)
			{
				m_Home.UpdateHeads();
			}
		}
	}

	public Boat InBoat
	{
		get { return m_InBoat; }
	}

	/// <summary>
	/// The current job is slowed down because the registered water tank was empty.
	/// </summary>
	public bool TankSlowdown
	{
		get { return m_TankSlowdown; }
	}

	public int CreatureId { get; set; }

	public HumanResourceType CreatureType
	{
		get { return m_HumanResourceType; }
	}

	/// <summary>
	/// Length of the path cached by findPath; 0 on the target's own field.
	/// </summary>
	public float CachedDistanceToTarget { get; set; }

	public bool IsPlayerCreature
	{
		get { return this is Worker; }
	}

	public bool CanBeStolenFrom
	{
		get { return !m_IsAtHome && !Dazed && !m_PickpocketCooldown; }
	}

	/// <summary>
	/// Drawing offset added to the field positions at the end of every leg.
	/// </summary>
	protected Vector3 Offset { get; set; }

	/// <summary>
	/// Degrees added to a heading before it is cut into the 16 facing sectors.
	/// </summary>
	protected float LookAtOffset { get; set; }

	public bool isCarrying()
	{
		return m_carriedObject != null || m_CarriedCosts != null || m_CarriedSpecialCosts != null;
	}

	#endregion

	#region Life cycle

	/// <summary>
	/// Every creature starts hidden and at home, as a creature spawned by its home is; the enemies
	/// show themselves after this. The parent field is left to the subclasses and spawners.
	/// </summary>
	protected virtual void Awake()
	{
		m_CreatureData = GetComponent<Creature>();
		_sfx = new IntervalSfx();
		m_path = new List<Field>();
		CanBeDazed = true;
		m_IsAtHome = true;
		ChangeVisibility(false);
		UpdateSpeed();

		Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, delegate(object param) { OnLevelFinished(); });
		Singleton<EventManager>.Instance.Bind(GameEvent.OutroDialogue, this, delegate(object param) { OnOutroDialogue(); });
	}

	protected virtual void OnDestroy()
	{
		releaseReservation();
		if (m_InBoat != null)
		{
			m_InBoat.releaseUser();
			m_InBoat = null;
		}
		if (Singleton<EventManager>.Instance != null)
		{
			Singleton<EventManager>.Instance.Unbind(this);
		}
	}

	protected virtual void OnLevelFinished()
	{
		stopAndIdle();
	}

	protected virtual void OnOutroDialogue()
	{
		stopAndIdle();
	}

	/// <summary>
	/// Stops a walk where it is; a creature standing or working is left as it is.
	/// </summary>
	private void stopAndIdle()
	{
		CancelInvoke("onGoBackHomeEvent");
		if (m_data != null)
		{
			m_data = null;
			if (m_path != null)
			{
				m_path.Clear();
			}
			setIdle();
		}
	}

	#endregion

	#region Movement

	/// <summary>
	/// Walks to a field; false (and no move) when there is no path.
	/// </summary>
	public bool Goto(Field target)
	{
		return Goto_internal(null, target, 0f);
	}

	/// <summary>
	/// Walks to an object's field, reusing the path findPath cached for it; false when unreachable.
	/// </summary>
	public bool Goto(ObjectBase target, float delay = 0f)
	{
		if (target == null)
		{
			return false;
		}
		return Goto_internal(target, target.ParentField, delay);
	}

	/// <summary>
	/// Shared body of the Goto forms; the creature stands delay seconds before the first leg.
	/// </summary>
	protected bool Goto_internal(ObjectBase targetObj, Field targetField, float delay)
	{
		if (targetField == null || m_ParentField == null)
		{
			return false;
		}

		List<Field> path = null;
		if (targetObj != null && targetObj == m_CachedPathTarget && m_CachedPath != null
			&& m_CachedPath.Count > 0 && m_CachedPath[m_CachedPath.Count - 1] == m_ParentField)
		{
			path = m_CachedPath;
		}
		else
		{
			path = Singleton<PathfindingManager>.Instance.FindPath(m_ParentField, targetField, this, false, targetObj);
		}
		m_CachedPath = null;
		m_CachedPathTarget = null;
		if (path.Count == 0)
		{
			return false;
		}

		CancelInvoke("onGoBackHomeEvent");
		m_GoingHome = false;
		m_ArrivedAtTarget = false;
		m_TargetObj = targetObj;
		m_TargetField = targetField;
		if (targetObj != null && IsPlayerCreature)
		{
			Busy = true;
		}
		if (m_IsAtHome)
		{
			leaveHome();
		}

		m_path = new List<Field>(path);
		// the start field is where the creature already is
		m_path.RemoveAt(m_path.Count - 1);
		if (m_path.Count > 0)
		{
			Field next = m_path[m_path.Count - 1];
			m_path.RemoveAt(m_path.Count - 1);
			beginLeg(next, delay);
		}
		else
		{
			// already on the target field: a last leg to its centre
			beginLeg(m_ParentField, delay);
		}
		setAnimation(getRunAnimationName());
		return true;
	}

	/// <summary>
	/// One direct leg to a neighbouring (or the current) field, without a path search.
	/// </summary>
	public void Goto_simple(Field target)
	{
		if (target == null)
		{
			return;
		}
		if (m_path == null)
		{
			m_path = new List<Field>();
		}
		m_path.Clear();
		m_GoingHome = false;
		m_ArrivedAtTarget = false;
		m_TargetObj = null;
		m_TargetField = target;
		if (m_IsAtHome)
		{
			leaveHome();
		}
		beginLeg(target, 0f);
	}

	/// <summary>
	/// Starts a leg from the current position to the field; the creature counts as standing on
	/// that field from now on.
	/// </summary>
	private void beginLeg(Field next, float delay)
	{
		Field from = m_ParentField;
		if (from != next)
		{
			m_PreviousField = from;
			m_ParentField = next;
			updateBoat(from, next);
		}

		m_data = new MoveData();
		m_data.Begin = transform.position;
		m_data.End = next.transform.position + Offset;
		m_data.StartTime = Time.time + delay;
		m_data.Length = Vector3.Distance(m_data.Begin, m_data.End);
		if (m_data.Length > 0f)
		{
			LookAt(m_data.End);
		}
	}

	/// <summary>
	/// A speed change in the middle of a leg restarts the leg from where the creature is.
	/// </summary>
	protected void restartLeg()
	{
		if (m_data != null && Time.time > m_data.StartTime)
		{
			m_data.Begin = transform.position;
			m_data.StartTime = Time.time;
			m_data.Length = Vector3.Distance(m_data.Begin, m_data.End);
		}
	}

	protected virtual void FixedUpdate()
	{
		if (m_data != null)
		{
			// A zero-length leg ends as soon as it starts.
			float t = m_data.Length > 0f
				? (Time.time - m_data.StartTime) * m_Speed * WORKER_SPEED_MOD / m_data.Length
				: (Time.time >= m_data.StartTime ? 1f : 0f);
			if (t >= 1f)
			{
				transform.position = m_data.End;
				followBoat();
				Step();
			}
			else
			{
				transform.position = Vector3.Lerp(m_data.Begin, m_data.End, t);
				followBoat();
			}
		}

		if (renderer != null && renderer.enabled)
		{
			_sfx.Update(transform);
		}
	}

	/// <summary>
	/// A leg has ended: the next field of the path starts the next leg, or the walk is over.
	/// A leg built without a path (Crow) ends here too.
	/// </summary>
	protected virtual void Step()
	{
		if (m_path != null && m_path.Count > 0)
		{
			Field next = m_path[m_path.Count - 1];
			m_path.RemoveAt(m_path.Count - 1);
			beginLeg(next, 0f);
		}
		else
		{
			m_data = null;
			OnArrival(m_TargetField != null ? m_TargetField : m_ParentField);
		}
	}

	/// <summary>
	/// The walk is over. Public, since iTween sends it by name with the field.
	/// </summary>
	public virtual void OnArrival(Field target)
	{
		if (m_GoingHome && m_Home != null && target == m_Home.ParentField)
		{
			m_GoingHome = false;
			OnHomeReturn();
		}
		else if (m_TargetObj != null)
		{
			TargetReached(m_TargetObj);
		}
		else if (IsPlayerCreature)
		{
			setIdle();
		}
	}

	/// <summary>
	/// On the target's field: face it, then hand over to the object.
	/// </summary>
	public virtual void TargetReached(ObjectBase target)
	{
		faceObject(target);
		m_LastTargetObj = target;
		m_ArrivedAtTarget = true;
		releaseReservation();
		target.OnCreatureArrived(this);
	}

	public virtual bool CanWalkOn(Field field)
	{
		return true;
	}

	/// <summary>
	/// World units per second.
	/// </summary>
	public float GetSpeed()
	{
		return m_Speed * WORKER_SPEED_MOD;
	}

	protected virtual void UpdateSpeed()
	{
		BalanceManager.CreatureData balance = m_CreatureData != null ? m_CreatureData.Balance : null;
		if (balance != null)
		{
			m_Speed = balance.Speed;
		}
	}

	/// <summary>
	/// Faces the point: 16 sectors, 0 = north, clockwise (4 east, 8 south, 12 west).
	/// </summary>
	public void LookAt(Vector3 point)
	{
		if (m_CreatureData == null)
		{
			return;
		}
		float dx = point.x - transform.position.x;
		float dy = point.y - transform.position.y;
		if (dx == 0f && dy == 0f)
		{
			return;
		}
		float angle = Mathf.Atan2(dx, dy) * Mathf.Rad2Deg + LookAtOffset;
		angle %= 360f;
		if (angle < 0f)
		{
			angle += 360f;
		}
		m_CreatureData.Direction = (int)(angle / DIRECTION_SECTOR) % DIRECTIONS;
	}

	public void LookAt(Field field)
	{
		if (field != null)
		{
			LookAt(field.transform.position + Offset);
		}
	}

	/// <summary>
	/// Faces an object; the work direction forced by the field wins (N, NE, ... NW or 0-15).
	/// </summary>
	private void faceObject(ObjectBase obj)
	{
		if (m_ParentField != null && !string.IsNullOrEmpty(m_ParentField.ForceWorkDir) && m_CreatureData != null)
		{
			string[] names = { "N", "NE", "E", "SE", "S", "SW", "W", "NW" };
			string dir = m_ParentField.ForceWorkDir.Trim().ToUpper();
			int index = System.Array.IndexOf(names, dir);
			int value;
			if (index >= 0)
			{
				m_CreatureData.Direction = index * 2;
				return;
			}
			if (int.TryParse(dir, out value))
			{
				m_CreatureData.Direction = value;
				return;
			}
		}
		if (obj != null)
		{
			LookAt(obj.transform.position);
		}
	}

	#endregion

	#region Boats

	/// <summary>
	/// Boarding, riding and leaving a boat when a leg crosses the shore. A creature stepping from
	/// land onto water takes the boat waiting there; the boat follows it over the water and stays on
	/// the last water field when the creature steps back on land.
	/// </summary>
	private void updateBoat(Field from, Field to)
	{
		if (from == null || to == null)
		{
			return;
		}
		if (m_InBoat == null)
		{
			if (to.IsWater && !from.IsWater)
			{
				Boat boat = to.getBoatObject(this);
				if (boat == null)
				{
					boat = to.getBoatObject();
				}
				if (boat != null)
				{
					boat.assignUser(this);
					m_InBoat = boat;
				}
			}
		}
		else if (to.IsWater)
		{
			from.clearBoatReservation();
			m_InBoat.moveTo(to);
			to.reserveForBoat(m_InBoat, this);
		}
		else
		{
			from.clearBoatReservation();
			m_InBoat.releaseUser();
			m_InBoat = null;
		}
	}

	/// <summary>
	/// The boat moves with its rider on legs from water to water.
	/// </summary>
	private void followBoat()
	{
		if (m_InBoat != null && m_PreviousField != null && m_PreviousField.IsWater && m_ParentField != null && m_ParentField.IsWater)
		{
			Vector3 position = transform.position - Offset;
			m_InBoat.transform.position = new Vector3(position.x, position.y, m_InBoat.transform.position.z);
		}
	}

	#endregion

	#region Home

	/// <summary>
	/// Stores the home; a home that has a head for this creature shows it while it is at home.
	/// </summary>
	public void setHome(HomeObject home)
	{
		m_Home = home;
		if (home != null && m_CreatureData != null && home.m_HeadPrefabs != null
			&& home.m_HeadPrefabs.Exists(head => head.HeadName == m_CreatureData.BalanceID))
		{
			home.AddHead(this, m_CreatureData.BalanceID);
		}
	}

	public void GotoHome()
	{
		if (m_Home == null || m_Home.ParentField == null || m_IsAtHome)
		{
			return;
		}
		if (Goto(m_Home.ParentField))
		{
			m_GoingHome = true;
		}
	}

	/// <summary>
	/// Arrived at the home field after GotoHome: hand over what is carried and go inside.
	/// True when the creature is off the map.
	/// </summary>
	protected virtual bool OnHomeReturn()
	{
		deliverCarried(false, 0);
		IsAtHome = true;
		ChangeVisibility(false);
		Busy = false;
		if (m_Home != null)
		{
			m_Home.OnHomeEnter(this);
		}
		return true;
	}

	private void leaveHome()
	{
		m_IsAtHome = false;
		ChangeVisibility(true);
		if (m_Home != null)
		{
			m_Home.OnHomeLeave(this);
		}
	}

	/// <summary>
	/// The delayed "nothing left to do, go home" after a job (invoked by name).
	/// </summary>
	protected void onGoBackHomeEvent()
	{
		if (!Busy)
		{
			GotoHome();
		}
	}

	#endregion

	#region Jobs

	/// <summary>
	/// Computes and caches the path to the object's field; false when there is none.
	/// </summary>
	public bool findPath(ObjectBase target, bool first, bool second)
	{
		if (target == null || target.ParentField == null || m_ParentField == null)
		{
			return false;
		}
		PathfindingManager.Path path = Singleton<PathfindingManager>.Instance.FindPath(m_ParentField, target.ParentField, this, false, target);
		if (path.Count == 0)
		{
			return false;
		}
		m_CachedPath = path;
		m_CachedPathTarget = target;
		CachedDistanceToTarget = PathfindingManager.GetLength(path);
		return true;
	}

	public void clearCachedPath()
	{
		m_CachedPath = null;
		m_CachedPathTarget = null;
		CachedDistanceToTarget = 0f;
		releaseReservation();
	}

	/// <summary>
	/// Blocks the field the cached path leads to, so the next creature of the same order plans
	/// around it; released on arrival, on clearCachedPath and on BreakAction.
	/// </summary>
	public void performMultijobReserveOnCachedPath()
	{
		if (m_CachedPath == null || m_CachedPath.Count == 0)
		{
			return;
		}
		releaseReservation();
		m_ReservedField = m_CachedPath[0];
		m_ReservedField.setMultijobReserve(true);
	}

	private void releaseReservation()
	{
		if (m_ReservedField != null)
		{
			m_ReservedField.setMultijobReserve(false);
			m_ReservedField = null;
		}
	}

	/// <summary>
	/// Factor (>= 1) on the work time of the job about to start. Each job draws one action from
	/// the registered water tank; an empty tank slows the job down.
	/// </summary>
	public float GetWorkTimeFactor()
	{
		m_TankSlowdown = false;
		if (m_RegisteredWaterTank != null && m_RegisteredWaterTank.DeductAction())
		{
			m_TankSlowdown = true;
			return WaterTank.WATERTANK_WORK_SLOWDOWN_FACTOR;
		}
		return 1f;
	}

	public void RegisterWaterTank(WaterTank tank)
	{
		m_RegisteredWaterTank = tank;
	}

	public void OnActionStarted(ObjectBase obj)
	{
		CurrentActionObject = obj;
		m_workInProgress = true;
		faceObject(obj);
	}

	public virtual void OnActionFinished(ObjectBase obj)
	{
		m_workInProgress = false;
		CurrentActionObject = null;
		m_LastTargetObj = obj;
		m_TargetObj = null;
		m_ArrivedAtTarget = false;
	}

	/// <summary>
	/// Delivers what is carried, the resources raised by the boost of a boosted storage. A creature
	/// released by a wasp (called without arguments, carrying nothing) goes on with the job it was
	/// walking to or waiting at; otherwise it goes on as after a finished job.
	/// </summary>
	public void OnStorageArrival(bool boosted = false, int boostValue = 0)
	{
		bool delivered = isCarrying();
		deliverCarried(boosted, boostValue);
		if (!delivered && m_TargetObj != null && (m_data != null || m_ArrivedAtTarget))
		{
			return;
		}
		m_TargetObj = null;
		m_ArrivedAtTarget = false;
		onJobDone();
	}

	/// <summary>
	/// Nothing more to do for the job: free again.
	/// </summary>
	protected virtual void onJobDone()
	{
		Busy = false;
		setIdle();
	}

	protected void deliverCarried(bool boosted, int boostValue)
	{
		ResourceManager resources = Singleton<ResourceManager>.Instance;
		if (m_CarriedCosts != null)
		{
			int[] amounts = (int[])m_CarriedCosts.Clone();
			for (int i = 0; boosted && i < amounts.Length; i++)
			{
				if (amounts[i] > 0)
				{
					amounts[i] += boostValue;
				}
			}
			m_CarriedCosts = null;
			resources.AddResources(amounts, gameObject);
		}
		if (m_CarriedSpecialCosts != null)
		{
			int[] amounts = m_CarriedSpecialCosts;
			m_CarriedSpecialCosts = null;
			resources.AddSpecialResources(amounts, gameObject);
		}
		m_carriedObject = null;
	}

	/// <summary>
	/// Aborts the walk where the creature stands. The job it was going to stays its target, so that
	/// the creature can take it up again (after a daze) or drop it with the next Goto (recall home).
	/// </summary>
	public void BreakAction()
	{
		CancelInvoke("onGoBackHomeEvent");
		m_data = null;
		if (m_path != null)
		{
			m_path.Clear();
		}
		m_GoingHome = false;
		clearCachedPath();
		Busy = isCarrying();
	}

	/// <summary>
	/// Takes up the job it was walking to when it was stopped.
	/// </summary>
	private void resumeJob()
	{
		if (m_data == null && m_TargetObj != null && !m_ArrivedAtTarget && !Dazed && m_TargetObj.isDead())
		{
			Goto(m_TargetObj);
		}
	}

	#endregion

	#region Dazing and enemies

	/// <summary>
	/// Started by a scorpion on its victim: stunned in place, then the walk goes on, then a
	/// cooldown in which it cannot be dazed again. The work runs on the victim itself, so that it
	/// ends even when the scorpion is gone meanwhile.
	/// </summary>
	public IEnumerator Daze(Scorpion attacker)
	{
		StartCoroutine(dazed(attacker.SCORPION_DAZE_DURATION, attacker.SCORPION_DAZE_COOLDOWN));
		yield break;
	}

	private IEnumerator dazed(float duration, float cooldown)
	{
		Dazed = true;
		MoveData leg = m_data;
		m_data = null;
		setAnimation("General", "Daze", 1f, 0f);

		yield return new WaitForSeconds(duration);

		Dazed = false;
		if (leg != null && m_data == null)
		{
			// the interrupted leg goes on from where the creature stands
			m_data = leg;
			m_data.Begin = transform.position;
			m_data.StartTime = Time.time;
			m_data.Length = Vector3.Distance(m_data.Begin, m_data.End);
			setAnimation(getRunAnimationName());
		}
		else if (m_data == null && !m_workInProgress)
		{
			setIdle();
		}
		StartCoroutine(notDazeable(cooldown));
	}

	/// <summary>
	/// Started by a wasp when it lets go: the interrupted walk to a job is taken up again, and the
	/// creature cannot be dazed for a while (run on the creature, since the wasp may be gone).
	/// </summary>
	public IEnumerator DazeCooldown()
	{
		resumeJob();
		StartCoroutine(notDazeable(Wasp.DAZE_COOLDOWN));
		yield break;
	}

	private IEnumerator notDazeable(float seconds)
	{
		CanBeDazed = false;
		yield return new WaitForSeconds(seconds);
		// a creature held again meanwhile stays undazeable until that daze lets go
		CanBeDazed = !Dazed;
	}

	/// <summary>
	/// Victim side of a theft: no other burglar robs it for a while.
	/// </summary>
	public IEnumerator Pickpocket()
	{
		StartCoroutine(robbed());
		yield break;
	}

	private IEnumerator robbed()
	{
		m_PickpocketCooldown = true;
		yield return new WaitForSeconds(Burglar.BURGLAR_PICKPOCKET_COOLDOWN);
		m_PickpocketCooldown = false;
	}

	/// <summary>
	/// Rank among overlapping click hits (higher wins, 0 = never hit).
	/// </summary>
	public virtual int GetRaycastPriority()
	{
		return 2;
	}

	#endregion

	#region Animation and visibility

	public void setAnimation(string animName, string state = null, float time = 1f, float normalizedTime = 0f)
	{
		if (m_CreatureData == null || m_CreatureData.Animations == null || m_CreatureData.Animations.Count == 0)
		{
			return;
		}
		m_CreatureData.setAnimation(animName, state, time, normalizedTime);
	}

	public void setIdle()
	{
		setAnimation("General", "Idle", 1f, 0f);
	}

	public virtual string getRunAnimationName()
	{
		return "Run";
	}

	public void ChangeVisibility(bool visible)
	{
		Utils.SetVisible(gameObject, visible);
	}

	#endregion
}
