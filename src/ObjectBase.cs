using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The base of every clickable map object. It ties together the object's balance data
/// (LevelObject), its look (FrameAssist), its per-instance settings (DynamicFields) and its grid
/// cell, and runs the click: checks, payment, queueing in the ChainManager and the bookkeeping of
/// the creatures sent to it. "Dead" means the unfinished, workable state.
/// </summary>
public class ObjectBase : StateBehaviour
{
	// Pulse of the "this can't be done" glow; one pulse lasts GLOW_TIME, the glow ends after four.
	public static readonly float GLOW_TIME = 0.25f;
	public static readonly Hashtable GLOW_PARAMS = iTween.Hash("color", new Color(1f, 0.4f, 0.4f),
	                                                           "time", GLOW_TIME,
	                                                           "looptype", iTween.LoopType.pingPong);

	/// <summary>
	/// While set, map objects take no hover and no clicks, except those with EnableCollision.
	/// </summary>
	public static bool IgnoreCollisionsOnObjects { get; set; }

	// the level at or below which vandals cannot damage the object
	public int m_DegradeLimit = 0;

	protected LevelObject m_LevelObject;
	protected FrameAssist m_FrameAssist;
	protected DynamicFields m_DynamicFields;
	protected ObstacleCreature m_ControllingCreature;
	protected Stand m_OwnerStand;
	protected NicoleBoat m_OwnerNicole;
	protected IntervalSfx _sfx = new IntervalSfx();
	protected ParticleSystem m_FinishFx;
	protected ParticleSystem m_goalStars;
	protected GameObject m_ChainTick;

	protected int[] m_CustomObjectCosts;
	protected Dictionary<HumanResourceType, int> m_CreatureTypesList = new Dictionary<HumanResourceType, int>();
	protected int m_HasWater;

	protected int m_CreaturesNeeded;
	protected int m_CreaturesSent;
	protected int m_CreaturesArrived;
	protected List<CreatureBase> m_CreaturesArrivedTable = new List<CreatureBase>();

	protected bool m_IsAttacked;
	protected bool m_AllowActionWhenNotReachable;

	private Field m_ParentField;
	private bool m_Chained;
	private bool m_EnableCollision;
	private List<CreatureBase> m_CreaturesSentTable = new List<CreatureBase>();
	private int[] m_PaidCosts;
	private int[] m_PaidSpecialCosts;
	private float m_IndicatorWidth;
	private Vector3 m_IndicatorPosition;

	#region Lifecycle

	protected virtual void Awake()
	{
		m_LevelObject = GetComponent<LevelObject>();
		m_FrameAssist = GetComponent<FrameAssist>();
		m_DynamicFields = GetComponent<DynamicFields>();
		m_ControllingCreature = GetComponent<ObstacleCreature>();
		readCreatureTypes();
		// A creature's stand-in holds its field from the start; the creature may free it in its own
		// Awake or at once when spawned (ObstacleCreatureFake.clearFieldLock).
		if (m_ControllingCreature != null && ParentField != null)
		{
			ParentField.AssignObject(this);
		}
	}

