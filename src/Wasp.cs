/*
 * Runs a wasp swarm that is both a moving creature and an obstacle on the grid through
 * m_FakeObstacle. Its hive spawns it parked. Killing any wasp makes every hive call
 * SwitchToRandomMove, which starts a chain of flights: each iTween move ends in OnArrival, and
 * OnArrival starts the next RandomFlight. While the swarm roams, FixedUpdate looks for a victim
 * every m_ActionInterval. Finding one runs PreAttack, and PostAttack follows 0.3 s later to daze
 * that victim. When the fake obstacle's action finishes, the victim is released and the swarm
 * either returns to its hive to roam again or dies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Wasp : ObstacleCreature
{
    public const float DAZE_COOLDOWN = 5;

    /// <summary>
    /// Compared with Vector3.Distance in SearchForVictim; a creature counts only when it is
    /// strictly closer than this.
    /// </summary>
    public int m_AttackRange;
    /// <summary>
    /// Half of this is the delay in RunBackToHive before PostRun and SwitchToRandomMove fire, e.g.
    /// 4 gives a 2 s rest at the hive.
    /// </summary>
    public float m_AttackCooldown;
    public Object m_GlowEffectPrefab;
    /// <summary>
    /// Instantiated once in Awake and reparented onto each victim by StartGlowing, so one glow
    /// object is reused for every attack.
    /// </summary>
    private ParticleSystem m_GlowEffect;

    /// <summary>
    /// Passed to ChangeVisibility in Start; set true in Awake and SwitchToRandomMove, false in
    /// killYourself and RunBackToHive.
    /// </summary>
    private bool m_IsAlive;
    private ParticleSystem m_WaspLeftSystem;
    private ParticleSystem m_WaspRightSystem;
    private ParticleSystem m_WaspShadowSystem;
    private CircleCollider2D m_Collider;
    /// <summary>
    /// At most one victim at a time: SearchForVictim returns early while this is set, and only
    /// PostRun clears it.
    /// </summary>
    private CreatureBase m_victim;
    private float m_TimeSinceLastAction = 0;
    private float m_ActionInterval = 0.2f; // Look for living bodies at this interval
    /// <summary>
    /// Starts as every Field in the scene (from Start). SetMaxDistance narrows it, and
    /// IsTargetInRange checks flight targets against it.
    /// </summary>
    private Field[] m_AvailableFields;
    private WaspHive m_HomeHive;
    /// <summary>
    /// Whether the current parent field is blocking; it also drives the red indicator set after
    /// each move.
    /// </summary>
    private bool m_onObstacle;
    /// <summary>
    /// Counts workers dazed at once across all wasps; three or more at the same time unlocks the
    /// challenge trophy.
    /// </summary>
    // for the real wasp trophy
    private static int TrophyWorkerDazedCount = 0;

    /// <summary>
    /// Write-only; WaspHive.Start sets it. A null hive makes OnFakeActionFinished kill the swarm
    /// rather than send it home.
    /// </summary>
    public WaspHive HomeHive
    {
        set
        {
            m_HomeHive = value;
        }
    }

    public bool OnObstacle
    {
        get
        {
            return m_onObstacle;
        }
    }

    protected override void Awake ()
    {
        base.Awake();
        // The swarm starts with FakeDead true, which SwitchToRandomMove restores; WaspHive.Start
        // then turns it false through IsBackAtHive(true).
        m_FakeObstacle.FakeDead = true;
        m_ParentField = Field.FindNearest(this);
        m_IsAlive = true;
        IsAtHome = false;
        m_AttackMode = false;
        m_ActingRandomly = false;

        // Particle systems are found by child name; children with other names are ignored, and a
        // missing name leaves its field null.
        foreach(Transform child in transform)
        {
            switch(child.name)
            {
                case "WaspLeft":
                    m_WaspLeftSystem = child.GetComponent<ParticleSystem>();
                    break;
                case "WaspRight":
                    m_WaspRightSystem = child.GetComponent<ParticleSystem>();
                    break;
                case "WaspShadow":
                    m_WaspShadowSystem = child.GetComponent<ParticleSystem>();
                    break;
            }
        }

        float widthMod = m_FakeObstacle.ObjectLevelObject.Balance.IndicatorWidthSizeMod;
        // A zero width modifier from balance data falls back to 1, so the indicator keeps a usable
        // width.
        if(widthMod == 0)
        {
            widthMod = 1f;
        }
        m_FakeObstacle.IndicatorWidth = widthMod;
        // The offset's y is mirrored, e.g. an offset of (10, 20, 0) puts the indicator at position
        // + (10, -20, 0); FixedUpdate repeats this while the wasp moves.
        m_FakeObstacle.IndicatorPosition = transform.position +
            Vector3.Scale(m_FakeObstacle.ObjectLevelObject.Balance.IndicatorOffset, new Vector3 (1, -1, 1));

        m_GlowEffect = (Instantiate(m_GlowEffectPrefab) as GameObject).GetComponent<ParticleSystem>();
        // The glow is stopped at once in case the prefab plays on awake, so it only shows after
        // StartGlowing.
        if (m_GlowEffect.isPlaying)
        {
            m_GlowEffect.Stop();
        }

        m_onObstacle = false;

        // set wasp sfx
        _sfx.SFX = "g_wasp";
        _sfx.Interval = new Vector2(1.0f, 2.0f);
    }

    public void Start()
    {
        ChangeVisibility(m_IsAlive);
        renderer.enabled = false;
        // Gathered here, so SetMaxDistance filters this scene-wide list rather than an empty one.
        m_AvailableFields = FindObjectsOfType<Field>();
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // play sfx while wasp has not been spawned
        if (m_FakeObstacle.FakeDead)
        {
            _sfx.Update(transform);
        }

        // Victim search and indicator tracking run only while roaming; OnFakeActionStarted and
        // PreAttack clear the flag.
        if(!m_ActingRandomly)
        {
            return;
        }

        m_TimeSinceLastAction += Time.deltaTime;

        // Time accumulates per physics step, e.g. with 0.02 s steps a search fires about every
        // tenth step.
        if (m_TimeSinceLastAction >= m_ActionInterval)
        {
            m_TimeSinceLastAction = 0;
            SearchForVictim();
        }

        m_FakeObstacle.IndicatorPosition = transform.position +
            Vector3.Scale(m_FakeObstacle.ObjectLevelObject.Balance.IndicatorOffset, new Vector3 (1, -1, 1));
    }

    /// <summary>
    /// Returns null while m_Home is set; otherwise the key is built from name and position, e.g.
    /// "Wasp_120_-40_creature".
    /// </summary>
    public override string UniqueID
    {
        get
        {
            if (m_Home != null)
            {
                return null;
            }

            return string.Format("{0}_{1}_{2}_creature", name, transform.position.x, transform.position.y);
        }
    }

    /// <summary>
    /// With instant true, the systems are stopped before emission is switched and replayed
    /// afterwards, so the change shows at once; WaspHive.Awake uses this to hide a fresh swarm.
    /// </summary>
    public void SetParticleEmission(bool enabled, bool instant = false)
    {
        if(instant)
        {
            m_WaspLeftSystem.Stop();
            m_WaspRightSystem.Stop();
            m_WaspShadowSystem.Stop();
        }

        m_WaspLeftSystem.enableEmission = enabled;
        m_WaspRightSystem.enableEmission = enabled;
        m_WaspShadowSystem.enableEmission = enabled;

        if(instant)
        {
            m_WaspLeftSystem.Play();
            m_WaspRightSystem.Play();
            m_WaspShadowSystem.Play();
        }
    }

    public void SwitchToAttackMode()
    {
        // Switches the fake obstacle to the balance entry whose id is the current id plus "Evil".
        m_FakeObstacle.switchSubType(m_FakeObstacle.ObjectLevelObject.BalanceID + "Evil", false, false);
    }

    /// <summary>
    /// Resets the swarm to a fresh roaming state. Setting m_PrevRandomField to the current field
    /// makes the first flight's fallback target the place where the swarm already is.
    /// </summary>
    public void SwitchToRandomMove()
    {
        m_AttackMode = false;
        m_FakeObstacle.updatePosition();
        m_FakeObstacle.FakeDead = true;
        m_IsAlive = true;
        m_FakeObstacle.ParentField = ParentField;
        m_FakeObstacle.resetCreatureCounters();
        m_PrevRandomField = m_ParentField;
        CurrentActionObject = null;
        m_ActingRandomly = true;

        SetParticleEmission(true, false);
        RandomFlight();

        Singleton<AudioManager>.Instance.PlayFX("g_wasp_angry", transform);
    }

    public void RandomFlight()
    {
        if (!m_ActingRandomly)
        {
            return;
        }

        if(m_ParentField == null)
        {
            return;
        }

        // Any running tween is stopped first so two moves never overlap.
        iTween.Stop(gameObject);

        // Takes a random neighbour of the current field, passing the previous field along.
        m_TargetField = m_ParentField.getRandomNeighbor(m_PrevRandomField, this, true);

        // Force target back to where we were
        if (m_TargetField == null)
        {
            m_TargetField = m_PrevRandomField;
        }

        // Force target back to where we were
        if (!IsTargetInRange(m_TargetField))
        {
            // A target outside m_AvailableFields, i.e. beyond the hive's allowed radius, is
            // swapped for the previous field, so the swarm bounces back.
            m_TargetField = m_PrevRandomField;
        }

        m_PrevRandomField = m_ParentField;

        // Linear travel at m_Speed, e.g. a distance of 100 at speed 50 takes 2 s.
        float time = Vector3.Distance(transform.position, m_TargetField.transform.position) / m_Speed;

        // On completion iTween calls OnArrival with the target field, which starts the next flight
        // and keeps the loop going.
        Hashtable table = iTween.Hash(
            "time", time,
            "position", m_TargetField.transform.position,
            "easetype", iTween.EaseType.linear,
            "oncomplete", "OnArrival",
            "oncompletetarget", gameObject,
            "oncompleteparams",  m_TargetField
            );

        iTween.MoveTo(gameObject, table);
        // Parent fields are updated at departure, so the blocking state and red indicator already
        // reflect the destination while the swarm is in the air.
        m_FakeObstacle.ParentField = m_TargetField;
        m_ParentField = m_TargetField;
        m_onObstacle = ParentField.isBlocking();
        m_FakeObstacle.SetIndicatorRed = OnObstacle;
    }

    public override void OnArrival(Field target)
    {
        m_FakeObstacle.ParentField = target;
        m_ParentField = target;
        // Landing on a blocking field while chained takes the fake obstacle off the chain list.
        if (m_FakeObstacle.ParentField.isBlocking() && m_FakeObstacle.Chained)
        {
            Singleton<ChainManager>.Instance.RemoveFromChainList(m_FakeObstacle);
        }
        m_onObstacle = ParentField.isBlocking();
        m_FakeObstacle.SetIndicatorRed = OnObstacle;
        // The loop continues only if the swarm is not Busy and is still roaming; PreAttack and
        // OnFakeActionStarted break it.
        if (!Busy && m_ActingRandomly)
        {
            RandomFlight();
        }
    }

    // safeguard
    public override void StateContextNotFound()
    {
        // When no saved state matches, a swarm without m_Home removes itself.
        if(m_Home != null)
        {
            return;
        }
        killYourself();
    }

    public override void OnFakeActionStarted()
    {
        m_ActingRandomly = false;
    }

    public override void OnFakeActionFinished()
    {
        SaveData data = Singleton<SaveManager>.Instance.ProfileData;
        // Each finished action raises the profile count and reports progress; tiers unlock only
        // when the count is exactly 1, 20 or 50.
        data.TrophyWaspCount++;
        Singleton<SocialManager>.Instance.ReportAchievement("trophyRealWasp", 1);

        switch(data.TrophyWaspCount)
        {
            case 1:
                data.UnlockTrophy("trophyRealWasp", 1);
                break;
            case 20:
                data.UnlockTrophy("trophyRealWasp", 2);
                break;
            case 50:
                data.UnlockTrophy("trophyRealWasp", 3);
                break;
        }

        Singleton<AudioManager>.Instance.PlayFX("g_wasp_disappear", transform);

        if (m_HomeHive == null)
        {
            SwitchToDeath();
            return;
        }

        RunBackToHive();
    }

    public void SwitchToDeath()
    {
        // Particles scatter, emission stops, and killYourself waits 1 s so the scatter can play
        // out.
        FleeAnimation(m_WaspLeftSystem);
        FleeAnimation(m_WaspRightSystem);
        SetParticleEmission(false);
        m_FakeObstacle.FakeDead = false;
        Invoke("killYourself", 1.0f);
    }

    protected override void killYourself()
    {
        // Cancels every pending Invoke on this wasp (PostAttack, PostRun, SwitchToRandomMove,
        // killYourself), so none fires on a removed swarm.
        CancelInvoke();
        m_IsAlive = false;

        WaspHive[] hives = FindObjectsOfType<WaspHive>();

        // Every hive is told; each hive angers its own swarm only on the first call, through
        // m_WaspAngry.
        foreach(WaspHive hive in hives)
        {
            hive.OnFirstWaspKilled();
        }

        if (m_victim != null)
        {
            StopGlowing();
            m_victim.setAnimation("General", "Idle", 1, 0);

            // The decrement is guarded so the shared daze counter never goes below zero.
            if (TrophyWorkerDazedCount > 0)
                TrophyWorkerDazedCount--;

            m_victim.Dazed = false;
            StartCoroutine(m_victim.DazeCooldown());

            // A victim that is carrying goes home. Other victims that are neither Diver nor
            // Demoguy resume at storage. A Diver or Demoguy goes home only when it has no target
            // object.
            if (m_victim.isCarrying())
            {
                m_victim.GotoHome();
            }
            else if (!(m_victim is Diver) && !(m_victim is Demoguy))
            {
                m_victim.OnStorageArrival();
            }
            else if (m_victim.TargetObj == null)
            {
                m_victim.GotoHome();
            }
        }
        base.killYourself();
    }

    public override int GetRaycastPriority()
    {
        return 3;
    }

    public void FleeAnimation(ParticleSystem waspParticles)
    {
        // The buffer holds one more than the current count; GetParticles returns how many it
        // filled, and only that many are written back.
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[waspParticles.particleCount + 1];
        int length = waspParticles.GetParticles(particles);

        for (int i = 0; i < length; i++)
        {
            // Each particle flies off in a random direction at speed 200 and turns half
            // transparent.
            float angle = UnityEngine.Random.value*Mathf.PI*2;
            particles[i].velocity = new Vector3(Mathf.Sin(angle) * 200f,
                                                Mathf.Cos(angle) * 200f);
            particles[i].color = new Color(1, 1, 1, 0.5f);
        }

        waspParticles.SetParticles(particles, length);
    }

    public void FleeBackToHiveAnimation(ParticleSystem waspParticles)
    {
        // Particles head for the hive and live just long enough to reach it, e.g. at distance 300
        // and speed 300 they live 1 s (start lifetime 1.5 s).
        Vector3 direction = Vector3.Normalize(m_HomeHive.transform.position - transform.position);
        float distance = Vector3.Distance(transform.position, m_HomeHive.transform.position);

        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[waspParticles.particleCount + 1];
        int length = waspParticles.GetParticles(particles);
        for (int i = 0; i < length; i++)
        {
            // The integer overload of Random.Range yields whole speeds from 250 to 349.
            float speed = UnityEngine.Random.Range(250, 350);
            particles[i].velocity = direction * speed;
            particles[i].startLifetime = distance/speed + 0.5f;
            particles[i].lifetime = distance/speed;
            particles[i].color = new Color(1, 1, 1, 0.5f);
        }

        waspParticles.SetParticles(particles, length);
        SetParticleEmission(false);
    }

    public void AttackVictimAnimation(ParticleSystem waspParticles)
    {
        Vector3 direction = Vector3.Normalize(m_victim.transform.position - transform.position);
        float distance = Vector3.Distance(transform.position, m_victim.transform.position);

        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[waspParticles.particleCount + 1];
        int length = waspParticles.GetParticles(particles);
        for (int i = 0; i < length; i++)
        {
            // Whole speeds from 100 to 149; lifetimes are jittered by up to ±0.5 s around the
            // travel time to the victim.
            float speed = UnityEngine.Random.Range(100, 150);
            particles[i].velocity = direction * speed;
            particles[i].startLifetime = distance/speed + UnityEngine.Random.Range(-0.5f, 0.5f);
            particles[i].lifetime =  distance/speed + UnityEngine.Random.Range(-0.5f, 0.5f);
        }

        waspParticles.SetParticles(particles, length);
    }

    //----------------------ATTACK ANIMATION--------------------//

    public void PostAttack()
    {
        // Runs 0.3 s after PreAttack and returns if the victim was cleared meanwhile. It then
        // moves the fake obstacle onto the victim's field, attaches the glow and plays the Daze
        // animation.
        if(m_victim == null)
        {
            return;
        }
        m_FakeObstacle.FakeDead = true;
        m_FakeObstacle.ParentField = m_victim.ParentField;
        m_FakeObstacle.SetIndicatorRed = false;
        ParentField = m_victim.ParentField;

        StartGlowing(m_victim.transform);
        m_victim.setAnimation("General", "Daze", 1, 0);

        ParentField.makeReachable(null);
    }

    /// <summary>
    /// Stops the current flight, sends the particles toward the victim, snaps the swarm onto it and
    /// ends roaming, so FixedUpdate stops searching.
    /// </summary>
    public void PreAttack()
    {
        if(m_victim == null)
        {
            return;
        }
        iTween.Stop(gameObject);
        AttackVictimAnimation(m_WaspLeftSystem);
        AttackVictimAnimation(m_WaspRightSystem);
        transform.position = m_victim.transform.position;
        m_ActingRandomly = false;

        // Cancels the victim's pending return home, so it stays put while dazed.
        if (m_victim.IsInvoking("onGoBackHomeEvent"))
        {
            m_victim.CancelInvoke("onGoBackHomeEvent");
        }

        // The static counter is shared by all wasps; it rises with each daze and falls when a
        // victim is released, so the trophy needs three victims dazed at the same time.
        ++TrophyWorkerDazedCount;
        if(TrophyWorkerDazedCount >= 3)
        {
            Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealChalWasp", 3);
            Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealChalWasp", 3);
        }

        m_victim.Dazed = true;
        // Blocking further dazes keeps other wasps from choosing the same victim; PostRun restores
        // the flag.
        m_victim.CanBeDazed = false;
        m_victim.setIdle();
        m_victim.setAnimation("General", "Idle", 1, 0);
        m_victim.BreakAction();
        Invoke("PostAttack", 0.3f);
    }

    //--------------USING THIS INSTEAD OF CASTSPELL---------------//

    private void SearchForVictim()
    {
        if(m_victim != null)
        {
            return;
        }

        // Iterate creature
        foreach(List < CreatureBase > creatureList in
                Singleton < ResourceManager > .Instance.GetCreatureList())
        {
            if(creatureList == null)
            {
                continue;
            }

            foreach(CreatureBase creature in creatureList)
            {
                // Do not proceed as victim is working & waiting
                bool creatureFound = creature.CanBeDazed && !creature.WorkInProgress && !creature.IsAtHome;

                // Chek if valid target to attack
                if(creatureFound &&
                        Vector3.Distance(transform.position, creature.transform.position) < m_AttackRange)
                {
                    // The first qualifying creature in list order is taken, not the nearest one.
                    m_victim = creature;
                    PreAttack();
                    return;
                }
            }
        }

        // With no victim found, no iTween component on the wasp and a home hive set, a new flight
        // is started so roaming doesn't stall.
        if (null == gameObject.GetComponent<iTween>() && null != m_HomeHive)
            RandomFlight();
    }

    // mechanism to keep wasp in hive, instead of towers
    public void IsBackAtHive(bool value)
    {
        // Arriving at the hive hides the fake obstacle (FakeDead false); leaving it shows the
        // obstacle again.
        if (value) m_FakeObstacle.FakeDead = false;
        else     m_FakeObstacle.FakeDead = true;
    }

    /// <summary>
    /// Teleports the swarm to the hive, takes the fake obstacle off its field and releases the
    /// victim as killYourself does. PostRun and SwitchToRandomMove are then both scheduled for half
    /// the attack cooldown later.
    /// </summary>
    private void RunBackToHive()
    {
        FleeBackToHiveAnimation(m_WaspLeftSystem);
        FleeBackToHiveAnimation(m_WaspRightSystem);
        transform.position = m_HomeHive.transform.position;
        ParentField.RemoveObject(m_FakeObstacle);
        m_IsAlive = false;
        m_FakeObstacle.FakeDead = false;
        ParentField = m_HomeHive.ParentField;

        if (m_victim != null)
        {
            StopGlowing();
            m_victim.setAnimation("General", "Idle", 1, 0);
            if (TrophyWorkerDazedCount > 0)
                TrophyWorkerDazedCount--;

            m_victim.Dazed = false;
            StartCoroutine(m_victim.DazeCooldown());

            if (m_victim.isCarrying())
            {
                m_victim.GotoHome();
            }
            else if (!(m_victim is Diver) && !(m_victim is Demoguy))
            {
                m_victim.OnStorageArrival();
            }
            else if (m_victim.TargetObj == null)
            {
                m_victim.GotoHome();
            }
        }
        Invoke("PostRun", m_AttackCooldown/2f);
        Invoke("SwitchToRandomMove", m_AttackCooldown/2f);
    }

    private void PostRun()
    {
        // Re-registers the fake obstacle on the hive's field, lets the victim be dazed again and
        // clears m_victim, so SearchForVictim can pick a new one.
        m_FakeObstacle.ParentField = ParentField;
        TargetReached(m_HomeHive);
        if(m_victim == null)
        {
            return;
        }
        m_victim.CanBeDazed = true;
        m_victim = null;
    }

    public void RemoveFromChainList()
    {
        Singleton<ChainManager>.Instance.RemoveFromChainList(m_FakeObstacle);
    }

    public void SetMaxDistance(Vector3 homePosition, float maxDistance)
    {
        List<Field> fields = new List<Field>(m_AvailableFields);
        // Walks backwards so each RemoveAt index still matches the untouched original array, e.g.
        // the hive's default radius of 255 drops every field farther than that.
        for(int i = m_AvailableFields.Length - 1; i >= 0; i--)
        {
            if(Vector3.Distance(homePosition, m_AvailableFields[i].transform.position) > maxDistance)
            {
                fields.RemoveAt(i);
            }
        }
        m_AvailableFields = fields.ToArray();
    }

    private void StartGlowing(Transform target)
    {
        // Particle
        m_GlowEffect.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        // The glow starts at the swarm's position and is then parented to the victim, so it
        // follows the victim from there.
        m_GlowEffect.transform.parent = target;
        m_GlowEffect.transform.localScale = new Vector3(1, 1, 1);
        m_GlowEffect.Play();
    }

    private void StopGlowing()
    {
        m_GlowEffect.Stop();
    }

    public override bool IsTargetInRange(Field target)
    {
        // A linear membership test; a null target matches no field and yields false.
        foreach(Field availableField in m_AvailableFields)
        {
            if(availableField == target)
            {
                return true;
            }
        }

       return false;
    }
}
