/*
 * Shows and tracks one level goal as a label with a point marker and a completion cross.
 * Initialize picks the counting mode: gather goals re-read a resource total on ResourceChanged,
 * while every other type counts matching objects up on ObjectActionFinish and down on
 * ObjectDestroyed. Each count change goes through UpdateInternal, which clamps the amount, flips
 * completion with effects and level-end checks, redraws the text and triggers GoalUpdated. Layout
 * is shared by all goals: UpdatePosition hides tablet goals that overflow the view and sets the
 * static hidden flag, and UpdateGoalsPosition slides later goals left and reveals the hidden ones
 * that now fit.
 */
using System;

using UnityEngine;

/// <summary>
/// Goal.
/// </summary>
public class Goal : StateBehaviour
{
    /// <summary>
    /// Heal is the mode for every type string other than "gather", not only healing goals.
    /// </summary>
    public enum GoalType { Heal =0, Gather };

    /// <summary>
    /// The horizontal goal offset.
    /// </summary>
    protected static float m_GoalOffsetX = 16.0f;

    /// <summary>
    /// The m_ hidden goals.
    /// </summary>
    protected static bool m_HiddenGoals;

    /// <summary>
    /// Gets a value indicating whether this <see cref="Goal"/> hidden goals.
    /// </summary>
    /// <value><c>true</c> if hidden goals; otherwise, <c>false</c>.</value>
    public static bool HiddenGoals
    {
        get { return m_HiddenGoals; }
    }

    /// <summary>
    /// Gets the width of the view.
    /// </summary>
    /// <value>The width of the view.</value>
    public static float ViewWidth
    {
        get
        {
            Camera cam = null;
            GameObject guiCamera = GameObject.FindWithTag("GuiCamera");
            if (guiCamera != null)
            {
                cam = guiCamera.camera;
            }
            // aspect times orthographicSize is the view's half-width in world units, minus a
            // margin of 5; for example aspect 1.5 and size 320 give 475.
            return cam.aspect * cam.orthographicSize - 5.0f;
        }
    }

    /// <summary>
    /// The m_ point.
    /// </summary>
    protected GameObject m_Point;

    /// <summary>
    /// The m_ cross.
    /// </summary>
    protected GameObject m_Cross;

    /// <summary>
    /// The m_ text.
    /// </summary>
    protected TextMesh m_Text;

    /// <summary>
    /// The m_ type.
    /// </summary>
    public string m_Type;

    /// <summary>
    /// The m_ subtype.
    /// </summary>
    public string m_Subtype;

    /// <summary>
    /// The m_ amount.
    /// </summary>
    protected int m_Amount;

    /// <summary>
    /// The m_ amount required.
    /// </summary>
    protected int m_AmountRequired;

    /// <summary>
    /// The m_ completed.
    /// </summary>
    protected bool m_Completed;

    /// <summary>
    /// The m_ goal type.
    /// </summary>
    protected GoalType m_GoalType;

    /// <summary>
    /// The m_ never dissapear.
    /// </summary>
    protected bool m_NeverDissapear;

    /// <summary>
    /// The m_ is hidden.
    /// </summary>
    protected bool m_IsHidden;

    /// <summary>
    /// Gets a value indicating whether this <see cref="Goal"/> is completed.
    /// </summary>
    /// <value><c>true</c> if completed; otherwise, <c>false</c>.</value>
    public bool Completed
    {
        get { return m_Completed; }
    }

    /// <summary>
    /// Gets the text.
    /// </summary>
    /// <value>The text.</value>
    public string Text
    {
        get { return m_Text.text; }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // Only direct children are searched, and they are matched by their exact names.
        foreach (Transform tran in this.transform)
        {
            switch (tran.name)
            {
                case "point":
                    m_Point = tran.gameObject;
                    break;
                case "cross":
                    m_Cross = tran.gameObject;
                    break;
                case "label":
                    m_Text = tran.GetComponent<TextMesh>();
                    break;
            }
        }

        m_Completed = false;
		UpdateText();
    }

