using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's creatures. A worker takes the gains of an object it finished, carries them to a
/// storage or home, and asks the chain for its next task. A Worker on a child of a Stand is that
/// stand's worker figure instead: it is connected to the stand and never takes jobs.
/// </summary>
public class Worker : CreatureBase
{
	// seconds a worker with nothing left to do waits before it walks home
	private const float GO_HOME_DELAY = 0.5f;

	private bool m_IsStandWorker;
	private bool m_IsBonusWorker;
	private bool m_ThiefModeEscaping;
	private Field m_StartField;

	public int[] CarriedObjectCosts
	{
		get { return m_CarriedCosts; }
	}

	public int[] CarriedObjectSpecialCosts
	{
		get { return m_CarriedSpecialCosts; }
	}

	/// <summary>
	/// This worker exists because of the "+1 worker" bonus (set by its home when it spawns it).
	/// </summary>
	public bool IsBonusWorker
	{
		get { return m_IsBonusWorker; }
		set { m_IsBonusWorker = value; }
	}

	public bool ThiefModeEscaping
	{
		get { return m_ThiefModeEscaping; }
	}

	protected override void Awake()
	{
		base.Awake();
		m_HumanResourceType = HumanResourceType.Worker;

		Stand stand = transform.parent != null ? transform.parent.GetComponent<Stand>() : null;
		if (stand != null)
		{
			m_IsStandWorker = true;
			stand.ConnectStandWorker(gameObject);
			return;
		}

		EventManager events = Singleton<EventManager>.Instance;
		events.Bind(GameEvent.BurglarNotifiesActor, this, delegate(object param) { OnBurglarNotifiesActor(); });
		events.Bind(GameEvent.ScorpionNotifiesActor, this, delegate(object param) { OnScorpionNotifiesActor(); });
		events.Bind(GameEvent.BonusFastRun, this, delegate(object param) { OnBonusFastRun(); });
		registerThiefModeWorker();
	}

	/// <summary>
	/// A worker placed in the level (no home) stands visible on its field and joins the creature
	/// pool; in coin frenzy one standing where nobody can reach it is a friend waiting to be freed.
	/// </summary>
	protected virtual void Start()
	{
		if (m_IsStandWorker)
		{
			return;
		}
		registerThiefModeWorker();
		if (ParentField == null)
		{
			ParentField = Field.FindNearest(this);
		}
		m_StartField = ParentField;

		if (m_Home == null)
		{
			IsAtHome = false;
			ChangeVisibility(true);
			setIdle();
			if (GameWorld.Instance != null && GameWorld.Instance.CoinFrenzy && !ParentField.IsReachable)
			{
				ParentField.setCoinFrenzyWorkerNeedsUnlocking(this);
				GameWorld.Instance.CoinFrenzyTotalFriends++;
			}
			else
			{
				Singleton<ResourceManager>.Instance.AddHumanResource(CreatureType, this);
			}
		}
	}

	private void registerThiefModeWorker()
	{
		if (GameWorld.Instance != null && GameWorld.Instance.ThiefMode)
		{
			GameWorld.Instance.ThiefModeWorker = this;
		}
	}

	public override int GetRaycastPriority()
	{
		// workers never take clicks
		return 0;
	}

	protected override void UpdateSpeed()
	{
		base.UpdateSpeed();
		if (BonusMenu.FastRun)
		{
			// the bonus modifier scales times (0.5 = half the time), so it divides the speed
			m_Speed /= BonusMenu.Instance.GetModifier("fastRun");
		}
	}

	private void OnBonusFastRun()
	{
		UpdateSpeed();
		restartLeg();
	}

	private void OnBurglarNotifiesActor()
	{
		if (!IsAtHome)
		{
			Singleton<EventManager>.Instance.Trigger(GameEvent.ActorNotifiesBurglar, this);
		}
	}

	private void OnScorpionNotifiesActor()
	{
		if (!IsAtHome)
		{
			Singleton<EventManager>.Instance.Trigger(GameEvent.ActorNotifiesScorpion, this);
		}
	}

	/// <summary>
	/// Every field stepped on is announced to the scorpions; in thief mode the guards check whether
	/// the thief came too close.
	/// </summary>
	protected override void Step()
	{
		base.Step();
		if (!IsAtHome)
		{
			Singleton<EventManager>.Instance.Trigger(GameEvent.ActorNotifiesScorpion, this);
		}
		if (GameWorld.Instance != null && GameWorld.Instance.ThiefMode && GameWorld.Instance.ThiefModeWorker == this)
		{
			GameWorld.Instance.ThiefMode_CheckCatchToleration();
		}
	}

