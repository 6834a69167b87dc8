/*
 * Runs one bonus slot in the GUI, driving its own active and cooldown timers every frame and
 * reporting each change to BonusMenu. Awake reads the localized title and description and the
 * balance values for m_BonusName. A click while clickable and off cooldown starts the duration
 * countdown and calls BonusMenu.OnActivatedBonus. When the duration runs out the button enters
 * full cooldown and calls OnFinishedBonus, and when the cooldown ends it turns clickable again.
 * The overlay child shows progress through the material's _Cutoff value, and RespawnEffect must be
 * assigned before activation or recharge plays it.
 */
using UnityEngine;

public class BonusButton : MonoBehaviour 
{	
	#region fields
    ParticleSystem m_RespawnEffect;

    public string m_BonusName;
    Transform m_ButtonActiveOverlay;
    GuiBehavior m_ButtonBehavior;

    bool m_bActivated;
    bool m_bVisible;

    public ParticleSystem RespawnEffect
    {
        get
        {
            return m_RespawnEffect;
        }
        // Needs the overlay found in Awake, because it copies the overlay's sorting layer and
        // draws one order above it so the particles appear on top of the button.
        set
        {
            m_RespawnEffect = value;

            // Set respawn effect position and assign a layer draw rules
            m_RespawnEffect.gameObject.layer = LayerMask.NameToLayer("Gui");
            m_RespawnEffect.renderer.sortingLayerID = m_ButtonActiveOverlay.renderer.sortingLayerID;
            m_RespawnEffect.renderer.sortingOrder = m_ButtonActiveOverlay.renderer.sortingOrder + 1;
            m_RespawnEffect.transform.position = transform.position;
            
            m_RespawnEffect.name = "FX_" + m_RespawnEffect.name;
        }
    }
    
    public string BonusName
    {
        get
        {
            return m_BonusName;
        }
    }
    
    public BonusTooltip BonusTooltip { get; set; }
    public string BonusTitle { get; private set; }
    public string BonusDesc { get; private set; }
    public float BonusDuration { get; private set; }
    public float BonusCooldown { get; private set; }
    public float BonusModifier { get; private set; }

    public bool Activated
    {
        get 
        {
            return m_bActivated;
        }
        set
        {
            // The overlay's frame is forced to 4 whatever the value, and TurnIntoCooldown later
            // switches it back to frame 0 for the cooldown look.
            m_bActivated = value;
            m_ButtonActiveOverlay.gameObject.SetActive(value);
            m_ButtonActiveOverlay.GetComponent<FrameAssist>().Frame = 4;
            m_ButtonActiveOverlay.renderer.enabled = value;
        }
    }
    
    public float CurrentCooldown { get; set; }
    public float CurrentDuration { get; set; }
    
    public bool Visible
    {
        get
        {
            return m_bVisible;
        }
        set
        {
            m_bVisible = value;
            gameObject.SetActive(value);
            // The overlay is hidden for either value, so a newly shown button starts with neither
            // the active look nor the cooldown look.
            m_ButtonActiveOverlay.gameObject.SetActive(false);
        }
    }

    public bool Clickable
    {
        get
        {
            return m_ButtonBehavior.Clickable;
        }
        set
        {
            m_ButtonBehavior.Clickable = value;
        }
    }

	public bool EnableCollider {
	set { 
			gameObject.collider2D.enabled = value; 
		}
	}
	
	#endregion

	#region methods
    private void Awake()
    {
        LangManager langMgr = Singleton<LangManager>.Instance;
        BalanceManager.BonusData bonusData = Singleton<BalanceManager>.Instance.GetBonusById(m_BonusName);
        
        // Raw gui components
        m_ButtonActiveOverlay = gameObject.transform.FindChild("bonusButtonActive");

        // Fetch strings that are used in the tooltip
        BonusTitle = langMgr.GetText("bonus_" + m_BonusName + "_name");
        BonusDesc = langMgr.GetText("bonus_" + m_BonusName + "_desc");

		// Fetch from the balance file
        BonusDuration = bonusData.Duration / 1000.0f;
        BonusCooldown = bonusData.Cooldown / 1000.0f;
        BonusModifier = bonusData.Modifier;
        
        m_ButtonBehavior = transform.GetComponent<GuiBehavior>();

        // Initialize the bonus
        Activated = false;
		CurrentCooldown = 0.0f;
		CurrentDuration = 0.0f;
    }
    
