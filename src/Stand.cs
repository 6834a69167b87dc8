/*
 * Keeps a linked resource object regenerating on a timer while the stand's level is above zero.
 * Start parses the stand kind from the balance id to get its max level and trophy membership. It
 * then applies the initial level, which swaps the resource and stand subtypes and the icons.
 * restartSpawn schedules respawnResource after a random delay, scaled by the water tank and
 * fast-stand modifiers, and shows a progress bar. Arriving player creatures, damage, the outro and
 * level end cancel the timer through stopRespawn. OnBonusFastStand rescales a pending timer when
 * the bonus toggles.
 */
using System;
using System.Linq;
using UnityEngine;

public class Stand : LevelingObstacle
{
	public GameObject m_GeneratedResource;
	public GameObject m_BuildIcon;
	public GameObject m_UpgradeIcon;
	/// <summary>
	/// A static stand never reports dead and swaps its resource only during initial level setup.
	/// </summary>
	public bool m_IsStatic = false;
	
	protected ObjectBase m_GenResObject;
	private GameObject m_StandWorker;
	private BalanceManager.ResourceData m_GeneratedResourceData;
	/// <summary>
	/// Resource subtype prefix, the color plus "ResStand". switchGeneratedResource appends One to
	/// Four by level.
	/// </summary>
	private string m_CurrentGeneratedResource;
	/// <summary>
	/// Start time and length of the pending respawn, kept so OnBonusFastStand can rescale the
	/// remaining part.
	/// </summary>
	private float m_ResSpawnStartTime;
	private float m_CurrentResSpawnTime;
	protected ProgressBar m_StandProgressBar;
	private StandType m_StandType = StandType.None;
	
	enum StandType
	{
		None,
		WoodStand,
		SeedStand,
		ToolStand,
		RockStand,
		GeneralStand,
		SwitchStand
	}
	
	public void ConnectStandWorker(GameObject standWorker)
	{
		if (standWorker != null)
		{
			m_StandWorker = standWorker;
			Utils.SetVisible(m_StandWorker, false);
		}
	}
	
	protected override void Start()
	{
		base.Start();

		Utils.SetVisible(m_UpgradeIcon, false);
		Utils.SetVisible(m_BuildIcon, false);
		
		if (m_GeneratedResource == null)
		{
			Debug.LogError("STAND ERROR: No connected resource!");
			// Without a resource the rest of setup, including the level and the bonus binding, is
			// skipped.
			return;
		}
		
		m_GenResObject = m_GeneratedResource.GetComponent<ObjectBase>();
		m_GenResObject.setOwnedByStand(this);
		m_GeneratedResourceData = Singleton<BalanceManager>.Instance.GetResourceById(m_LevelObject.Balance.SpawnType);
		
		
		//parse stand type
		if(m_originalBalanceID.Contains("WoodStand"))
		{
			m_StandType = StandType.WoodStand;
			m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.WoodStandLev;
			// Only wood, seed, tool and rock stands join the level-four trophy count. CashStatue
			// and unknown ids leave m_maxLevel untouched here.
			GameWorld.Instance.TrophyStandCount++;
		}
		else if(m_originalBalanceID.Contains("SeedStand"))
		{
			m_StandType = StandType.SeedStand;
			m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.SeedStandLev;
			GameWorld.Instance.TrophyStandCount++;
		}
		else if(m_originalBalanceID.Contains("ToolStand"))
		{
			m_StandType = StandType.ToolStand;
			m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.ToolStandLev;
			GameWorld.Instance.TrophyStandCount++;
		}
		else if(m_originalBalanceID.Contains("RockStand"))
		{
			m_StandType = StandType.RockStand;
			m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.RockStandLev;
			GameWorld.Instance.TrophyStandCount++;
		}
		else if(m_originalBalanceID.Contains("GeneralStand"))
		{
			m_StandType = StandType.GeneralStand;
			m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.GeneralStandLev;
		}
		else if(m_originalBalanceID.Contains("SwitchStand"))
		{
			m_StandType = StandType.SwitchStand;
			m_maxLevel = 1;
		}
		else if(m_originalBalanceID.Contains("CashStatue"))
		{
			m_StandType = StandType.None;
		}
		else
		{
			m_StandType = StandType.None;
		}
		
		if (m_StandType != StandType.GeneralStand && m_StandType != StandType.SwitchStand)
		{
			// General stands skip this prefix because StandGeneral's override never reads it.
			m_CurrentGeneratedResource = m_GeneratedResourceData.Color + "ResStand";
		}
			
		// The initial level comes from the placed frame.
		setLevel(m_FrameAssist.Frame, true);
		resetCreatureCounters();
		CheckGoals();
		
		Singleton<EventManager>.Instance.Bind(GameEvent.BonusFastStand, this, delegate (object param) {
			OnBonusFastStand();
		});
	}
	