    /// <summary>
    /// Initialize the specified type, subtype and amountRequired.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="subtype">Subtype.</param>
    /// <param name="amountRequired">Amount required.</param>
    public virtual void Initialize(string type, string subtype, int amountRequired)
    {
        // Case is ignored, so "Gather" also works; any other value, including null, makes a Heal
        // goal.
        if (string.Equals(type, "gather", StringComparison.CurrentCultureIgnoreCase))
        {
            m_GoalType = GoalType.Gather;

            // A gather goal does not count events; it re-reads the resource total on every change.
            Singleton<EventManager>.Instance.Bind(GameEvent.ResourceChanged, this, param => UpdateInternal());
        }
        else
        {
            EventManager eventMgr = Singleton<EventManager>.Instance;
            // The parameter is cast with as, so a payload that is not an ObjectBase arrives as
            // null.
            eventMgr.Bind(GameEvent.ObjectActionFinish, this, param => Increment(param as ObjectBase));
            eventMgr.Bind(GameEvent.ObjectDestroyed, this, param => Decrement(param as ObjectBase));

            m_GoalType = GoalType.Heal;
        }

        m_Type = type;
        m_Subtype = subtype;
        m_AmountRequired = amountRequired;
        m_Amount = 0;
        m_Completed = false;
        // A level's goals start all shown; UpdatePosition hides those past the view.
        m_HiddenGoals = false;

        string levelName = Application.loadedLevelName;
        // On these levels, goals with these subtypes stay on screen after completion because
        // TryToHide skips them.
        if ((levelName == "c04") || (levelName == "c06") || (levelName == "c09") || (levelName == "c10") ||
            (levelName == "e01") || (levelName == "e02") || (levelName == "e03") || (levelName == "e07") ||
            (levelName == "e08") || (levelName == "e09"))
        {
            if (m_Subtype == "AllPlant" || m_Subtype == "AllPlantWater" || m_Subtype == "SeedStand3")
            {
                m_NeverDissapear = true;
            }
        }
    }

    /// <summary>
    /// Gets the unique I.
    /// </summary>
    /// <value>The unique I.</value>
    public override string UniqueID
    {
        get { return m_Type + "_" + m_Subtype + "_" + m_AmountRequired; }
    }

    /// <summary>
    /// Save the specified ctx.
    /// </summary>
    /// <param name="ctx">Ctx.</param>
    public override void Save(StateContext ctx)
    {
        base.Save(ctx);

        // Only progress is saved; type, subtype and required amount come from Initialize and also
        // form UniqueID.
        ctx["completed"] = m_Completed;
        ctx["amount"] = m_Amount;
    }

    /// <summary>
    /// Load the specified ctx.
    /// </summary>
    /// <param name="ctx">Ctx.</param>
    public override void Load(StateContext ctx)
    {
        base.Load(ctx);

        m_Completed = Convert.ToBoolean(ctx["completed"]);
        m_Amount = Convert.ToInt32(ctx["amount"]);

        // m_Completed is restored first, so a goal that is still met does not replay OnComplete,
        // while one now below its target is reopened.
        UpdateInternal();
        
        if(m_Completed)
        {
            TryToHide();
        }
    }

    /// <summary>
    /// On the destroy.
    /// </summary>
    private void OnDestroy()
    {
        if (Singleton<EventManager>.Instance)
        {
            Singleton<EventManager>.Instance.Unbind(this);
        }
    }

    /// <summary>
    /// Called when [complete].
    /// </summary>
    private void OnComplete()
    {
        AudioManager audioMgr = Singleton<AudioManager>.Instance;
        // Stops any still-playing instance so the sound restarts instead of overlapping.
        while (audioMgr.IsPlayingFX("g_goal_complete"))
        {
            audioMgr.StopFX("g_goal_complete");
        }

        audioMgr.PlayFX("g_goal_complete", 1f);

        // Every completion checks whether the level is done; in thief mode the outro dialogue is
        // shown instead of finishing the level.
        if (IngameMenu.Instance.AreGoalsCompleted())
        {
            if (GameWorld.Instance.ThiefMode)
            {
                IngameMenu.Instance.ShowOutroDialogue();
            }
            else
            {
                GameWorld.Instance.OnLevelFinished();
            }
        }

        // The effect appears only on tablets and only when the goal is on screen.
        if (MobileUtils.IsTablet && !m_IsHidden)
        {
            GameObject fx = Instantiate(IngameMenu.Instance.m_GoalEffectPrefab) as GameObject;
            PlayGoalEffect(fx.GetComponentInChildren<ParticleSystem>());
        }

        TryToHide();
    }

    /// <summary>
    /// Tries to hide.
    /// </summary>
    private void TryToHide()
    {
        // Only Heal goals without the never-disappear flag fade out, and only while some goals are
        // hidden; GoalMenu then moves the others into the freed space.
        if ((m_GoalType == GoalType.Heal) && !m_NeverDissapear)
        {
            if (HiddenGoals)
            {
                Utils.FadeFromTo(gameObject, 1f, 0f, 1f);
                IngameMenu.Instance.GoalMenu.RegisterGoalForMoving(this);
            }
        }
    }

    /// <summary>
    /// Registers for move.
    /// </summary>
    private void RegisterForMove()
    {
        IngameMenu.Instance.GoalMenu.RegisterGoalForMoving(this);
    }

