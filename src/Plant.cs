/*
 * A plant obstacle grown from a seed to a level chosen through the choice menu. The choice is
 * limited per level by the AvailablePlants list. BuildByChoice sets the chosen level and living
 * frame, then schedules work. OnActionFinish commits the level, counts trophies and moves the
 * plant into its water or changeable state. Plants tagged "water" become water plants whose living
 * frames sit four above the plain ones. While m_CanChangeType is set, costs are zero and the
 * creature list and work animation revert to the originals, so the type can be changed. DamageMe
 * returns everything to the seed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
	

public class Plant : Obstacle
{
	private int m_GrownLevel;
	private int m_SelectedGrownLevel;

	// Changeable Plants
	private bool m_CanChangeType;
	private bool m_TypeLocked;
	
	/// <summary>
	/// m_DeadFrame is the frame at which the plant counts as dead; m_LivingFrame is the frame shown
	/// while it is alive.
	/// </summary>
	private int m_DeadFrame;
	private int m_LivingFrame;
	
	private bool m_ScoreCollected;

	private bool m_IsWaterPlant;

	private int m_AvailablePlantLevel;

	// C04
	private string m_originalBalanceID;

	private Dictionary<HumanResourceType, int> m_OriginalCreatureTypesList;
	private string m_originalWorkAnimation;
	
	public bool CanChangeType {
		get { return m_CanChangeType; }
		set { m_CanChangeType = value; }
	}

	public int GrownLevel {
		get { return m_GrownLevel; }
		set { m_GrownLevel = value; }
	}

	public int AvailablePlantLevel	{
		get { return m_AvailablePlantLevel;	}
	}

	public string OriginalBalanceID	{
		get { return m_originalBalanceID; }
	}

	public string PlantType {
		get { return m_originalBalanceID + m_GrownLevel.ToString();	}
	}

#region non-public

	protected override void Start() 
	{
		m_GrownLevel = 0;
		m_SelectedGrownLevel = 0;
		m_CanChangeType = false;
		m_DeadFrame = 0;
		m_LivingFrame = 1;			// last living Frame

		m_IsWaterPlant = false;		// special case for water plants (C04)

		// C04 type plants stuff (re-registers the plant for the ObjectActionFinish Goal)
		if( Application.loadedLevelName == "c04" && m_FrameAssist.Frame > 0 )
		{
			m_TypeLocked = true;
			m_CanChangeType = true;
			
			// A zero-delay Invoke runs the call later, after this Start and base.Start have
			// finished.
			Invoke("C04_registerGoal", 0);
		}
		
		base.Start();
		
		// original values
		m_originalBalanceID = m_LevelObject.BalanceID;
		// The list is copied entry by entry, so getCreatureTypesList can hand back the seed's
		// requirements while the type is changeable.
		m_OriginalCreatureTypesList = new Dictionary<HumanResourceType, int>();
		m_originalWorkAnimation = m_LevelObject.Balance.WorkAnim;

		foreach(KeyValuePair<HumanResourceType, int> pair in m_CreatureTypesList)
		{
			m_OriginalCreatureTypesList.Add(pair.Key, pair.Value);
		}	
		
		// define the available plant levels per level
		string balanceId = m_LevelObject.BalanceID;
		// This cuts off the five-character "plant" suffix, so "palmplant" gives "palm". Substring
		// throws if the ID is shorter than five characters.
		string seedName = balanceId.Substring( 0, balanceId.Length - ("plant").Length );
		
		string availableSeedsList = Singleton<LevelManager>.Instance.CurrentLevel.AvailablePlants;
		// The list holds space-separated name/level pairs, so "palm 3 rose 1" gives palm a level
		// of 3. The loop steps by two, and a seed that is not listed keeps level 1.
		string[] types = availableSeedsList.Split(new string[1] {" "},StringSplitOptions.RemoveEmptyEntries);
		
		m_AvailablePlantLevel = 1;
		for (int i = 0; i < types.Length; i += 2)
		{
			if( string.Equals(seedName, types[i], StringComparison.InvariantCultureIgnoreCase) )
			{
				m_AvailablePlantLevel = Utils.ToInt( types[i+1], 0 );
				break;
			} 
		}
	}

	public override void Save(StateContext ctx)
	{
		base.Save(ctx);
		ctx["grownLevel"] = m_GrownLevel;
		ctx["selectedGrownLevel"] = m_SelectedGrownLevel;
		ctx["canChangeType"] = m_CanChangeType;
		ctx["deadFrame"] = m_DeadFrame;
		ctx["livingFrame"] = m_LivingFrame;
		ctx["isWaterPlant"] = m_IsWaterPlant;
		ctx["typeLocked"] = m_TypeLocked;
	}
	
	public override void Load(StateContext ctx)
	{
		base.Load(ctx);
		m_GrownLevel = Convert.ToInt32(ctx["grownLevel"]);
		m_CanChangeType = Convert.ToBoolean(ctx["canChangeType"]);
		m_SelectedGrownLevel = Convert.ToInt32(ctx["selectedGrownLevel"]);
		m_DeadFrame = Convert.ToInt32(ctx["deadFrame"]);
		m_LivingFrame = Convert.ToInt32(ctx["livingFrame"]);
		m_IsWaterPlant = Convert.ToBoolean(ctx["isWaterPlant"]);
		m_TypeLocked = Convert.ToBoolean(ctx["typeLocked"]);
		
		// A loaded water plant gets its water subtype back, and its creature counters are reset.
		if (m_IsWaterPlant) {
			switchSubType(m_originalBalanceID + "Water");
			resetCreatureCounters();
		}
	}


	private void C04_registerGoal()
	{
		// Clearing the flag for the event makes IgnoreGoal false, so the plant counts towards the
		// goal. The flag is restored straight after.
		m_CanChangeType = false;
		Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectActionFinish, this);
		m_CanChangeType = true;
	}

	public override bool isDead()
	{
		// The plant is dead when it shows its dead frame, or when it is changeable and not under
		// attack.
		return (m_FrameAssist.Frame == m_DeadFrame) || 
			(m_CanChangeType && !IsAttacked);
	}

	public void BuildByChoice(int level) 
	{
		m_SelectedGrownLevel = level;
		
		if ((m_CanChangeType) && (m_IsWaterPlant)) { // Changing type of a watered palm tree (needs an adjustment of the living frame!)
			// Water plant frames are offset by four, matching the +4 in OnActionFinish. Level 2,
			// for example, becomes frame 6.
			m_LivingFrame = level+4;
		} else {
			m_LivingFrame = level; 
		}

		base.scheduleAction();
	}

	protected override void ShowInactiveChoiceMenu()
	{
		// The menu opens only when more than one level is available and the plant is not a water
		// plant.
		if (AvailablePlantLevel != 1 && !m_IsWaterPlant) {
			IngameMenu.Instance.ChoiceMenu.Show(this);
		}
	}

	protected override void scheduleAction() 
	{
		ChoiceMenu menu = IngameMenu.Instance.ChoiceMenu;

		// changeable plants
		if (m_CanChangeType) {
			menu.Show(this, true);
			return;
		}
		
		// A locked type blocks new work, except that a water plant with water still owed schedules
		// another watering.
		if( m_TypeLocked == true )
		{
			if( m_IsWaterPlant == true )
			{
				if( getRemainingWaterCost() != 0 )
				{
					base.scheduleAction();
				}
			}
			
			return;
		}
		// normal plants
		if (AvailablePlantLevel == 1) {
			BuildByChoice(1);
		} else {
			menu.Show(this, true);
		}
	}
	
	public override void OnCreatureArrived(CreatureBase creature)
	{
		// The check always leaves the flag true: once any creature arrives, the type is locked.
		if (!m_TypeLocked || m_CanChangeType ) {
			m_TypeLocked = true;
		}
		
		base.OnCreatureArrived(creature);
	}

	protected override void OnActionFinish()
	{
		// The level is committed before the base call, so the base sees the new grown level.
		m_GrownLevel = m_SelectedGrownLevel;
		base.OnActionFinish();

		// Trophies
		if (!CanChangeType && !m_IsWaterPlant)
		{
			SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
			profile.TrophyPlantCount++;
			
			Singleton<SocialManager>.Instance.ReportAchievement("trophyRealPlants", 1);

			switch (profile.TrophyPlantCount)
			{
			case 20:
				profile.UnlockTrophy("trophyRealPlants", 1);
				break;
			case 100:
				profile.UnlockTrophy("trophyRealPlants", 2);
				break;
			case 250:
				profile.UnlockTrophy("trophyRealPlants", 3);
				break;
			}
		}

		// water plants
		if (m_LevelObject.Balance.SpecialTag == "water")
		{
			// If the current frame is 2, for example, the dead frame becomes 2 and the living
			// frame 6. The plant therefore counts as dead until it is watered.
			m_DeadFrame = m_FrameAssist.Frame; // current frame
			m_LivingFrame = m_FrameAssist.Frame + 4;
			m_IsWaterPlant = true;
			switchSubType(m_originalBalanceID + "Water");
		}
		else if( m_IsWaterPlant == true )
		{
			// While water is still owed, the counters are reset for another watering round. Once
			// fully watered, the plant counts a watering trophy.
			if( getRemainingWaterCost() != 0 )
			{
				resetCreatureCounters();
			} else {
				// water trophies
				if (!CanChangeType)
				{
					SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
					profile.TrophyWateringCount++;
					
					Singleton<SocialManager>.Instance.ReportAchievement("trophyRealWatering", 1);

					switch (profile.TrophyWateringCount)
					{
					case 10:
						profile.UnlockTrophy("trophyRealWatering", 1);
						break;
					case 100:
						profile.UnlockTrophy("trophyRealWatering", 2);
						break;
					case 250:
						profile.UnlockTrophy("trophyRealWatering", 3);
						break;
					}
				}
				
				// C04 type plant changes
				if( AvailablePlantLevel > 1 )
				{
					m_CanChangeType = true;
					resetCreatureCounters();
				}
			}
		} else {
			// A plain plant with more than one level also becomes changeable after growing.
			if( AvailablePlantLevel > 1 )
			{
				m_CanChangeType = true;
				resetCreatureCounters();
			}
		} 
		
		Singleton<EventManager>.Instance.Trigger(GameEvent.PlantActionFinished, this);
	}

	protected override int getLivingOverlayFrame()
	{
		return m_LivingFrame;
	}

	protected override int getLivingFrame()
	{
		return m_LivingFrame;
	}

	public override string getObjectWorkAnimation()
	{
		if (m_CanChangeType) { // C04
			return m_originalWorkAnimation;
		}
		
		return base.getObjectWorkAnimation();
	}

	public override int[] getObjectCosts()
	{
		if (m_CanChangeType) { // C04
			return new int[5];
		}
		
		return base.getObjectCosts();
	}

	public override int[] getObjectSpecialCosts()
	{
		if (m_CanChangeType) { // C04
			return new int[6];
		}
		
		return base.getObjectSpecialCosts();
	}

	public override Dictionary<HumanResourceType, int> getCreatureTypesList()
	{
		if (m_CanChangeType) { // C04
			return m_OriginalCreatureTypesList;
		}
		
		return base.getCreatureTypesList();
	}

	public override bool IgnoreGoal()
	{
		return m_CanChangeType;
	}

	public override bool IsDamageable()
	{
		// Only a seed on frame 0 cannot be damaged.
		return m_FrameAssist.Frame > 0;
	}

	public override void BeforeDamageMe()
	{
		ChoiceMenu menu = IngameMenu.Instance.ChoiceMenu;
		if (menu.Target == this) {
			menu.Hide();
		}
	}
	
	public override void DamageMe()
	{
		//Make sure this is dead before switching types, so that any in-progress views are aware of the destruction
		makeDead();
		
		// reset grown level
		m_GrownLevel = 0;
		
		// reset living / dead frame values
		m_LivingFrame = 1;
		m_DeadFrame = 0;
		
		// change back to seed
		switchSubType(m_originalBalanceID, true);
		// reset flags
		m_TypeLocked = false;
		m_CanChangeType = false;
		m_IsWaterPlant = false;
		m_HasWater = 0;
		
		base.DamageMe();
	}

	public override void OnFixAllButtonPressed()
	{
		// Fix-all always grows the plant to level 1.
		m_GrownLevel = 1;

		if (isDead()) {

			if (!m_ScoreCollected) {
				int score = ObjectLevelObject.Balance.Score;
				if (score != 0) {
					GameWorld.Instance.addToScore(score);
				}
				// The score is added at most once per plant.
				m_ScoreCollected = true;
			}
			// May finish twice: once to grow and, for a palm whose water is then marked as fully
			// supplied, once more to water it. Work under way is finished here, not by its timer.
			CancelInvoke("OnActionFinish");
			OnActionFinish(); // 2 Actions for plants!

			// in case of palm tree
			m_HasWater = -m_LevelObject.Balance.Water;

			// The second finish runs only if the plant still counts as dead after the first, as a
			// water plant does once its dead frame is set to the current frame.
			if (isDead()) {
				OnActionFinish();
			}
		}
	}

#endregion

#region public

#endregion

}