	private void Update() {
        // Both timers freeze once the level is finished.
        if (GameWorld.Instance.IsLevelFinished) return;
        
		if (CurrentCooldown > 0.0f){
			UpdateCooldown();
        }
        
		if (Activated){
			UpdateDuration();
        }

    }
    
	private void UpdateCooldown()
	{
        CurrentCooldown -= Time.deltaTime;
        // The cutoff falls from 1 to 0 as the cooldown drains; with BonusCooldown 20 and 5 seconds
        // left it is 0.25.
        m_ButtonActiveOverlay.renderer.material.SetFloat("_Cutoff", CurrentCooldown / BonusCooldown);
        
		if (CurrentCooldown <= 0.0f) TurnIntoActive();
	}
	
    private void UpdateDuration()
    {
        CurrentDuration -= Time.deltaTime;

        // While active the cutoff rises from 0 toward 1; with a duration of 10 and 7.5 seconds
        // left it is 0.25.
        m_ButtonActiveOverlay.renderer.material.SetFloat("_Cutoff", 1 - CurrentDuration / BonusDuration);
        
        if (CurrentDuration <= 0.0f)
        {
			CurrentDuration = 0.0f;
			// Activated is cleared before the menu callbacks, so BonusMenu's loops already treat
			// this button as not running.
			Activated = false;
            TurnIntoCooldown(1.0f);
            BonusMenu.Instance.OnFinishedBonus(this);
        }
    }

    private void ActivateBonus()
    {   
        // Rejects activation while any cooldown remains, even when Clickable was set to true.
        if (CurrentCooldown > 0.0f) return;
        CurrentDuration = BonusDuration;
        Activated = true;
        m_ButtonBehavior.Clickable = false;
        m_RespawnEffect.transform.position = transform.position;
        StartCoroutine(Utils.PlayEffect(m_RespawnEffect));
        BonusMenu.Instance.OnActivatedBonus(this);
    }

    public void TurnIntoCooldown(float cd_modifier)
    {
        if (CurrentCooldown <= 0.0f) {
            CurrentCooldown = BonusCooldown * cd_modifier;
        }
        else {
            // Second and further calls used when more bonuses activated. More bonuses applies longer cooldown.
            CurrentCooldown += (BonusCooldown - CurrentCooldown) * cd_modifier;
        }
        m_ButtonBehavior.Clickable = false;
        m_ButtonActiveOverlay.GetComponent<FrameAssist>().Frame = 0;
        m_ButtonActiveOverlay.gameObject.SetActive(true);
        m_ButtonActiveOverlay.renderer.enabled = true;
    }
    
	public void TurnIntoActive()
	{
		CurrentCooldown = 0.0f;
		m_ButtonBehavior.Clickable = true;
		m_ButtonActiveOverlay.gameObject.SetActive(false);

        // Avoids stacking the recharge sound when several buttons recharge at once, as in
        // RespawnBonuses.
        if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_bonus_recharge"))
        {
            Singleton<AudioManager>.Instance.PlayFX("g_bonus_recharge", 1);
        }
        
        m_RespawnEffect.transform.position = transform.position;
        StartCoroutine(Utils.PlayEffect(m_RespawnEffect));

	}

    // When sorting layers is enabled:

    public void OnSortedMouseDown()
    {
        BonusTooltip.show(this);
    }

    public void OnSortedMouseExit()
    {
        BonusTooltip.hide();
    }

    public void OnSortedMouseEnter()
    {
        BonusTooltip.show(this);
    }

    public void OnSortedMouseUpAsButton()
    {
        // Clicks act only while the button is clickable, and ActivateBonus still checks the
        // cooldown.
        if (m_ButtonBehavior.Clickable)
        {
            ActivateBonus();
        }
    }
    
	#endregion
}
