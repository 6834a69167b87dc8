/*
 * A levelling pier whose level is read from the current frame and capped by the current level's
 * PierLev. Each level spawns one boat from m_BoatBase. A built flag is set when the first action
 * finishes, is saved and loaded, and makes the pier walkable through isRunThrough. setLevel
 * toggles the build and upgrade icons and moves to the next subtype while the pier counts as dead.
 */
using System;
using UnityEngine;

public class Pier : LevelingObstacle
{
#region members

	public Boat[] m_BoatBase;

	public GameObject m_BuildIcon;
	public GameObject m_UpgradeIcon;

	private bool m_bPierBuilt = false;
#endregion


#region non-public
	protected override void Awake()
	{
		// The flag is set before base.Awake runs.
		GameWorld.Instance.PiersPresent = true;

		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		Utils.SetVisible(m_UpgradeIcon, false);
		Utils.SetVisible(m_BuildIcon, false);
		m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.PierLev;

		// Any frame above zero counts as already built. For example, frame 2 starts built at level
		// 2 and spawns two boats.
		m_bPierBuilt = (m_FrameAssist.Frame > 0);
		setLevel(m_FrameAssist.Frame, true);
	}

	public override void Save(StateContext ctx)
	{
		base.Save(ctx);

		ctx["pierBuilt"] = m_bPierBuilt;
	}

	public override void Load(StateContext ctx)
	{
		base.Load(ctx);

		// Loading can only set the flag; a false saved value leaves the Start value in place.
		if (Convert.ToBoolean(ctx["pierBuilt"])) {
			m_bPierBuilt = true;
		}
	}

	protected override void OnActionFinish()
	{
		if (!m_bPierBuilt) {
			m_bPierBuilt = true;
		}

		base.OnActionFinish();

	}

	protected override void setLevel(int level, bool init)
	{
		base.setLevel(level, init);

		if (level == 1)
		{	
			Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealPier", 1);
			Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealPier", 1);
		}

		if (m_level > 0) {
			Utils.SetVisible(m_BuildIcon, false);
			
			if( isDead() == true )
			{
				// The subtype is the original balance ID plus level+1. At level 1, for example, it
				// appends "2" and so presents the next upgrade.
				switchSubType( m_originalBalanceID + (level+1).ToString(), false, false );
				Utils.SetVisible(m_UpgradeIcon, true);
			} 
			else
			{
				Utils.SetVisible(m_UpgradeIcon, false);
			}
		} else {
			Utils.SetVisible(m_BuildIcon, true);
		}
		
		spawnBoats(init);
	}

	private void spawnBoats(bool dontMakeReachable = false)
	{
		// Boats 0 to m_level-1 are spawned, so m_BoatBase needs at least m_level entries. Spawned
		// boats are skipped, which lets repeated setLevel calls add only the new ones. init is
		// passed on as dontMakeReachable.
		for (int i = 0; i < m_level; ++i) {
			if (!m_BoatBase[i].isSpawned()) {
				m_BoatBase[i].spawnBoat(dontMakeReachable);
			}
		}
	}

	public override bool isRunThrough()
	{
		return m_bPierBuilt;
	}

#endregion


#region public


#endregion


}
