/*
 * Owns the row of bonus buttons for the current level and the static flags that other game code
 * reads to apply each bonus. Awake resets the flags, registers Instance, collects the BonusButton
 * children and lays out the names in the level's space-separated UnlockedBonuses string. addButton
 * shows one more button later with a fly-in effect. Each BonusButton calls OnActivatedBonus and
 * OnFinishedBonus, which set or clear the matching flag and play audio and events. Activation also
 * pushes the other idle visible buttons into half cooldown and updates trophy counters in the
 * saved profile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BonusMenu : MonoBehaviour 
{
    // Number of usable bonuses in the game
    public const int BONUS_COUNT = 8;	
    
    // *MUST* be defined in the inspector for all instances of BonusButton 
    public Vector2 m_BtnPositionOffset;
    public Vector2 m_BtnPositionOffsetPhone;
    
    //Global values upon which rely several methods
    public static bool FastWork = false;
    public static bool FastRun = false;
    public static bool FastStand = false;
    public static bool TimeHalt = false;
    public static bool HalfPrice = false;
    public static bool AddOneRes = false;
    public static bool DoubleCoins = false;
    public static bool AddOneWorker = false;
   
    public Vector2 m_ParticleOffset;
    private Vector2 m_UsedInitialPosition;
    private Vector2 m_UsedBtnPositionOffset;
    
    public Object m_ActivationEffectPrefab;
    public Object m_RespawnEffectPrefab;
    
    ParticleSystem m_RespawnEffect;
    GameObject m_ActivationEffect;
    BonusTooltip m_BonusTooltip;
    List<BonusButton> m_BonusButtons;
    
    Vector2 m_CurrentButtonOffset;
    string[] m_UnlockedBonuses;
    int m_BonusCount;
    int m_ActiveBonuses;

    private float m_OrthoOriginalSize;

    /// <summary>
    /// Only the first BonusMenu to wake is stored here; a later one logs an error and leaves
    /// Instance unchanged.
    /// </summary>
    public static BonusMenu Instance = null;

    //Quest trophies
    private Dictionary<string,bool> m_TrophyAllBonusesUsed = new Dictionary<string,bool>();
    
    //
    // Creation & iTween callbacks
    //
    
    private void Awake()
    {
        FastWork = false;
        FastRun = false;
        FastStand = false;
        TimeHalt = false;
        HalfPrice = false;
        AddOneRes = false;
        DoubleCoins = false;
        AddOneWorker = false;
        
        if(Instance == null) {
            Instance = this;
        }
        else {
            Debug.LogError("Bonus Menu already created");
        }
        
        // Tablets and phones use different button spacing, and the chosen value drives all later
        // layout.
        if (MobileUtils.IsTablet)
        {
            m_UsedBtnPositionOffset = m_BtnPositionOffset;

        }
        else
        { 
            m_UsedBtnPositionOffset = m_BtnPositionOffsetPhone;
        }

        // Fetch the bonus tooltip
        m_BonusTooltip = gameObject.GetComponentInChildren<BonusTooltip>();
        
        // Load bonuses available from megalevel loader
        if (Singleton<LevelManager>.Instance.CurrentLevel.UnlockedBonuses != "")
        {
            // Split on single spaces, and each token must match the m_BonusName of a BonusButton
            // child, because initButton looks it up by that name.
            m_UnlockedBonuses = Singleton<LevelManager>.Instance.CurrentLevel.UnlockedBonuses.Split(' ');
            m_BonusCount = m_UnlockedBonuses.Length;
        }
        else
        {
            m_BonusCount = 0;
            m_UnlockedBonuses = new string[0];
        }

        //ADD VISIBLE BONUSES TO THE CORRECT POSITIONS
        m_CurrentButtonOffset = m_UsedBtnPositionOffset * (-Mathf.FloorToInt(m_BonusCount / 2));
        m_CurrentButtonOffset += (((m_BonusCount + 1) % 2) * m_UsedBtnPositionOffset / 2.0f);

        m_BonusButtons = new List<BonusButton>();
 
        // Initialize the bonus buttons
        foreach (Transform child in transform)
        {
            // Iterates direct children only, and children without a BonusButton are ignored.
            BonusButton bonusBtn = child.GetComponent<BonusButton>();
            if (bonusBtn != null)
            {
                bonusBtn.BonusTooltip = m_BonusTooltip;
                m_BonusButtons.Add(bonusBtn);
            }

        }

        //RELOCATE BONUS-BUTTONS
		foreach (string bonusName in m_UnlockedBonuses) {
			// The order of names in the level string sets the order of the buttons.
			initButton(bonusName);
		}

        // Create the effects
		m_RespawnEffect = (Instantiate(m_RespawnEffectPrefab) as GameObject).GetComponent<ParticleSystem>();

        m_ActivationEffect = Instantiate(m_ActivationEffectPrefab) as GameObject;

        // Rename the particle systems
        m_RespawnEffect.name = "FX_" + m_RespawnEffect.name;
        m_ActivationEffect.name = "FX_" + m_ActivationEffect.name;
        
		// Initialize the bonus selection screen
		EnableComponents(false);

        // Stored so PlayActivationEffect can scale GUI positions when the camera zoom later
        // changes.
        m_OrthoOriginalSize = Camera.main.orthographicSize;
        
        m_ActiveBonuses = 0;
    }

    public BonusButton initButton(string bonusName)
    {
        BonusButton bonus = m_BonusButtons.Find((o) => { return o.m_BonusName == bonusName; });
        bonus.Visible = true;
        // Only the y of the running offset is used; x stays the fixed step's x, so the buttons
        // form a column.
        bonus.GetComponent<GuiResponsive>().Offset = new Vector2(m_UsedBtnPositionOffset.x, m_CurrentButtonOffset.y);
        bonus.RespawnEffect = (Instantiate(m_RespawnEffectPrefab) as GameObject).GetComponent<ParticleSystem>();
        // Advances the running offset, so the next call, including from addButton, lands one step
        // further.
        m_CurrentButtonOffset += m_UsedBtnPositionOffset;

        return bonus;
    }
    
    /// <summary>
    /// The layout start was computed in Awake from the initial count, so an added button continues
    /// after the last one rather than recentering the column.
    /// </summary>
    public void addButton(string bonusName, Transform objTrans)
    {
        BonusButton bonus = initButton(bonusName);
		StartCoroutine(PlayActivationEffect(objTrans, bonus));

        m_RespawnEffect.renderer.sortingLayerID = bonus.renderer.sortingLayerID;
        m_RespawnEffect.renderer.sortingOrder = bonus.renderer.sortingOrder;
        m_RespawnEffect.transform.position = bonus.transform.position;
        StartCoroutine(Utils.PlayEffect(m_RespawnEffect));

        ++m_BonusCount;
        
        // On level a04 with the tutorial not skipped, the new button stays unclickable.
        if (Singleton<LevelManager>.Instance.LevelID == "a04" && !Tutorial.Instance.IsTutorialSkipped) {
            bonus.Clickable = false;
        }
    }
    
    //
    // Callbacks
    //
    public void OnActivatedBonus(BonusButton activatedBonus)
    {
        // Apply cooldown on all other active bonuses
        foreach (BonusButton bonus in m_BonusButtons)
        {
            // Skips hidden buttons, running ones and the one just activated; an idle button with
            // no cooldown gets half its BonusCooldown.
            if (!bonus.Visible || bonus.Activated || bonus == activatedBonus) continue;
            bonus.TurnIntoCooldown(0.5f);
        }

        
        //Check for Use Any 50 Bonuses trophy
        SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
        // Incremented before the switch, so each tier at exactly 50, 250 and 500 unlocks as the
        // count reaches it.
        ++profile.TrophyBonusesUsed;
        
        Singleton<SocialManager>.Instance.ReportAchievement("trophyRealBonusUsed", 1);
        switch (profile.TrophyBonusesUsed)
        {
            case 50:
                profile.UnlockTrophy("trophyRealBonusUsed", 1);
                break;
            case 250:
                profile.UnlockTrophy("trophyRealBonusUsed", 2);
                break;
            case 500:
                profile.UnlockTrophy("trophyRealBonusUsed", 3);
                break;
        }

        //Check for Use 1 of Each Bonus Type trophy
        m_TrophyAllBonusesUsed[activatedBonus.BonusName] = true;

        // Activate the selected bonus!
        ++m_ActiveBonuses;
        // Each case sets its flag, marks a fixed index in profile.TrophyAllBonussUsed and plays a
        // start sound. timeHalt, addOneRes and doubleCoins trigger no event, and an unknown name
        // sets nothing but still counts as active.
        switch (activatedBonus.BonusName)
        {

            case "fastRun":
                FastRun = true;
                profile.TrophyAllBonussUsed[0] = true;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_fast_run_start", transform, 1);
                Singleton<EventManager>.Instance.Trigger(GameEvent.BonusFastRun, null);
                
                Debug.Log("Fast Run has started!");
                break;

            case "fastWork":
                FastWork = true;
                profile.TrophyAllBonussUsed[1] = true;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_fast_work_start", transform, 1);
                Singleton<EventManager>.Instance.Trigger(GameEvent.BonusFastWork, null);
                
                // Play tip for the second towerspot
                if (Singleton<LevelManager>.Instance.LevelID == "a04" && !Tutorial.Instance.IsTutorialSkipped) {
                    Tutorial.Instance.OnFastWorkBonusA04Hack();
                }
                
                Debug.Log("Fast Work has started!");
                break;

            case "fastStand":
                FastStand = true;
                profile.TrophyAllBonussUsed[2] = true;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_fast_stand_start", transform, 1);
                Singleton<EventManager>.Instance.Trigger(GameEvent.BonusFastStand, null);
                
                Debug.Log("Fast Stand has started!");
                break;

            case "timeHalt":
                TimeHalt = true;
                profile.TrophyAllBonussUsed[3] = true;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_freeze_time_start", transform, 1);
                
                Debug.Log("Time Halt has started!");
                break;

            case "halfPrice":
                HalfPrice = true;
                profile.TrophyAllBonussUsed[4] = true;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_50_off_start", transform, 1);
                Singleton<EventManager>.Instance.Trigger(GameEvent.BonusHalfPrice, null);
                
                Debug.Log("Half Price has started!");
                break;

            case "addOneRes":
                AddOneRes = true;
                profile.TrophyAllBonussUsed[5] = true;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_add_one_res_start", transform, 1);
                
                Debug.Log("Add One Resource has started!");
                break;

            case "doubleCoins":
                DoubleCoins = true;
                profile.TrophyAllBonussUsed[6] = true;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_double_score_start", transform, 1);
                
                Debug.Log("Double Coins has started!");
                break;

            case "addOneWorker":
                AddOneWorker = true;
                profile.TrophyAllBonussUsed[7] = true;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_add_one_worker_start", transform, 1);
                Singleton<EventManager>.Instance.Trigger(GameEvent.BonusAddOneWorker, null);
                
                Debug.Log("Add One Worker has started!");
                break;

        }

        //Check for use 1 of each bonus type trophy
        bool trophyUnlocked = true;
        // Once every entry is true, this unlock branch is reached again on each later activation.
        foreach (bool unlocked in profile.TrophyAllBonussUsed) {
            if (unlocked == false) {
                trophyUnlocked = false;
                break;
            }
        }
        
        if (trophyUnlocked) {
                    profile.UnlockTrophy("trophyRealAll8Bonuses", 3);
                    Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealAll8Bonuses", 3);
        }
    }

    /// <summary>
    /// The same GameEvent is triggered at start and finish; the flag is changed first, so listeners
    /// tell the two apart by reading it.
    /// </summary>
    public void OnFinishedBonus(BonusButton bonusButton)
    {
        switch (bonusButton.BonusName)
        {
            
            case "fastRun":
                FastRun = false;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_fast_run_end", transform, 1);
                Singleton<EventManager>.Instance.Trigger(GameEvent.BonusFastRun, null);
                
                Debug.Log("Fast Run has finished!");
                break;

            case "fastWork":
                FastWork = false;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_fast_work_end", transform, 1);
                Singleton<EventManager>.Instance.Trigger(GameEvent.BonusFastWork, null);
                
                Debug.Log("Fast Work has finished!");
                break;

            case "fastStand":
                FastStand = false;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_fast_stand_end", transform, 1);
                Singleton<EventManager>.Instance.Trigger(GameEvent.BonusFastStand, null);
                
                Debug.Log("Fast Stand has finished!");
                break;

            case "timeHalt":
                TimeHalt = false;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_freeze_time_end", transform, 1);
                
                Debug.Log("Time Halt has finished!");
                break;

            case "halfPrice":
                HalfPrice = false;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_50_off_end", transform, 1);
                Singleton<EventManager>.Instance.Trigger(GameEvent.BonusHalfPrice, null);
                
                Debug.Log("Half Price has finished!");
                break;

            case "addOneRes":
                AddOneRes = false;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_add_one_res_end", transform, 1);
                
                Debug.Log("Add One Resource has finished!");
                break;

            case "doubleCoins":
                DoubleCoins = false;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_double_score_end", transform, 1);
                
                Debug.Log("Double Coins has finished!");
                break;

            case "addOneWorker":
                AddOneWorker = false;
                Singleton<AudioManager>.Instance.PlayFX("g_bonus_add_one_worker_end", transform, 1);
                Singleton<EventManager>.Instance.Trigger(GameEvent.BonusAddOneWorker, null);
                
                Debug.Log("Add One Worker has finished!");
                break;
        }

        // Kept in step with the increment in OnActivatedBonus for each finished bonus.
        --m_ActiveBonuses;
    }

    public void RespawnBonuses()
    {
        // Respawn all bonuses!
        foreach (BonusButton bonus in m_BonusButtons)
        {
            // Running bonuses are left alone, and every other visible button recharges at once
            // with sound and effect, even one with no cooldown.
            if (!bonus.Visible || bonus.Activated) continue;
            bonus.TurnIntoActive();
        }
    }

    public void EnableComponents(bool isTrue)
    {
        foreach (BonusButton button in m_BonusButtons)
        {
            // Hidden buttons are included; a hidden GameObject still carries the collider setting
            // for when it is shown.
            button.EnableCollider = isTrue;
        }
    }
    
    
    /// <summary>
    /// Starts the effect at the triggering object, draws it one order below the button, and moves
    /// it to the button over one second.
    /// </summary>
    private IEnumerator PlayActivationEffect(Transform objTrans, BonusButton bonusButton)
    {
        m_ActivationEffect.transform.position = objTrans.position;
        
        foreach (Renderer r in m_ActivationEffect.GetComponentsInChildren<Renderer>()) 
        {
            r.sortingLayerID = bonusButton.renderer.sortingLayerID;
            r.sortingOrder = bonusButton.renderer.sortingOrder -1;
        }
        
        foreach (ParticleSystem ps in m_ActivationEffect.GetComponentsInChildren<ParticleSystem>())
        {
            ps.Play();
        }

        //transit across the distance seperating the trigger object and the bonus
        Vector3 bonusPos = bonusButton.transform.position * (Camera.main.orthographicSize / m_OrthoOriginalSize);

        bonusPos += Camera.main.transform.position;
        bonusPos.z = 0;
        iTween.MoveTo(m_ActivationEffect.gameObject, bonusPos, 1);
        
        //deactivate the particle systems (this only affects the emitter, not the actual particles)
        yield return new WaitForSeconds(1);

        foreach (ParticleSystem ps in m_ActivationEffect.GetComponentsInChildren<ParticleSystem>())
        {
            ps.Stop();
        }
    }

    public float GetModifier(string bonusName)
    {
        //might be null, however calls are only relevant when a level implementing the corresponding modifier is played
        return m_BonusButtons.Find((BonusButton bonus) => { return bonus.BonusName == bonusName; }).BonusModifier;
    }
    
    public BonusButton GetBonusButtonByName(string bonusName)
    {
        return m_BonusButtons.Find((BonusButton bonus) => { return bonus.BonusName == bonusName; });
    }

    /// <summary>
    /// Repeats the expiry sequence from BonusButton.UpdateDuration for each running button, so each
    /// gets a full cooldown and its flag is cleared.
    /// </summary>
    public void TurnOffAllBonuses()
    {
        foreach(BonusButton bonus in m_BonusButtons)
        {
            if(bonus.Activated)
            {
                bonus.CurrentDuration = 0;
			    bonus.Activated = false;
	            bonus.TurnIntoCooldown(1.0f);
	            Instance.OnFinishedBonus(bonus);
            }
        }
    }
}
