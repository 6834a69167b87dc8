/*
 * An obstacle that moves up one level each time an action finishes, drawing the frame for its
 * current level. The level is written to and read back from the state context, and a counter on
 * the save profile tracks upgrades for trophies. Start sets the level and the max level both to 0.
 */
using System;
using UnityEngine;

public class LevelingObstacle : Obstacle
{
	protected PowerUpStand m_PowerUpStand;

	protected int m_level;

	protected string m_originalBalanceID;

	protected int m_maxLevel;

	protected bool m_Boosted;

	protected int m_BoostValue;

	public int Level
	{
		get
		{
			return this.m_level;
		}
	}

	public virtual bool Boosted
	{
		get
		{
			return this.m_Boosted;
		}
		set
		{
			this.m_Boosted = value;
		}
	}

	public int BoostValue
	{
		set
		{
			this.m_BoostValue = value;
		}
	}

	protected override void Start()
	{
		base.Start();
		this.m_level = 0;
		// Records the balance ID at Start so getOriginalBalanceID can still return it after later
		// changes.
		this.m_originalBalanceID = this.m_LevelObject.BalanceID;
		this.m_Boosted = false;
		this.m_maxLevel = 0;
	}

	public override void Save(StateContext ctx)
	{
		ctx["level"] = this.m_level;
		base.Save(ctx);
	}

	public override void Load(StateContext ctx)
	{
		int savedLevel = Convert.ToInt32(ctx["level"]);
		// The level is reapplied only when it differs, so loading an unchanged level skips the
		// frame update.
		if (this.m_level != savedLevel)
		{
			this.setLevel(savedLevel, false);
		}
		base.Load(ctx);
	}

	public override bool isDead()
	{
		// Both values are 0 after Start, so this stays false until m_maxLevel is raised above the
		// level.
		return this.m_level < this.m_maxLevel;
	}

	public string getOriginalBalanceID()
	{
		return this.m_originalBalanceID;
	}

	protected override int getLivingOverlayFrame()
	{
		// The overlay is one frame ahead of the living frame; e.g. level 2 draws frame 2 with
		// overlay 3.
		return this.m_level + 1;
	}

	protected override int getLivingFrame()
	{
		return this.m_level;
	}

	protected virtual void setLevel(int level, bool init)
	{
		this.m_level = level;
		base.SetFrame(this.getLivingFrame());
	}

	protected override void OnActionFinish()
	{
		base.OnActionFinish();
		// The level is checked before it is raised, so the first action (0 to 1) is not counted.
		// Trophy tiers unlock only at the exact counts 1, 100 and 250.
		if (this.m_level > 0 && !(this is WorkBench) && !(this is Trader))
		{
			SaveData profileData = Singleton<SaveManager>.Instance.ProfileData;
			profileData.TrophyUpgradesCount++;
			Singleton<SocialManager>.Instance.ReportAchievement("trophyRealUpgrades", 1);
			switch (profileData.TrophyUpgradesCount)
			{
			case 1:
				profileData.UnlockTrophy("trophyRealUpgrades", 1);
				break;
			case 100:
				profileData.UnlockTrophy("trophyRealUpgrades", 2);
				break;
			case 250:
				profileData.UnlockTrophy("trophyRealUpgrades", 3);
				break;
			}
		}
		this.setLevel(this.m_level + 1, false);
	}

	public int GetLevel()
	{
		return this.m_level;
	}

	public virtual bool CanWorkerLeavePowerUpStand(PowerUpStand powerUpStand)
	{
		return true;
	}
}