    /// <summary>
    /// Updates the goals position.
    /// </summary>
    public void UpdateGoalsPosition()
    {
        // Meant to run for the goal that leaves: every goal to its right moves left by shiftX.
        bool allHidden = true;
        Vector3 pos = transform.position;

        float shiftX = 0.0f;

        foreach (Goal goal in IngameMenu.Instance.Goals)
        {
            if (goal.transform.position.x > pos.x)
            {
                // shiftX is fixed by the first incomplete goal to the right in IngameMenu's list
                // order: the distance to that goal's point plus the width of this goal's point.
                if ((shiftX == 0.0f) && !goal.Completed)
                {
                    shiftX = goal.m_Point.transform.position.x - pos.x + (m_Point.renderer.bounds.extents.x * 2.0f);
                }

                if (goal.m_IsHidden)
                {
                    // Hidden goals jump at once and are shown if their right edge, x plus
                    // UpdateText's width, is inside ViewWidth.
                    goal.transform.Translate(-shiftX, 0.0f, 0.0f);

                    if (goal.transform.position.x + goal.UpdateText() <= ViewWidth)
                    {
                        goal.SetVisibility(true);
                        Utils.FadeFromTo(goal.gameObject, 0.0f, 1.0f, 1.0f);

                        // A goal completed while hidden shows its cross when revealed.
                        goal.m_Cross.renderer.enabled = goal.Completed;
                        if (goal.m_IsHidden)
                        {
                            goal.m_IsHidden = false;
                        }
                    }
                    else
                    {
                        // A hidden goal that still overflows keeps the shared hidden flag set.
                        allHidden = false;
                    }
                }
                else
                {
                    Vector3 destinationPos = new Vector3(goal.gameObject.transform.position.x - shiftX, goal.gameObject.transform.position.y, 0.0f);
                    // Visible goals animate, with the duration scaled by the distance: a shift of
                    // 200 units takes 0.2 seconds.
                    Utils.MoveTo(goal.gameObject, destinationPos, shiftX/1000.0f);
                }
            }
        }

        if (allHidden)
        {
            m_HiddenGoals = false;
        }
    }

    /// <summary>
    /// Sets the visibility.
    /// </summary>
    /// <param name="visible">If set to <c>true</c> visible.</param>
    private void SetVisibility(bool visible)
    {
        // Toggles this object's renderer and those of its direct children, not of deeper
        // descendants.
        if (renderer)
        {
            renderer.enabled = visible;
        }

        foreach (Transform child in this.transform)
        {
            if (child.renderer != null)
            {
                child.renderer.enabled = visible;
            }
        }
    }

    /// <summary>
    /// Updates the position.
    /// </summary>
    /// <param name="position">Position.</param>
    public float UpdatePosition(Vector2 position)
    {
        // The Vector2 becomes a Vector3 with z set to 0.
        transform.position = position;

        float textWidth = UpdateText();

        // Only tablets hide overflowing goals; the width is returned either way so the caller can
        // place the next goal.
        if ((transform.position.x + textWidth > ViewWidth) && MobileUtils.IsTablet)
        {
            SetVisibility(false);
            m_IsHidden = true;
            m_HiddenGoals = true;
        }

        return textWidth;
    }

    /// <summary>
    /// Updates the internal.
    /// </summary>
    public virtual void UpdateInternal()
    {
        if (m_GoalType == GoalType.Gather)
        {
            ResourceManager resMgr = Singleton<ResourceManager>.Instance;

            m_Amount = resMgr.GetResource(resMgr.ConvertToResource(m_Subtype));
        }

        // Amounts are clamped, so with 5 required an amount of 7 becomes 5; completion fires only
        // on the change from open to done, and falling below reopens the goal.
        if (m_Amount >= m_AmountRequired)
        {
            m_Amount = m_AmountRequired;

            if (!m_Completed)
            {
                m_Completed = true;
                OnComplete();
            }
        }
        else if (m_Completed)
        {
            Reopen();
        }

        UpdateText();

        // GoalUpdated is triggered on every update, whether or not completion changed.
        Singleton<EventManager>.Instance.Trigger(GameEvent.GoalUpdated, this);
    }

    /// <summary>
    /// Reopen this instance.
    /// </summary>
    private void Reopen()
    {
        m_Completed = false;

        if (MobileUtils.IsTablet && !m_IsHidden)
        {
            GameObject fx = Instantiate(IngameMenu.Instance.m_GoalEffectPrefab) as GameObject;
            PlayGoalEffect(fx.GetComponentInChildren<ParticleSystem>());
        }
    }

