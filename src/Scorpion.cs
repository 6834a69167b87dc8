/*
 * Wandering creature that dazes nearby workers and can be removed by a fake action. It roams
 * within SCORPION_MAX_DISTANCE of its starting field and announces each step through
 * ScorpionNotifiesActor. An ActorNotifiesScorpion event from a dazeable creature on its current or
 * previous field leads to PreAttack, which attacks at once inside SCORPION_ATTACK_RADIUS or
 * otherwise schedules AttackEvent from the victim's speed and distance. An attack plays the bite,
 * starts the victim's Daze coroutine and returns to random movement after SCORPION_ATTACK_TIME.
 * Starting the fake action cancels pending attacks and marks it GettingKilled; finishing it hides
 * the scorpion and records trophy progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Scorpion : ObstacleCreature
{
    #region private variables
    private bool m_IsAlive;
    /// <summary>
    /// Set by TimeToDie; it blocks new attacks and makes SwitchToRandomMove go idle instead.
    /// </summary>
    private bool m_GettingKilled;
    private bool m_Attacking;

    private CreatureBase m_victim;

    /// <summary>
    /// True when the attack started inside the radius, so AttackEvent skips its distance recheck.
    /// </summary>
    private bool m_instant;
    
    #endregion

    public int SCORPION_MAX_DISTANCE = 75;
    public int SCORPION_ATTACK_RADIUS = 30 ;
    public float SCORPION_ATTACK_TIME = 1.0f ;
    public float SCORPION_DAZE_COOLDOWN = 5.0f;
    public float SCORPION_DAZE_DURATION = 2.5f;

    /// <summary>
    /// Absolute time of the pending scheduled attack, where 0 means none is pending;
    /// SwitchToRandomMove resets it.
    /// </summary>
    private float m_victimAttackTime;

    private Field m_StartingField;

    #region properties

    public bool IsAlive { get { return m_IsAlive; } set { m_IsAlive = value; } }

    public bool GettingKilled {get { return m_GettingKilled; } set { m_GettingKilled = value; } }

    public bool IsAttacking { get { return m_Attacking; } set { m_Attacking = value; } }

    public ObstacleCreatureFake FakeObstacle
    {
        get { return m_FakeObstacle; }
        set { m_FakeObstacle = value; }
    }
    #endregion
    #region Unity / IEnumerator Functions

    protected override void Awake()
    {
        base.Awake();
        m_IsAlive = true;

        // The fake obstacle starts marked dead, with no field lock.
        m_FakeObstacle.FakeDead = true;
        m_FakeObstacle.clearFieldLock();

        // The nearest field at start is also the centre used by IsTargetInRange and is part of
        // UniqueID.
        m_ParentField = Field.FindNearest(this);
        m_StartingField = m_ParentField;
        IsAtHome = false;

        ChangeVisibility(true);

        m_AttackMode = false;
        m_ActingRandomly = true;
        _sfx.SFX = "g_scorpion";
        // The ambient sound repeats every 15 to 30 seconds.
        _sfx.Interval = new Vector2(15f, 30f);

        EventManager.Instance.Bind(GameEvent.ActorNotifiesScorpion, this,
            (object o) =>
            {
                OnActorNotifiesScorpion(o as CreatureBase);
            });
    }

    void Start()
    {
        // Starts the idle animation at a random point.
        setAnimation("General", "Idle", 1.0f, UnityEngine.Random.value);
        SwitchToRandomMove();
    }

    public override string UniqueID
    {
        get
        {
            // Only count self-spawned creatures as goal-specific creatures
            if (m_Home != null)
                return null;

            // For example, a scorpion named Scorpion on a field at (120, 40) gives
            // Scorpion_120_40_creature.
            return string.Format("{0}_{1}_{2}_creature", name, m_StartingField.transform.position.x, m_StartingField.transform.position.y);
        }
    }

    #endregion
    #region Locomotion

    /// <summary>
    /// Steps taken while moving from field to field.
    /// in Base this function checks if the creature is ready for a new set goal
    /// notify all actors of the scorpions current position
    /// </summary>
    protected override void Step()
    {
        base.Step();
        
        // Notify all actors of the scorpions current position
        EventManager.Instance.Trigger(GameEvent.ScorpionNotifiesActor, this);
    }


    public override void StateContextNotFound()
    {
        // Home-spawned scorpions are left alone; self-spawned ones remove themselves.
        if (m_Home != null)
            return;

        killYourself();
    }

    /// <summary>
    /// Update the creature’s speed.
    /// </summary>
    protected override void UpdateSpeed()
    {
        m_Speed = m_CreatureData.Balance.Speed;
    }

    public override void PerformAIAction(string action)
    {
        // Only "attack" is handled. It stops movement, leaves random mode, enters attack mode,
        // cancels any scheduled attack, plays the attack animation and bite sound, and returns to
        // random movement after SCORPION_ATTACK_TIME.
        if (action == "attack")
        {
            m_data = null;
            m_ActingRandomly = false;
            m_AttackMode = true;
            m_GettingKilled = false;

            CancelInvoke("AttackEvent");

            setAnimation("Attack", null, 1.0f, 0f);
            
            AudioManager.Instance.PlayFX("g_scorpion_bite", transform, 1.0f);

            Invoke("AttackAnimEvent", SCORPION_ATTACK_TIME);
        }
    }

    protected void AttackAnimEvent()
    {
    	SwitchToRandomMove();
    }
  
    public void SwitchToIdle()
    {
        m_ActingRandomly = false;
        m_AttackMode = false;

        setIdle();
    }

    protected void SwitchToRandomMove()
    {
        m_AttackMode = false;
        m_victimAttackTime = 0f;

        CurrentActionObject = null;
        m_ActingRandomly = true;

        // A scorpion being removed stays idle instead of wandering.
        if (GettingKilled)
        {
            SwitchToIdle();
        }
        else
            RandomMove(false);
    }
    #endregion

    #region delegated calls

    public override void OnArrival(Field target)
    {
        base.OnArrival(target);
        // Outside random mode, the scorpion goes idle on arrival.
        if (m_ActingRandomly == false)
            SwitchToIdle();
    }

    public override void OnFakeActionStarted()
    {
        TimeToDie();
    }
  
    public override void OnFakeCreatureArrived(float workTime = 0)
    {
        // do nothing
    }

    public override void OnFakeActionFinished()
    {
        Utils.SetVisible(this.gameObject, false);
        base.OnFakeActionFinished();
        SwitchToDeath(0f);
    }

    public override bool IsTargetInRange(Field target)
    {
        // Distance is measured from the starting field, not the current one, so wandering stays
        // within 75 units of where the scorpion began.
        float dis = Vector2.Distance(target.transform.position, m_StartingField.transform.position);

        if (dis > SCORPION_MAX_DISTANCE)
            return false;
        else
            return true;
    }

    public void SwitchToDeath(float workTime)
    {
        //---------------------------------------------
        // Report trophy data
        //---------------------------------------------
        SaveData saveData = Singleton<SaveManager>.Instance.ProfileData;

        // Tiers unlock exactly when the running count reaches 1, 20 and 50; the achievement is
        // reported with 1 on every death.
        saveData.TrophyAnimalCount++;

        Singleton<SocialManager>.Instance.ReportAchievement("trophyRealAnimals", 1);

        if (saveData.TrophyAnimalCount == 1)
            saveData.UnlockTrophy("trophyRealAnimals", 1);
        else
            if (saveData.TrophyAnimalCount == 20)
                saveData.UnlockTrophy("trophyRealAnimals", 2);
            else
                if (saveData.TrophyAnimalCount == 50)
                    saveData.UnlockTrophy("trophyRealAnimals", 3);

        Singleton<SaveManager>.Instance.SaveProfile();
        //---------------------------------------------

        AudioManager.Instance.PlayFX("g_scorpion_disappear", transform, 1.0f);
    }
        
    protected override void killYourself()
    {
        m_IsAlive = false;        
        base.killYourself();
    }

    private void OnActorNotifiesScorpion(CreatureBase creature)
    {
        // Ignored when the scorpion is dead, being removed or already attacking, or when the
        // creature cannot be dazed or is working.
        if (!m_IsAlive || m_GettingKilled || !creature.CanBeDazed || m_AttackMode || creature.WorkInProgress)
            return;

        if (creature.ParentField == ParentField || creature.ParentField == PreviousField)
        {
            // A creature targeting this scorpion's fake obstacle is not attacked.
            if(creature.TargetObj != m_FakeObstacle)
                PreAttack(creature);
        }
    }
    
    public void PreAttack(CreatureBase victim)
    {
        float dis = Vector2.Distance(victim.transform.position, transform.position);

        if (dis > SCORPION_ATTACK_RADIUS)
        {
            // For example, at 50 units with radius 30, dis becomes 50 - 20 = 30, and at a victim
            // speed of 10 the attack is scheduled 3 seconds later.
            dis -= SCORPION_ATTACK_RADIUS - 10;
            float timeTo = dis / victim.GetSpeed();

            if (m_victimAttackTime != 0f)
            {
                // A pending attack is replaced only by one that would happen sooner.
                if (m_victimAttackTime > Time.time + timeTo)
                {
                    ScorpionLookAt(victim);

                    m_victim = victim;

                    m_instant = false;
                    m_victimAttackTime = Time.time + timeTo;

                    CancelInvoke("AttackEvent");
                    Invoke("AttackEvent", timeTo);
                }
            }
            else
            {
                ScorpionLookAt(victim);
                m_victim = victim;

                m_instant = false;
                m_victimAttackTime = Time.time + timeTo;

                Invoke("AttackEvent", timeTo);
            }
        }
        else
        {
            m_victim = victim;
            m_instant = true;

            ScorpionLookAt(victim);
            AttackEvent();
        }
    }
    private void AttackEvent()
    {
        // A scheduled attack rechecks the distance and gives up and wanders if the victim is now
        // outside the radius.
        if (!m_instant)
        {
            //check if the victim is still in range
            float dis = Vector2.Distance(m_victim.transform.position, transform.position);
            
            if (dis > SCORPION_ATTACK_RADIUS)
            {
                PostAttack();
                SwitchToRandomMove();
                return;
            }
        }

        // The victim's state is checked again at attack time, not only when the attack was
        // scheduled.
        if (!m_AttackMode && m_victim.CanBeDazed && !m_victim.WorkInProgress)
        {
            CancelInvoke("AttackEvent");
            
            PerformAIAction("attack");
            
            StartCoroutine(m_victim.Daze(this));
        }
        else
            SwitchToRandomMove();
    }

    private void PostAttack()
    {
        CancelInvoke("AttackEvent");
        m_victim = null;
    }
    private void ScorpionLookAt(CreatureBase victim)
    {
        // Aims 10 units below the victim's position.
        LookAt(victim.transform.position - new Vector3(0, 10, 0));
    }
    /// <summary>
    /// Cancels any scheduled attack and attack-end calls, goes idle, marks GettingKilled, and drops
    /// the current movement data and path.
    /// </summary>
    private void TimeToDie()
    {
        if (IsInvoking("AttackEvent"))
        {
            CancelInvoke("AttackEvent");
        }

        if (IsInvoking("AttackAnimEvent"))
        {
            CancelInvoke("AttackAnimEvent");
        }

        m_ActingRandomly = false;
        SwitchToIdle();

        GettingKilled = true;
        m_data = null;
        m_path = null;
    }

    #endregion

    #region Bonus indicator researchers
    /// <summary>
    /// Fires a pending scheduled attack immediately instead of waiting.
    /// </summary>
    private void OnBonusFastRun()
    {
        if (IsInvoking("AttackEvent"))
        {
            CancelInvoke("AttackEvent");
            AttackEvent();
        }
    }
    #endregion
}
