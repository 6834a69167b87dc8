/*
 * A roaming obstacle creature that wanders at random, picks the nearest damageable object no other
 * creature is heading to, waits, kicks it for a fixed time, then damages it and runs home at
 * raised speed. Actions arrive as strings through PerformAIAction. Delayed steps are chained with
 * Unity's Invoke by method name (DestroyAction, EndIdleAction, PostDestroy), so any cancel must
 * use the same names. m_DestroyObject is shared across those steps, and its IsBeingDestroyed and
 * IsAttacked flags mark the target as claimed, so each exit path clears them. Reaching home counts
 * as death and hands the creature back to the VandalSpawner given through SetSpawner.
 */
using System;
using UnityEngine;

public class Vandal : ObstacleCreature
{
    /// <summary>
    /// Idle duration range in seconds, used by the "idle" action before EndIdleAction resumes
    /// wandering.
    /// </summary>
    private static float VANDAL_MIN_IDLE = 2f;
    private static float VANDAL_MAX_IDLE = 4f;
    /// <summary>
    /// Delay range in seconds between arriving at the target and DestroyAction starting the kick.
    /// </summary>
    private static float VANDAL_MIN_WAIT_TO_DESTROY = 3f;
    private static float VANDAL_MAX_WAIT_TO_DESTROY = 6f;
    /// <summary>
    /// Seconds between the kick starting in DestroyAction and PostDestroy applying the damage.
    /// </summary>
    private static float VANDAL_DESTROY_TIME = 7f;
    public UnityEngine.Object m_DestroyEffectPrefab;
    /// <summary>
    /// False while the vandal sits hidden in the spawner's pool; OnActionFinished only resumes
    /// wandering while this is true.
    /// </summary>
    private bool m_IsAlive;
    private VandalSpawner m_Spawner;
    /// <summary>
    /// Last string passed to PerformAIAction, or null while wandering; "escape" changes both speed
    /// and run animation.
    /// </summary>
    private string m_CurrentAction;
    /// <summary>
    /// The claimed target, kept across the DestroyAction and PostDestroy timers.
    /// </summary>
    private ObjectBase m_DestroyObject;
    /// <summary>
    /// Set by OnFakeActionStarted so the next arrival switches to idle instead of continuing.
    /// </summary>
    private bool m_IdleOnArrival;