	public override void Load(StateContext ctx)
	{
		base.Load(ctx);
		// After loading, the timer restarts only for a built stand whose resource isn't already
		// dead.
		if (m_level > 0 && !m_GenResObject.isDead())
			restartSpawn();
	}
	
	public override void OnCreatureArrived(CreatureBase creature)
	{
		base.OnCreatureArrived(creature);
		if(creature.IsPlayerCreature)
		{
			stopRespawn();
		}
	}

	override protected void OnActionFinish()
	{
		base.OnActionFinish();
		if(!m_GenResObject.isDead())
			restartSpawn();
	}
	
	override public bool isDead()
	{
		if (m_IsStatic)
			return false;
		// A non-static stand counts as dead while it is below its max level and not under attack,
		// e.g. level 2 of 4.
		return m_level < m_maxLevel && !IsAttacked;
	}

	override protected void setLevel(int level, bool init)
	{
		int previousLevel = m_level;
		base.setLevel(level, init);
		// On init the resource frame is set to 1, then back to 0 for a built non-static stand.
		if (init)
			m_GenResObject.SetFrame(1);
		if (level > 0)
		{
			if (m_IsStatic)
			{
				if (init)
					switchGeneratedResource();
			}
			else
			{
				if (init)
					m_GenResObject.SetFrame(0);

				switchGeneratedResource();
				
				if (m_level < m_maxLevel)
				{
					// Below max, the subtype becomes the next level's id and the upgrade icon
					// shows. At level 2, for example, the id is the original id plus "3".
					switchSubType(m_originalBalanceID + (level+1).ToString(), false, false);
					Utils.SetVisible(m_UpgradeIcon, true);
				}
				else
				{
					Utils.SetVisible(m_UpgradeIcon, false);
					// At max level the creature counters reset to zero.
					m_CreaturesArrived = 0;
					m_CreaturesSent = 0;
				}
				Utils.SetVisible(m_BuildIcon, false);
			}
		}
		else
		{
			Utils.SetVisible(m_BuildIcon, true);
			Utils.SetVisible(m_UpgradeIcon, false);
		}
		
		// The counter holds the wood, seed, tool and rock stands (those TrophyStandCount counts)
		// now at level 4: it rises when one reaches it and falls when one is damaged below it; the
		// trophy fires when every counted stand is there.
		bool counted = m_StandType >= StandType.WoodStand && m_StandType <= StandType.RockStand;
		if (counted && previousLevel == 4 && level != 4)
		{
			GameWorld.Instance.TrophyStandLevelFourCount--;
		}
		if (counted && level == 4 && previousLevel != 4)
		{
			GameWorld.Instance.TrophyStandLevelFourCount++;
			// With three counted stands, the third one reaching level 4 makes both counts 3 and
			// unlocks the trophy.
			if (GameWorld.Instance.TrophyStandCount > 0 && GameWorld.Instance.TrophyStandLevelFourCount == GameWorld.Instance.TrophyStandCount)
			{
				Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealAllStandsLevel4", 3);
				Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealAllStandsLevel4", 3);
			}
		}
	}
	
	protected virtual void switchGeneratedResource()
	{
		switch(m_level)
		{
			// Levels outside 1 to 4, including 0, leave the subtype unchanged.
			case 1: m_GenResObject.switchSubType(m_CurrentGeneratedResource + "One", false, true); break;
			case 2: m_GenResObject.switchSubType(m_CurrentGeneratedResource + "Two", false, true); break;
			case 3: m_GenResObject.switchSubType(m_CurrentGeneratedResource + "Three", false, true); break;
			case 4: m_GenResObject.switchSubType(m_CurrentGeneratedResource + "Four", false, true); break;
		}
	}
	
