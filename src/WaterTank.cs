/*
 * Holds water for a connected obstacle as a count of remaining actions. One unit is an eighth of
 * maxactions, shown as tank frames 0 to 8, and smoke plays while the tank is empty. Start reads
 * its settings and registers the tank with m_ConnectTo. DeductAction spends water one action at a
 * time, and finishing the tank's own action refills it by m_Refill. The tank that leaves every
 * tank in the scene empty unlocks a challenge trophy.
 */
using UnityEngine;
using System.Collections;

public class WaterTank : Obstacle
{
    public static readonly float WATERTANK_WORK_SLOWDOWN_FACTOR = 1.5f;
    public static readonly float WATERTANK_ANIM_SLOWDOWN_FACTOR = 1.3f;

    public Obstacle m_ConnectTo;
    public Object m_EffectPrefab;

    public bool IsEmpty
    {
        get
        {
            // Empty means exactly zero actions left.
            if(m_ActionsLeft == 0)
            {
                return true;
            }

            return false;
        }
    }

    private float m_ActionsPerUnit;
    private float m_ActionsLeft;
    private float m_MaxActions;
    private int m_Refill;
    private int m_InitWater;

    private ParticleSystem m_Effect;
    private FrameAssist m_TankAssist;

    protected override void Start()
    {
        base.Start();
        m_TankAssist = transform.FindChild("Tank").GetComponent<FrameAssist>();
        DynamicFields dynamicFields = GetComponent<DynamicFields>();
        // Without DynamicFields all values stay zero, so the tank starts empty at frame 0.
        if(dynamicFields != null)
        {
            m_InitWater = Utils.ToInt(dynamicFields.GetValue("initwater"));
            m_Refill = Utils.ToInt(dynamicFields.GetValue("refill"));
            m_MaxActions = Utils.ToFloat(dynamicFields.GetValue("maxactions"));
            // Eight units fill the tank, e.g. maxactions 40 gives 5 actions per unit, and
            // initwater 3 gives 15 actions at frame 3.
            m_ActionsPerUnit = m_MaxActions * 0.125f;
            m_ActionsLeft = m_ActionsPerUnit * m_InitWater;

        }
        m_TankAssist.Frame = m_InitWater;
        CreateEffectAndConnectToObject();
    }

    public override void Save(StateContext ctx)
    {
        base.Save(ctx);
        ctx["tankFrame"] = m_TankAssist.Frame;
        ctx["refil"] = m_Refill;
        ctx["actionsLeft"] = m_ActionsLeft;
    }

    public override void Load(StateContext ctx)
    {
        base.Load(ctx);
        m_TankAssist.Frame = System.Convert.ToInt32(ctx["tankFrame"]);
        m_Refill = System.Convert.ToInt32(ctx["refil"]);
        m_ActionsLeft = System.Convert.ToInt32(ctx["actionsLeft"]);
        // Frame 0 means empty, so the smoke's state is restored from the saved frame.
        if(m_TankAssist.Frame == 0)
        {
            m_Effect.Play();
        }
        else
        {
            m_Effect.Stop();
        }
    }

    protected void CreateEffectAndConnectToObject()
    {
        // Smoke
        m_Effect = CreateEffect(m_TankAssist.transform, new Vector2(-1f, 31f));
        // A tank that starts empty smokes from the beginning.
        if(m_InitWater == 0) m_Effect.Play();
        m_Effect.transform.parent = transform;

        if(m_ConnectTo != null)
        {
            m_ConnectTo.RegisterWaterTank(this);
        }
    }

    protected override int getLivingFrame()
    {
        return 0;
    }

    protected override void OnActionFinish()
    {
        base.OnActionFinish();
        // Refill
        DoRefill(m_Refill);
        makeDead();
        m_HasWater = 0;
    }

    public void DoRefill(int refill)
    {
        // A refill ends the smoke of an empty tank.
        if(m_ActionsLeft == 0)
        {
            m_Effect.Stop();
        }
        // Frame and actions are both capped, e.g. frame 6 plus refill 4 gives 8, and with 5 per
        // unit actions 30 plus 20 is capped at 40.
        m_TankAssist.Frame = Mathf.Min(m_TankAssist.Frame + refill, 8);
        m_ActionsLeft = Mathf.Min(m_MaxActions, m_ActionsLeft + (m_ActionsPerUnit * refill));
    }

    // Returns true if empty
    public bool DeductAction()
    {
        // Returns true only if the tank was already empty before this call; spending the last
        // action returns false.
        if(m_ActionsLeft == 0)
        {
            return true;
        }
        m_ActionsLeft--;

        // The frame rounds up, e.g. with 5 per unit, 14 actions still show frame 3 and 10 show
        // frame 2.
        m_TankAssist.Frame = Mathf.CeilToInt(m_ActionsLeft/m_ActionsPerUnit);

        if(m_ActionsLeft == 0)
        {
            m_Effect.Play();
            

            // play sfx
            Singleton<AudioManager>.Instance.PlayFX("g_watertank_empty", transform.position);

            // watertank trophy logic
            GameWorld.Instance.TrophyWatertankNeverEmpty = false;
            bool allEmpty = true;
            // The scene-wide check includes this tank, which is already at zero here.
            WaterTank[] watertanks = FindObjectsOfType<WaterTank>();
            foreach (WaterTank wt in watertanks)
            {
                if (wt.IsEmpty == false)
                {
                    allEmpty = false;
                    break;
                }
            }

            if (allEmpty)
            {
                Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealChalNoWater", 3);
                Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealChalNoWater", 3);
            }
        }
        return false;
    }

    public ParticleSystem CreateEffect(Transform transform, Vector2 offset = default(Vector2))
    {
        // The transform parameter hides the component's own transform. The effect sits at that
        // transform plus the offset and is parented to it; CreateEffectAndConnectToObject then
        // reparents the smoke to the tank.
        ParticleSystem effect = (Instantiate(m_EffectPrefab) as GameObject).GetComponent<ParticleSystem>();
        effect.transform.position = new Vector3(transform.position.x + offset.x, transform.position.y + offset.y,
                                                         transform.position.z);
        effect.transform.parent = transform;
        effect.transform.localScale = new Vector3(1, 1, 1);
        if (effect.isPlaying)
        {
            effect.Stop();
        }
        return effect;
    }

    protected override IEnumerator startGlowEvent()
    {
        // An active glow is removed first, and a short wait lets the restart begin cleanly.
        if(IsGlowEvent)
        {
             removeGlowEvent();
             yield return new WaitForSeconds(0.01f); // sec
        }

        IsGlowEvent = true;

        iTween.ColorTo(gameObject, ObjectBase.GLOW_PARAMS);
        // The tank child gets its own color tween alongside the main object.
        iTween.ColorTo(m_TankAssist.gameObject, ObjectBase.GLOW_PARAMS);

        // Invoke remove event after 4 cycles
        Invoke("removeGlowEvent", 4 * ObjectBase.GLOW_TIME);
    }

    protected override void removeGlowEvent()
    {
        base.removeGlowEvent();

        // The tank child's tween is stopped as well and its color reset to white.
        iTween.Stop(m_TankAssist.gameObject);
        m_TankAssist.renderer.material.color = Color.white;
    }
}