    public bool IsAlive
    {
        get { return m_IsAlive; }
        set { m_IsAlive = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        clearAllVariables();
        m_IsAlive = true;
        IsAtHome = false;
        ChangeVisibility(true);
        // The random start offset keeps idle animations of several vandals out of step.
        setAnimation("General", "Idle", 1f, UnityEngine.Random.value);
        _sfx.SFX = "g_vandal";
        // Ambient sound repeats at a random interval between 30 and 45.
        _sfx.Interval = new UnityEngine.Vector2(30f, 45f);
    }

    public void SetSpawner(VandalSpawner spawner)
    {
        m_Spawner = spawner;
    }

    protected override void UpdateSpeed()
    {
        if (m_CurrentAction == "escape")
        {
            // Escape speed is the "vandal" balance speed times 7, so a base speed of 2 becomes 14;
            // it reads the balance entry by id, not m_CreatureData.
            m_Speed = Singleton<BalanceManager>.Instance.GetCreatureById("vandal").Speed * 7;
        }
        else
        {
            m_Speed = m_CreatureData.Balance.Speed;
        }
    }

    public override string getRunAnimationName()
    {
        if (m_CurrentAction == "escape")
        {
            return "Escape";
        }

        return "Run";
    }

    /// <summary>
    /// Resets the action state and cancels pending destroy and idle-end timers so a stale timer
    /// cannot act on a reset or reused creature.
    /// </summary>
    private void clearAllVariables()
    {
        m_CurrentAction = null;
        m_DestroyObject = null;
        m_IdleOnArrival = false;
        if (IsInvoking("DestroyAction"))
        {
            CancelInvoke("DestroyAction");
        }
		if (IsInvoking("EndIdleAction"))
		{
			CancelInvoke("EndIdleAction");
		}
    }

    /// <summary>
    /// Called by the spawner when it releases this vandal from the pool. clearAllVariables runs
    /// before UpdateSpeed, so the null action yields the normal speed, not the escape speed.
    /// </summary>
    public void ResetAttackVandal()
    {
        m_IsAlive = true;
        m_ActingRandomly = false;
        m_AttackMode = true;

        clearAllVariables();

        UpdateSpeed();

        m_FakeObstacle.FakeDead = true;
        m_FakeObstacle.resetCreatureCounters();

        SwitchToRandomMove(false);
    }

    public void SwitchToAttackMode()
    {
        m_AttackMode = true;
        m_FakeObstacle.clearFieldLock();
    }

    /// <summary>
    /// With the default false, RandomMove starts a new wander right away; true only changes the
    /// state flags.
    /// </summary>
    private void SwitchToRandomMove(bool dontCallRandomMove = false)
    {
        m_CurrentAction = null;
        m_ActingRandomly = true;
        if (!dontCallRandomMove)
        {
            RandomMove(true);
        }
    }

    public override void OnActionFinished(ObjectBase obj)
    {
        base.OnActionFinished(obj);

        if (m_IsAlive)
        {
            SwitchToRandomMove();
        }
    }

    public override void OnArrival(Field target)
    {
        // The idle switch runs before base.OnArrival so the base handling sees the creature as no
        // longer acting at random.
        if (m_IdleOnArrival)
        {
            m_IdleOnArrival = false;
            SwitchToIdle();
        }

        base.OnArrival(target);

    }

    /// <summary>
    /// Arriving home is the vandal's death. It drops out of any chain and is returned to the
    /// spawner, which hides and re-pools it. Returning true is passed back to the base class.
    /// </summary>
    protected override bool OnHomeReturn()
    {
        m_FakeObstacle.FakeDead = false;
        m_IsAlive = false;

        if (m_FakeObstacle.Chained)
        {
            Singleton<ChainManager>.Instance.RemoveFromChainList(m_FakeObstacle);
        }
        m_Spawner.VandalKilled(this);

        return true;
    }

    /// <summary>
    /// Cancels all three timers, including PostDestroy, and releases the claimed target so other
    /// creatures can pick it. A vandal that was not wandering is walked back to its ParentField.
    /// </summary>
    public override void OnFakeActionStarted()
    {
        base.OnFakeActionStarted();

        if (IsInvoking("DestroyAction"))
        {
            CancelInvoke("DestroyAction");
        }
        if (IsInvoking("EndIdleAction"))
        {
            CancelInvoke("EndIdleAction");
        }
        if (IsInvoking("PostDestroy"))
        {
            CancelInvoke("PostDestroy");
        }

        if (m_DestroyObject != null)
        {
            m_DestroyObject.IsAttacked = false;
            m_DestroyObject.IsBeingDestroyed = false;
            m_DestroyObject = null;
        }

        if (!m_ActingRandomly)
        {
            // Path and data are cleared so Goto_simple starts a fresh route rather than resuming
            // the old target.
            m_path.Clear();
            m_data = null;
            Goto_simple(ParentField);
        }

        m_IdleOnArrival = true;
    }

    /// <summary>
    /// Runs on reaching the target chosen by PerformAIAction("destroy"), which set m_DestroyObject.
    /// The target is checked again because it may have changed or had a creature sent while the
    /// vandal walked.
    /// </summary>
    public override void OnNonPlayerCreatureArrived()
    {
        if (IngameMenu.Instance.AreGoalsCompleted())
        {
            AllGoalsFinishedAction();
            return;
        }

        if (m_DestroyObject.IsDamageable() && !m_DestroyObject.areAnyCreaturesSent())
        {
            setIdle();

            // For example, a roll of 4.2 starts DestroyAction 4.2 seconds after arrival.
            float delayToAction = UnityEngine.Random.Range(VANDAL_MIN_WAIT_TO_DESTROY, VANDAL_MAX_WAIT_TO_DESTROY);
            Invoke("DestroyAction", delayToAction);
        }
        else
        {
            m_DestroyObject.IsBeingDestroyed = false;
            m_DestroyObject = null;
            SwitchToRandomMove();
        }
    }

    private void PlayDestroyAnimation()
    {
        LookAt(m_DestroyObject.transform.position);
        setAnimation("Kick", null);
    }

    public override void OnFakeActionFinished()
    {
        // Once the fake action ends, the vandal plays the chase sound and flees home.
        base.OnFakeActionFinished();
        Singleton<AudioManager>.Instance.PlayFX("g_anim_security_chase", transform);
        PerformAIAction("escape");
    }

    public void SwitchToIdle()
    {
        m_ActingRandomly = false;
        setIdle();
    }

    /// <summary>
    /// m_CurrentAction is stored before branching so UpdateSpeed and getRunAnimationName see the
    /// new action. Unknown action names are only recorded.
    /// </summary>
    public override void PerformAIAction(string action)
    {
        m_ActingRandomly = false;
        m_CurrentAction = action;
        if (action == "destroy")
        {
            ObjectBase objectToWreck = FindNearestDestroyableResource();

            // The target is claimed only after Goto succeeds, so a failed path leaves no
            // IsBeingDestroyed flag behind.
            if (objectToWreck != null && Goto(objectToWreck, 0f))
            {
                m_DestroyObject = objectToWreck;
                m_DestroyObject.IsBeingDestroyed = true;
            }
            else
            {
                SwitchToRandomMove();
            }
        }
        else if (action == "goHome")
        {
            GotoHome();
        }
        else if (action == "escape")
        {
            Singleton<AudioManager>.Instance.PlayFX("g_worker_run", transform);
            UpdateSpeed();
            GotoHome();
        }
        else if (action == "idle")
        {
            setIdle();

            float idleTime = UnityEngine.Random.Range(VANDAL_MIN_IDLE, VANDAL_MAX_IDLE);
            Invoke("EndIdleAction", idleTime);
        }
    }

    private void EndIdleAction()
    {
        SwitchToRandomMove();
    }

    /// <summary>
    /// The target is checked a third time at the end of the wait. If it is no longer damageable or
    /// a creature was sent, the claim is released and wandering resumes.
    /// </summary>
    public void DestroyAction()
    {
        if (m_DestroyObject == null)
        {
            return;
        }

        if (IngameMenu.Instance.AreGoalsCompleted())
        {
            AllGoalsFinishedAction();
            return;
        }

        if (m_DestroyObject.IsDamageable() && !m_DestroyObject.areAnyCreaturesSent())
        {
            if (m_DestroyObject.Chained)
            {
                Singleton<ChainManager>.Instance.RemoveFromChainList(m_DestroyObject);
            }

            // IsAttacked stays true through the kick and is cleared in PostDestroy,
            // AllGoalsFinishedAction or OnFakeActionStarted.
            m_DestroyObject.IsAttacked = true;
            m_DestroyObject.BeforeDamageMe();

            PlayDestroyAnimation();
            Invoke("PostDestroy", VANDAL_DESTROY_TIME);
        }
        else
        {
            m_DestroyObject.IsBeingDestroyed = false;
            m_DestroyObject = null;
            SwitchToRandomMove();
        }
    }

    /// <summary>
    /// Completes the kick: it spawns the destroy effect, plays sounds, fires ObjectDestroyed before
    /// calling DamageMe, then releases the claim and escapes home.
    /// </summary>
    private void PostDestroy()
    {
        if (IngameMenu.Instance.AreGoalsCompleted())
        {
            AllGoalsFinishedAction();
            return;
        }

        if (m_FakeObstacle.Chained)
        {
            Singleton<ChainManager>.Instance.RemoveFromChainList(m_FakeObstacle);
        }

        ObjectBase destroyedObject = m_DestroyObject;
        destroyedObject.IsAttacked = false;

        GameObject destroyParticle = (GameObject)Instantiate(m_DestroyEffectPrefab, destroyedObject.transform.position, Quaternion.identity);
        StartCoroutine(Utils.PlayEffect(destroyParticle.GetComponent<ParticleSystem>()));

        Singleton<AudioManager>.Instance.PlayFX("g_vandal_laugh", transform);
        Singleton<AudioManager>.Instance.PlayFX("g_vandal_destroy", destroyedObject.transform);

        Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectDestroyed, destroyedObject);
        destroyedObject.DamageMe();

        m_DestroyObject.IsBeingDestroyed = false;
        m_DestroyObject = null;

        PerformAIAction("escape");
    }