	public virtual void restartSpawn()
	{
		// Returns when the stand is unbuilt, or when an action finish or a respawn is already
		// pending, so a second timer is never scheduled on top.
		if (m_level == 0)
			return;
		if (IsInvoking("OnActionFinish"))
			return;
		if (IsInvoking("respawnResource"))
		{
			return;
		}

		if (m_StandWorker != null)
		{
			Utils.SetVisible(m_StandWorker, true);
		}
		
		// Level a01 uses a fixed 6 seconds. Elsewhere MinTime and MaxTime are milliseconds, so
		// 4000 and 8000 give a delay between 4 and 8 seconds.
		if (Singleton<LevelManager>.Instance.LevelID == "a01")
			m_CurrentResSpawnTime = 6f;
		else
			m_CurrentResSpawnTime = Convert.ToSingle(UnityEngine.Random.Range(m_GeneratedResourceData.MinTime, m_GeneratedResourceData.MaxTime)) / 1000.0f;
		
		if(m_RegisteredWaterTank != null)
		{
			// DeductAction decides the slowdown. The red effect starts and stops only on a change
			// of state, tracked by m_TankSlowdown.
			if(m_RegisteredWaterTank.DeductAction())
			{
				m_CurrentResSpawnTime *= WaterTank.WATERTANK_WORK_SLOWDOWN_FACTOR;

				if(!m_TankSlowdown)
				{
					m_RedEffect.Play();
					m_TankSlowdown = true;
				}
			}
			else
			{
				if(m_TankSlowdown)
				{
					m_RedEffect.Stop();
					m_TankSlowdown = false;
				}
			}
		}

		UpdateAnimationSpeed();
		
		m_ResSpawnStartTime = Time.timeSinceLevelLoad;
		if (BonusMenu.FastStand)
		{
			m_CurrentResSpawnTime *= BonusMenu.Instance.GetModifier("fastStand");
		}
		// A zero delay gets no progress bar, but the respawn is still invoked below.
		if (m_CurrentResSpawnTime > 0)
		{
			m_StandProgressBar = (Instantiate(IngameMenu.Instance.m_ProgressBarPrefab) as GameObject).GetComponent<ProgressBar>();
			m_StandProgressBar.ActivateProgressBar(transform.position, m_CurrentResSpawnTime, true, Singleton<SortedRaycastManager>.Instance.InteractWith(gameObject));
		}
		
		// The custom cost is cleared first so an unboosted stand drops any earlier custom cost.
		m_GenResObject.SetCustomObjectCost(null);
		if (m_Boosted)
		{
			m_GenResObject.SetCustomObjectCost(null);
			int[] costs = new int[5];
			// Each of the five cost slots rises by m_BoostValue except zero slots, e.g. costs
			// 2,0,0,0,0 with boost 1 become 3,0,0,0,0.
			for (int i = 0; i < 5; ++i)
			{
				if (m_GenResObject.getObjectCosts()[i] == 0)
					costs[i] = 0;
				else
					costs[i] = m_GenResObject.getObjectCosts()[i] + m_BoostValue;
			}
			m_GenResObject.SetCustomObjectCost(costs);
		}
		
		Invoke ("respawnResource", m_CurrentResSpawnTime);
	}
	
	protected virtual void respawnResource()
	{
		if (m_StandWorker != null)
		{
			Utils.SetVisible(m_StandWorker, false);
		}
		m_GenResObject.makeDead();
		
		//Play sounds!
		if (m_GenResObject.ObjectLevelObject.BalanceID.StartsWith("rockResStand"))
		{
			Singleton<AudioManager>.Instance.PlayFX("g_respawn_rock", transform);
		}
		else if (m_GenResObject.ObjectLevelObject.BalanceID.StartsWith("seedResStand"))
		{
			Singleton<AudioManager>.Instance.PlayFX("g_respawn_seed", transform);
		}
		else if (m_GenResObject.ObjectLevelObject.BalanceID.StartsWith("toolResStand"))
		{
			Singleton<AudioManager>.Instance.PlayFX("g_respawn_tool", transform);
		}
		else if (m_GenResObject.ObjectLevelObject.BalanceID.StartsWith("woodResStand"))
		{
			Singleton<AudioManager>.Instance.PlayFX("g_respawn_wood", transform);
		}
		else 
		{
			Singleton<AudioManager>.Instance.PlayFX("g_respawn_resource", transform);
		}
	}