	protected virtual void Start()
	{
		Field field = ParentField;
		if (field != null && m_ControllingCreature == null)
		{
			field.AssignObject(this);
		}
		// isDead sets the collider to match the frame.
		isDead();

		Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, param => OnLevelFinished());
		Singleton<EventManager>.Instance.Bind(GameEvent.OutroDialogue, this, param => OnOutroDialogue());
	}

	protected virtual void OnDestroy()
	{
		// the singleton might be gone before this object
		if (Singleton<EventManager>.Instance != null)
		{
			Singleton<EventManager>.Instance.Unbind(this);
		}
		if (m_ParentField != null)
		{
			m_ParentField.RemoveObject(this);
		}
		if (m_ChainTick != null)
		{
			Destroy(m_ChainTick);
		}
		if (m_FinishFx != null)
		{
			Destroy(m_FinishFx.gameObject);
		}
		if (m_goalStars != null)
		{
			Destroy(m_goalStars.gameObject);
		}
	}

	private void Update()
	{
		if (renderer != null && renderer.isVisible)
		{
			_sfx.Update(transform);
		}
	}

	/// <summary>
	/// Hooks for the end of the level and the start of the outro dialogue; bound in Start.
	/// </summary>
	protected virtual void OnLevelFinished()
	{
	}

	protected virtual void OnOutroDialogue()
	{
	}

	#endregion

	#region Identity and saved state

	public override string UniqueID
	{
		get { return string.Format("{0}_{1}_{2}", name, (int)transform.position.x, (int)transform.position.y); }
	}

	public override void Save(StateContext ctx)
	{
		base.Save(ctx);
		ctx["frame"] = m_FrameAssist.Frame;
		ctx["hasWater"] = m_HasWater;
	}

	public override void Load(StateContext ctx)
	{
		base.Load(ctx);
		SetFrame(Convert.ToInt32(ctx["frame"]));
		m_HasWater = Convert.ToInt32(ctx["hasWater"]);
		resetCreatureCounters();
	}

	#endregion

	#region Components and ownership

	public LevelObject ObjectLevelObject
	{
		get
		{
			// Field.FindNearest may ask before Awake has run on this object.
			if (m_LevelObject == null)
			{
				m_LevelObject = GetComponent<LevelObject>();
			}
			return m_LevelObject;
		}
	}

	/// <summary>
	/// The grid cell of the object; the nearest field unless one was set. Setting it does not
	/// register the object with the field.
	/// </summary>
	public Field ParentField
	{
		get
		{
			if (m_ParentField == null)
			{
				m_ParentField = Field.FindNearest(this);
			}
			return m_ParentField;
		}
		set { m_ParentField = value; }
	}

	public void setOwnedByStand(Stand stand)
	{
		m_OwnerStand = stand;
	}

	public void setOwnedByNicole(NicoleBoat boat)
	{
		m_OwnerNicole = boat;
	}

	/// <summary>
	/// Set once the gains of this object were handed to an arrived worker, so a group takes them
	/// only once. Cleared with the creature counters, whenever the object is made workable anew.
	/// </summary>
	public bool GaveResource { get; set; }

	#endregion

	#region Dead and alive, frames

	public virtual bool isDead()
	{
		return m_FrameAssist.Frame == 0;
	}

	/// <summary>
	/// A dead object that creatures can walk through does not block its field.
	/// </summary>
	public virtual bool isRunThrough()
	{
		return false;
	}

	/// <summary>
	/// Switches the frame. An object opened on a reachable field (a stand or storage whose level
	/// rises after its action) lets reachability flow on from there.
	/// </summary>
	public void SetFrame(int frame)
	{
		m_FrameAssist.Frame = frame;
		Field field = ParentField;
		if (field != null && field.IsReachable)
		{
			field.makeReachable();
		}
	}

	/// <summary>
	/// Switches to the living frame. The creatures that did the work stay counted: a raft's cargo
	/// is made alive while its action finishes, before those creatures are told
	/// (Raft.OnFakeActionFinished).
	/// </summary>
	public void makeAlive()
	{
		SetFrame(1);
	}

	/// <summary>
	/// Back to frame 0, workable again. Reachability is left to the caller.
	/// </summary>
	public void makeDead()
	{
		SetFrame(0);
		resetCreatureCounters();
	}

	/// <summary>
	/// Points the object at other balance data. keepProgress keeps the creatures already sent or
	/// arrived; resetToDead returns it to frame 0.
	/// </summary>
	public void switchSubType(string balanceId, bool resetToDead = false, bool keepProgress = false)
	{
		m_LevelObject.BalanceID = balanceId;
		m_CustomObjectCosts = null;
		readCreatureTypes();

		if (!keepProgress)
		{
			resetCreatureCounters();
		}
		if (resetToDead)
		{
			SetFrame(0);
		}
	}

	#endregion

	#region Balance-derived action data

	/// <summary>
	/// The five basic costs (negative) and gains (positive), indexed by ResourceType. Half price
	/// halves the costs, rounding towards the larger cost.
	/// </summary>
	public virtual int[] getObjectCosts()
	{
		int[] costs;
		if (m_CustomObjectCosts != null)
		{
			costs = (int[])m_CustomObjectCosts.Clone();
		}
		else if (m_LevelObject != null && m_LevelObject.Balance != null)
		{
			costs = (int[])m_LevelObject.Balance.Costs.Clone();
		}
		else
		{
			costs = new int[5];
		}

		if (BonusMenu.HalfPrice)
		{
			for (int i = 0; i < costs.Length; i++)
			{
				costs[i] = costs[i] < 0 ? Mathf.FloorToInt((float)costs[i] / 2f) : costs[i];
			}
		}
		return costs;
	}

	/// <summary>
	/// The six special costs and gains, indexed by SpecialResourceType (water, time, cash, score,
	/// TNT, oxygen).
	/// </summary>
	public virtual int[] getObjectSpecialCosts()
	{
		if (m_LevelObject != null && m_LevelObject.Balance != null)
		{
			return (int[])m_LevelObject.Balance.SpecialCosts.Clone();
		}
		return new int[6];
	}

	public void SetCustomObjectCost(int[] costs)
	{
		m_CustomObjectCosts = costs;
	}

	/// <summary>
	/// Work time in milliseconds.
	/// </summary>
	protected virtual float getWorkTime()
	{
		return m_LevelObject.Balance.WorkTime;
	}

	public virtual string getObjectWorkAnimation()
	{
		return m_LevelObject.Balance.WorkAnim;
	}

	public virtual Dictionary<HumanResourceType, int> getCreatureTypesList()
	{
		return m_CreatureTypesList;
	}

	/// <summary>
	/// Water still to be brought; balance water is stored negative.
	/// </summary>
	public int getRemainingWaterCost()
	{
		if (m_LevelObject == null || m_LevelObject.Balance == null)
		{
			return 0;
		}
		return Math.Max(0, -m_LevelObject.Balance.Water - m_HasWater);
	}

	public int HasWater
	{
		get { return m_HasWater; }
	}

	public virtual bool IgnoreGoal()
	{
		return false;
	}

	private void readCreatureTypes()
	{
		m_CreatureTypesList = new Dictionary<HumanResourceType, int>();
		if (m_LevelObject != null && m_LevelObject.Balance != null)
		{
			foreach (KeyValuePair<HumanResourceType, int> pair in m_LevelObject.Balance.Creatures)
			{
				m_CreatureTypesList.Add(pair.Key, pair.Value);
			}
		}
		m_CreaturesNeeded = getCreatureTypesList().Values.Sum();
	}

	#endregion

	#region Creature bookkeeping

	/// <summary>
	/// A creature has reached the object. A Waterguy brings one unit of water while water is
	/// missing. The object leaves the chain once everyone needed is here.
	/// </summary>
	public virtual void OnCreatureArrived(CreatureBase creature)
	{
		m_CreaturesArrivedTable.Add(creature);
		m_CreaturesArrived++;

		if (creature.CreatureType == HumanResourceType.Waterguy && getRemainingWaterCost() > 0)
		{
			m_HasWater++;
		}

		if (m_CreaturesArrived == m_CreaturesNeeded)
		{
			Chained = false;
		}
		else if (m_CreaturesArrived > m_CreaturesNeeded)
		{
			Debug.LogError("ObjectBase::OnCreatureArrived ERROR: More actors arrived than needed!");
		}
	}

	protected bool haveAllCreaturesArrived()
	{
		return m_CreaturesArrived >= m_CreaturesNeeded;
	}

	public virtual bool areAnyCreaturesSent()
	{
		return m_CreaturesSent > 0;
	}

	public void resetCreatureCounters()
	{
		m_CreaturesSent = 0;
		m_CreaturesArrived = 0;
		m_CreaturesArrivedTable.Clear();
		m_CreaturesSentTable.Clear();
		m_CreaturesNeeded = getCreatureTypesList().Values.Sum();
		GaveResource = false;
	}

	/// <summary>
	/// How many creatures of the type are still to be sent.
	/// </summary>
	internal int CreaturesMissing(HumanResourceType type)
	{
		int needed;
		if (!getCreatureTypesList().TryGetValue(type, out needed))
		{
			return 0;
		}
		// The counter may have been zeroed directly (Stand at its max level).
		if (m_CreaturesSent == 0)
		{
			m_CreaturesSentTable.Clear();
		}
		return needed - m_CreaturesSentTable.Count(c => c.CreatureType == type);
	}

	internal int CreaturesArrived
	{
		get { return m_CreaturesArrived; }
	}

	/// <summary>
	/// Sends a creature chosen by ResourceManager.findBestCreatures to this object. A creature
	/// fake tells its creature that the player acts on it.
	/// </summary>
	internal bool SendCreature(CreatureBase creature)
	{
		if (!creature.Goto(this))
		{
			creature.clearCachedPath();
			return false;
		}
		if (m_CreaturesSent == 0 && m_ControllingCreature != null)
		{
			m_ControllingCreature.OnFakeActionStarted();
		}
		m_CreaturesSent++;
		m_CreaturesSentTable.Add(creature);
		return true;
	}

	/// <summary>
	/// Undoes a queued action: gives back what the click paid and sends the creatures home.
	/// </summary>
	internal void CancelAction()
	{
		Chained = false;
		if (m_PaidCosts != null)
		{
			Singleton<ResourceManager>.Instance.SubtractAllResources(m_PaidCosts, m_PaidSpecialCosts, true, gameObject);
			countComing(m_PaidSpecialCosts, -1);
			m_PaidCosts = null;
			m_PaidSpecialCosts = null;
		}
		foreach (CreatureBase creature in m_CreaturesSentTable.ToArray())
		{
			if (creature != null)
			{
				creature.BreakAction();
				creature.GotoHome();
			}
		}
		resetCreatureCounters();
	}

	#endregion

	#region The action

	/// <summary>
	/// The end of one action (invoked by name by Obstacle). Tells goals, tutorial and tooltip.
	/// </summary>
	protected virtual void OnActionFinish()
	{
		if (m_goalStars != null)
		{
			m_goalStars.Stop();
		}
		Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectActionFinish, this);
	}

	// No art exists for a work effect; the work is shown by the creatures' animation alone.
	protected void CreateWorkEffect()
	{
	}

	public void TriggerWorkEffect()
	{
	}

	protected void EndWorkEffect()
	{
	}

	/// <summary>
	/// An object that is already built at level start counts for the goals. Sent one frame later,
	/// once the goals listen.
	/// </summary>
	protected void CheckGoals()
	{
		Invoke("announceBuilt", 0f);
	}

	private void announceBuilt()
	{
		if (m_FrameAssist.Frame != 0)
		{
			Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectActionFinish, this);
		}
	}

	#endregion

	#region Hover and click

	public bool EnableCollision
	{
		set { m_EnableCollision = value; }
	}

	private bool takesMouse()
	{
		return !IgnoreCollisionsOnObjects || m_EnableCollision;
	}

	public virtual void OnSortedMouseEnter()
	{
		if (!takesMouse())
		{
			return;
		}
		IngameMenu.Instance.Tooltip.Target = this;
		IngameMenu.Instance.Indicator.Target = this;
	}

	public virtual void OnSortedMouseExit()
	{
		IngameMenu.Instance.Tooltip.Target = null;
		IngameMenu.Instance.Indicator.Target = null;
	}

	/// <summary>
	/// The click: checked in the order the cost tooltip names the problems; a refused click shows
	/// the problem and the inactive choice menu and makes the object glow.
	/// </summary>
	public virtual void OnSortedMouseUp()
	{
		if (!takesMouse() || GameWorld.Instance.IsLevelFinished)
		{
			return;
		}
		// A creature's stand-in without a balance row (the sailboat's) takes its click itself.
		if (!isDead() || Chained || areAnyCreaturesSent() || m_LevelObject.Balance == null)
		{
			return;
		}

		if (Tutorial.Instance != null)
		{
			Tutorial.Instance.OnObjectClicked(this);
		}

		if (!canStartAction())
		{
			ShowInactiveChoiceMenu();
			StartCoroutine(startGlowEvent());
			return;
		}

		scheduleAction();
	}

	private bool canStartAction()
	{
		ResourceManager resources = Singleton<ResourceManager>.Instance;
		IngameMenu menu = IngameMenu.Instance;

		if (!hasEnoughHumanResorces())
		{
			menu.showSubtitle(IngameSubtitles.SubtitleType.NoActors);
			return false;
		}

		if ((!IsReachable && !AllowActionWhenNotReachable) || SetIndicatorRed)
		{
			Singleton<AudioManager>.Instance.PlayFX("g_path_blocked", transform, 1.0f);
			menu.showSubtitle(IngameSubtitles.SubtitleType.NoAcess);

			// shows the way from the creatures' home up to where it is blocked
			CreatureBase creature = resources.FindFirstCreature(this);
			if (!SetIndicatorRed && creature != null && PathIndicator.Instance != null)
			{
				Field home = creature.Home != null ? creature.Home.ParentField : creature.ParentField;
				PathIndicator.Instance.BlinkTo(home, ParentField);
			}
			return false;
		}

		if (m_LevelObject.Balance.SpecialTag == "cantOpen")
		{
			menu.showSubtitle(IngameSubtitles.SubtitleType.CantOpen);
			return false;
		}

		if (!canAffordAction(true))
		{
			menu.showSubtitle(resources.GetMissingResourceSubtitleType(getObjectCosts()));
			if (Tutorial.Instance != null)
			{
				Tutorial.Instance.OnNotEnoughResources(this);
			}
			return false;
		}

		// Too much TNT or oxygen for the stand is shown by the stand itself; too little here.
		int[] specialCosts = getObjectSpecialCosts();
		if (!resources.CheckTntCount(specialCosts[(int)SpecialResourceType.Tnt], true))
		{
			if (specialCosts[(int)SpecialResourceType.Tnt] < 0)
			{
				menu.showSubtitle(IngameSubtitles.SubtitleType.NoTNT);
			}
			return false;
		}
		if (!resources.CheckOxygenCount(specialCosts[(int)SpecialResourceType.Oxygen], true))
		{
			if (specialCosts[(int)SpecialResourceType.Oxygen] < 0)
			{
				menu.showSubtitle(IngameSubtitles.SubtitleType.NoO2);
			}
			return false;
		}

		return true;
	}

	/// <summary>
	/// Pays the costs at once and queues the action; the ChainManager sends the creatures. Water is
	/// not paid: the Waterguys bring it.
	/// </summary>
	protected virtual void scheduleAction()
	{
		// copies, because some objects hand out their live arrays
		int[] costs = (int[])getObjectCosts().Clone();
		int[] specialCosts = (int[])getObjectSpecialCosts().Clone();
		specialCosts[(int)SpecialResourceType.Water] = 0;

		Singleton<ResourceManager>.Instance.SubtractAllResources(costs, specialCosts, false, gameObject);
		m_PaidCosts = costs;
		m_PaidSpecialCosts = specialCosts;
		countComing(specialCosts, 1);

		Singleton<ChainManager>.Instance.AddToChainList(this);
	}

	/// <summary>
	/// TNT and oxygen an action will bring count against the stands' room from the click on,
	/// until they are delivered (sign 1) or the action is undone (sign -1).
	/// </summary>
	private static void countComing(int[] specialCosts, int sign)
	{
		int tnt = specialCosts[(int)SpecialResourceType.Tnt];
		int oxygen = specialCosts[(int)SpecialResourceType.Oxygen];
		if (tnt > 0 && GameWorld.Instance.Demostand != null)
		{
			GameWorld.Instance.Demostand.IsComming += sign * tnt;
		}
		if (oxygen > 0 && GameWorld.Instance.DiverStand != null)
		{
			GameWorld.Instance.DiverStand.IsComming += sign * oxygen;
		}
	}

	/// <summary>
	/// Called when a click cannot be carried out; objects with a choice menu show it inactive.
	/// </summary>
	protected virtual void ShowInactiveChoiceMenu()
	{
	}

	#endregion

	#region Chain

	/// <summary>
	/// True while the object waits in the ChainManager queue, from the click until all its
	/// creatures have arrived; a tick is shown above it meanwhile.
	/// </summary>
	public virtual bool Chained
	{
		get { return m_Chained; }
		set
		{
			m_Chained = value;
			if (value)
			{
				if (m_ChainTick == null && IngameMenu.Instance.m_ChainTickPrefab != null)
				{
					m_ChainTick = Instantiate(IngameMenu.Instance.m_ChainTickPrefab, transform.position, Quaternion.identity) as GameObject;
					SwitchChainTick();
				}
			}
			else if (m_ChainTick != null)
			{
				Destroy(m_ChainTick);
				m_ChainTick = null;
			}
		}
	}

	/// <summary>
	/// Gives the tick its scared look (frame 1) in ghost mode, else the normal one (frame 0).
	/// </summary>
	public void SwitchChainTick()
	{
		if (m_ChainTick == null)
		{
			return;
		}
		FrameAssist tickFrames = m_ChainTick.GetComponent<FrameAssist>();
		if (tickFrames != null)
		{
			tickFrames.Frame = GameWorld.Instance.IsScaredMode ? 1 : 0;
		}
	}

	#endregion

	#region Damage and theft

	public bool IsAttacked
	{
		get { return m_IsAttacked; }
		set { m_IsAttacked = value; }
	}

	public bool IsBeingDestroyed { get; set; }

	public bool IsBeingStolen { get; set; }

	public virtual bool IsDamageable()
	{
		return false;
	}

	public virtual void BeforeDamageMe()
	{
	}

	/// <summary>
	/// Ends a vandal's attack; the subclasses downgrade the object before calling this.
	/// </summary>
	public virtual void DamageMe()
	{
		IsAttacked = false;
		IsBeingDestroyed = false;
		resetCreatureCounters();
	}

	#endregion

	#region Indicator, tooltip and reachability

	public bool IsReachable
	{
		get { return ParentField != null && ParentField.IsReachable; }
	}

	public bool AllowActionWhenNotReachable
	{
		get { return m_AllowActionWhenNotReachable; }
		set { m_AllowActionWhenNotReachable = value; }
	}

	public bool SetIndicatorRed { get; set; }

	public bool IndicatorValuesSet { get; private set; }

	public float IndicatorWidth
	{
		get { return m_IndicatorWidth; }
		set
		{
			m_IndicatorWidth = value;
			IndicatorValuesSet = true;
		}
	}

	public Vector3 IndicatorPosition
	{
		get { return m_IndicatorPosition; }
		set
		{
			m_IndicatorPosition = value;
			IndicatorValuesSet = true;
		}
	}

	/// <summary>
	/// Enough creatures of every needed type exist in the level (busy ones included).
	/// </summary>
	public bool hasEnoughHumanResorces()
	{
		foreach (KeyValuePair<HumanResourceType, int> pair in getCreatureTypesList())
		{
			if (!Singleton<ResourceManager>.Instance.CheckHumanResource(pair.Key, pair.Value))
			{
				return false;
			}
		}
		return true;
	}

	public bool canAffordAction(bool feedback)
	{
		return Singleton<ResourceManager>.Instance.CheckResources(getObjectCosts(), feedback);
	}

	public bool canAffordActionSpecial(bool feedback)
	{
		int[] specialCosts = getObjectSpecialCosts();
		ResourceManager resources = Singleton<ResourceManager>.Instance;
		return resources.CheckTntCount(specialCosts[(int)SpecialResourceType.Tnt], feedback)
			&& resources.CheckOxygenCount(specialCosts[(int)SpecialResourceType.Oxygen], feedback);
	}

	#endregion

	#region Glow

	protected bool IsGlowEvent { get; set; }

	protected virtual IEnumerator startGlowEvent()
	{
		if (IsGlowEvent)
		{
			removeGlowEvent();
			// lets the old tween stop before the new one starts
			yield return new WaitForSeconds(0.01f);
		}
		IsGlowEvent = true;

		iTween.ColorTo(gameObject, GLOW_PARAMS);

		Invoke("removeGlowEvent", 4f * GLOW_TIME);
	}

	protected virtual void removeGlowEvent()
	{
		CancelInvoke("removeGlowEvent");
		IsGlowEvent = false;
		iTween.Stop(gameObject);
		if (renderer != null)
		{
			renderer.material.color = Color.white;
		}
	}

	#endregion
}
