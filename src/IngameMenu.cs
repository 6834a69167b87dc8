/*
 * Builds the in-level HUD and coordinates its menus. Start instantiates each assigned menu prefab,
 * lays out four resource frames and creates one Goal per usable goal string of the current level.
 * It then defers goal layout to InitializeGoals, which opens either the intro dialogue or the
 * briefing. Each show method sets MenuVisible and disables the menu button, bonus menu and goal
 * buttons, and sets ObjectBase.IgnoreCollisionsOnObjects. The OnHidden handlers, called back by
 * those menus, undo this. The class also spawns floating resource-change labels, the finish button
 * and fireworks, and exposes itself through a static Instance found by tag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class IngameMenu : MonoBehaviour
{
	public Object m_ResFramePrefab;
	public Vector2 m_ResFramesPosition;

	public Object m_CostTooltipPrefab;
	public Object m_IndicatorPrefab;
	public Object m_ChoiceMenuPrefab;
	public Object m_GoalMenuPrefab;
	public Object m_GoalPrefab;
	public Vector2 m_GoalsOffset;
	public Object m_ClockPrefab;
	public Object m_ScorePrefab;
	public GameObject m_ResourceImage;
	public GameObject m_ChainTickPrefab = null;
	public Object m_BriefingMenuPrefab;
	public Object m_DialogueMenuPrefab;
	public Object m_SummaryMenuPrefab;
	public Object m_StoryMenuPrefab;
	public Object m_IngameSubtitlesPrefab;
	public Object m_MenuButtonPrefab;
	public Object m_TutorialPrefab;
	public Object m_BonusMenuPrefab;
	public Object m_TrophyPrefab;
	public Object m_GoalEffectPrefab;
	public Object m_GoalStarsPrefab;
	public Object m_FireworksPrefab;
	public Object m_UpgradeBigFxPrefab;
	public Object m_UpgradeFxPrefab;
	public Object m_finishButtonPrefab;
	public Object m_ProgressBarPrefab;
	public Object m_PathIndicatorPrefab; 
	public Object m_FadeObjectPrefab;
	public GameObject m_GuideMenuPrefab;
	public GameObject m_GuideButtonPrefab;

	public float m_SpawnResDist;
	public float m_SpawnResFadeIn;
	public float m_SpawnResVisible;
	public float m_SpawnResFadeOut;
	public float m_SummaryMenuFadeInDelay;

	private CostTooltip m_CostTooltip;
	private Indicator m_Indicator;
	private GoalMenu m_GoalMenu;
	private Clock m_Clock;
	private Score m_Score;
	private List<Goal> m_Goals;
	private ChoiceMenu m_ChoiceMenu;
	private BriefingMenu m_BriefingMenu;
	private DialogueMenu m_DialogueMenu;
	private SummaryMenu m_SummaryMenu;
	private StoryMenu m_StoryMenu;
	private IngameSubtitles m_IngameSubtitles;
	private MenuButton m_MenuButton;
	private Tutorial m_Tutorial;
	private BonusMenu m_BonusMenu;
	private IngameTrophy m_Trophy;
	private GuiBehavior m_GuideButtonBeh;
	private GuideMenu m_GuideMenu;
	/// <summary>
	/// Cached by the Instance getter and cleared in OnDestroy only when it still points to this
	/// component.
	/// </summary>
	private static IngameMenu m_Instance;
	private GameObject m_FinishButton;
	
	/// <summary>
	/// True while the briefing, story or summary menu is open; the OnHidden handlers set it back to
	/// false.
	/// </summary>
	public bool MenuVisible { get; set; }
	public CostTooltip Tooltip { get { return m_CostTooltip; } }
	public Indicator Indicator { get { return m_Indicator; } }
	public ChoiceMenu ChoiceMenu { get { return m_ChoiceMenu; } }
	public Clock Clock { get { return m_Clock; } }
	public Score Score { get { return m_Score; } }
	public IngameTrophy IngameTrophy { get { return m_Trophy; } }
	public List<Goal> Goals { get { return m_Goals; } }
	public GoalMenu GoalMenu { get { return m_GoalMenu; } }
	/// <summary>
	/// Looks up the object tagged "IngameMenu" on first use; if none exists it returns null and
	/// searches again on the next access.
	/// </summary>
	public static IngameMenu Instance
	{
		get
		{
			if (m_Instance == null)
			{
				GameObject obj = GameObject.FindWithTag("IngameMenu");
				if (obj != null)
				{
					m_Instance = obj.GetComponent<IngameMenu>();
				}
			}
			return m_Instance;
		}
	}
	
	void Awake() 
	{
		// Time.timeScale is global and the show methods set it to 0, so it is reset here so the
		// level does not start frozen.
		Time.timeScale = 1.0f;
		MenuVisible = false;
	}
	
	// Use this for initialization
	void Start() 
	{
		ResourceManager resManager = ResourceManager.Instance;
		resManager.Initialize();
		ResourceType[] resources = new ResourceType[] {ResourceType.Tool, ResourceType.Seed, ResourceType.Wood, ResourceType.Rock};
		
		
		float totalWidth = 0.0f;
		List<GuiBehavior> frames = new List<GuiBehavior>();
		// Only frames that carry a GuiBehavior add to the total width and take part in the layout,
		// but every frame's ResFrame is passed to the resource manager.
		if (m_ResFramePrefab != null)
		{
			foreach(ResourceType res in resources)
			{
				GuiBehavior guiBeh = null;
				ResFrame resFrame = null;
				GameObject frameObj = Instantiate(m_ResFramePrefab) as GameObject;
				guiBeh = frameObj.GetComponent<GuiBehavior>();
				resFrame = frameObj.GetComponent<ResFrame>();
				if(guiBeh != null)
				{
					resFrame.ResourceFrame = (int)res;
					totalWidth += guiBeh.renderer.bounds.size.x;
					frames.Add(guiBeh);
				}
				resManager.InitializeResource(res, resFrame);
			}
		}

		// frameDiv is half the average frame width, and frame i is centred at frameDiv*(2i+1)
		// minus half the total width. For example, four frames 10 wide give totalWidth 40 and
		// frameDiv 5, so the centres are -15, -5, 5 and 15, shifted by m_ResFramesPosition.x minus
		// 3. With no frames the loop never runs.
		float frameDiv = totalWidth * 0.5f /frames.Count;
		float viewportOffset = 3.0f; 
		for(int i = 0; i<frames.Count; ++i)
		{
			GuiBehavior frame = frames[i];
			frame.transform.position = new Vector3(frameDiv * 2 * (i+1) - frameDiv - totalWidth * 0.5f +  m_ResFramesPosition.x - viewportOffset, m_ResFramesPosition.y, frame.transform.position.z);
		}
		
		if (m_GoalMenuPrefab != null)
		{
			m_GoalMenu = (Instantiate(m_GoalMenuPrefab) as GameObject).GetComponent<GoalMenu>();
		}
		
		if (m_CostTooltipPrefab != null)
		{
			m_CostTooltip = (Instantiate(m_CostTooltipPrefab) as GameObject).GetComponent<CostTooltip>();
		}
		
		if (m_IndicatorPrefab != null)
		{
			m_Indicator = (Instantiate(m_IndicatorPrefab) as GameObject).GetComponent<Indicator>();
		}
		
		if (m_ChoiceMenuPrefab != null)
		{
			m_ChoiceMenu = (Instantiate(m_ChoiceMenuPrefab) as GameObject).GetComponent<ChoiceMenu>();
		}

		if(m_DialogueMenuPrefab != null)
		{
			m_DialogueMenu = (Instantiate(m_DialogueMenuPrefab) as GameObject).GetComponentInChildren<DialogueMenu>();
		}
		
		if(m_BriefingMenuPrefab != null)
		{
			m_BriefingMenu = (Instantiate(m_BriefingMenuPrefab) as GameObject).GetComponentInChildren<BriefingMenu>();
		}
		
		if(m_SummaryMenuPrefab != null)
		{
			m_SummaryMenu = (Instantiate(m_SummaryMenuPrefab) as GameObject).GetComponentInChildren<SummaryMenu>();
		}
		
		if(m_StoryMenuPrefab != null)
		{
			m_StoryMenu = (Instantiate(m_StoryMenuPrefab) as GameObject).GetComponentInChildren<StoryMenu>();
		}
		
		if(m_IngameSubtitlesPrefab != null)
		{
			m_IngameSubtitles = (Instantiate(m_IngameSubtitlesPrefab) as GameObject).GetComponentInChildren<IngameSubtitles>();
		}
		
		if(m_MenuButtonPrefab != null)
		{
			m_MenuButton = (Instantiate(m_MenuButtonPrefab) as GameObject).GetComponentInChildren<MenuButton>();
		}
		
		if(m_TutorialPrefab != null)
		{
			m_Tutorial = (Instantiate(m_TutorialPrefab) as GameObject).GetComponentInChildren<Tutorial>();
		}
		
		if(m_BonusMenuPrefab != null)
		{
			m_BonusMenu = (Instantiate(m_BonusMenuPrefab) as GameObject).GetComponentInChildren<BonusMenu>();
		}

		// The path indicator is created, but no reference to it is kept.
		if (m_PathIndicatorPrefab != null)
		{
			(Instantiate(m_PathIndicatorPrefab) as GameObject).GetComponentInChildren<PathIndicator>();
		}
		
		if(m_TrophyPrefab != null)
		{
			m_Trophy = (Instantiate(m_TrophyPrefab) as GameObject).GetComponentInChildren<IngameTrophy>();
		}

		// The guide button and menu exist only when both SaveManager flags are set; otherwise
		// m_GuideButtonBeh stays null, which the briefing show and hide code checks for.
		if (m_GuideButtonPrefab != null && SaveManager.CE && SaveManager.ENABLE_GUIDE)
		{
			m_GuideButtonBeh = (Instantiate(m_GuideButtonPrefab) as GameObject).GetComponentInChildren<GuiBehavior>();
			m_GuideButtonBeh.OnMouseClick = (g) => OnGuideButtonClick(); 
		}
		
		if(m_GuideMenuPrefab != null && SaveManager.CE && SaveManager.ENABLE_GUIDE)
		{
			 m_GuideMenu = (Instantiate(m_GuideMenuPrefab) as GameObject).GetComponentInChildren<GuideMenu>();
		}
		
		LevelManager.LevelData currentLevel = LevelManager.Instance.CurrentLevel;
		m_Goals = new List<Goal>();
		// Each goal string is split on spaces, and strings with fewer than three tokens are
		// skipped. Extra tokens are ignored, and the third is converted with ToInt. For example,
		// "a b 5" becomes Initialize("a", "b", 5).
		for (int i = 0; i < currentLevel.Goal.Length; i++)
		{
			string[] goalParams = currentLevel.Goal[i].Split(' ');
			if (goalParams.Length < 3)
			{
				continue;
			}
			
			Goal goal = (Instantiate(m_GoalPrefab) as GameObject).GetComponent<Goal>();
			if (goal == null)
			{
				continue;
			}
			
			goal.Initialize(goalParams[0], goalParams[1], goalParams[2].ToInt());
			m_Goals.Add(goal);
		}

		// InitializeGoals runs later through Invoke rather than inside Start. It uses m_GoalMenu,
		// m_BriefingMenu and m_DialogueMenu without null checks.
		Invoke("InitializeGoals", 0.0f);
		
		if (m_ClockPrefab != null)
		{
			m_Clock = (Instantiate(m_ClockPrefab) as GameObject).GetComponent<Clock>();
		}
		
		if (m_ScorePrefab != null)
		{
			m_Score = (Instantiate(m_ScorePrefab) as GameObject).GetComponent<Score>();
		}
		
		// This binding is removed by Unbind(this) in OnDestroy.
		EventManager.Instance.Bind(GameEvent.GoalUpdated, this, (param) => GoalUpdated());
		
		if (SaveManager.Instance.IsGoldProfile)
		{
			gameObject.AddComponent<DebugMenu>();
			gameObject.AddComponent<DebugConsole>();
		}
	}
	
	void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
		
		// Unbinds only while the EventManager instance still exists as a live Unity object.
		if(EventManager.Instance)
			EventManager.Instance.Unbind(this);
	}
	
	/// <summary>
	/// The goal title is activated only when every goal is complete; the completed count is shown
	/// only on non-tablet layouts.
	/// </summary>
	void GoalUpdated()
	{
		if (m_GoalMenu != null)
		{
			if (!MobileUtils.IsTablet)
			{
				m_GoalMenu.AccomplishedGoalsCount = GetGoalsCompletedCount();
			}
			m_GoalMenu.GoalTitleActive = AreGoalsCompleted();
		}
	}

	/// <summary>
	/// On non-tablet layouts, the goal menu's own renderer and every goal renderer are hidden,
	/// leaving a counter that opens the briefing when clicked. On tablets, goals are parented to
	/// the goal menu and placed left to right from the view's left edge plus m_GoalsOffset. Each
	/// goal's UpdatePosition returns the x advance to the next one. The briefing then receives the
	/// goals, and the intro dialogue plays if it is non-empty; otherwise the briefing opens for the
	/// first time.
	/// </summary>
	void InitializeGoals()
	{
		if (!MobileUtils.IsTablet)
		{
			m_GoalMenu.renderer.enabled = false;
			m_GoalMenu.AccomplishedGoalsCount = 0;
			m_GoalMenu.GoalCount = m_Goals.Count();
			m_GoalMenu.OnMouseClick = (o) => showBriefingMenu();
			
			foreach(Goal goal in m_Goals)
			{
				foreach(Renderer renderer in goal.GetComponentsInChildren<Renderer>())
				{
					renderer.enabled = false;
				}
			}
		}
		else
		{
			GuiResponsive resp = m_GoalMenu.GetComponent<GuiResponsive>();
			Vector2 goalPos = new Vector2(m_GoalsOffset.x - resp.HalfViewWidth, m_GoalsOffset.y);
			foreach(Goal goal in m_Goals)
			{
				goal.transform.parent = m_GoalMenu.transform;
				goalPos.x += goal.UpdatePosition(new Vector2(goalPos.x, goalPos.y));
			}
		}

		m_BriefingMenu.initGoals(m_Goals);

		if (LevelManager.Instance.CurrentLevel.IntroDialogue != string.Empty)
		{
			m_DialogueMenu.PlayDialogue(LevelManager.Instance.CurrentLevel.IntroDialogue);
		}
		else
		{
			showBriefingMenu(true);
		}
	}
	
	public void TriggerDialogue(string dialogue)
	{
		GameWorld.Instance.Pause();
		m_DialogueMenu.PlayDialogue(dialogue);
	}

	/// <summary>
	/// Counts the entries of the requested sign in both arrays, then decrements that count before
	/// each spawn. Indicators therefore stack downward from (n-1) steps to 0 above the target, each
	/// step being 1.6 times the half-width of m_ResourceImage. For example, values {2,0,-1,3} with
	/// positive true give n=2: index 0 gets offset one step and index 3 gets 0. The array index is
	/// cast to the resource enum, so array order must follow enum order.
	/// </summary>
	public void SpawnResourceIndicators(GameObject target, int[] values, int[] valuesSpecial, bool reverse = false, bool positive = true)
	{
		float resImageOffset = 0.0f;
		int nonZeroCount = 0;
		int bonus = 0;
		if (positive)
		{
			if (values != null)
				nonZeroCount += values.Count(x => x > 0);
			if (valuesSpecial != null)
				nonZeroCount += valuesSpecial.Count(x => x > 0);
		}
		else
		{
			if (values != null)
				nonZeroCount += values.Count(x => x < 0);
			if (valuesSpecial != null)
				nonZeroCount += valuesSpecial.Count(x => x < 0);
		}
		if (m_ResourceImage.renderer != null)
		{
			resImageOffset = m_ResourceImage.renderer.bounds.extents.x * 1.6f;
		}
		
		if (values != null)
		{
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] == 0)
				{
					continue;
				}
				if(positive && values[i] < 0)
				{
					continue;
				}
				if(!positive && values[i] > 0)
				{
					continue;
				}

				// The +1 bonus applies only to positive values and only when reverse is false,
				// because reverse shows -values[i] without the bonus.
				if(BonusMenu.AddOneRes && values[i] > 0)
					bonus = 1;
				else
					bonus = 0;

				nonZeroCount --;
				StartCoroutine(SpawnResourceIndicatorImpl(target, (ResourceType)i, reverse ? -values[i] : values[i] + bonus, resImageOffset * nonZeroCount));
			}
		}
		
		if (valuesSpecial != null)
		{
			for (int i = 0; i < valuesSpecial.Length; i++)
			{
				if (valuesSpecial[i] == 0)
				{
					continue;
				}
				if(positive && valuesSpecial[i] < 0)
				{
					continue;
				}
				if(!positive && valuesSpecial[i] > 0)
				{
					continue;
				}
				
				nonZeroCount --;

				// The doubled score is written back into the caller's valuesSpecial array before
				// display.
				if(i == (int)SpecialResourceType.Score && BonusMenu.DoubleCoins)
					valuesSpecial[i] *= 2;

				StartCoroutine(SpawnSpecialResourceIndicatorImpl(target, (SpecialResourceType)i, reverse ? -valuesSpecial[i] : valuesSpecial[i], resImageOffset * nonZeroCount));
			}
		}
	}
	
	/// <summary>
	/// The '+' prefix appears only for positive values; negatives already carry their minus sign,
	/// and zero gets a space. The label starts 20 units above the target plus offset, fades in, and
	/// drifts m_SpawnResDist upward linearly over fade-in, visible and fade-out time combined. It
	/// then fades out and is destroyed.
	/// </summary>
	private IEnumerator SpawnResourceIndicatorImpl(GameObject target, ResourceType type, int value, float offset)
	{
		GameObject obj = Instantiate(m_ResourceImage) as GameObject;
		TextMesh[] labels = obj.GetComponentsInChildren<TextMesh>();
		foreach(TextMesh label in labels)
		{
			label.text = (value > 0 ? '+' : ' ') + value.ToString();
		}
		obj.GetComponent<ResourceImage>().ResourceType = type;
		Vector3 position = target.transform.position;
		position.y += offset + 20;
		obj.transform.position = position;
		obj.transform.parent = this.transform;
		iTween.FadeTo(obj, 1.0f, m_SpawnResFadeIn);
		iTween.MoveBy(obj, iTween.Hash("amount", new Vector3(0f, m_SpawnResDist), "time", m_SpawnResFadeIn + m_SpawnResVisible + m_SpawnResFadeOut, "easeType", iTween.EaseType.linear));
		yield return new WaitForSeconds(m_SpawnResFadeIn + m_SpawnResVisible);
		iTween.FadeTo(obj, 0f, m_SpawnResFadeOut);
		yield return new WaitForSeconds(m_SpawnResFadeOut);
		DestroyImmediate(obj);
	}
	
	/// <summary>
	/// Same lifecycle as SpawnResourceIndicatorImpl, except that a Time value is formatted with
	/// Utils.TimeToString.
	/// </summary>
	private IEnumerator SpawnSpecialResourceIndicatorImpl(GameObject target, SpecialResourceType type, int value, float offset)
	{
		GameObject obj = Instantiate(m_ResourceImage) as GameObject;
		TextMesh[] labels = obj.GetComponentsInChildren<TextMesh>();
		foreach(TextMesh label in labels)
		{
			if (type == SpecialResourceType.Time)
			{
				label.text = (value > 0 ? '+' : ' ') + Utils.TimeToString(value);
			}
			else
			{
				label.text = (value > 0 ? '+' : ' ') + value.ToString();
			}
		}
		obj.GetComponent<ResourceImage>().SpecialResourceType = type;
		Vector3 position = target.transform.position;
		position.y += offset + 20;
		obj.transform.position = position;
		obj.transform.parent = this.transform;
		iTween.FadeTo(obj, 1.0f, m_SpawnResFadeIn);
		iTween.MoveBy(obj, iTween.Hash("amount", new Vector3(0f, m_SpawnResDist), "time", m_SpawnResFadeIn + m_SpawnResVisible + m_SpawnResFadeOut, "easeType", iTween.EaseType.linear));
		yield return new WaitForSeconds(m_SpawnResFadeIn + m_SpawnResVisible);
		iTween.FadeTo(obj, 0f, m_SpawnResFadeOut);
		yield return new WaitForSeconds(m_SpawnResFadeOut);
		DestroyImmediate(obj);
	}

	/// <summary>
	/// Time is restored only when a Tutorial instance exists and is not shown; otherwise timeScale
	/// is left unchanged.
	/// </summary>
	public void resumeGame()
	{
		if( Tutorial.Instance != null && !Tutorial.Instance.Shown )
		{
			Time.timeScale = 1.0f;
		}
	}
	
	/// <summary>
	/// The first-time call from InitializeGoals keeps time running, subject to resumeGame; later
	/// calls, such as a goal menu click, pause the game while the briefing is open.
	/// </summary>
	public void showBriefingMenu(bool isFirstTime = false)
	{
		if(isFirstTime)
		{
			resumeGame();
		}
		else
		{
			Time.timeScale = 0.0f;
		}

		// Blocks object interaction under the briefing and disables the guide button collider so
		// the guide cannot open over it; OnHiddenBriefingMenu reverses both.
		ObjectBase.IgnoreCollisionsOnObjects = true;
		m_MenuButton.Activate = false;
		m_BonusMenu.EnableComponents(false);
		EnableGoalButtons(false);
		MenuVisible = true;
		m_BriefingMenu.show();
		if (m_GuideButtonBeh != null)
		{
			m_GuideButtonBeh.collider2D.enabled = false;
		}
	}

	/// <summary>
	/// The level is marked finished before any dialogue. The OutroDialogue event fires only when an
	/// outro exists; otherwise the game goes straight to the post-dialogue finish step.
	/// </summary>
	public void ShowOutroDialogue()
	{
		GameWorld.Instance.SetLevelFinished = true;
		if (LevelManager.Instance.CurrentLevel.OutroDialogue != string.Empty)
		{
			EventManager.Instance.Trigger(GameEvent.OutroDialogue, null);
			m_DialogueMenu.PlayDialogue(LevelManager.Instance.CurrentLevel.OutroDialogue);
		}
		else
		{
			GameWorld.Instance.OnLevelFinishedAfterDialoguePart();
		}
	}

	/// <summary>
	/// Needs an object named "Van" or "Van1". The button is placed 8 units left of it, and clicking
	/// it starts the outro and destroys the button. The tutorial is notified only in level "a01".
	/// </summary>
	public void ShowFinishButton()
	{
		GameObject van = GameObject.Find("Van");
		if (van == null)
			van = GameObject.Find("Van1");
		Vector3 buttonPos = van.transform.position;
		buttonPos.x -= 8.0f;

		if(m_finishButtonPrefab != null)
		{
			m_FinishButton = Instantiate(m_finishButtonPrefab) as GameObject;
			m_FinishButton.transform.position = buttonPos;
			m_FinishButton.GetComponentInChildren<GuiBehavior>().OnMouseClick = (o) =>
			{
					ShowOutroDialogue();
					Destroy(m_FinishButton);
			};
		}

		if(m_UpgradeBigFxPrefab != null)
		{
			ParticleSystem p = 
				( Instantiate(m_UpgradeBigFxPrefab, buttonPos, Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();
			p.loop = false;
		}

		van.GetComponent<Van>().OnFinishButtonAppeared();

		if(LevelManager.Instance.LevelID == "a01")
		{
			Tutorial.Instance.OnFinishButtonAppeared();
		}
	}

	void TriggerFireworks()
	{
		// Seven x,y pairs stored flat, read as places[i*2] and places[i*2+1]; the loop count of 7
		// must match the number of pairs.
		int[] places = {300,-200, -200,-200, 0,-200, -150,0, -350,200, 0,300, 350,150};

		for(int i=0; i<7; i++)
		{
			GameObject fireworks = Instantiate(m_FireworksPrefab, new Vector3(places[i*2], places[i*2 + 1], 1), Quaternion.identity) as GameObject;
			StartCoroutine(Utils.PlayEffect(fireworks.GetComponentInChildren<ParticleSystem>(), false));
		}
	}

	/// <summary>
	/// A coroutine that the caller must start. The subtitle, fireworks and summary saving happen at
	/// once, while hiding the menu button and subtitles and showing the summary wait
	/// m_SummaryMenuFadeInDelay.
	/// </summary>
	public IEnumerator showSummaryMenu()
	{
		Debug.Log("now level has ended");
		showSubtitle(IngameSubtitles.SubtitleType.LevelCompleted, true);
		ObjectBase.IgnoreCollisionsOnObjects = true;
		m_BonusMenu.EnableComponents(false);
		EnableGoalButtons(false);
		MenuVisible = true;

		TriggerFireworks();
		m_SummaryMenu.prepareAndSaveSummary();

		yield return new WaitForSeconds(m_SummaryMenuFadeInDelay);

		m_MenuButton.Activate = false;
		m_IngameSubtitles.hide();
		m_SummaryMenu.StartCoroutine("show");
	}
	
	/// <summary>
	/// Pauses time and blocks interaction until the story menu calls OnHiddenStoryMenu.
	/// </summary>
	public void showStoryMenu(string triggerStory)
	{
		m_StoryMenu.show(triggerStory);
		m_MenuButton.Activate = false;
		m_BonusMenu.EnableComponents(false);
		EnableGoalButtons(false);
		MenuVisible = true;
		
		ObjectBase.IgnoreCollisionsOnObjects = true;
		Time.timeScale = 0.0f;
	}

	public void showSubtitle(IngameSubtitles.SubtitleType type, bool notAProblem = false)
	{
		m_IngameSubtitles.show(type, notAProblem);
	}

	public void hideSubtitles()
	{
		m_IngameSubtitles.hide();
	}

	/// <summary>
	/// Object interaction returns only while goals remain incomplete. A blocking tutorial unlocks
	/// just its own objects instead of clearing the global flag.
	/// </summary>
	public void OnHiddenStoryMenu()
	{
		resumeGame();

		if( !AreGoalsCompleted() )
		{
			if( Tutorial.Instance.IsBlocking )
			{
				Tutorial.Instance.UnlockTutorialObjects();
			}
			else
			{
				ObjectBase.IgnoreCollisionsOnObjects = false;
			}
		}

		m_MenuButton.Activate = true;
		m_BonusMenu.EnableComponents(true);
		EnableGoalButtons(true);
		MenuVisible = false;
	}

	/// <summary>
	/// If the level has started, interaction returns as in OnHiddenStoryMenu, with thief-mode
	/// fields re-enabled too. On the first close after the level opens, the ClickToStart subtitle
	/// is shown, and interaction is enabled unless the tutorial comes first. On tablets, a goal
	/// effect also plays on each goal and on the bonus goal.
	/// </summary>
	public void OnHiddenBriefingMenu()
	{
		
		resumeGame();

		if ( GameWorld.Instance.IsLevelStarted )
		{
			if( !AreGoalsCompleted() )
			{
				if( Tutorial.Instance.IsBlocking )
				{
					Tutorial.Instance.UnlockTutorialObjects();
				}
				else
				{
					ObjectBase.IgnoreCollisionsOnObjects = false;
					if(GameWorld.Instance.ThiefMode)
					{
						FieldThiefMode[] thiefFields = GameObject.FindObjectsOfType<FieldThiefMode>();
						foreach(FieldThiefMode field in thiefFields)
						{
							field.IgnoreCollisionsOnField = false;
						}
					}
				}
			}
		}
		else
		{
			//first impression after opening level
			showSubtitle(IngameSubtitles.SubtitleType.ClickToStart, true);
			if(!m_Tutorial.TutorialFirst)
			{
				ObjectBase.IgnoreCollisionsOnObjects = false;
				if(GameWorld.Instance.ThiefMode)
				{
					FieldThiefMode[] thiefFields = GameObject.FindObjectsOfType<FieldThiefMode>();
					foreach(FieldThiefMode field in thiefFields)
					{
						field.IgnoreCollisionsOnField = false;
					}
				}
			}
			if(MobileUtils.IsTablet && m_GoalEffectPrefab != null)
			{
				foreach(Goal goal in m_Goals)
				{
					GameObject goalEffect = Instantiate(m_GoalEffectPrefab) as GameObject;
					goal.PlayGoalEffect(goalEffect.GetComponentInChildren<ParticleSystem>());
				}
				
				if(m_GoalMenu.m_GoalBonus != null )
				{
					GameObject goalEffect = Instantiate(m_GoalEffectPrefab) as GameObject;
					m_GoalMenu.m_GoalBonus.PlayGoalEffect(goalEffect.GetComponentInChildren<ParticleSystem>());
				}
			}
		}

		m_MenuButton.Activate = true;
		m_BonusMenu.EnableComponents(true);
		EnableGoalButtons(true);
		MenuVisible = false;
		if (m_GuideButtonBeh != null)
		{
			m_GuideButtonBeh.collider2D.enabled = true;
		}
	}
	
	/// <summary>
	/// Returns false before Start builds the list, and true for an empty list, since the loop finds
	/// no incomplete goal.
	/// </summary>
	public bool AreGoalsCompleted()
	{
		if (m_Goals == null)
		{
			return false;
		}
		
		for (int i = 0; i < m_Goals.Count; i++)
		{
			if (!m_Goals[i].Completed)
			{
				return false;
			}
		}
		return true;
	}

	public int GetGoalsCompletedCount()
	{
		if (m_Goals == null)
		{
			return 0;
		}
		int count = 0;
		for (int i = 0; i < m_Goals.Count; i++)
		{
			if (m_Goals[i].Completed)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Tablet layouts have no goal buttons, so nothing changes there.
	/// </summary>
	public void EnableGoalButtons(bool isTrue)
	{
		if (!MobileUtils.IsTablet)
		{
			m_GoalMenu.EnableButtons = isTrue;
		}
	}

	/// <summary>
	/// Ignores clicks while the guide is already open. The game is paused here, and the back
	/// callback only calls resumeGame.
	/// </summary>
	private void OnGuideButtonClick()
	{
		if (m_GuideMenu.Visable)
		{
			return;
		}
		var backCallback = new GuiBehavior.MouseDelegate((o) => { resumeGame(); });
		m_GuideMenu.SetGuideMenu(backCallback);
		GameWorld.Instance.Pause();
		m_GuideMenu.show(LevelManager.Instance.LevelID);
	}
}
