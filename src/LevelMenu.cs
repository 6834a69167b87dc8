/*
 * Runs the map screen where the player picks a region and then a level. Start reads the saved
 * profile, sets the text and click handlers of the menu buttons, and configures every level button
 * in every region from level data and save data. Outside the scene whose name contains "CE", it
 * also unlocks or opens the region of the saved level. selectRegion blurs the overview and shows
 * one region's detailed map with the Play and Back buttons, and deselectRegion reverses that. Both
 * share m_selectedLevel, m_CurrentRegion, the region counters and the queue of unlock particles.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Linq;

public class LevelMenu : MonoBehaviour
{
	/// <summary>
	/// Start goes through the children of this transform and matches them by name; a child whose
	/// name is not in its switch is left as it is.
	/// </summary>
	public Transform m_levelMenuButtons;
	public LevelIndicator m_levelIndicator;
	/// <summary>
	/// Instantiated once in Start and cast to GameObject, so the assigned asset must be a
	/// GameObject whose children contain a ConfirmMenu.
	/// </summary>
	public UnityEngine.Object m_ConfirmMenuPrefab;
	public GameObject m_LevelRewardBonusPrefab;
	public GameObject m_LevelRewardDevPrefab;
	public GameObject m_UnlockParticlesPrefab;
	public LevelInfo m_LevelInfo;
	public GameObject m_BackgroundMap;
	public GameObject m_Blur;
	public GameObject m_BlurGlass;
	public GameObject m_GuideMenuPrefab;

	/// <summary>
	/// Set up in the inspector. The two counters are only incremented at runtime by setLevelButton,
	/// once per configured level button, and are never reset here.
	/// </summary>
	[Serializable]
	public class Region
	{
		/// <summary>
		/// Button opens the region on the overview, and Minimap's name is the region key. That key
		/// is compared with each level's trimmed "region" field and passed to the profile's region
		/// unlock calls. Map holds a child named "levels", and Memorial is shown once every
		/// non-special level is completed.
		/// </summary>
		public GameObject Button;
		public GameObject Minimap;
		public GameObject Map;
		public GameObject Memorial;

		public int LevelComplateCount;
		public int LevelsCount;
	}

	public Region[] m_Regions;

	private Region m_CurrentRegion;
	/// <summary>
	/// Seconds that StartSpecialRegionShow keeps a newly reached region open before it closes it
	/// again.
	/// </summary>
	private const float SPECIAL_SHOW_TIME = 2.1f;

	/// <summary>
	/// Frame sets for a completed level's node, picked by its best reward: gold first, then silver,
	/// otherwise bronze.
	/// </summary>
	public Sprite[] m_GoldNode;
	public Sprite[] m_SilverNode;
	public Sprite[] m_BronzeNode;

	/// <summary>
	/// The highlighted level button. Its name minus "levelBtn" is the level id that startGameAction
	/// loads.
	/// </summary>
	private Transform m_selectedLevel;
	private Transform m_levelPlayButton;
	private ConfirmMenu m_ConfirmMenu;
	private GameObject m_ButtonPlay;
	private GameObject m_ButtonBack;
	private SaveData m_PlayerData;
	private GameObject[] m_MapGlows;
	/// <summary>
	/// Created the first time it is needed. An entry with a Region is shown when that region opens.
	/// Memorial entries have a null Region and a memorial's name. Every entry is removed from the
	/// list once it is shown, so it plays at most once.
	/// </summary>
	private List<LevelUnlockParticles> m_UnlockParticles;
	private LevelManager m_LevelManager;
	private GuideMenu m_GuideMenu;
	/// <summary>
	/// Set by setLevelButton when a special level unlocks during this setup; setupRegions reads it
	/// afterwards to decide whether to play StartSpecialRegionShow.
	/// </summary>
	private Region m_SpecialRegionUnlocked;
	private GameObject m_RegionInfo;
	private TextMesh m_RegionInfoText;
	private TextMesh m_RegionInfoDesc;

	/// <summary>
	/// True when the loaded scene's name contains "CE". This decides which buttons are wired and
	/// whether the regions and the tutorial are set up.
	/// </summary>
	private bool CEMenu = false;

	void Awake()
	{
		// Resets the time scale in case the previous scene left it changed, since the
		// WaitForSeconds delays in the coroutines below run on scaled time.
		Time.timeScale = 1;
	}

	// Use this for initialization
	void Start ()
	{
		// With no profile the screen cannot be built, so Start loads the main menu and returns
		// before touching any button.
		m_PlayerData = Singleton<SaveManager>.Instance.ProfileData;
		m_LevelManager = Singleton<LevelManager>.Instance;
		m_SpecialRegionUnlocked = null;
		CEMenu = Application.loadedLevelName.Contains("CE");

		if(m_PlayerData == null)
		{
			Application.LoadLevel("mainMenu");
			return;
		}

		foreach(Transform button in m_levelMenuButtons)
		{
			switch(button.name)
			{
			case "levelMainMenuButton":
				button.GetComponentInChildren<TextMesh>().text = Singleton<LangManager>.Instance.GetText("levelMainMenuButton");
				button.GetComponentInChildren<GuiBehavior>().OnMouseClick += (GuiBehavior o) => mainMenuAction();
				break;
			case "levelPlayButton":
				m_ButtonPlay = button.gameObject;
				button.GetComponentInChildren<TextMesh>().text = Singleton<LangManager>.Instance.GetText("levelPlayButton");

				button.GetComponentInChildren<GuiBehavior>().OnMouseClick += (GuiBehavior o) => startGameAction();

				// Outside the CE scene the Play button stays hidden until selectRegion shows it
				// along with a region map.
				if(!CEMenu)
				{
					m_ButtonPlay.SetActive(false);
				}
				break;
			case "levelVillaButton":
				if(CEMenu)
				{
					// In the CE scene this button becomes the guide button, or is hidden when the
					// guide is disabled. Elsewhere it opens the villa and is visible only once the
					// profile has the villa unlocked.
					if(!SaveManager.ENABLE_GUIDE)
					{
						button.gameObject.SetActive(false);
						break;
					}

					button.GetComponentInChildren<TextMesh>().text = Singleton<LangManager>.Instance.GetText("levelGuideButton");
					button.GetComponentInChildren<GuiBehavior>().OnMouseClick += (GuiBehavior o) => guideAction();
				}
				else
				{
					button.GetComponentInChildren<TextMesh>().text = Singleton<LangManager>.Instance.GetText("levelVillaButton");
					button.GetComponentInChildren<GuiBehavior>().OnMouseClick += (GuiBehavior o) => villaAction();

					button.gameObject.SetActive(Singleton<SaveManager>.Instance.ProfileData.VillaUnlocked);
				}

				break;
			case "levelTrophiesButton":
				button.GetComponentInChildren<TextMesh>().text = Singleton<LangManager>.Instance.GetText("levelTrophiesButton");
				button.GetComponentInChildren<GuiBehavior>().OnMouseClick += (GuiBehavior o) => trophiesAction();
				break;
			// The Back button is hidden at start in both scenes, but it gets a click handler only
			// outside CE, where selectRegion shows it.
			case "levelBackButton":
				m_ButtonBack = button.gameObject;
				if(!CEMenu)
				{
					button.GetComponentInChildren<TextMesh>().text = Singleton<LangManager>.Instance.GetText("levelBackButton");
					button.GetComponentInChildren<GuiBehavior>().OnMouseClick += (GuiBehavior o) => StartCoroutine(deselectRegion());
					m_ButtonBack.SetActive(false);
				}
				else
				{
					m_ButtonBack.SetActive(false);
				}
				break;
			}
		}

		// Children are matched by name; a missing "title" or "levelsCount" child leaves its field
		// null, and ShowRegionInfo checks both fields before writing.
		m_RegionInfo = GameObject.Find("regionInfo");
		if(m_RegionInfo != null)
		{
			foreach(Transform child in m_RegionInfo.transform)
			{
				if(child.name == "title")
					m_RegionInfoText = child.GetComponent<TextMesh>();
				else if(child.name == "levelsCount")
					m_RegionInfoDesc = child.GetComponent<TextMesh>();
			}
			m_RegionInfo.SetActive(false);
		}

		m_LevelInfo.gameObject.SetActive(false);

		// cache glows
		m_MapGlows = GameObject.FindGameObjectsWithTag("LevelMapGlow");

		// Cleared here so that setup decides where the indicator points: the saved level, or its
		// region's button on a first visit.
		m_levelIndicator.Target = null;

		// setup level menu buttons and memorials
		setupButtonsAndMemorials();

		if(!CEMenu)
		{
			// setup regions
			setupRegions();
		}

		// Update and mainMenuAction both read m_ConfirmMenu, so the prefab is needed for Escape
		// and the main menu button.
		if(m_ConfirmMenuPrefab != null) m_ConfirmMenu = ((GameObject)MonoBehaviour.Instantiate(m_ConfirmMenuPrefab)).GetComponentInChildren<ConfirmMenu>();
		if(CEMenu && m_GuideMenuPrefab != null) m_GuideMenu = ((GameObject)MonoBehaviour.Instantiate(m_GuideMenuPrefab)).GetComponentInChildren<GuideMenu>();

		if(!CEMenu)
		{
			// tutorial
			StartCoroutine(ShowTutorial());
		}

		// audio
		Singleton<AudioManager>.Instance.PlayFX("mm_screen_show", 1.0f);
		Singleton<AudioManager>.Instance.SetMusic("mm_music", 1.0f, 1.0f);


		// A memorial unlocked during setup plays its particles at once on the overview. Find
		// returns only the first entry whose name contains "memorial", so only one plays here.
		if(m_UnlockParticles != null)
		{
			LevelUnlockParticles particles = m_UnlockParticles.Find(x => x.name.Contains("memorial"));
			if(particles)
			{
				particles.SetActive(true);
				m_UnlockParticles.Remove(particles);
			}
		}
	}

	/// <summary>
	/// Waits one frame, then shows the map tutorial once per profile and saves right away so it is
	/// not shown again.
	/// </summary>
	private IEnumerator ShowTutorial()
	{
		yield return null;	// wait for 1 frame

		if(!CEMenu && Singleton<SaveManager>.Instance.AreTutorialsOn && !Singleton<SaveManager>.Instance.ProfileData.MapTutorialSeen)
		{
			m_Tutorial.gameObject.SetActive(true);
			m_Tutorial.ShowInfo ("tut_map", new Vector2 (0, 0),
			                     null, true, true, null,
			                     "SW");
			Singleton<SaveManager>.Instance.ProfileData.MapTutorialSeen = true;
			Singleton<SaveManager>.Instance.SaveProfile();
		}
	}

	/// <summary>
	/// Fills the hover panel and places it under the region button, flipping it above when it would
	/// leave the screen. For example, with orthographicSize 384, a panel half height of 40 and the
	/// button at y -300, the panel lands at -390. Its bottom at -430 is below -384, so y becomes
	/// -390 + 100 + 80 = -210, which puts it 50 units above the button.
	/// </summary>
	private void ShowRegionInfo(Region region)
	{
		if(m_RegionInfoText != null)
		{
			m_RegionInfoText.text = Singleton<LangManager>.Instance.GetText(region.Button.name);
		}
		if(m_RegionInfoDesc != null)
		{
			string chaptersCompleted = Singleton<LangManager>.Instance.GetText("chaptersCompleted");
			// Replaces the "[X]/[Y]" placeholder in the localized text, giving for example "3/5"
			// for three of five levels completed.
			m_RegionInfoDesc.text = chaptersCompleted.Replace ("[X]/[Y]", region.LevelComplateCount.ToString() + "/" + region.LevelsCount.ToString());
		}

		m_RegionInfo.SetActive(true);
		float halfH = Camera.main.orthographicSize;
		float regionInfoHalfH = m_RegionInfo.renderer.bounds.extents.y;
		float padding = 50;
		float regionInfoY = region.Button.transform.position.y - padding - regionInfoHalfH;
		if(regionInfoY - regionInfoHalfH < -halfH)
		{
			regionInfoY += padding * 2 + regionInfoHalfH * 2;
		}
		m_RegionInfo.transform.position = new Vector2(region.Button.transform.position.x, regionInfoY);
	}

	/// <summary>
	/// Builds every level button and the region counters, selects the saved level, and shows the
	/// memorials. In the CE scene, a profile that is not gold and has not completed "e10", or any
	/// survey build, gets a locked info panel instead of the levels.
	/// </summary>
	private void setupButtonsAndMemorials()
	{
		if (CEMenu && !Singleton<SaveManager>.Instance.IsGoldProfile && !Singleton<SaveManager>.Instance.ProfileData.GetLevelData("e10").LevelCompleted)
		{
			GameObject.Find("levels").SetActive(false);
			m_LevelInfo.transform.position = new Vector3(0,0,0);
			m_LevelInfo.gameObject.SetActive(true);
			m_LevelInfo.SetLevelInfo("CEAccessLocked");
			GameObject.Find("levelPlayButton").SetActive(false);
		}

		else if(CEMenu && SaveManager.SURVEY)
		{
			GameObject.Find("levels").SetActive(false);
			m_LevelInfo.transform.position = new Vector3(0,0,0);
			m_LevelInfo.gameObject.SetActive(true);
			m_LevelInfo.SetLevelInfo("CEAccessLocked");
			GameObject.Find("levelPlayButton").SetActive(false);
		}
		else
		{
			// The button to select starts from the saved level; in a survey build a level outside
			// the survey falls back to "levelBtnb04".
			string levelButtonName = "levelBtn" + m_PlayerData.SelectedLevel;
	
			if(SaveManager.SURVEY && !IsLevelSurvey(m_PlayerData.SelectedLevel))
			{
				// load first level.
				levelButtonName = "levelBtnb04";
			}
	
			if(CEMenu)
			{
				// Entering the CE scene always marks "x01" as unlocked in the profile.
				SaveData.ProfileLevelData CEData =  Singleton<SaveManager>.Instance.ProfileData.GetLevelData("x01");
				if(!CEData.LevelUnlocked)
					CEData.LevelUnlocked = true;
	
			}
	
			foreach(Region region in m_Regions)
			{
				// Each lambda below captures this per-iteration copy, so every button's handler
				// refers to its own region.
				Region regionRef = region;	// hacky but needed for iteration
	
				if(!CEMenu)
				{
					GuiBehavior regionGui = region.Button.GetComponent<GuiBehavior>();
					// Assigned with "=", not "+=", so any handlers already on the region button
					// are replaced.
					regionGui.OnMouseClick = (GuiBehavior gui) => StartCoroutine(selectRegion(regionRef, false));
	
					// show region info
					regionGui.OnMouseEnter = (GuiBehavior gui) => ShowRegionInfo(regionRef);
					regionGui.OnMouseExit = (GuiBehavior gui) => m_RegionInfo.SetActive(false);
				}
	
				Transform levelsObject = region.Map.transform.FindChild("levels");
				// Passing true includes inactive buttons, so locked levels that are currently
				// hidden are still configured and counted.
				LevelButton[] levels = levelsObject.gameObject.GetComponentsInChildren<LevelButton>(true);
	
				bool completed = true;
				//keep track of which levels we have completed so we can unlock the regional memorial
				foreach(LevelButton levelButton in levels)
				{
					// Get level data
					string LevelName = levelButton.gameObject.name;
					// The level id is the button name without its prefix; for example,
					// "levelBtnb04" becomes "b04".
					LevelName = LevelName.Replace ("levelBtn", string.Empty);
					LevelManager.LevelData LevelData = m_LevelManager.GetById(LevelName);
	
					setLevelButton(levelButton,LevelData);
	
					// set which level needs attention
					if (levelButton.name == levelButtonName)
					{
						selectLevel(levelButton.transform);
						m_LevelInfo.SetLevelInfo(levelButtonName, LevelData);
					}
					// Special levels are skipped, so they never block the region's memorial.
					if(LevelData.SpecialValue == "Special")
						continue;
					SaveData.ProfileLevelData profileLevelData = m_PlayerData.GetLevelData(LevelName);
					if(!profileLevelData.LevelCompleted)
						completed = false;
				}
				// The memorial shows whenever all the region's non-special levels are completed.
				// Only on its first unlock does it queue particles, with a null Region and the
				// memorial's name, for Start or deselectRegion to play.
				if(completed && !CEMenu)
				{
					region.Memorial.SetActive(true);
					
					if(!m_PlayerData.IsMemorialUnlocked(region.Memorial.name))
					{
						m_PlayerData.UnlockMemorial(region.Memorial.name);
						if(m_UnlockParticles == null) m_UnlockParticles = new List<LevelUnlockParticles>();
						GameObject obj = Instantiate(m_UnlockParticlesPrefab) as GameObject;
						LevelUnlockParticles particles = obj.GetComponent<LevelUnlockParticles>();
						m_UnlockParticles.Add(particles);
						particles.Region = null; // not dependent on this parameter
						particles.name = region.Memorial.name;
						Transform fx = region.Memorial.transform.FindChild("particleSpot");
						particles.Target = fx.gameObject;
					}

				}
			}
		}

	}

	/// <summary>
	/// On a first visit to the selected level's region, unlocks it, points the indicator at its
	/// button and saves. Otherwise it opens that region at once. It then sets the badges and
	/// minimap visibility for all regions.
	/// </summary>
	private void setupRegions()
	{
		// unlock region first
		if(m_selectedLevel != null)
		{
			DynamicFields selectedDynamic = m_selectedLevel.GetComponent<DynamicFields>();
			string regionName = selectedDynamic.GetValue("region").Trim();
			Region selectedRegion = m_Regions.FirstOrDefault(x=>x.Minimap.name == regionName);
			if(!m_PlayerData.IsRegionUnlocked(regionName))
			{
				// The special show runs only when the region of the selected level is newly
				// unlocked in this call.
				if(m_SpecialRegionUnlocked != null)
				{
					StartCoroutine(StartSpecialRegionShow());
				}
				m_PlayerData.UnlockRegion(regionName);
				m_levelIndicator.Target = selectedRegion.Button.gameObject;
				Singleton<SaveManager>.Instance.SaveProfile();
			}
			else
			{
				// select active region
				StartCoroutine(selectRegion(selectedRegion, true));
			}
		}
		// set numbers
		foreach(Region region in m_Regions)
		{
			// A region with any level not yet completed shows its "number" child with frame 48.
			if(region.LevelsCount > region.LevelComplateCount)
			{
				foreach(Transform child in region.Button.transform)
				{
					if(child.name == "number")
					{
						child.GetComponent<SpriteRenderer>().enabled = true;
						child.GetComponent<FrameAssist>().Frame = 48;
					}
				}
			}

			// Survey builds always hide the minimaps of excluded regions. Any other minimap is
			// shown once its region is unlocked, or when the profile has full access.
			if(SaveManager.SURVEY)
			{
				if(!IsRegionSurvey(region.Minimap.name))
				{
					region.Minimap.SetActive(false);
				}
				else
				{
					// set maps active
					region.Minimap.SetActive(m_PlayerData.IsRegionUnlocked(region.Minimap.name) || m_PlayerData.FullAcess);
				}
			}
			else
			{
				// set maps active
				region.Minimap.SetActive(m_PlayerData.IsRegionUnlocked(region.Minimap.name) || m_PlayerData.FullAcess);
			}
		}
	}

	/// <summary>
	/// Opens the special region, blocks clicks, waits SPECIAL_SHOW_TIME, closes it and then
	/// re-enables clicks after 0.5 more seconds. With full access and a map named "Wales", nothing
	/// is done.
	/// </summary>
	private IEnumerator StartSpecialRegionShow()
	{
		if( !(m_PlayerData.FullAcess  && m_SpecialRegionUnlocked.Map.name == "Wales"))
		{
			StartCoroutine(selectRegion(m_SpecialRegionUnlocked, true));
			enableComponents(false);
			yield return new WaitForSeconds(SPECIAL_SHOW_TIME);
			StartCoroutine(deselectRegion());
			yield return new WaitForSeconds(0.5f);
			enableComponents(true);
		}
	}

	/// <summary>
	/// Switches every PolygonCollider2D under this object on or off, which blocks map clicks while
	/// dialogs or the special show are up.
	/// </summary>
	private void enableComponents(bool isTrue)
	{
		PolygonCollider2D[] regComps = gameObject.GetComponentsInChildren<PolygonCollider2D>();
		foreach(PolygonCollider2D regComp in regComps) { regComp.enabled = isTrue; }

	}

	/// <summary>
	/// Escape closes the confirm dialog when it is open; otherwise it asks whether to leave for the
	/// main menu.
	/// </summary>
	void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if(m_ConfirmMenu.Visible)
				m_ConfirmMenu.hideWithAction();
			else
				mainMenuAction();
		}
	}

	/// <summary>
	/// A second click on the selected button starts that level; selectLevel still runs in both
	/// cases.
	/// </summary>
	private void levelAction(Transform level)
	{
		if(m_selectedLevel == level)
		{
			startGameAction();
		}

		selectLevel(level);
	}

	/// <summary>
	/// Does nothing while the dialog is already open. Map clicks stay disabled while it shows,
	/// "yes" loads the main menu and "no" turns the colliders back on.
	/// </summary>
	private void mainMenuAction()
	{
		if(m_ConfirmMenu.Visible) return;


		GuiBehavior.MouseDelegate yesAction = (GuiBehavior o) => {
			Application.LoadLevel("mainMenu");
		};
		GuiBehavior.MouseDelegate noAction = (GuiBehavior o) => {
			enableComponents(true);
		};

		m_ConfirmMenu.setConfirmMenu(Singleton<LangManager>.Instance.GetText("areYouSureYouWantToExitToMenuSimple"), yesAction, noAction);
		enableComponents(false);
		m_ConfirmMenu.show();
	}

	/// <summary>
	/// The first start of "x01" plays the intro cutscene and sets the viewed flag instead of
	/// loading the level.
	/// </summary>
	private void startGameAction()
	{
		if(m_selectedLevel == null) return;

		string LevelName = m_selectedLevel.name;
		LevelName = LevelName.Replace ("levelBtn", string.Empty);

		if(LevelName == "x01" && !Singleton<SaveManager>.Instance.ProfileData.CEIntroViewed)
		{
			Singleton<SaveManager>.Instance.ProfileData.CEIntroViewed = true;
			CutsceneMenu.PlayCutscene("CutCEIntro");
		}
		else
		{
		    LoadingMenu.LoadLevel(LevelName);
		}
	}

	/// <summary>
	/// Map clicks are disabled while the guide shows; its close action turns them back on.
	/// </summary>
	private void guideAction()
	{
		if(m_GuideMenu.Visable) return;
		
		GuiBehavior.MouseDelegate noAction = (GuiBehavior o) => {
			enableComponents(true);

		};
		m_GuideMenu.SetGuideMenu(noAction);
		enableComponents(false);
		m_GuideMenu.show("map");
	}

	private void villaAction()
	{
		Application.LoadLevel("villaMenu");
	}

	private void trophiesAction()
	{
		if(CEMenu)
		{
			Application.LoadLevel("CEtrophyMenu");
		}
		else
		{
			Application.LoadLevel("trophyMenu");
		}
	}

	/// <summary>
	/// Clears the previous selection first, so only one button keeps frame 2. It also activates the
	/// button and makes Play clickable.
	/// </summary>
	private void selectLevel(Transform level)
	{
		deselectLevel(m_selectedLevel);
		level.GetComponent<GuiBehavior>().FrameGlobal = 2;
		m_selectedLevel = level;
		m_levelIndicator.Target = level.gameObject;

		level.gameObject.SetActive(true);

		m_ButtonPlay.GetComponent<GuiBehavior>().Clickable = true;
	}

	/// <summary>
	/// Works on m_selectedLevel: resets its frames to the normal 0/1/2 pattern and unflags its
	/// reward.
	/// </summary>
	private void deselectLevel(Transform level)
	{
		if(m_selectedLevel == null) return;
		LevelReward reward = m_selectedLevel.GetComponentInChildren<LevelReward>();
		if(reward != null) reward.Flagged = false;
		GuiBehavior gb = m_selectedLevel.GetComponent<GuiBehavior>();
		gb.FrameGlobal = 0;
		gb.FrameNormal = 0;
		gb.FrameMouseOver = 1;
		gb.FrameMouseClick = 2;
		m_selectedLevel = null;
	}

	/// <summary>
	/// Places the level info panel with the same below-or-above rule as ShowRegionInfo, then fills
	/// it for this button.
	/// </summary>
	private void showLevelInfo(LevelButton button, LevelManager.LevelData levelData)
	{
		m_LevelInfo.gameObject.SetActive(true);
		float halfH = Camera.main.orthographicSize;
		float regionInfoHalfH = m_LevelInfo.renderer.bounds.extents.y;
		float padding = 50;
		float infoY = button.transform.position.y - padding - regionInfoHalfH;
		if(infoY - regionInfoHalfH < -halfH)
		{
			infoY += padding * 2 + regionInfoHalfH * 2;
		}
		m_LevelInfo.transform.position = new Vector2(button.transform.position.x, infoY);
		m_LevelInfo.SetLevelInfo(button.transform.name, levelData);
	}

	private void setLevelButton(LevelButton levelButton, LevelManager.LevelData levelData)
	{
		GuiBehavior gui = (GuiBehavior)levelButton.GetComponent(typeof(GuiBehavior));
		FrameAssist frame = (FrameAssist)levelButton.GetComponent(typeof(FrameAssist));

		string LevelName = levelButton.name;
		LevelName = LevelName.Replace ("levelBtn", string.Empty);

		// Survey builds hide non-survey levels and return early, so those levels are never counted
		// or given handlers.
		if(SaveManager.SURVEY && !IsLevelSurvey(LevelName))
		{
			levelButton.gameObject.SetActive(false);
			return;
		}

		SaveData.ProfileLevelData profileLevelData = m_PlayerData.GetLevelData(LevelName);
		// Kept in a variable so that a locked special level can remove this exact handler again.
		GuiBehavior.MouseDelegate levelAction = (GuiBehavior o) => this.levelAction(levelButton.transform);
		gui.OnMouseClick += levelAction;

		gui.OnMouseEnter += o => showLevelInfo(levelButton, levelData);
		gui.OnMouseExit += o => m_LevelInfo.gameObject.SetActive(false);

		DynamicFields levelDynamic = levelButton.GetComponent<DynamicFields>();
		string regionName = levelDynamic.GetValue("region").Trim();
		Region region = m_Regions.FirstOrDefault(x=>x.Minimap.name == regionName);
		// Every configured button adds to its region's total. Completed ones also add to the
		// completed count, which ShowRegionInfo and the badges use.
		region.LevelsCount++;

		if(profileLevelData.LevelCompleted)
		{
			region.LevelComplateCount++;
		}

		// A special level is always visible. While locked, it unlocks when every non-special
		// sibling has its gold reward, or every sibling with a bonus goal has its bonus. For
		// example, if two siblings with bonus goals have both bonuses and one sibling has none, it
		// unlocks even without gold. A gold profile always unlocks it.
		if(levelData.SpecialValue == "Special")
		{
			levelButton.gameObject.SetActive(true);
			if(!profileLevelData.LevelUnlocked)
			{
				// count rewards for all the levels
				bool allBonusesWon = true;
				bool allTargetsWon = true;
				foreach(Transform level in levelButton.transform.parent.transform)
				{
					string regLevelName = level.name;
					regLevelName = regLevelName.Replace ("levelBtn", string.Empty);
					LevelManager.LevelData regLevelData = m_LevelManager.GetById(regLevelName);
					bool hasBonus = regLevelData.BonusDesignGoal != string.Empty;

					if(regLevelData.SpecialValue == "Special")
						continue;
					
					SaveData.ProfileLevelData regProfileLevelData = m_PlayerData.GetLevelData(regLevelName);
					if(!regProfileLevelData.GoldRewardEarned)
						allTargetsWon = false;
					if(hasBonus && !regProfileLevelData.BonusRewardEarned)
						allBonusesWon = false;
				}
				bool unlock = allBonusesWon || allTargetsWon;

				if(Singleton<SaveManager>.Instance.IsGoldProfile)
					unlock = true;

				// A locked special level shows frame 3 and loses its click handler, but hovering
				// still shows its info.
				if(!unlock)
				{
					gui.FrameGlobal = 3;
					gui.OnMouseClick -= levelAction;
				}
				else
				{
					// The just-unlocked flag is handled below in this same call; the remembered
					// region lets setupRegions play the special show.
					profileLevelData.LevelUnlocked = true;
					profileLevelData.LevelJustUnlocked = true;
					
					levelDynamic = levelButton.GetComponent<DynamicFields>();
					regionName = levelDynamic.GetValue("region").Trim();
					region = m_Regions.FirstOrDefault(x=>x.Minimap.name == regionName);
					m_SpecialRegionUnlocked = region;
				}
			}
		}
		else
		{
			// A normal level is shown only once it is unlocked, or when the profile has full
			// access.
			levelButton.gameObject.SetActive(profileLevelData.LevelUnlocked || m_PlayerData.FullAcess);
		}
		// Queues a particle effect tied to the level's region, which plays when that region opens.
		// The flag is cleared and saved so the effect plays only once.
		if(profileLevelData.LevelJustUnlocked)
		{
			levelDynamic = levelButton.GetComponent<DynamicFields>();
			regionName = levelDynamic.GetValue("region").Trim();
			region = m_Regions.FirstOrDefault(x=>x.Minimap.name == regionName);

			if(m_UnlockParticles == null) m_UnlockParticles = new List<LevelUnlockParticles>();
			GameObject obj = Instantiate(m_UnlockParticlesPrefab) as GameObject;
			LevelUnlockParticles particles = obj.GetComponent<LevelUnlockParticles>();
			m_UnlockParticles.Add(particles);
			particles.Region = region;
			particles.Target = levelButton.gameObject;
			
			profileLevelData.LevelJustUnlocked = false;
			Singleton<SaveManager>.Instance.SaveProfile();
		}
		// Completed levels get bonus and dev badges as children, placed left and right below the
		// node, and a node sprite for their best reward.
		if(profileLevelData.LevelCompleted)
		{
			if(profileLevelData.BonusRewardEarned)
			{
				GameObject bonusReward = Instantiate(m_LevelRewardBonusPrefab) as GameObject;
				bonusReward.transform.parent = levelButton.transform;
				bonusReward.transform.localPosition = new Vector3(15, -14);
			}
			if(profileLevelData.DevScoreBeaten)
			{
				GameObject devReward = Instantiate(m_LevelRewardDevPrefab) as GameObject;
				devReward.transform.parent = levelButton.transform;
				devReward.transform.localPosition = new Vector3(-15, -14);
			}
			if(profileLevelData.GoldRewardEarned)
				frame.ReplaceFrames(m_GoldNode);
			else if (profileLevelData.SilverRewardEarned)
				frame.ReplaceFrames(m_SilverNode);
			else
				frame.ReplaceFrames(m_BronzeNode);
		}
	}

	/// <summary>
	/// Disables all region buttons, fades in the blur and slides the glass from y 968 down to 218.
	/// It waits 0.125 seconds unless instant, then shows the region map and the Play and Back
	/// buttons. Play is clickable only when the selected level is active in the hierarchy.
	/// </summary>
	private IEnumerator selectRegion(Region region, bool instant)
	{
		m_RegionInfo.SetActive(false); // hide region info if still showing
		foreach(Region r in m_Regions)
		{
			r.Button.GetComponent<GuiBehavior>().enabled = false;
			r.Button.collider2D.enabled = false;
		}
		m_Blur.SetActive(true);
		Utils.FadeFromTo(m_Blur, 0.0f, 1.0f, instant ? 0 : 0.15f);
		m_BlurGlass.SetActive(true);
		m_BlurGlass.transform.position = new Vector2(142f, 968f);
		Utils.FadeFromTo(m_BlurGlass, 1.0f, 0.0f, instant ? 0 : 0.15f);
		Utils.MoveTo(m_BlurGlass, new Vector2(142f, 218f), 0.55f);
		if(!instant)
			yield return new WaitForSeconds(0.125f);
		GameObject backgroundMap = region.Map;
		backgroundMap.SetActive(true);
		Utils.FadeFromTo(backgroundMap, 0.0f, 1.0f, instant ? 0.05f : 0.0f);
		m_ButtonBack.SetActive(true);
		m_ButtonPlay.SetActive(true);
		m_ButtonPlay.GetComponent<GuiBehavior>().Clickable = m_selectedLevel != null && m_selectedLevel.gameObject.activeInHierarchy;
		m_CurrentRegion = region;
		if(m_selectedLevel != null && m_selectedLevel.gameObject.activeInHierarchy)
		{
			m_levelIndicator.Target = m_selectedLevel.gameObject;
		}
		else
		{
			m_levelIndicator.Target = null;
		}

		foreach(GameObject glow in m_MapGlows)
		{
			glow.SetActive(false);
		}

		// Hides all queued particles and plays the first one that belongs to this region, removing
		// it from the queue.
		if(m_UnlockParticles != null)
		{
			m_UnlockParticles.ForEach(x=>x.SetActive(false));
			LevelUnlockParticles particles = m_UnlockParticles.Find(x => x.Region == region);
			if(particles)
			{
				particles.SetActive(true);
				m_UnlockParticles.Remove(particles);
			}
		}

		// audio
		Singleton<AudioManager>.Instance.SetAmbient("g_ambient_" + region.Map.name, 2.0f);
		Singleton<AudioManager>.Instance.PlayFX("mm_screen_show", 1.0f);
	}

	/// <summary>
	/// Hides the buttons and the info panel and fades out the map, then after 0.075 seconds
	/// restores the blur, the glass, the region buttons and the glows. The indicator goes back to
	/// the button of the selected level's region.
	/// </summary>
	private IEnumerator deselectRegion()
	{
		m_ButtonBack.SetActive(false);
		m_ButtonPlay.SetActive(false);
		m_LevelInfo.gameObject.SetActive(false);
		if(m_CurrentRegion != null)
		{
			Utils.FadeFromTo(m_CurrentRegion.Map, 1.0f, 0.0f, 0.1f);
		}

		yield return new WaitForSeconds(0.075f);

		Utils.FadeFromTo(m_Blur, 1.0f, 0.0f, 0.15f);
		foreach(Region r in m_Regions)
		{
			r.Button.GetComponent<GuiBehavior>().enabled = true;
			r.Button.collider2D.enabled = true;
		}
		m_BlurGlass.transform.position = new Vector2(142f, 218f);
		Utils.MoveTo(m_BlurGlass, new Vector2(142f, 968f), 0.55f);
		Utils.FadeFromTo(m_BlurGlass, 0.0f, 1.0f, 0.15f);
		if(m_selectedLevel != null)
		{
			string regionName = m_selectedLevel.GetComponent<DynamicFields>().GetValue("region").Trim();
			Region region = m_Regions.FirstOrDefault(x=>x.Minimap.name == regionName);
			// move indicator back
			m_levelIndicator.Target = region.Button.gameObject;
		}

		m_CurrentRegion.Map.SetActive(false);
		m_CurrentRegion = null;

		foreach(GameObject glow in m_MapGlows)
		{
			glow.SetActive(true);
		}

		// On the overview, plays the first queued entry with no Region, then the first one whose
		// name contains "memorial", removing each one it plays.
		if(m_UnlockParticles != null)
		{
			m_UnlockParticles.ForEach(x=>x.SetActive(false));
			LevelUnlockParticles particles = m_UnlockParticles.Find(x=>x.Region == null);
			if(particles)
			{
				particles.SetActive(true);
				m_UnlockParticles.Remove(particles);
			}
			particles = m_UnlockParticles.Find(x => x.name.Contains("memorial"));
			if(particles)
			{
				particles.SetActive(true);
				m_UnlockParticles.Remove(particles);
			}
		}


		// audio
		Singleton<AudioManager>.Instance.SetAmbient("mm_ambient", 2.0f);
		Singleton<AudioManager>.Instance.PlayFX("mm_screen_show", 1.0f);
	}

	/// <summary>
	/// Survey membership by id letters. An id with "a" is in; "c", "d" or "e" is out; a "b" id is
	/// in only when its number is at most 4. For example, "b04" gives 4 and is in, while "b05" is
	/// out. If the rest does not parse, TryParse leaves 0, so the id counts as in.
	/// </summary>
	private bool IsLevelSurvey(string levelId)
	{
		if(levelId.Contains("a"))
			return true;
		if(levelId.Contains("c") || levelId.Contains("d") || levelId.Contains("e"))
			return false;
		if(levelId.Contains("b"))
		{
			int number = 11;
			levelId = levelId.Replace("b", string.Empty);
			int.TryParse(levelId, out number);
			if(number > 4)
				return false;
			// else it's one of the first 4 b-levels
			else
				return true;
		}

		return false;
	}

	private bool IsRegionSurvey(string regName)
	{
		// These three regions are left out of survey builds; every other name counts as a survey
		// region.
		if(regName == "Greece" || regName == "Hamburg" || regName == "Wales")
			return false;

		return true;
	}

	/// <summary>
	/// Shown by ShowTutorial; set in the inspector.
	/// </summary>
	public Tutorial m_Tutorial;
}
