/*
 * Runs a workable level obstacle. Work starts once every required player creature has reached an
 * unfinished obstacle: it computes a work time, starts animations, a progress bar and an optional
 * fade overlay, and schedules OnActionFinish by name with Invoke. OnActionFinish shows the living
 * frame and runs trophy counts, thief-mode gate puzzles, dynamic-field triggers and special visual
 * cases. It then either makes the parent field reachable or swaps in the replacement subtype held
 * in m_SwitchType. A fast-work bonus event can rescale a pending finish, so m_ActionStartTime and
 * m_CurrentActionTime must stay in step with the scheduled Invoke. Save and Load store and replay
 * both the subtype switch and the field unlock.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Finished state is a non-zero frame. isDead is true only while the frame is 0 and the object is
/// not attacked, and the work and fix paths check it before doing anything.
/// </summary>
public class Obstacle : ObjectBase
{
    /// <summary>
    /// Template object for a replacement subtype. While it is set, finishing work switches to the
    /// template instead of unlocking the parent field. switchObstacleSubtype clears it, which Save
    /// records and UniqueID reacts to.
    /// </summary>
    public GameObject       m_SwitchType = null;
    /// <summary>
    /// World offset added to the position when the subtype switch happens; UniqueID subtracts it
    /// again once m_SwitchType is null.
    /// </summary>
    public Vector2          m_SwitchTypeOffset = Vector2.zero;

    /// <summary>
    /// Names of looping effects started in OnActionFinish, kept so OnDestroy can stop each one on
    /// this transform.
    /// </summary>
    private List<string>   _loopingSFX = new List<string>();
    protected WaterTank     m_RegisteredWaterTank = null;
    protected ParticleSystem m_RedEffect = null;
    /// <summary>
    /// OR-ed with each working creature's TankSlowdown flag whenever work starts.
    /// </summary>
    protected bool          m_TankSlowdown = false;
    protected bool          m_IsOnRaft = false;
    /// <summary>
    /// Time.timeSinceLevelLoad when the current work was scheduled or last rescaled;
    /// OnBonusFastWork subtracts it to get the elapsed part.
    /// </summary>
    protected float         m_ActionStartTime = 0f;
    /// <summary>
    /// Duration in seconds handed to the pending Invoke of OnActionFinish.
    /// </summary>
    protected float         m_CurrentActionTime = 0f;
    /// <summary>
    /// Created for each work run in OnCreatureArrived and resynced by OnBonusFastWork when the
    /// remaining time changes.
    /// </summary>
    protected ProgressBar   m_ProgressBar = null;
    protected FadingObject  m_FadeObject = null;
    /// <summary>
    /// When true, OnActionFinish skips making the parent field reachable.
    /// </summary>
    protected bool m_BlockParentField = false;

    /// <summary>
    /// Write-only; while it is true, isDead leaves the collider's enabled state alone.
    /// </summary>
    public bool IsOnRaft
    {
        set { m_IsOnRaft = value; }
    }

    /// <summary>
    /// When set, arrivals forward the computed work time to this creature. The finish then calls
    /// its OnFakeActionFinished instead of setting the living frame.
    /// </summary>
    public ObstacleCreature ControllingCreature
    {
        get { return m_ControllingCreature; }
        set { m_ControllingCreature = value; }
    }

    protected override void Start()
    {
        base.Start();

        // These fountains start with their first child fully transparent, through a fade of zero
        // duration, and checkSpecialCases fades it back in once the obstacle is finished.
        // FountainVillaLV is in the fade-in list there but not in this list.
        if (m_LevelObject.BalanceID == "Fountain" || m_LevelObject.BalanceID == "FountainVilla" || m_LevelObject.BalanceID == "FountainJill")
        {
            GameObject FountainObject = this.transform.GetChild(0).gameObject;
            iTween.FadeTo(FountainObject, 0f, 0f);
        }

        // Matches on BalanceIDBase, so every variant of a base type is covered, unlike the
        // BalanceID tests above.
        if (m_LevelObject.BalanceIDBase == "Geyser")
        {
            _sfx.SFX = "g_special_geyser";
            _sfx.Interval = new Vector2(15.0f, 30.0f);
        }
        else if (m_LevelObject.BalanceIDBase == "pathMud" || m_LevelObject.BalanceIDBase == "pathWood" || m_LevelObject.BalanceIDBase == "iceWood")
        {
            // Goal stars are created only if none exist yet, 5 units below the object.
            if (m_goalStars == null)
            {
                m_goalStars = (Instantiate(IngameMenu.Instance.m_GoalStarsPrefab, transform.position + new Vector3(0, -5), Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();
            }
        }

        // Each fast-work bonus event reaches OnBonusFastWork, so an action already running can be
        // rescheduled.
        Singleton<EventManager>.Instance.Bind(GameEvent.BonusFastWork, this, param => OnBonusFastWork());
    }

    /// <summary>
    /// After the switch has moved the object by m_SwitchTypeOffset, subtracting the offset gives
    /// back the integer coordinates from before the move, so the ID stays the same across the
    /// switch. For example, position (110.7, 45.2) with offset (10, 5) gives name_100_40, because
    /// the int casts truncate. While m_SwitchType is still set, the base ID is used.
    /// </summary>
    public override string UniqueID
    {
        get
        {
            if (m_SwitchType == null)
            {
                return string.Format("{0}_{1}_{2}", name, (int)(transform.position.x - m_SwitchTypeOffset.x), (int)(transform.position.y - m_SwitchTypeOffset.y));
            }
            return base.UniqueID;
        }
    }

    public override void Save(StateContext ctx)
    {
        base.Save(ctx);
        // Objects with no parent field are saved as reachable.
        ctx["reachable"] = ParentField == null || ParentField.IsReachable;
        // True means the subtype switch already happened, since the switch clears m_SwitchType.
        ctx["switchType"] = m_SwitchType == null;
    }

    public override void Load(StateContext ctx)
    {
        // Replays the switch only when the save says it happened and this freshly loaded instance
        // still holds its template. The switch runs before base.Load does.
        if(Convert.ToBoolean(ctx["switchType"]) && m_SwitchType != null)
        {
            switchObstacleSubtype();
        }

        base.Load(ctx);

        // When the saved value is true, this calls makeReachable on ParentField; an obstacle
        // without a field (saved as true) has nothing to make reachable.
        if (Convert.ToBoolean(ctx["reachable"]) && ParentField != null)
        {
            ParentField.makeReachable();
        }

        // An object that is already finished restores its bonus button with initButton, rather
        // than adding it again with addButton as checkSpecialTags does on finish.
        if (!isDead() && m_DynamicFields != null && m_DynamicFields.HasField("addbonus"))
        {
            BonusMenu.Instance.initButton(m_DynamicFields.GetValue("addbonus"));
        }

        // Finished objects re-run checkSpecialCases, for example to reveal fountain, windmill or
        // sprinkler children again.
        if (!isDead())
        {
            checkSpecialCases();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        AudioManager audio = Singleton<AudioManager>.Instance;
        // Stops the looping effects only when an audio manager instance is returned.
        if (audio != null)
        {
            foreach (string sfx in _loopingSFX)
            {
                audio.StopFX(sfx, transform);
            }
        }
    }

    public virtual void RegisterWaterTank(WaterTank tank)
    {
        m_RegisteredWaterTank = tank;
    }

    /// <summary>
    /// Besides returning a result, this syncs the collider. The collider is enabled while the frame
    /// is 0 and disabled for any other frame, unless the object is on a raft, so asking isDead
    /// changes collider state. Returns true only for frame 0 with IsAttacked false.
    /// </summary>
    public override bool isDead()
    {
        if (!m_IsOnRaft)
        {
            if ((m_FrameAssist.Frame != 0) && (collider2D != null))
            {
                collider2D.enabled = false;
            }
            else if (collider2D != null)
            {
                collider2D.enabled = true;
            }
        }

        return (m_FrameAssist.Frame == 0) && (!this.IsAttacked);
    }
    
    /// <summary>
    /// Player creatures are counted by the base. Work starts only when the last needed creature
    /// arrives and the obstacle is still unfinished; earlier arrivals are set idle. Arrivals of
    /// ObstacleCreature go to that creature's own handler.
    /// </summary>
    public override void OnCreatureArrived(CreatureBase creature)
    {
        if (creature.IsPlayerCreature)
        {
            base.OnCreatureArrived(creature);

            if (!haveAllCreaturesArrived())
            {
                creature.setIdle();
            }
            else
            {
                if (isDead())
                {
                    // getWorkTime is in milliseconds; for example, 4000 becomes 4 s.
                    m_CurrentActionTime = getWorkTime() / 1000.0f;

                    if (BonusMenu.FastWork)
                    {
                        m_CurrentActionTime *= BonusMenu.Instance.GetModifier("fastWork");
                    }

                    // The slowest creature sets the pace: the largest factor wins, and the result
                    // is never below 1.0. For example, 4 s with factors 1.2 and 1.5 gives 6 s.
                    // With a fast-work modifier of 0.5 applied first, it gives 3 s.
                    float workTimeFactor = 1.0f;
                    for (int i = 0; i < m_CreaturesArrived; ++i)
                    {
                        float currentWorkTimeFactor = m_CreaturesArrivedTable[i].GetWorkTimeFactor();
                        if (currentWorkTimeFactor > workTimeFactor)
                            workTimeFactor = currentWorkTimeFactor;

                        if (BonusMenu.FastWork)
                        {
                            // Animation speed uses the same modifier that scaled the work time, so
                            // the animation stays in step with the shorter duration.
                            m_CreaturesArrivedTable[i].setAnimation(getObjectWorkAnimation(), null, BonusMenu.Instance.GetModifier("fastWork"), 0f);
                        }
                        else
                        {
                            m_CreaturesArrivedTable[i].setAnimation(getObjectWorkAnimation(), null, 1.0f, 0f);
                        }

                        m_CreaturesArrivedTable[i].OnActionStarted(this);
                        if (m_CreaturesArrivedTable[i].InBoat != null)
                        {
                            m_CreaturesArrivedTable[i].InBoat.rotateForJobBy90Deg();
                        }

                        m_TankSlowdown = m_TankSlowdown || m_CreaturesArrivedTable[i].TankSlowdown;
                    }

                    m_CurrentActionTime *= workTimeFactor;

                    if (m_ControllingCreature != null)
                    {
                        m_ControllingCreature.OnFakeCreatureArrived(m_CurrentActionTime);
                    }

                    CreateWorkEffect();
                    // Start stamp that OnBonusFastWork uses to work out the elapsed time.
                    m_ActionStartTime = Time.timeSinceLevelLoad;

                    // Zero-time work gets no progress bar or fade, but the finish is still
                    // scheduled below.
                    if (m_CurrentActionTime > 0)
                    {
                        m_ProgressBar = (UnityEngine.Object.Instantiate(IngameMenu.Instance.m_ProgressBarPrefab) as GameObject).GetComponent<ProgressBar>();
                        // The bar is placed at the creature that triggered the start, which is the
                        // last one to arrive.
                        m_ProgressBar.ActivateProgressBar(creature.transform.position, m_CurrentActionTime, false, true);

                        // These types get no fade overlay; DemoPit and OxygenStation are made dead
                        // again in checkSpecialCases.
                        switch (m_LevelObject.BalanceIDBase)
                        {
                            case "DemoPit":
                            case "OxygenStation":
                            case "DemoSmall":
                            case "DemoBig":
                            case "BurglarObjFake":
                                break;
                            default:
                                // The overlay frame index must exist in Frames. A remaining water
                                // cost also blocks the overlay, matching OnActionFinish, which
                                // sets the living frame only when the water cost is 0.
                                if(getLivingOverlayFrame() < m_FrameAssist.Frames.Count() && getRemainingWaterCost() == 0)
                                {
                                m_FadeObject = (Instantiate(IngameMenu.Instance.m_FadeObjectPrefab, transform.position, transform.rotation) as GameObject).GetComponent<FadingObject>();
                                m_FadeObject.ActivateFading(m_FrameAssist.Frames[getLivingOverlayFrame()], m_CurrentActionTime, this);
                                }
                                break;
                        }


                    }

                    // Scheduled by method name; OnBonusFastWork and OnFixAllButtonPressed cancel
                    // it by the same name.
                    Invoke("OnActionFinish", m_CurrentActionTime);
                }
            }
        }
        else if(creature is ObstacleCreature)
        {
            (creature as ObstacleCreature).OnNonPlayerCreatureArrived();
        }
    }

    /// <summary>
    /// Acts only while a finish is pending. The remaining time is the scheduled duration minus the
    /// time since m_ActionStartTime. It is multiplied by the modifier when the bonus is now on, or
    /// divided by it when off. For example, 4 s scheduled, 1 s elapsed and a modifier of 0.5 turn
    /// the 3 s left into 1.5 s. Switching off after another 0.5 s gives (1.5 - 0.5) / 0.5 = 2 s.
    /// </summary>
    protected virtual void OnBonusFastWork()
    {
        if (IsInvoking("OnActionFinish"))
        {
            CancelInvoke("OnActionFinish");
            for (int i = 0; i < m_CreaturesArrived; ++i)
            {
                if (BonusMenu.FastWork)
                {
                    m_CreaturesArrivedTable[i].setAnimation(getObjectWorkAnimation(), null, BonusMenu.Instance.GetModifier("fastWork"), 0f);
                }
                else
                {
                    m_CreaturesArrivedTable[i].setAnimation(getObjectWorkAnimation(), null, 1.0f, 0f);
                }
            }

            float now = Time.timeSinceLevelLoad;

            m_CurrentActionTime = m_CurrentActionTime - (now - m_ActionStartTime);
            if (BonusMenu.FastWork)
            {
                m_CurrentActionTime *= BonusMenu.Instance.GetModifier("fastWork");
            }
            else
            {
                m_CurrentActionTime /= BonusMenu.Instance.GetModifier("fastWork");
            }

            // Clamped to the range from 0 to the work time in seconds, where that upper bound does
            // not include the creature work-time factor.
            m_CurrentActionTime = Math.Min(Math.Max(0, m_CurrentActionTime), getWorkTime() / 1000.0f);

            // Both visuals are resynced to the new remaining time.
            if (m_ProgressBar != null)
            {
                m_ProgressBar.SetTime(m_CurrentActionTime);
            }

            if (m_FadeObject != null)
            {
                m_FadeObject.UpdateTime(m_CurrentActionTime);
            }

            // The rescaled time runs from now, so another toggle subtracts only the time since.
            m_ActionStartTime = now;
            Invoke("OnActionFinish", m_CurrentActionTime);
        }
    }

    #region OnActionFinish

    /// <summary>
    /// Steps run in this order: frame change, thief-mode puzzles, creature notifications, trophies
    /// and special triggers, field unlock, special cases and effects, then base.OnActionFinish. The
    /// subtype switch comes after all of them.
    /// </summary>
    protected override void OnActionFinish()
    {
        if (m_ControllingCreature != null)
        {
            m_ControllingCreature.OnFakeActionFinished();
        }
        else if (getRemainingWaterCost() == 0)
        {
            m_FrameAssist.Frame = getLivingFrame();
        }

        if (GameWorld.Instance.ThiefMode)
        {
            doThiefModeStuff();
        }

        for (int i = 0; i < m_CreaturesArrived; ++i)
        {
            m_CreaturesArrivedTable[i].OnActionFinished(this);
        }

        // Building trophies
        if (m_LevelObject.BalanceID == "WoodStand" ||
            m_LevelObject.BalanceID == "SeedStand" ||
            m_LevelObject.BalanceID == "ToolStand" ||
            m_LevelObject.BalanceID == "RockStand" ||
            m_LevelObject.BalanceID == "WaterStand" ||
            m_LevelObject.BalanceID == "StorageStand" ||
            m_LevelObject.BalanceID == "ExchangeOutpost" ||
            m_LevelObject.BalanceID == "GeneralStand" ||
            m_LevelObject.BalanceID == "GhostStand" ||
            m_LevelObject.BalanceID == "AnimalStand" ||
            m_LevelObject.BalanceID == "SecurityStand" ||
            m_LevelObject.BalanceID == "DemoStand" ||
            m_LevelObject.BalanceID == "SwitchStand" ||
            m_LevelObject.BalanceID == "WorkerShack" ||
            m_LevelObject.BalanceID == "SwitchableWorkerStand" ||
            m_LevelObject.BalanceID == "DiverStand" ||
            m_LevelObject.BalanceID == "InsectStand" ||
            m_LevelObject.BalanceID == "GeneralStand")
        {
            // The count rises on every finish of these stands. Trophy levels unlock only when it
            // hits exactly 20, 100 or 250, so each level is granted once on the way up.
            SaveData data = Singleton<SaveManager>.Instance.ProfileData;
            data.TrophyBuildingsCount++;
            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealBuildings", 1);

            switch (data.TrophyBuildingsCount)
            {
                case 20:
                    data.UnlockTrophy("trophyRealBuildings", 1);
                    break;
                case 100:
                    data.UnlockTrophy("trophyRealBuildings", 2);
                    break;
                case 250:
                    data.UnlockTrophy("trophyRealBuildings", 3);
                    break;
            }
        }

        if (m_LevelObject.BalanceID == "Bottle")
        {
            // Each object tagged WaterTanks gets DoRefill(8).
            GameObject[] tanks = GameObject.FindGameObjectsWithTag("WaterTanks");
            WaterTank tank = null;

            foreach (GameObject singletank in tanks)
            {
                tank = singletank.GetComponent<WaterTank>();
                tank.DoRefill(8);
            }
        }

        if (m_LevelObject.BalanceID == "BuoyCoin")
        {
            GameWorld.Instance.TrophyCoinsBuoyCollected++;
        }

        //M2 Boulder Special
        if (Singleton<LevelManager>.Instance.LevelID == "m02" && m_LevelObject.BalanceID == "Boulder")
        {
            GetComponent<Special_M02Controller>().PerformM02Switch();
        }

        // Applies this object's dynamic-field triggers, such as spawners, story, bonus and
        // dialogue.
        checkSpecialTags();

        // The owner stand restarts its spawn; otherwise the alternative owner, if any, is told
        // that a resource was collected.
        if (m_OwnerStand != null)
        {
            m_OwnerStand.restartSpawn();
        }
        else if (m_OwnerNicole)
        {
            m_OwnerNicole.ResourceCollected();
        }

        // An obstacle that still has a subtype switch pending does not unlock the field on this
        // finish. After switchObstacleSubtype clears m_SwitchType, finishing the new subtype does.
        if (m_SwitchType == null && !m_BlockParentField)
        {
            ParentField.makeReachable();
        }

        checkSpecialCases();
        EndWorkEffect();

        // Play "loop works" if there is one 
        string sfxToPlay = null;

        // Keyed on BalanceIDBase, and several bases share one effect name. Each effect started
        // here is remembered so OnDestroy can stop it.
        switch (m_LevelObject.BalanceIDBase)
        {
            case "BearTrap": sfxToPlay = "g_special_beartrap"; break;
            case "Fountain": sfxToPlay = "g_special_fountain"; break;
            case "FountainVilla": sfxToPlay = "g_special_fountain"; break;
            case "FountainJill": sfxToPlay = "g_special_fountain"; break;
            case "Lizard": sfxToPlay = "g_special_fountain"; break;
            case "DrinkFountainA": sfxToPlay = "g_special_drinkFountain"; break;
            case "DrinkFountainB": sfxToPlay = "g_special_drinkFountain"; break;
            case "Sprinkler": sfxToPlay = "g_special_sprinkler"; break;
            case "Waterwheel": sfxToPlay = "g_special_watermill"; break;
            case "Windmill": sfxToPlay = "g_special_windmill"; break;
            case "SailDock": sfxToPlay = "g_stand_ready"; break;
        }

        if (!string.IsNullOrEmpty(sfxToPlay))
        {
            Singleton<AudioManager>.Instance.PlayFX(sfxToPlay, transform, 1.0f);
            _loopingSFX.Add(sfxToPlay);
        }

        base.OnActionFinish();

        // The switch runs last, after base.OnActionFinish and every other finish step.
        if (m_SwitchType != null)
        {
            switchObstacleSubtype();
        }
    }
    
    /// <summary>
    /// Scheduled 0.5 s after a gate-puzzle move that did not solve the puzzle. It returns this
    /// switch to the dead state that OnCreatureArrived requires, so the switch can be worked again.
    /// </summary>
    private void ResetThiefModeSwitch()
    {
        makeDead();
    }

    /// <summary>
    /// Runs only in thief mode, called from OnActionFinish, and is driven by this object's dynamic
    /// fields.
    /// </summary>
    private void doThiefModeStuff()
    {
        if (m_DynamicFields == null)
        {
            return;
        }

        if (m_DynamicFields.HasField("exploraignoreadd"))
        {
            // Parsed with Utils.ToInt with a default of 0 and added to the world-wide ignore
            // level.
            GameWorld.Instance.ExploraIgnore += Utils.ToInt(m_DynamicFields.GetValue("exploraignoreadd"), 0);
        }

        if (m_DynamicFields.HasField("exploraswitchgates"))
        {
            // Counts every switch use; the trophy checks below compare this count with a limit set
            // for each level.
            GameWorld.Instance.ExploraModeTrophyPuzzleCounter++;
            // Every named gate is classified before any is changed, so each one toggles from its
            // state at the moment of the press. Dead gates become alive and alive gates become
            // dead.
            List<ExploraModeGate> deadList = new List<ExploraModeGate>();
            List<ExploraModeGate> aliveList = new List<ExploraModeGate>();
            // Gate names are separated by spaces, and each must resolve through GameObject.Find.
            string[] switchnames = m_DynamicFields.GetValue("exploraswitchgates").Split(' ');
            foreach (string switchname in switchnames)
            {
                ExploraModeGate switchGate = GameObject.Find(switchname).GetComponent<ExploraModeGate>();
                if (switchGate.isDead())
                {
                    deadList.Add(switchGate);
                }
                else
                {
                    aliveList.Add(switchGate);
                }
            }

            foreach (ExploraModeGate gate in deadList)
            {
                gate.makeAlive();
            }

            if (deadList.Count > 0)
            {
                Singleton<AudioManager>.Instance.PlayFX("g_special_gate_open", transform.position, 1.0f);
            }

            foreach (ExploraModeGate gate in aliveList)
            {
                // A gate blocks its field when its ignore level is 0 or above the world's. For
                // example, a gate with level 2 does not block when the world level is 3, but does
                // block when it is 1.
                if (gate.ExploraIgnore == 0 || gate.ExploraIgnore > GameWorld.Instance.ExploraIgnore)
                {
                    gate.ExploraBlockDir.makeBlocking(gate.ParentField);
                }
                gate.makeDead();
            }

            // The level-specific puzzle checks run only until ExploraPuzzleSolved is set.
            if ((GameWorld.Instance.ExploraPuzzleSolved == false))
            {
                if (Singleton<LevelManager>.Instance.LevelID == "b05")
                {
                    ObjectBase GateObject1 = GameObject.Find("Gate1").GetComponent<ObjectBase>();
                    ObjectBase GateObject2 = GameObject.Find("Gate2").GetComponent<ObjectBase>();
                    ObjectBase GateObject4 = GameObject.Find("Gate4").GetComponent<ObjectBase>();
                    ObjectBase GateObject5 = GameObject.Find("Gate5").GetComponent<ObjectBase>();
                    ObjectBase GateObject6 = GameObject.Find("Gate6").GetComponent<ObjectBase>();

                    // Solved when all five gates are dead; the trophy also needs at most 5 switch
                    // uses.
                    if (GateObject1.isDead() && GateObject2.isDead() && GateObject4.isDead() && GateObject5.isDead() && GateObject6.isDead())
                    {
                        if ((GameWorld.Instance.ExploraModeTrophyPuzzleCounter) <= 5)
                        {
                            Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealPuzzleB05", 3);
                            Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealPuzzleB05", 3);
                        }

                        GameObject.Find("Switch1").GetComponent<ObjectBase>().makeAlive();
                        GameObject.Find("Switch2").GetComponent<ObjectBase>().makeAlive();
                        GameObject.Find("Switch3").GetComponent<ObjectBase>().makeAlive();
                        GameObject.Find("Switch4").GetComponent<ObjectBase>().makeAlive();

                        // GoalType is set before ObjectActionFinish is triggered for that gate.
                        GateObject1.ObjectLevelObject.Balance.GoalType = "GateB05";
                        Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectActionFinish, GateObject1);
                        GameWorld.Instance.ExploraPuzzleSolved = true;
                    }
                    else
                    {
                        Invoke("ResetThiefModeSwitch", 0.5f);
                    }
                }
                else if (Singleton<LevelManager>.Instance.LevelID == "c10")
                {
                    ObjectBase GateObject1 = GameObject.Find("Gate1").GetComponent<ObjectBase>();
                    ObjectBase GateObject4 = GameObject.Find("Gate4").GetComponent<ObjectBase>();
                    ObjectBase GateObjectX = GameObject.Find("GateX").GetComponent<ObjectBase>();
                    ObjectBase GateObjB3 = GameObject.Find("GateBlue3").GetComponent<ObjectBase>();
                    ObjectBase GateObjB4 = GameObject.Find("GateBlue4").GetComponent<ObjectBase>();

                    if (GateObject1.isDead() && GateObject4.isDead() && GateObjectX.isDead() && GateObjB3.isDead() && GateObjB4.isDead())
                    {
                        // Same pattern as b05, with a limit of 8 switch uses.
                        if ((GameWorld.Instance.ExploraModeTrophyPuzzleCounter) <= 8)
                        {
                            Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealPuzzleC10", 3);
                            Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealPuzzleC10", 3);
                        }

                        GameObject.Find("Switch1").GetComponent<ObjectBase>().makeAlive();
                        GameObject.Find("Switch2").GetComponent<ObjectBase>().makeAlive();
                        GameObject.Find("Switch3").GetComponent<ObjectBase>().makeAlive();
                        GameObject.Find("SwitchX").GetComponent<ObjectBase>().makeAlive();
                        GameObject.Find("SwitchBlue1").GetComponent<ObjectBase>().makeAlive();
                        GameObject.Find("SwitchBlue2").GetComponent<ObjectBase>().makeAlive();

                        GateObjB4.ObjectLevelObject.Balance.GoalType = "GateC10";
                        Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectActionFinish, GateObjB4);
                        GameWorld.Instance.ExploraPuzzleSolved = true;
                    }
                    else
                    {
                        Invoke("ResetThiefModeSwitch", 0.5f);
                    }
                }
                else if (Singleton<LevelManager>.Instance.LevelID == "x03")
                {
                    ObjectBase GateObject2 = GameObject.Find("Gate2").GetComponent<ObjectBase>();
                    ObjectBase GateObjectB2 = GameObject.Find("GateBlue2").GetComponent<ObjectBase>();
                    ObjectBase Gate1 = GameObject.Find("GatePurple1").GetComponent<ObjectBase>();
                    ObjectBase Gate2 = GameObject.Find("GatePurple2").GetComponent<ObjectBase>();
                    ObjectBase Gate3 = GameObject.Find("GatePurple3").GetComponent<ObjectBase>();
                    ObjectBase Gate4 = GameObject.Find("GatePurple4").GetComponent<ObjectBase>();
                    ObjectBase GateX = GameObject.Find("GatePurpleX").GetComponent<ObjectBase>();

                    if (GateObject2.isDead() && GateObjectB2.isDead() &&
                        Gate1.isDead() && Gate2.isDead() && Gate3.isDead() && Gate4.isDead() && GateX.isDead())
                    {
                        // Limit of 11 switch uses; on success, every Switch in the scene is made
                        // alive.
                        if ((GameWorld.Instance.ExploraModeTrophyPuzzleCounter) <= 11)
                        {
                            Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyCEGates", 3);
                            Singleton<SocialManager>.Instance.UnlockAchievement("trophyCEGates", 3);
                        }

                        Switch[] switches = FindObjectsOfType<Switch>();

                        foreach (Switch lever in switches)
                        {
                            lever.makeAlive();
                        }

                        GateX.ObjectLevelObject.Balance.GoalType = "GateX03";
                        Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectActionFinish, GateX);
                        GameWorld.Instance.ExploraPuzzleSolved = true;
                    }
                    else
                    {
                        Invoke("ResetThiefModeSwitch", 0.5f);
                    }
                }
            }
        }

        // This check does not depend on exploraswitchgates, so any thief-mode finish with dynamic
        // fields in e08 or x09 tests the five AntiAlarm objects. When all are dead, GateB is made
        // alive and the puzzle is marked solved, which stops further checks.
        if ((GameWorld.Instance.ExploraPuzzleSolved == false))
        {
            if (Singleton<LevelManager>.Instance.LevelID == "e08")
            {
                ObjectBase Switch1 = GameObject.Find("AntiAlarm1").GetComponent<ObjectBase>();
                ObjectBase Switch2 = GameObject.Find("AntiAlarm2").GetComponent<ObjectBase>();
                ObjectBase Switch3 = GameObject.Find("AntiAlarm3").GetComponent<ObjectBase>();
                ObjectBase Switch4 = GameObject.Find("AntiAlarm4").GetComponent<ObjectBase>();
                ObjectBase Switch5 = GameObject.Find("AntiAlarm5").GetComponent<ObjectBase>();

                if (Switch1.isDead() && Switch2.isDead() && Switch3.isDead() && Switch4.isDead() && Switch5.isDead())
                {
                    ObjectBase Gate = GameObject.Find("GateB").GetComponent<ObjectBase>();
                    Gate.makeAlive();
                    Singleton<AudioManager>.Instance.PlayFX("g_special_gate_open", Gate.transform.position, 1.0f);

                    GameWorld.Instance.ExploraPuzzleSolved = true;
                }
            }

            if (Singleton<LevelManager>.Instance.LevelID == "x09")
            {
                ObjectBase Switch1 = GameObject.Find("AntiAlarm1").GetComponent<ObjectBase>();
                ObjectBase Switch2 = GameObject.Find("AntiAlarm2").GetComponent<ObjectBase>();
                ObjectBase Switch3 = GameObject.Find("AntiAlarm3").GetComponent<ObjectBase>();
                ObjectBase Switch4 = GameObject.Find("AntiAlarm4").GetComponent<ObjectBase>();
                ObjectBase Switch5 = GameObject.Find("AntiAlarm5").GetComponent<ObjectBase>();

                if (Switch1.isDead() && Switch2.isDead() && Switch3.isDead() && Switch4.isDead() && Switch5.isDead())
                {
                    ObjectBase Gate = GameObject.Find("GateB").GetComponent<ObjectBase>();
                    Gate.makeAlive();
                    Singleton<AudioManager>.Instance.PlayFX("g_special_gate_open", Gate.transform.position, 1.0f);

                    GameWorld.Instance.ExploraPuzzleSolved = true;
                }
            }
        }
    }

    /// <summary>
    /// Called from OnActionFinish and from Load for finished objects. A gateOpen match with a gate
    /// that exists, and most of the visual cases, return early, which skips the finishFX tags at
    /// the end. DemoPit, OxygenStation, the demo rubble and the chests fall through to those tags.
    /// </summary>
    private void checkSpecialCases()
    {
        if (m_LevelObject.Balance.SpecialTag == "gateOpen")
        {
            // gateid names a scene object to make alive. A null value, or a name with no object,
            // falls through to the cases below.
            String gateid = m_DynamicFields.GetValue("gateid");

            if (gateid != null)
            {
                GameObject gateObject = GameObject.Find(gateid);

                if (gateObject != null)
                {
                    gateObject.GetComponent<ObjectBase>().makeAlive();
                    Singleton<AudioManager>.Instance.PlayFX("g_special_gate_open", gateObject.transform, 1.0f);
                    return;
                }
            }
        }

        if (m_LevelObject.BalanceID == "Fountain" || m_LevelObject.BalanceID == "FountainVilla" || m_LevelObject.BalanceID == "FountainVillaLV" || m_LevelObject.BalanceID == "FountainJill")
        {
            GameObject FountainObject = this.transform.GetChild(0).gameObject;
            // The renderer is enabled first, then the child fades to full alpha over 0.5 s.
            FountainObject.renderer.enabled = true;

            iTween.FadeTo(FountainObject, 1f, 0.5f);
            return;
        }
        else if (m_LevelObject.BalanceID == "Windmill")
        {
            this.transform.GetChild(0).renderer.enabled = true;
            return;
        }
        else if (m_LevelObject.BalanceID == "Sprinkler")
        {
            this.transform.GetChild(0).renderer.enabled = true;
            return;
        }
        else if (m_LevelObject.BalanceID == "AntiAlarm")
        {
            Destroy(this.transform.GetChild(0).gameObject);

            // The counter rises only in level a06. When it equals 5, StudioGate is set to frame 1
            // and the AlarmPulseGate particles stop.
            if (Singleton<LevelManager>.Instance.LevelID == "a06")
            {
                GameWorld.Instance.A06GateOpen++;
            }
            
            if (GameWorld.Instance.A06GateOpen == 5)
            {
                GameObject switcher = GameObject.Find("StudioGate");
                switcher.GetComponent<FrameAssist>().Frame = 1;
                GameObject.Find("AlarmPulseGate").GetComponent<ParticleSystem>().Stop();
            }
            return;
        }
        else if (m_LevelObject.BalanceID == "Geyser")
        {
            this.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>().Stop();
            return;
        }
        else if (m_LevelObject.BalanceID == "Alarm")
        {
            this.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>().Play();
            return;
        }
        else if (m_LevelObject.BalanceID == "BearTrap")
        {
            iTween.FadeTo(this.gameObject, 0.0f, 1.0f);
            return;
        }
        else if (m_LevelObject.BalanceID == "DemoPit")
        {
            // These return to dead straight after finishing.
            makeDead();
        }
        else if (m_LevelObject.BalanceID == "OxygenStation")
        {
            makeDead();
        }
        else if (m_LevelObject.BalanceID == "DemoSmall" || m_LevelObject.BalanceID == "DemoBig")
        {
            // Trophy check
            SaveData data = Singleton<SaveManager>.Instance.ProfileData;
            data.TrophyDecorativesCount++;
            data.TrophyRubbleCount++;
            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealRubbles", 1);

            // Rubble trophy levels unlock when the count hits exactly 1, 10 or 25.
            switch (data.TrophyRubbleCount)
            {
                case 1:
                    data.UnlockTrophy("trophyRealRubbles", 1);
                    break;

                case 10:
                    data.UnlockTrophy("trophyRealRubbles", 2);
                    break;

                case 25:
                    data.UnlockTrophy("trophyRealRubbles", 3);
                    break;
            }
        }
        else if (m_LevelObject.BalanceID == "ChestSilver" || m_LevelObject.BalanceID == "ChestSilverLock" || m_LevelObject.BalanceID == "ChestGold" || m_LevelObject.BalanceID == "ChestGoldLock")
        {
            Singleton<AudioManager>.Instance.PlayFX("g_special_chest_wooden", transform, 1.0f);
            //Chest first collected in this level, let count it. Update trophy button
            SaveData data = Singleton<SaveManager>.Instance.ProfileData;
            SaveData.ProfileLevelData levelData = data.GetLevelData(Singleton<LevelManager>.Instance.LevelID);

            // Only the first chest in each level counts. Level IDs starting with a or b share one
            // counter, c, d and e each have their own, and other prefixes only mark the level.
            // Each trophy unlocks when its counter reaches exactly 6.
            if (!levelData.ChestFound)
            {
                levelData.ChestFound = true;

                switch (Singleton<LevelManager>.Instance.LevelID[0])
               {
                    case 'a':
                        data.TrophyChestsCollectedAB++;

                        if (data.TrophyChestsCollectedAB == 6)
                        { 
                            data.UnlockTrophy("trophyRealChestsAB", 3);
                            Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealChestsAB", 3);
                        }
                        break;

                    case 'b':
                        data.TrophyChestsCollectedAB++;

                        if (data.TrophyChestsCollectedAB == 6)
                        {
                            data.UnlockTrophy("trophyRealChestsAB", 3);
                            Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealChestsAB", 3);
                        }
                        break;

                    case 'c':
                        data.TrophyChestsCollectedC++;

                        if (data.TrophyChestsCollectedC == 6)
                        {
                            data.UnlockTrophy("trophyRealChestsC", 3);
                            Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealChestsC", 3);
                        }
                        break;

                    case 'd':
                        data.TrophyChestsCollectedD++;

                        if (data.TrophyChestsCollectedD == 6)
                        {
                            data.UnlockTrophy("trophyRealChestsD", 3);
                            Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealChestsD", 3);
                        }
                        break;

                    case 'e':
                        data.TrophyChestsCollectedE++;

                        if (data.TrophyChestsCollectedE == 6)
                        {
                            data.UnlockTrophy("trophyRealChestsE", 3);
                            Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealChestsE", 3);
                        }
                        break;
                }
            }
        }

        if (m_LevelObject.Balance.SpecialTag == "finishFXBig")
        {
            // The first time, the effect is created 10 units below the object; later calls replay
            // the stored system through a coroutine.
            if (m_FinishFx == null)
            {
                m_FinishFx = (Instantiate(IngameMenu.Instance.m_UpgradeBigFxPrefab, transform.position + new Vector3(0, -10), Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();
            }
            else
            {
                StartCoroutine(Utils.PlayEffect(m_FinishFx, true));
            }
        }

        if (m_LevelObject.Balance.SpecialTag == "finishFX")
        {
            if (m_FinishFx == null)
            {
                m_FinishFx = (Instantiate(IngameMenu.Instance.m_UpgradeFxPrefab, transform.position + new Vector3(0, -10), Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();
            }
            else
            {
                StartCoroutine(Utils.PlayEffect(m_FinishFx, true));
            }
        }
    }

    /// <summary>
    /// Applies each dynamic field that is present, in a fixed order, so several can fire from one
    /// finish. Spawner names must resolve through GameObject.Find.
    /// </summary>
    private void checkSpecialTags()
    {
        if (m_DynamicFields == null)
        {
            return;
        }

        if (m_DynamicFields.HasField("callghostspawner"))
        {
            GhostSpawner spawner = GameObject.Find(m_DynamicFields.GetValue("callghostspawner")).GetComponent<GhostSpawner>();
            if (spawner != null)
            {
                spawner.onPathClear();
            }
        }
        if (m_DynamicFields.HasField("deactivateburglarspawner"))
        {
            VandalSpawner spawner = GameObject.Find(m_DynamicFields.GetValue("deactivateburglarspawner")).GetComponent<VandalSpawner>();
            if (spawner != null)
            {
                spawner.DeactivateSpawner();
            }
        }
        // Unlike the other fields, this one is tested with GetValue against null instead of
        // HasField.
        if (m_DynamicFields.GetValue("triggerstory") != null)
        {
            Singleton<AudioManager>.Instance.PlayFX("g_town_mystery_found", transform, 1.0f);
            IngameMenu.Instance.showStoryMenu(m_DynamicFields.GetValue("triggerstory"));
        }
        if (m_DynamicFields.HasField("addbonus"))
        {
            BonusMenu.Instance.addButton(m_DynamicFields.GetValue("addbonus"), transform);
        }

        if (m_DynamicFields.HasField("triggerdialogue"))
        {
            IngameMenu.Instance.TriggerDialogue(m_DynamicFields.GetValue("triggerdialogue"));
        }

        if (m_LevelObject.Balance.SpecialTag == "steamer")
        {
            // Cloud object names are separated by spaces; each one is found and its cloud killed.
            string cloudIDs = m_DynamicFields.GetValue("cloudid");
            if (!String.IsNullOrEmpty(cloudIDs))
            {
                string[] cloudIDArray = cloudIDs.Split(' ');
                foreach (string cloudID in cloudIDArray)
                {
                    if (cloudID != null)
                    {
                        GameObject switchable = GameObject.Find(cloudID);
                        switchable.GetComponent<Cloud>().killCloud();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies the template's frame points and frames into this object's FrameAssist, then switches
    /// the balance subtype to the template's BalanceID. It then moves the object by
    /// m_SwitchTypeOffset and clears m_SwitchType, which Save records and UniqueID reacts to.
    /// </summary>
    protected virtual void switchObstacleSubtype()
    {
        LevelObject levObject = m_SwitchType.GetComponent<LevelObject>();
        FrameAssist switchFrameAssist = m_SwitchType.GetComponent<FrameAssist>();
        m_FrameAssist.Points = switchFrameAssist.Points;
        m_FrameAssist.Frames = switchFrameAssist.Frames;

        switchSubType(levObject.BalanceID, true, false);
        transform.position = new Vector3(transform.position.x + m_SwitchTypeOffset.x, 
                                         transform.position.y + m_SwitchTypeOffset.y, 
                                         transform.position.z);

        m_SwitchType = null;
    }

    /// <summary>
    /// Index into m_FrameAssist.Frames for the fade overlay; OnCreatureArrived skips the overlay
    /// when the index is out of range.
    /// </summary>
    protected virtual int getLivingOverlayFrame()
    {
        return 1;
    }

    /// <summary>
    /// Frame set on finish; any non-zero value makes isDead return false.
    /// </summary>
    protected virtual int getLivingFrame()
    {
        return 1;
    }

    /// <summary>
    /// Finishes the object at once without workers. Score is added here, including ScoreExtra, only
    /// for unfinished objects and only when the total is non-zero. Work already under way is
    /// finished by this call, so its pending finish is cancelled.
    /// </summary>
    public virtual void OnFixAllButtonPressed()
    {
        if (isDead())
        {
            // For example, a Score of 50 and a ScoreExtra of 10 add 60, while 0 and 0 add nothing.
            int balanceScore = ObjectLevelObject.Balance.Score;
            balanceScore += ObjectLevelObject.Balance.ScoreExtra;

            if(balanceScore != 0)
            {
                GameWorld.Instance.addToScore(balanceScore);
            }

            CancelInvoke("OnActionFinish");
            // Runs the full finish path directly rather than through Invoke, so trophies, triggers
            // and the field unlock all apply.
            OnActionFinish();
        }
    }
}

    #endregion
