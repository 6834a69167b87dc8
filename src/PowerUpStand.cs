/*
 * A stand that boosts a connected LevelingObstacle while a player worker is parked on it. On
 * arrival, the worker is hidden and taken out of the resource pool, and frame 1 with the particle
 * pulse marks the boost as active. Clicks and the BonusAddOneWorker event toggle the boost between
 * frames 0 and 1. The worker returns to the pool only when the connected stand allows it to leave.
 * The stand always reports dead, is never damageable and saves nothing.
 */
using UnityEngine;

public class PowerUpStand : Obstacle
{
	#region public
	public LevelingObstacle m_ConnectedStand;
	public int m_PowerUpValue;

	private Worker m_ArrivedWorker;

	private ParticleSystem m_PowerPulse;
	#endregion

	#region non-public
	protected override void Awake()
	{
		base.Awake();

		m_PowerPulse = GetComponentInChildren<ParticleSystem>();
		m_PowerPulse.Stop();
		
		// The boost value is pushed in Awake, so m_ConnectedStand must already be assigned.
		m_ConnectedStand.BoostValue = m_PowerUpValue;
	}

	protected override void Start()
	{
		base.Start();
		// The stand shares the connected stand's field.
		ParentField = m_ConnectedStand.ParentField;
		Singleton<EventManager>.Instance.Bind(GameEvent.BonusAddOneWorker, this, param => this.OnBonusAddOneWorker());
	}

	public override bool IsDamageable()
	{
		return false;
	}

	public override void OnCreatureArrived(CreatureBase creature)
	{
		// Creatures that are not player creatures are ignored and are not counted towards
		// m_CreaturesNeeded.
		if (!creature.IsPlayerCreature) 
        {
			return;
		}
		m_CreaturesArrivedTable.Add(creature);
		m_CreaturesArrived++;
		if (m_CreaturesArrived == m_CreaturesNeeded) {
			// Chained is released only on the exact arrival that meets the needed count.
			Chained = false;
		} else if (m_CreaturesArrived > m_CreaturesNeeded) {
			Debug.LogError("ObjectBase::OnCreatureArrived ERROR: More actors arrived than needed!");
		}

		creature.setIdle();
		creature.ChangeVisibility(false);
		// The cast throws InvalidCastException if a player creature other than a Worker arrives.
		m_ArrivedWorker = (Worker)creature;
		m_PowerPulse.Play();
		makeAlive();
		ActivateBoost();
		Singleton<ResourceManager>.Instance.SubtractHumanResources(creature);
	}

	protected override void OnActionFinish()
	{
		// Without a parked worker this does nothing, so a second release call is harmless.
		if (m_ArrivedWorker == null)
			return;
		base.OnActionFinish ();
		m_PowerPulse.Stop();
		makeDead();
		Singleton<ResourceManager>.Instance.AddHumanResource(m_ArrivedWorker.CreatureType, m_ArrivedWorker);
		m_ArrivedWorker.ChangeVisibility(true);
		m_ArrivedWorker = null;
		// Custom costs are cleared with the worker, so the next visit starts from the base costs.
		m_CustomObjectCosts = null;
	}

	public override void OnSortedMouseUp()
	{
		// While the connected stand is unbuilt, a click only shows the subtitle and a glow.
		if(m_ConnectedStand.GetLevel() == 0)
		{
			IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.NoStand, false);
			StartCoroutine (startGlowEvent());
			return;
		} 
		if (m_ArrivedWorker == null)
        {
			base.OnSortedMouseUp();
        }
		else {
			// A bonus worker ignores clicks while the +1 bonus is off; OnBonusAddOneWorker handles
			// that case.
			if ((m_ArrivedWorker.IsBonusWorker) && (!BonusMenu.AddOneWorker)) {
				return;
			}
			// Frame 0 means the boost is paused, so a click resumes it. Frame 1 turns the boost
			// off, and the worker leaves only if the connected stand permits; otherwise it stays
			// with the boost off.
			if (m_FrameAssist.Frame == 0) {
				ActivateBoost();
			} else if (m_FrameAssist.Frame == 1) {
				DeactivateBoost();
				if (m_ConnectedStand.CanWorkerLeavePowerUpStand(this)) {
					OnActionFinish();
				}
			}
		}
	}

	public override void OnSortedMouseEnter()
	{
		if (m_ArrivedWorker == null) {
			IngameMenu.Instance.Tooltip.Target = this;
		}
		
		IngameMenu.Instance.Indicator.Target = this;
	}

	public override void OnSortedMouseExit()
	{
		IngameMenu.Instance.Tooltip.Target = null;
		IngameMenu.Instance.Indicator.Target = null;
	}

	public void ActivateBoost()
	{
		m_PowerPulse.Play();
		SetFrame(1);
		if ((m_ConnectedStand is Stand) || (m_ConnectedStand is LevelingObstacle)) {
			m_ConnectedStand.Boosted = true;
		}
	}

	public void DeactivateBoost()
	{
		m_PowerPulse.Stop();
		SetFrame(0);
		if ((m_ConnectedStand is Stand) || (m_ConnectedStand is LevelingObstacle)) {
			m_ConnectedStand.Boosted = false;
		}
	}

	public override bool isDead()
	{
		return true;
	}

	public bool isStandBuilt()
	{
		return (m_ConnectedStand.GetLevel() != 0);
	}

	public void LetWorkerGo()
	{
		if (m_ArrivedWorker != null) {
			DeactivateBoost();
			OnActionFinish();
		}
	}

	/// <summary>
	/// Load and Save are both empty, so the base state of this stand is neither restored nor
	/// written.
	/// </summary>
	public override void Load(StateContext ctx)
	{
	}
	
	public override void Save(StateContext ctx)
	{
	}

	public void OnBonusAddOneWorker() 
	{
		if (m_ArrivedWorker == null) {
			return;
		}
		
		if (!m_ArrivedWorker.IsBonusWorker) {
			return;
		}
	
		// This mirrors the click logic: pressing +1 resumes a paused boost, and releasing it
		// pauses the boost and frees the worker when permitted.
		if( BonusMenu.AddOneWorker ) { // The '+1' button is pressed
			if (m_FrameAssist.Frame == 0) { // The stand has no worker
				ActivateBoost();
			}

		} else { // ('+1' not pressed)
			if (m_FrameAssist.Frame == 1) {
				DeactivateBoost();
				
				if (m_ConnectedStand.CanWorkerLeavePowerUpStand(this)) {
					OnActionFinish();
				}
			}
		}
	}
	#endregion
}