    /// <summary>
    /// Linear scan of every ObjectBase in the scene, skipping claimed ones. The first eligible
    /// object seeds the minimum, and strict less-than keeps the earlier object on ties: at
    /// distances 5, 3, 3 the first object at 3 wins. Returns null when nothing qualifies.
    /// </summary>
    private ObjectBase FindNearestDestroyableResource()
    {
        ObjectBase[] _obstacles = (ObjectBase[])FindObjectsOfType(typeof(ObjectBase));
        float closestDistanceResource = 0;
        ObjectBase closestResource = null;
        float distance = 0f;

        foreach (ObjectBase _ob in _obstacles)
        {
            if (!_ob.IsBeingDestroyed)
            {
                if (_ob.IsDamageable() && !_ob.areAnyCreaturesSent())
                {
                    if (closestResource != null)
                    {
                        distance = Vector3.Distance(transform.position, _ob.transform.position);
                        if (distance < closestDistanceResource)
                        {
                            closestResource = _ob;
                            closestDistanceResource = distance;
                        }
                    }
                    else
                    {
                        closestResource = _ob;
                        closestDistanceResource = Vector3.Distance(transform.position, _ob.transform.position);
                    }
                }
            }
        }
        return closestResource;
    }


    /// <summary>
    /// When level goals are complete, any claim is dropped and the vandal walks home, which runs
    /// OnHomeReturn.
    /// </summary>
    private void AllGoalsFinishedAction()
    {
        if (m_DestroyObject != null)
        {
            m_DestroyObject.IsAttacked = false;
            m_DestroyObject.IsBeingDestroyed = false;
            m_DestroyObject = null;
        }

        PerformAIAction("goHome");
    }


    public override bool CanWalkOn(Field field)
    {
        // Any field that is not water is walkable.
        return !field.IsWater;
    }

    /// <summary>
    /// Cancels the destroy and idle-end timers and leaves the vandal idle in place at level end.
    /// </summary>
    protected override void OnLevelFinished()
    {
		if (IsInvoking("DestroyAction"))
		{
			CancelInvoke("DestroyAction");
		}
		if (IsInvoking("EndIdleAction"))
		{
			CancelInvoke("EndIdleAction");
		}
		SwitchToIdle();
	}
}
