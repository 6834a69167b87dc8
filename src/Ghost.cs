/*
 * Drives a ghost creature through its fake-obstacle lifecycle. Awake starts it visible and not
 * alive, with its obstacle marked dead. SwitchToAttackMode turns the obstacle into its "Evil"
 * subtype, and ResetAttackGhost sets the ghost roaming randomly. When the fake creature arrives,
 * SwitchToDeath plays the death effect and calls killYourself, which counts the kill toward a
 * profile trophy and notifies the home GhostSpawner, if there is one.
 */
using UnityEngine;
using System;
using System.Collections;

public class Ghost : ObstacleCreature {
	
	private Animator m_ParticleAnimator;
	private bool m_IsAlive;
	
	public bool IsAlive {
		get { return m_IsAlive; }
		set { m_IsAlive = value; }
	}

	protected override void Awake()
	{
		base.Awake();
		
		// a real ghost
		m_FakeObstacle.FakeDead = true;
		m_IsAlive = false;
		IsAtHome = false;
		
		ChangeVisibility(true);
		
		m_AttackMode = false;
		m_ActingRandomly = false;

		// change sfx
		_sfx.SFX = "g_ghost";
		_sfx.Interval = new Vector2(15f, 30f);

		// get particle animator
		foreach(Transform t in transform) {
			// Only the first direct child named "GostParticles" is used; without one, death falls
			// back to the creature animation.
			if(t.name == "GostParticles") {
				m_ParticleAnimator = t.GetComponent<Animator>();
				break;
			}
		}

		if (m_ParticleAnimator != null) {
			m_ParticleAnimator.enabled = false;
		}
		
		setAnimation("General", "Idle", 1f, UnityEngine.Random.value);
	}

	/// <summary>
	/// Ghosts with a home return null; the others combine name and position, for example
	/// "Ghost_3.5_2_creature".
	/// </summary>
	public override string UniqueID {
		get {
			// special ghosts have homes, and are saved in a different way.
			if (m_Home != null)
				return null;
			return string.Format("{0}_{1}_{2}_creature",
				name,
				transform.position.x,
				transform.position.y
			);
		}
	}
	/// <summary>
	/// Only ghosts without a home die when no saved state matches their ID.
	/// </summary>
	public override void StateContextNotFound() {
		if (m_Home != null)
			return;
		// special ghosts are special, and should not be killed just because they're
		// unable to find their UID in the savegame!
		killYourself();
	}
	
	protected override void UpdateSpeed()
	{
		m_Speed = m_CreatureData.Balance.Speed;
	}
	
	public void SwitchToAttackMode() {
		// transform in a little monster
		m_FakeObstacle.FakeDead = false;
		// The new subtype is the obstacle's BalanceID plus "Evil".
		m_FakeObstacle.switchSubType(m_FakeObstacle.ObjectLevelObject.BalanceID+"Evil", false, false);
		m_FakeObstacle.clearFieldLock();
	}
	
	public void ResetAttackGhost()
	{
		if (m_FakeObstacle) {
			m_FakeObstacle.FakeDead = true;
		}
		
		m_FakeObstacle.resetCreatureCounters();
		
		m_AttackMode = true;
		// m_ActingRandomly keeps OnArrival from idling the ghost until OnFakeActionStarted clears
		// it.
		m_ActingRandomly = true;
		m_IsAlive = true;
		
		RandomMove(true);
	}

	#region ObstacleFake implementation
	public override void OnArrival(Field target)
	{
		base.OnArrival(target);
		if(!m_ActingRandomly){
			SwitchToIdle();
		}
	}
	
	public override void OnFakeActionStarted ()
	{
		m_ActingRandomly = false;
	}
	
	public override void OnFakeCreatureArrived(float workTime = 0f){
		StartCoroutine(SwitchToDeath(workTime));
	}
	
	// override the functionality of the spooky ghost!
	public override void OnFakeActionFinished ()
	{
		// The ghost is hidden before the base handler runs.
		Utils.SetVisible(gameObject, false);
		base.OnFakeActionFinished();
	}
	#endregion
	
	public void SwitchToIdle() {
		
		if (m_AttackMode) {
			m_AttackMode = false;
			m_ActingRandomly = false;
			
			setIdle();
		}
	}
	
	public IEnumerator SwitchToDeath(float workTime)
	{
		if(m_ParticleAnimator != null) {
			m_ParticleAnimator.Play("Dead");
			m_ParticleAnimator.enabled = true;
		} else {
			setAnimation("General", "Dead", workTime, 0f);
		}

		Singleton<AudioManager>.Instance.PlayFX("g_ghost_disappear", transform, 1f);

		// killYourself runs workTime plus 0.1 seconds after the effect starts.
		yield return new WaitForSeconds(workTime);
		
		if(m_ParticleAnimator != null) {
			m_ParticleAnimator.enabled = false;
		}
		yield return new WaitForSeconds(0.1f);
		
		killYourself();
	}
	
	protected override void killYourself()
	{
		m_IsAlive = false;
		
		// CE Trophy
		SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
		Singleton<SocialManager>.Instance.ReportAchievement("trophyCEGhost", 1);
		profile.TrophyCEGhostsCount++;
		
		// Tiers unlock at 1, 10 and 20 ghosts, counted across the whole profile.
		switch(profile.TrophyCEGhostsCount){
			case 1:
				// bronce
				profile.UnlockTrophy("trophyCEGhost", 1);
				break;
			case 10:
				// silver
				profile.UnlockTrophy("trophyCEGhost", 2);
				break;
			case 20:
				// gold
				profile.UnlockTrophy("trophyCEGhost", 3);
				break;
		}
		
		if (m_Home != null) {
			GhostSpawner spawner = m_Home.GetComponent<GhostSpawner>();
			
			spawner.GhostKilled(this);
		}
	}
}