	protected void stopRespawn()
	{
		// The worker is hidden only when a respawn was pending. The progress bar is finished
		// either way.
		if (IsInvoking("respawnResource"))
		{
			CancelInvoke ("respawnResource");
			
			if (m_StandWorker != null)
			{
				Utils.SetVisible(m_StandWorker, false);
			}
		}
		if (m_StandProgressBar != null)
		{
			m_StandProgressBar.OnFinishMove();
		}
	}

	override protected void OnLevelFinished()
	{
		base.OnLevelFinished();
		stopRespawn();
		
		// Speed is reset to 1 because the tank slowdown or the fast bonus may have changed it.
		if (m_level > 0 && m_StandWorker != null && Singleton<LevelManager>.Instance.CurrentLevel.HappyEnd)
		{
			Utils.SetVisible(m_StandWorker, true);
			m_StandWorker.GetComponent<Animator>().speed = 1;
			m_StandWorker.GetComponent<Animator>().Play("Happy");
		}
	}

	protected virtual void UpdateAnimationSpeed()
	{
		// A stand without a connected worker has no animation to pace.
		if (m_StandWorker == null)
			return;
		Animator animator = m_StandWorker.GetComponent<Animator>();

		// The tank slowdown overrides the fast bonus. With a modifier of 0.5, the fast bonus
		// doubles the animation speed.
		if(m_TankSlowdown)
		{
			animator.speed = 1f / WaterTank.WATERTANK_ANIM_SLOWDOWN_FACTOR;
		}
		else
		{
			if (BonusMenu.FastStand)
				animator.speed = 1f / BonusMenu.Instance.GetModifier("fastStand");
			else 
				animator.speed = 1f;
		}
	}
	
	private void OnBonusFastStand()
	{
		// Nothing is rescaled when no respawn is pending.
		if (IsInvoking("respawnResource"))
		{
			CancelInvoke("respawnResource");
			UpdateAnimationSpeed();
			
			float now = Time.timeSinceLevelLoad;
			// Example: 10 s scheduled and 4 s elapsed leave 6 s. With a modifier of 0.5 that
			// becomes 3 s when the bonus turns on, or 12 s when it turns off.
			m_CurrentResSpawnTime -= (now - m_ResSpawnStartTime);
			if (BonusMenu.FastStand)
			{
				m_CurrentResSpawnTime *= BonusMenu.Instance.GetModifier("fastStand");
			}
			else 
			{
				m_CurrentResSpawnTime /= BonusMenu.Instance.GetModifier("fastStand");
			}
			// Clamps to zero and MaxTime; MaxTime is in milliseconds and is converted to seconds like
			// the remaining time.
			m_CurrentResSpawnTime = Math.Min(Math.Max(0, m_CurrentResSpawnTime), m_GeneratedResourceData.MaxTime / 1000.0f);
			// The rescaled time runs from now, so another toggle subtracts only the time since.
			m_ResSpawnStartTime = now;

			if (m_StandProgressBar != null)
			{
				m_StandProgressBar.SetTime(m_CurrentResSpawnTime);
			}
			
			Invoke ("respawnResource", m_CurrentResSpawnTime);
		}
	}

	override protected void OnOutroDialogue()
	{
		stopRespawn();
	}

	override public void DamageMe()
	{
		// Damage drops one level. A still-built stand with a live resource restarts its timer at
		// the new level, while level 0 just stops it.
		setLevel(m_level - 1, false);
		resetCreatureCounters();
		if (m_level > 0)
		{
			if (!m_GenResObject.isDead())
			{
				stopRespawn();
				restartSpawn();
			}
		}
		else
		{
			stopRespawn();
		}
		
		base.DamageMe ();
	}
	
	public override bool IsDamageable()
	{
		return m_level > m_DegradeLimit;
	}
	
	public override void RegisterWaterTank(WaterTank tank)
	{
		base.RegisterWaterTank(tank);

		// The tank's effect sits on the worker at half size.
		m_RedEffect = tank.CreateEffect(m_StandWorker.transform);
		m_RedEffect.startSize *= 0.5f;
	}
	
	override public void OnSortedMouseEnter()
	{
		if (m_StandProgressBar != null)
		{
			m_StandProgressBar.Show();
		}
		
		base.OnSortedMouseEnter();
	}
	
	override public void OnSortedMouseExit()
	{
		if (m_StandProgressBar != null)
		{
			m_StandProgressBar.Hide();
		}
		
		base.OnSortedMouseExit();
	}
}