    /// <summary>
    /// Updates the text.
    /// </summary>
    /// <returns>The width taken by the goal.</returns>
    public float UpdateText()
    {
        #region UpdateText
        // Text is rebuilt from the type, the subtype and both amounts each time, and its pixel
        // size drives the marker layout.
        m_Text.text = Singleton<LangManager>.Instance.GetGoalText(m_Type, m_Subtype, m_Amount, m_AmountRequired, false, true);
        Vector2 desiredSize = Utils.GetPixelSize(m_Text);
        

        // The cross sits half a text width to the right of the label position, and its x scale is
        // the text width over the sprite width, so 120 px of text on a 40 px sprite gives scale 3.
        m_Cross.transform.position = new Vector3(m_Text.transform.position.x + desiredSize.x * 0.5f,
                                                m_Text.transform.position.y + desiredSize.y * 0.15f,
                                                m_Text.transform.position.z);
        m_Cross.transform.localScale =
            new Vector3(desiredSize.x / (m_Cross.renderer as SpriteRenderer).sprite.rect.width,
                        m_Cross.transform.localScale.y, m_Cross.transform.localScale.z);
        
        // The point sits one point width left of the label, rounded to whole units.
        m_Point.transform.position = new Vector3(Mathf.Round(m_Text.transform.position.x - 
            m_Point.renderer.bounds.extents.x * 2.0f), Mathf.Round(m_Text.transform.position.y + desiredSize.y * 0.15f),
            m_Text.transform.position.z);
        
        if (MobileUtils.IsTablet && !m_IsHidden)
        {
            Utils.SetVisible(m_Cross, (m_AmountRequired <= m_Amount));
        }
        #endregion

        // Width taken is text width plus point width plus the offset: 100 and 10 give 126.
        return (m_Text.renderer.bounds.extents.x * 2.0f + m_Point.renderer.bounds.extents.x * 2.0f + m_GoalOffsetX);
    }

    /// <summary>
    /// Increment the specified obj.
    /// </summary>
    /// <param name="obj">Object.</param>
    public void Increment(ObjectBase obj)
    {
        LevelObject levelObj = obj.gameObject.GetComponent<LevelObject>();
        BalanceManager.ObjectData balance = levelObj.Balance;
        bool fits = false;

        // Objects that still need water, or that ask to be ignored, do not count.
        if (obj.getRemainingWaterCost() != 0)
            return;

        if (obj.IgnoreGoal())
            return;

        // An empty subtype matches any object; otherwise the balance ID, base ID, whole goal type
        // or any space-separated word of it must match, so "AllPlant AllPlantWater" matches
        // "AllPlantWater".
        if (m_Subtype == string.Empty || m_Subtype == levelObj.BalanceID || m_Subtype == balance.BaseId || balance.GoalType == m_Subtype)
        {
            fits = true;
        }
        
        string[] goals = balance.GoalType.Split( new char[]{' '});
        
        foreach(string goal in goals)
        {
            if(goal == m_Subtype)
            {
                fits = true;
            }
        }

        if (fits)
        {
            ++m_Amount;
            UpdateInternal();
        }
    }

    /// <summary>
    /// Decrement the specified obj.
    /// </summary>
    /// <param name="obj">Object.</param>
    public void Decrement(ObjectBase obj)
    {
        LevelObject levelObj = obj.gameObject.GetComponent<LevelObject>();
        BalanceManager.ObjectData balance = levelObj.Balance;
        bool fits = false;

        // Objects that still need water are not subtracted.
        if (obj.getRemainingWaterCost() != 0)
            return;
        
        if (m_Subtype == string.Empty || m_Subtype == levelObj.BalanceID || m_Subtype == balance.BaseId || balance.GoalType == m_Subtype)
        {
            fits = true;
        }
        
        string[] goals = balance.GoalType.Split( new char[]{' '});
        
        foreach(string goal in goals)
        {
            if(goal == m_Subtype)
            {
                fits = true;
            }
        }

        if (fits)
        {
            // A destroyed SeedStand3 whose Stand is below level 3 does not lower the count.
            if (levelObj.BalanceID == "SeedStand3")
            {
                Stand stand = levelObj.GetComponent<Stand>();
                if (stand != null)
                {
                    if (stand.Level < 3)
                    {
                        return;
                    }
                }
            }
            --m_Amount;
            UpdateInternal();
        }
    }
    
    /// <summary>
    /// Plays the goal effect.
    /// </summary>
    /// <param name="fx">Effect.</param>
    public void PlayGoalEffect(ParticleSystem fx)
    {
        if (!m_IsHidden)
        {
            // The effect is placed 2 units below the point's centre and is skipped while the goal
            // is hidden.
            Vector3 pos = m_Point.renderer.bounds.center;
            pos.y -= 2.0f;
            
            fx.transform.position = pos;
            StartCoroutine(Utils.PlayEffect(fx, true));
        }
    }
}
