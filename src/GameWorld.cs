/*
 * Runs a single level. Awake registers the static Instance, keeps the screen awake and reads the
 * current level's special mode and which spawners and tanks exist. Start parses the level and
 * expert times, starts the audio, counts coins and buoys and binds the LevelStarted event to
 * StartLevel. Update then advances m_GameTime and pushes TimeLeft to the ingame clock until the
 * level is finished. Creatures report spawns and deaths here, and the shared counters drive scared
 * mode and spawn restarts. OnLevelFinishedAfterDialoguePart turns the trophy fields into profile
 * trophies and achievements before saving, and only m_GameTime and m_TimeOffset go through Save
 * and Load.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameWorld : StateBehaviour {
	
	// Singleton instance for easy access
	public static GameWorld Instance = null;
	
	// menus
	private IngameMenu m_IngameMenu;
	
	// time variables
	private float	m_LevelTime;
	/// <summary>
	/// Expert time in seconds, parsed in Start and only handed to the clock.
	/// </summary>
	private float	m_LevelExpertTime;
	/// <summary>
	/// Kept as a float; the score display shows it truncated to an int, and subtractFromScore never
	/// lets it go below zero.
	/// </summary>
	private float	m_scoreNumber;
	/// <summary>
	/// Seconds of play since the LevelStarted event, excluding frames where the level is finished,
	/// a tutorial is open or BonusMenu.TimeHalt is set.
	/// </summary>
	private float	m_GameTime;
	/// <summary>
	/// Added to m_LevelTime in TimeLeft, so a positive offset gives more time; it is saved and
	/// loaded together with m_GameTime.
	/// </summary>
	private float	m_TimeOffset; // used for cheats and stuff
	private bool	m_bLevelStarted;
	private bool	m_bLevelFinished;
	
	/// <summary>
	/// When true, Update stops pushing TimeLeft to the clock, but m_GameTime keeps advancing.
	/// </summary>
	private bool m_IsTimeStopped;
	
	// creature variables
	private bool	m_bScaredMode;
	/// <summary>
	/// Live creature counts kept by the spawn and kill methods; they are plain counters, so each
	/// spawn call must be paired with exactly one kill call.
	/// </summary>
	private int		m_CurrentGhostCount;
	private int		m_CurrentBurglarCount;
	private int		m_CurrentVandalCount;
	
	/// <summary>
	/// -1 means nothing has been saved yet; Awake stores the system value here before overriding
	/// it.
	/// </summary>
	private int m_DefaultSleepTimeout = -1;
	
	private bool m_PiersPresent;
	private bool m_BurglarsPresent;
	private bool m_WaterTanksPresent;
	private bool m_bExploraMode;
	private bool m_bThiefMode;
	private bool m_bCoinFrenzy;
	
	/// <summary>
	/// The friends trophy at level end needs both counts to be equal in a CoinFrenzy level, which
	/// also holds when both are zero.
	/// </summary>
	private int m_CoinFrenzyTotalFriends;
	private int m_CoinFrenzyCollectedFriends;
	
	public bool TutorialOpen {
		get; set;
	}

	public bool TrophyAllowZeroTrophy {
		get; set;
	}

	private List<SecurityguardThiefMode> m_ThiefModeSecurityGuards;
	private Worker m_ThiefModeWorker;
	
	private bool m_bExploraPuzzleSolved;
	private int m_ExploraIgnore;
	
	private int m_ExploraModeTrophyPuzzleCounter;
	private int m_ThiefModeTrophyCaughtCounter;
	private int m_iTrophyStandLevelFourCount;
	private int m_iTrophyStandCount;
	/// <summary>
	/// Starts true and is never set false in this class; the security trophy is granted only while
	/// it is still true.
	/// </summary>
	private bool m_TrophyBurglarsNothingDestroyed = true;
	private bool m_TrophyWatertankNeverEmpty = true;
	private bool m_TrophySwitchesMade;
	
	private int m_TrophySwitchesBuilt;
	private int m_TrophyCoinsCollected;
	/// <summary>
	/// Coins in the scene minus cash statues, counted once in Start; the coin trophy needs at least
	/// this many collected.
	/// </summary>
	private int m_TrophyAllCoinsCount;
	/// <summary>
	/// Number of objects tagged CoinBuoy at Start; zero rules out the buoy trophy.
	/// </summary>
	private int m_TrophyAllCoinBouyCount;
	private int m_TrophyCoinsBuoyCollected;
	
	private int m_A06GateOpen;
	
	public bool IsLevelStarted {
		get {
			return m_bLevelStarted;
		}
	}
	
	public bool IsLevelFinished {
		get {
			return m_bLevelFinished;
		}
	}

	/// <summary>
	/// Write-only; setting it true makes Update return early and OnLevelFinished do nothing.
	/// </summary>
	public bool SetLevelFinished {
		set {
			m_bLevelFinished = value;
		}
	}

	/// <summary>
	/// Write-only switch that Update reads through m_IsTimeStopped.
	/// </summary>
	public bool StopTime {
		set {
			m_IsTimeStopped = value;
		}
	}
	
	public bool IsScaredMode {
		get { return m_bScaredMode; }
	}
	
	public bool PiersPresent {
		set { m_PiersPresent = value; }
		get { return m_PiersPresent; }
	}

	public bool BurglarsPresent {
		set { m_BurglarsPresent = value; }
		get { return m_BurglarsPresent; }
	}

	public bool WaterTanksPresent {
		get { return m_WaterTanksPresent; }
	}
	
	public float GameTime {
		get { return m_GameTime; }
	}

	public float ScoreNumber {
		get { return m_scoreNumber; }
	}

	public Demostand Demostand {
		get; set;
	}

	public DiverStand DiverStand {
		get; set;
	}

	public int CoinFrenzyTotalFriends {
		get { return m_CoinFrenzyTotalFriends; }
		set { m_CoinFrenzyTotalFriends = value; }
	}
	
	public int CoinFrenzyCollectedFriends {
		get { return m_CoinFrenzyCollectedFriends; }
		set { m_CoinFrenzyCollectedFriends = value; }
	}
	
	/**
	 * returns time left before the lvl runs out.
	 */
	public float TimeLeft {
		get {	
			// Level time plus bonus minus elapsed, clamped at zero: 150 + 20 - 175 = -5 gives 0,
			// so callers never see negative time.
			float timeLeft = m_LevelTime + m_TimeOffset - m_GameTime;
			if (timeLeft < 0)
			{	
				return 0f;
			}
			return timeLeft;
	  	}
	}
	
	
	// Explora Mode
	public bool ExploraMode {
		get { return m_bExploraMode ; }
	}
	
	public bool ThiefMode {
		get { return m_bThiefMode ; }
	}
	
	public bool CoinFrenzy {
		get { return m_bCoinFrenzy ; }
	}
	
	public Worker ThiefModeWorker {
		get { return m_ThiefModeWorker; }
		set { m_ThiefModeWorker = value; }
	}
	
	public bool ExploraPuzzleSolved {
		get { return m_bExploraPuzzleSolved ; }
		set { m_bExploraPuzzleSolved = value ; }
	}
	
	public int ExploraIgnore {
		get { return m_ExploraIgnore ; }
		set { m_ExploraIgnore = value ; }	
	}
	
	public int ExploraModeTrophyPuzzleCounter {
		get { return m_ExploraModeTrophyPuzzleCounter; }
		set { m_ExploraModeTrophyPuzzleCounter = value; }
	}
	
	public int ThiefModeTrophyCaughtCounter {
		get { return m_ThiefModeTrophyCaughtCounter; }
		set { m_ThiefModeTrophyCaughtCounter = value; }
	}
	
	public int TrophyStandLevelFourCount {
		get { return m_iTrophyStandLevelFourCount; }
		set { m_iTrophyStandLevelFourCount = value; }
	}
	
	public int TrophyStandCount {
		get { return m_iTrophyStandCount; }
		set { m_iTrophyStandCount = value; }	
	}
	
	public bool TrophyBurglarsNothingDestroyed {
		get { return m_TrophyBurglarsNothingDestroyed; }
		set { m_TrophyBurglarsNothingDestroyed = value; }	
	}
	
	public bool TrophyWatertankNeverEmpty {
		get { return m_TrophyWatertankNeverEmpty; }
		set { m_TrophyWatertankNeverEmpty = value; }
	}
	
	public bool TrophySwitchesMade {
		get { return m_TrophySwitchesMade; }
		set { m_TrophySwitchesMade = value; }
	}
	
	public int TrophySwitchesBuilt {
		get { return m_TrophySwitchesBuilt; }
		set { m_TrophySwitchesBuilt = value; }
	}
	
	public int TrophyCoinsCollected {
		get { return m_TrophyCoinsCollected; }
		set { m_TrophyCoinsCollected = value; }
	}
	
	public int TrophyAllCoinsCount {
		get { return m_TrophyAllCoinsCount; }
	}
	
	public int TrophyCoinsBuoyCollected {
		get { return m_TrophyCoinsBuoyCollected; }
		set { m_TrophyCoinsBuoyCollected = value; }
	}
	
	public int A06GateOpen {
		get { return m_A06GateOpen; }
		set { m_A06GateOpen = value; }
	}
	
	/// <summary>
	/// A second GameWorld only logs an error; Instance keeps pointing at the first, while the
	/// second still runs the rest of Awake. The mode and presence flags are set here, before Start
	/// and the first Update.
	/// </summary>
	private void Awake()
	{
		// Set Singleton
		if (Instance == null)
			// Set reference to this instance
			Instance = this;
		else
			// If there is one instance already, log an error.
			Debug.LogError("CRITICAL ERROR: Two GameWorlds? Hello? Why?");
		// Save default Sleep Timeout
		m_DefaultSleepTimeout = Screen.sleepTimeout;
		// Make sure, that the screen does not dim in the game!
		Screen.sleepTimeout = -1;
		
		// disable the level finish
		m_bLevelFinished = false;
		m_bLevelStarted = false;
		TutorialOpen = false;
		m_IsTimeStopped = false;
		TrophyAllowZeroTrophy = false;
		
		// find some game objects which are needed for many kind of scripts
		m_IngameMenu = IngameMenu.Instance;
		
		// SpecialValue selects at most one mode; CoinFrenzy and ThiefMode also set m_bExploraMode,
		// so ExploraMode is true for all three.
		if (Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue == "ExploraMode"){
			m_bExploraMode = true;
		}
		else if (Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue == "CoinFrenzy"){
			m_bCoinFrenzy= true;
			m_bExploraMode = true;
		}
		else if (Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue == "ThiefMode"){
			m_bThiefMode = true;
			m_bExploraMode = true;
			
			m_bExploraPuzzleSolved = false;
			
			ThiefModeTrophyCaughtCounter = 0;
			m_ExploraIgnore = 0;
			
			// The guard list is created only here, and each object tagged ThiefModeSecurityGuards
			// contributes its SecurityguardThiefMode component.
			m_ThiefModeSecurityGuards = new List<SecurityguardThiefMode>();
			GameObject[] thiefModeSecurityGuards = GameObject.FindGameObjectsWithTag("ThiefModeSecurityGuards");
			foreach(GameObject g in thiefModeSecurityGuards) {
				m_ThiefModeSecurityGuards.Add(g.GetComponent<SecurityguardThiefMode>());	
			}
			
		}
		
		// check if we should enable the handling of the burglars
		// the following things are need for the Trophy
		if (FindObjectOfType<BurglarSpawner>() != null|| FindObjectOfType<VandalSpawner>() != null) {
			m_BurglarsPresent = true;
			// Either spawner type turns on burglar handling; a level with spawners but a
			// VandalsMaxCount of 0 gets a cap of 3, which IsVandalLimitReached and OnVandalKilled
			// then use.
			if(Singleton<LevelManager>.Instance.CurrentLevel.VandalsMaxCount == 0){
				Singleton<LevelManager>.Instance.CurrentLevel.VandalsMaxCount = 3;
			}
		} else {
			m_BurglarsPresent = false;
		}
		
		// Presence is checked once here; tanks created later do not change WaterTanksPresent.
		if (FindObjectOfType<WaterTank>() != null) {
			m_WaterTanksPresent = true;
		} else {
			m_WaterTanksPresent = false;
		}
	}
	
	/// <summary>
	/// Relies on Awake having cached m_IngameMenu, because its clock is initialized here.
	/// </summary>
	void Start()
	{
		LevelManager.LevelData level = Singleton<LevelManager>.Instance.CurrentLevel;
		
		// read time constraints
		m_LevelTime = (float)DateTime.Parse(level.Time).TimeOfDay.TotalSeconds;
		// Both strings are parsed as DateTime and only the time of day is kept, so "00:02:30"
		// becomes 150 seconds; any date part is dropped.
		m_LevelExpertTime = (float)DateTime.Parse(level.Expert).TimeOfDay.TotalSeconds;
		m_TimeOffset = 0f;
		
		m_IngameMenu.Clock.Initialize(m_LevelTime, m_LevelExpertTime);

		// start music theme
		string music = "g_music" + level.Soundtrack.ToString("00");
		// Soundtrack is formatted with two digits, so 3 yields "g_music03".
		Singleton<AudioManager>.Instance.SetMusic(music, 1f, 1f);
		// start one or more ambient tracks...
		string[] ambient = level.Ambient.Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries);
		// Ambient is a space-separated list; repeated spaces produce no empty entries, and an
		// empty string gives an empty array.
		Singleton<AudioManager>.Instance.SetAmbient(ambient, 2f);

		// bind game event
		Singleton<EventManager>.Instance.Bind(GameEvent.LevelStarted, this, (object param) => {
			// Until LevelStarted fires, m_bLevelStarted stays false and Update does not advance
			// m_GameTime.
			StartLevel();
		});
		
		Singleton<AudioManager>.Instance.PlayFX("g_level_show", 1f);
		
		// Example: 12 Coin objects and 2 CashStatue objects give a target of 10 coins.
		m_TrophyAllCoinsCount = FindObjectsOfType(typeof(Coin)).Length;
		int statueCount = FindObjectsOfType(typeof(CashStatue)).Length;
		if(statueCount>0){
			m_TrophyAllCoinsCount -= statueCount;
		}
		m_TrophyAllCoinBouyCount = GameObject.FindGameObjectsWithTag("CoinBuoy").Length;

	}
	/**
	 * Pauses the game, derrrr!
	 */
	public void Pause()
	{
		// Time.deltaTime also becomes 0, so m_GameTime stops advancing while paused.
		Time.timeScale = 0f;
	}
	/**
	 * Unpause the game
	 */
	public void Play()
	{
		Time.timeScale = 1f;
	}

	public override string UniqueID {
		get {
			return "gameWorld";
		}
	}
	
	/// <summary>
	/// Stored under "gameTime" and "timeOffset" in this object's context, identified by the
	/// UniqueID "gameWorld".
	/// </summary>
	public override void Save(StateContext ctx) {
		base.Save(ctx);
		ctx["gameTime"] = m_GameTime;
		ctx["timeOffset"] = m_TimeOffset;
	}
	
	public override void Load(StateContext ctx) {
		base.Load(ctx);
		m_GameTime = (float)Convert.ToDouble(ctx["gameTime"]);
		m_TimeOffset = (float)Convert.ToDouble(ctx["timeOffset"]);
	}
	
	/// <summary>
	/// The order matters: a finished level or an open tutorial skips everything below, including
	/// the clock display and the CoinFrenzy end check.
	/// </summary>
	void Update()
	{
		if(m_bLevelFinished){
			return;
		}
		
		if(TutorialOpen){
			return;
		}
		
		// advance the game clock..
		if (m_bLevelStarted && !BonusMenu.TimeHalt) {
			m_GameTime += Time.deltaTime;
		}
		
		// update the clock in the menu
		if (m_IngameMenu != null && !m_IsTimeStopped) {
			// The clock reads TimeLeft, which includes m_TimeOffset, so a ModifyTime call shows up
			// on the next frame.
			m_IngameMenu.Clock.TimeLeft = TimeLeft;
		}
		
		// ugly!!
		if (Input.GetMouseButtonUp(1) && Input.touchCount > 1) {
			// With more than one touch and the first touch moving, a secondary button release
			// removes the last entry of the chain list.
			if (Input.GetTouch(0).phase == TouchPhase.Moved) {
				Singleton<ChainManager>.Instance.RemoveLastFromChainList();
			}
		}
		
		// check if we had success at the CoinFrenzy level
		if (CoinFrenzy && TimeLeft==0) {
			// Once the CoinFrenzy timer reaches zero, the outro dialogue is requested on each
			// later frame until m_bLevelFinished or TutorialOpen makes Update return earlier.
			IngameMenu.Instance.ShowOutroDialogue();
			return;
		}
	}
	
	/// <summary>
	/// timeVal is in seconds and may be negative: ModifyTime(30) with a level time of 120 and 100
	/// seconds played leaves TimeLeft at 50.
	/// </summary>
	public void ModifyTime(int timeVal)
	{
		m_TimeOffset += timeVal;
	}
	
	/// <summary>
	/// Only offers the finish button; the actual finishing work happens in
	/// OnLevelFinishedAfterDialoguePart.
	/// </summary>
	public void OnLevelFinished(){
		if (m_bLevelFinished) {
			return;
		}
		
		IngameMenu.Instance.ShowFinishButton();
	}
	
	/// <summary>
	/// Sets m_bLevelFinished first, so Update stops and OnLevelFinished does nothing while the
	/// summary and trophies are processed.
	/// </summary>
	public void OnLevelFinishedAfterDialoguePart(){
		m_bLevelFinished = true;
		m_IngameMenu.StartCoroutine(m_IngameMenu.showSummaryMenu());
		
		var social = Singleton<SocialManager>.Instance;
		var levelManager = Singleton<LevelManager>.Instance;
		string levelID = levelManager.LevelID;
		var profData = Singleton<SaveManager>.Instance.ProfileData;
		// levelData is this level's saved record; its per-level flags keep each counting trophy
		// below from advancing more than once per level.
		var levelData = profData.GetLevelData(Singleton<LevelManager>.Instance.LevelID);
		
        // user needs an achievement when she beats the outro level
        if (levelID == "a01") {
            profData.UnlockTrophy("trophyRealA01", 3);
			social.UnlockAchievement("trophyRealA01", 3);
        }
        else if (levelID == "a04") {
            profData.UnlockTrophy("trophyRealStoryA04", 3);
			social.UnlockAchievement("trophyRealStoryA04", 3);
        }
        else if (levelID == "a05") {
            profData.UnlockTrophy("trophyRealStoryA05", 3);
			social.UnlockAchievement("trophyRealStoryA05", 3);
        }
        else if (levelID == "a06") {
			profData.UnlockTrophy("trophyRealA06", 3);
			social.UnlockAchievement("trophyRealA06", 3);
        }
        else if (levelID == "b02") {
			profData.UnlockTrophy("trophyRealStoryB02", 3);
			social.UnlockAchievement("trophyRealStoryB02", 3);
        }
        else if (levelID == "b08") {	
			profData.UnlockTrophy("trophyRealStoryB08", 3);
			social.UnlockAchievement("trophyRealStoryB08", 3);
        }
        else if (levelID == "b10") {	
			profData.UnlockTrophy("trophyRealB10", 3);
			social.UnlockAchievement("trophyRealB10", 3);
		}
		else if (levelID == "c02") {
			profData.UnlockTrophy("trophyRealStoryC02", 3);
			social.UnlockAchievement("trophyRealStoryC02", 3);
		}
		else if (levelID == "c09") {
			profData.UnlockTrophy("trophyRealStoryC09", 3);
			social.UnlockAchievement("trophyRealStoryC09", 3);
		}
		else if (levelID == "c10") {
			profData.UnlockTrophy("trophyRealC10", 3);
			social.UnlockAchievement("trophyRealC10", 3);
		}
		else if (levelID == "d09") {
			profData.UnlockTrophy("trophyRealD09", 3);
			social.UnlockAchievement("trophyRealD09", 3);
			profData.UnlockTrophy("trophyRealStoryD09", 3);
			social.UnlockAchievement("trophyRealStoryD09", 3);

		}
		else if (levelID == "e08") {
			profData.UnlockTrophy("trophyRealStoryE08", 3);
			social.UnlockAchievement("trophyRealStoryE08", 3);
		}
		else if (levelID == "e10") {
            // set a flag so that e10 will play its outrodialogue next time the player plays that level
			if(profData.GetTrophyLevel("trophyRealE10") == 0){
				// Checked before UnlockTrophy below, because after that call the trophy level
				// would no longer be 0.
				VillaGui.m_StartDialog = true;
			}
			profData.UnlockTrophy("trophyRealE10", 3);
			social.UnlockAchievement("trophyRealE10", 3);
		}
		else if (levelID == "x09") {
			profData.UnlockTrophy("trophyCEX09", 3);	
			social.UnlockAchievement("trophyCEX09", 3);
		}
				
		// The static steal counter is cleared here, so the next level starts from zero.
		Burglar.BURGLAR_STEAL_ON_LEVEL = 0;
		// Granted only on levels with burglar or vandal spawners, and only while
		// m_TrophyBurglarsNothingDestroyed is still true.
		if(m_TrophyBurglarsNothingDestroyed == true && m_BurglarsPresent == true){
			profData.UnlockTrophy("trophyRealChalSecurity", 3);
			social.UnlockAchievement("trophyRealChalSecurity", 3);			
		}
		
		// save all coinStatue bouy achievements
		if(m_TrophyAllCoinBouyCount>0 && m_TrophyAllCoinBouyCount == m_TrophyCoinsBuoyCollected){
			
			// Counted once per level: tiers unlock when the cleared-level total reaches exactly 1,
			// 6 and 11, while the achievement is reported with 1 each time.
			if (!levelData.CoinsBuoysOnLevelCleared) {
				levelData.CoinsBuoysOnLevelCleared = true;
				profData.TrophyCoinsBuoysOnLevelsCollected++;
				
				social.ReportAchievement("trophyRealBuoys", 1);
				switch(profData.TrophyCoinsBuoysOnLevelsCollected){
					case 1:
						profData.UnlockTrophy("trophyRealBuoys", 1);
						break;
					case 6:
						profData.UnlockTrophy("trophyRealBuoys", 2);
						break;
					case 11:
						profData.UnlockTrophy("trophyRealBuoys", 3);
						break;
				}
			}
			
			Singleton<SaveManager>.Instance.SaveProfile();
		}
		
		// check for coins
		if(TrophyAllCoinsCount>0 && TrophyAllCoinsCount<=TrophyCoinsCollected && !levelData.CoinsOnLevelCleared){
			// Collecting at least the target count clears the level once; a level with a target of
			// zero never qualifies.
			levelData.CoinsOnLevelCleared = true;
			
			// Level IDs starting with "x" feed a separate counter, whose trophy unlocks when
			// exactly 5 such levels are reached.
			if(!levelID.StartsWith("x")){
				profData.TrophyCoinsOnLevelsCollected++;
				
				social.ReportAchievement("trophyRealCoins", 1);
				// Tiers unlock at 1, 21 and 41 cleared levels.
				switch(profData.TrophyCoinsOnLevelsCollected){
					case 1:
						profData.UnlockTrophy("trophyRealCoins", 1);
						break;
					case 21:
						profData.UnlockTrophy("trophyRealCoins", 2);
						break;
					case 41:
						profData.UnlockTrophy("trophyRealCoins", 3);
						break;
				}
				Singleton<SaveManager>.Instance.SaveProfile();
			}
			else {
				profData.TrophyCECoinsOnLevelsCollected++;
				if(profData.TrophyCECoinsOnLevelsCollected==5){
					social.ReportAchievement("trophyCECoins", 3);
					profData.UnlockTrophy("trophyCECoins", 3);
				}

				Singleton<SaveManager>.Instance.SaveProfile();
			}
			Singleton<SaveManager>.Instance.SaveProfile();
		}
		
		// check for Coin Frenzy friends
		if(CoinFrenzy && CoinFrenzyTotalFriends == CoinFrenzyCollectedFriends && !levelData.TrophyCoinFrenzyFriendsOnLevel) {
			// Tiers unlock at 1, 2 and 4 levels with all friends saved.
			levelData.TrophyCoinFrenzyFriendsOnLevel = true;
			profData.TrophyCoinFrenzyFriends++;
			
			social.ReportAchievement("trophyRealSaveFriends", 1);
			switch(profData.TrophyCoinFrenzyFriends){
				case 1:
					profData.UnlockTrophy("trophyRealSaveFriends", 1);
					break;
				case 2:
					profData.UnlockTrophy("trophyRealSaveFriends", 2);
					break;
				case 4:
					profData.UnlockTrophy("trophyRealSaveFriends", 3);
					break;
			}
			Singleton<SaveManager>.Instance.SaveProfile();
		}
		
		// check for thief mode
		if(m_bThiefMode && ThiefModeTrophyCaughtCounter==0 && !levelData.ThiefModeCaughtOnLevel) {
			
			// Needs a ThiefMode level finished with ThiefModeTrophyCaughtCounter at 0; levels
			// whose IDs do not start with "x" count toward tiers at 1, 2 and 3.
			if(!levelID.StartsWith("x")){
				levelData.ThiefModeCaughtOnLevel = true;
				profData.TrophyThiefModeCaught++;
				
				social.ReportAchievement("trophyRealInfiltrate", 1);
				switch(profData.TrophyThiefModeCaught){
					case 1:
						profData.UnlockTrophy("trophyRealInfiltrate", 1);
						break;
					case 2:
						profData.UnlockTrophy("trophyRealInfiltrate", 2);
						break;
					case 3:
						profData.UnlockTrophy("trophyRealInfiltrate", 3);
						break;
				}
			}
			else if(levelID != "x03"){
				// "x" levels other than x03 unlock the CE trophy at full level directly, without a
				// counter.
				levelData.ThiefModeCaughtOnLevel = true;
				social.ReportAchievement("trophyCEInfiltrate", 3);
				profData.UnlockTrophy("trophyCEInfiltrate", 3);	
			}
			Singleton<SaveManager>.Instance.SaveProfile();
		}
		
		// Play the finish FX, be sure to stop the FX first
		AudioManager am = Singleton<AudioManager>.Instance;
		// Loops until IsPlayingFX reports false, so every playing instance of the goal sound is
		// stopped before the level-complete sound plays.
		while (am.IsPlayingFX("g_goal_complete")) {
			am.StopFX("g_goal_complete");
		}
		am.PlayFX("g_level_complete", 1f);
		
		Singleton<SaveManager>.Instance.SaveProfile();
		
		// Chain cleanup runs before LevelFinished is broadcast to listeners.
		Singleton<ChainManager>.Instance.OnLevelFinished();
		
		Singleton<EventManager>.Instance.Trigger(GameEvent.LevelFinished, null);
		
		// log to flurry
		Flurry flurry = Singleton<Flurry>.Instance;
		// Analytics event named per level, for example Level_Completed_a04, carrying m_GameTime in
		// seconds.
		string flurryEvent = string.Format("Level_Completed_{0}", levelID);
		flurry.LogEvent(flurryEvent, new Dictionary<string, string> {
					{ "Time", m_GameTime.ToString() }
				}, false);
	}
	
	public void OnSpecialDialogueEnd(string dialogue, bool skipped){
		// can be used for special events	
		
		
	}
	
	/// <summary>
	/// Reached only through the LevelStarted event bound in Start.
	/// </summary>
	private void StartLevel()
	{
		m_bLevelStarted = true;
		
		// Lets burglar spawners begin once play starts.
		Singleton<EventManager>.Instance.Trigger(GameEvent.BurglarCanRestartSpawn, null);
		
		// FLURRY EVENT HANDLING
		Flurry flurry = Singleton<Flurry>.Instance;
		string flurryEvent = string.Format("Level_Started_{0}", Singleton<LevelManager>.Instance.LevelID);
		flurry.LogEvent(flurryEvent, false);
		
		// In CoinFrenzy the finish button is offered at once rather than after a goal.
		if (CoinFrenzy) {
			IngameMenu.Instance.ShowFinishButton();
		}
	}
	
	/// <summary>
	/// The trophy unlock is repeated on every call once the score is at or above 100000.
	/// </summary>
	public void addToScore(float value){
		m_scoreNumber += value;
		IngameMenu.Instance.Score.ScoreText = (int)m_scoreNumber;
		
		if(m_scoreNumber>=100000){
			// add coin frenzy trophy
			Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealCoinFrenzy", 3);
			Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealCoinFrenzy", 3);
		}
	}
	
	/// <summary>
	/// Clamped at zero, so subtracting 50 from 30 leaves 0.
	/// </summary>
	public void subtractFromScore(int value){
		m_scoreNumber -= value;
		
		if(m_scoreNumber < 0){
			m_scoreNumber = 0;
		}
		IngameMenu.Instance.Score.ScoreText = (int)m_scoreNumber;
	}
	
	// Ghost Handling hateR!!!!!
	public void OnGhostSpawn()
	{
		// Scared mode starts only on the change from 0 to 1 ghost.
		m_CurrentGhostCount++;
		if(m_CurrentGhostCount == 1){
			SetScaredMode(true);
		}
	}
	public void OnGhostKilled()
	{
		// A kill that drops the count from 3 to 2 lets spawners spawn again; reaching 0 ends
		// scared mode.
		m_CurrentGhostCount--;
		if(m_CurrentGhostCount == 2){
			Singleton<EventManager>.Instance.Trigger(GameEvent.GhostCanRestartSpawn, null);
		}
		if(m_CurrentGhostCount == 0){
			SetScaredMode(false);
		}
	}
	/// <summary>
	/// Broadcasts the matching ghost event and then toggles the chain tick of every ObjectBase in
	/// the scene.
	/// </summary>
	private void SetScaredMode(bool scared){
		m_bScaredMode = scared;
		if(scared){
			Singleton<EventManager>.Instance.Trigger(GameEvent.GhostSpawned, null);
		} else {
			Singleton<EventManager>.Instance.Trigger(GameEvent.GhostAllCleared, null);
		}
		UpdateChainedTicks();
	}
	
	private void UpdateChainedTicks(){
		// Searches the whole scene on each toggle.
		ObjectBase[] obstacles = FindObjectsOfType<ObjectBase>();
		foreach(ObjectBase obstacle in obstacles){
			obstacle.SwitchChainTick();
		}
	}
	
	public bool IsGhostLimitReached(){
		// Three or more ghosts block further spawns; OnGhostKilled re-enables spawning when the
		// count falls to 2.
		return m_CurrentGhostCount >=3;
	}
	
	public void OnBurglarSpawn()
	{
		m_CurrentBurglarCount++;
	}
	public void OnBurglarKilled()
	{
		// Mirrors the ghost limit: dropping from 3 to 2 signals that burglar spawning may resume.
		m_CurrentBurglarCount--;
		if(m_CurrentBurglarCount == 2){
			Singleton<EventManager>.Instance.Trigger(GameEvent.BurglarCanRestartSpawn, null);
		}
	}
	public bool AreAnyBurglarsActive(){
		return m_CurrentBurglarCount > 0;
	}
	public bool IsBurglarLimitReached(){
		return m_CurrentBurglarCount >= 3;
	}
	
	public void OnVandalSpawn()
	{
		m_CurrentVandalCount++;
	}
	public void OnVandalKilled()
	{
		m_CurrentVandalCount--;
		// A restart is signalled when the count falls just under the level's cap, for example from
		// 3 to 2 with VandalsMaxCount 3.
		if(m_CurrentVandalCount == Singleton<LevelManager>.Instance.CurrentLevel.VandalsMaxCount - 1){
			Singleton<EventManager>.Instance.Trigger(GameEvent.VandalCanRestartSpawn, null);
		}
	}
	public bool IsVandalLimitReached(){
		return m_CurrentVandalCount >= Singleton<LevelManager>.Instance.CurrentLevel.VandalsMaxCount;
	}
	
	public void ThiefMode_CheckCatchToleration()
	{
		// Asks every guard collected in Awake to check its catch tolerance; Awake creates this
		// list only on ThiefMode levels.
		foreach(SecurityguardThiefMode securityguard in m_ThiefModeSecurityGuards) {
			securityguard.CheckCatchToleration();
		}
	}
	
	/// <summary>
	/// Unbinding keeps the LevelStarted callback from reaching a destroyed GameWorld; the sleep
	/// timeout is restored only if Awake saved a value.
	/// </summary>
	private void OnDestroy() {
		// clean the singleton
		if (Instance == this)
			Instance = null;
		// Restore last screen sleep timeout
		if (m_DefaultSleepTimeout != -1)
			Screen.sleepTimeout = m_DefaultSleepTimeout;
		// Make sure the event manager exists
		if (Singleton<EventManager>.Instance != null) {
			// Unbind all events
			Singleton<EventManager>.Instance.Unbind(this);
		}
	}
}