	public override void OnArrival(Field target)
	{
		base.OnArrival(target);
		if (m_ThiefModeEscaping)
		{
			m_ThiefModeEscaping = false;
			m_BlockActions = false;
		}
	}

	#region Jobs

	public override void OnActionFinished(ObjectBase obj)
	{
		base.OnActionFinished(obj);
		collectGains(obj);
		if (isCarrying())
		{
			gotoDelivery();
		}
		else
		{
			onJobDone();
		}
	}

	/// <summary>
	/// Takes the positive entries of the object's costs, once per object.
	/// </summary>
	private void collectGains(ObjectBase obj)
	{
		if (obj == null || obj.GaveResource)
		{
			return;
		}
		obj.GaveResource = true;
		m_CarriedCosts = addGains(m_CarriedCosts, obj.getObjectCosts());
		m_CarriedSpecialCosts = addGains(m_CarriedSpecialCosts, obj.getObjectSpecialCosts());
	}

	/// <summary>
	/// Adds the positive amounts to what is carried; null while nothing is carried.
	/// </summary>
	private static int[] addGains(int[] carried, int[] amounts)
	{
		if (amounts == null)
		{
			return carried;
		}
		for (int i = 0; i < amounts.Length; i++)
		{
			if (amounts[i] > 0)
			{
				if (carried == null)
				{
					carried = new int[amounts.Length];
				}
				carried[i] += amounts[i];
			}
		}
		return carried;
	}

	/// <summary>
	/// Carries the gains to the nearest built storage, or home. Without either they are
	/// delivered where the worker stands.
	/// </summary>
	private void gotoDelivery()
	{
		Busy = true;
		PathfindingManager paths = Singleton<PathfindingManager>.Instance;
		Storage nearest = null;
		float nearestLength = float.MaxValue;
		if (m_Home != null && m_Home.ParentField != null)
		{
			List<Field> homePath = paths.FindPath(ParentField, m_Home.ParentField, this, false);
			if (homePath.Count > 0)
			{
				nearestLength = PathfindingManager.GetLength(homePath);
			}
		}
		foreach (Storage storage in FindObjectsOfType<Storage>())
		{
			if (storage.isDead())
			{
				continue;
			}
			List<Field> path = paths.FindPath(ParentField, storage.ParentField, this, false, storage);
			if (path.Count > 0 && PathfindingManager.GetLength(path) < nearestLength)
			{
				nearest = storage;
				nearestLength = PathfindingManager.GetLength(path);
			}
		}

		if (nearest != null && Goto(nearest))
		{
			return;
		}
		GotoHome();
		if (m_data == null)
		{
			OnStorageArrival();
		}
	}

	/// <summary>
	/// Free again: the next chained task, or home after a short wait.
	/// </summary>
	protected override void onJobDone()
	{
		Busy = false;
		if (Singleton<ChainManager>.Instance.startNextChainedTask(this))
		{
			return;
		}
		setIdle();
		Invoke("onGoBackHomeEvent", GO_HOME_DELAY);
	}

	/// <summary>
	/// A worker that comes home is free for the chain again, unless its home took it away.
	/// </summary>
	protected override bool OnHomeReturn()
	{
		base.OnHomeReturn();
		List<CreatureBase>[] pool = Singleton<ResourceManager>.Instance.GetCreatureList();
		List<CreatureBase> ofType = pool != null ? pool[(int)CreatureType] : null;
		if (ofType != null && ofType.Contains(this))
		{
			Singleton<ChainManager>.Instance.startNextChainedTask(this);
		}
		return true;
	}

	#endregion

	#region Level end and thief mode

	/// <summary>
	/// The level is over: what is still carried counts at once.
	/// </summary>
	protected override void OnLevelFinished()
	{
		if (isCarrying())
		{
			deliverCarried(false, 0);
		}
		base.OnLevelFinished();
	}

	/// <summary>
	/// Happy end: the worker cheers beside its home instead of the heads.
	/// </summary>
	public void setHappy()
	{
		if (m_Home != null)
		{
			m_Home.HideAllHeads();
		}
		setAnimation("General", "Happy", 1f, 0f);
	}

	/// <summary>
	/// Caught by a guard in thief mode: the job is dropped and the thief runs back to where it
	/// started; until it is there it takes no orders.
	/// </summary>
	public void ThiefModeEscape()
	{
		m_ThiefModeEscaping = true;
		m_BlockActions = true;
		GameWorld.Instance.ThiefModeTrophyCaughtCounter++;
		BreakAction();
		Busy = false;
		Field back = m_StartField != null ? m_StartField : (m_Home != null ? m_Home.ParentField : null);
		if (back == null || !Goto(back))
		{
			m_ThiefModeEscaping = false;
			m_BlockActions = false;
			setIdle();
		}
	}

	#endregion
}
