using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// What the level tests share: a player to save into, small levels built here under the id of a
/// level row, and the player's ways through a level's start and end.
/// </summary>
public abstract class LevelTest : MenuTest
{
	// The cells of a 5 x 3 grid around the van at (2, 1), nearest first; the van's row stays free.
	static readonly int[,] s_Cells = { { 1, 0 }, { 2, 0 }, { 3, 0 }, { 1, 2 }, { 2, 2 }, { 3, 2 }, { 0, 0 }, { 4, 0 }, { 0, 2 }, { 4, 2 } };

	int m_TimeBonus, m_ResBonus;

	// A player named Anna, with the tutorials switched off in the settings if asked.
	protected void Player(bool tutorials = true)
	{
		MainMenuWith("Anna");
		if (!tutorials)
		{
			Click("mmOptionsButton");
			Click("profileMenuSettingsTutorials");
			Click("profileMenuButtonOK");
		}
	}

	// The summary of the levels built here pays these points per second left and per resource left.
	protected void SummaryBonuses(int perSecond, int perResource)
	{
		m_TimeBonus = perSecond;
		m_ResBonus = perResource;
	}

	// A small level under a level id (the id picks its row in data/levels.tsv, e.g. b10: 5 of each
	// resource, "gather tool 10", no tutorial): the HUD, the van with one worker, and objects
	// "name" (balance id: the name without its number) or "name=balanceId", each with optional
	// "|field|value" dynamic fields. Balance ids ending in "plant" are plants.
	protected void Level(string id, params string[] objects)
	{
		Host.RegisterScene(id, () =>
		{
			IngameMenu menu = LevelA01.BuildLevelBase();
			Build.Set(((GameObject)menu.m_SummaryMenuPrefab).GetComponent<SummaryMenu>(), "m_TimeBonus", m_TimeBonus, "m_ResBonus", m_ResBonus);
			LevelA01.AddFields(5, 3);
			LevelA01.AddHome("Van", 2, 1);
			for (int i = 0; i < objects.Length; i++)
			{
				string[] parts = objects[i].Split('|');
				string[] name = parts[0].Split('=');
				string balance = name.Length > 1 ? name[1] : name[0].TrimEnd("0123456789".ToCharArray());
				string[] fields = parts.Skip(1).ToArray();
				if (balance.EndsWith("plant"))
					LevelA01.AddObject<Plant>(name[0], balance, s_Cells[i, 0], s_Cells[i, 1], 0, fields);
				else
					LevelA01.AddObject<Obstacle>(name[0], balance, s_Cells[i, 0], s_Cells[i, 1], 0, fields);
			}
		});
	}

	// a01's intro dialogue clicked away.
	protected void PastIntro()
	{
		Wait(1.5f);
		Click("dialogueMenu(Clone)");
		Wait(1);
	}

	// Past the briefing, then the click that starts the level.
	protected void StartLevel()
	{
		Click("briefingOk");
		Wait(0.5f);
		Click("clock(Clone)");
	}

	// The objects clicked in turn, then time for the worker to do them.
	protected void Work(float seconds, params string[] objects)
	{
		foreach (string o in objects)
			Click(o);
		Wait(seconds);
	}

	// Time passing ten times faster (clock, workers and timers alike).
	protected void FastForward(float seconds)
	{
		Time.timeScale = 10;
		Wait(seconds / 10);
		Time.timeScale = 1;
	}

	// The finish button clicked, the summary's count-up skipped with a click.
	protected void Finish()
	{
		Click("finishButton(Clone)");
		Wait(2.5f);
		Click("summaryMenu(Clone)");
	}

	protected static string Text(string name)
	{
		return Find(name).GetComponentInChildren<TextMesh>().text.Trim();
	}

	protected static string Clock { get { return Text("clock(Clone)"); } }

	// The seconds the clock shows.
	protected static int ClockSeconds { get { string[] t = Clock.Split(':'); return int.Parse(t[0]) * 60 + int.Parse(t[1]); } }

	// The amount on a line of the summary ("summaryReward1": the level score, 2: time bonus,
	// 3: resources left, "summaryRewardTotal", "summaryRewardFunds").
	protected static int Line(string reward)
	{
		return int.Parse(Find(reward).transform.FindChild("summaryRewardAmountText").GetComponent<TextMesh>().text.Trim(), CultureInfo.InvariantCulture);
	}

	// The resource frames left to right: tool, seed, wood, rock.
	protected static string[] Stock()
	{
		return UnityEngine.Object.FindObjectsOfType<ResFrame>().OrderBy(f => f.transform.position.x).Select(f => f.GetComponentInChildren<TextMesh>().text).ToArray();
	}

	protected static SaveData.ProfileLevelData Saved(string level) { return SaveManager.Instance.ProfileData.GetLevelData(level); }
}

/// <summary>
/// The level jobs, played as a player does: a01 as the start builds it, small levels for the rest.
/// </summary>
public class LevelTests : LevelTest
{
	[Fact]
	public void LevelSetsUpResourcesGoalsAndClockFromItsRow()
	{
		Player();
		Load("a01");
		Assert.Equal(new[] { "0", "1", "0", "0" }, Stock());
		Assert.True(Shows("goalLine(Clone): Clear 2 leaves 0/2"));
		Assert.True(Shows("goalLine(Clone): Plant 3 flowers 0/3"));
		Assert.True(Shows("goalBonus(Clone): Bonus goal of level a01."));
		Assert.Equal("5:00", Clock);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Worker>());
		AssertNoErrors();
	}

	[Fact]
	public void IntroDialogueThenBriefingThenClickToStart()
	{
		Player();
		Load("a01");
		Wait(1.5f);
		Assert.True(Shows("textForLeft: Let us get to work."));
		Assert.False(Shows("briefingOk"));
		Click("dialogueMenu(Clone)");
		Wait(1);
		Assert.False(Shows("Let us get to work."));
		Assert.True(Shows("briefGoalText: Clear 2 leaves 0/2"));
		Assert.True(Shows("briefGoalText: Plant 3 flowers 0/3"));
		Click("briefingOk");
		Assert.False(Shows("briefGoalText"));
		Assert.True(Shows("Click to start"));
		Wait(3);
		Assert.Equal("5:00", Clock);
		// Started: the prompt goes, a01's first hint comes.
		Click("clock(Clone)");
		Wait(0.5f);
		Assert.False(Shows("Click to start"));
		Assert.True(Shows("tutorialDesc: Tutorial hint a01 1."));
		AssertNoErrors();
	}

	[Fact]
	public void FinishedObjectTellsItsStoryInAPopup()
	{
		Player();
		Level("b10", "toolRes1|triggerstory|Jill mysteryMap");
		Load("b10");
		StartLevel();
		Work(2, "toolRes1");
		Assert.True(Shows("storyDiscoveryText: Mystery found!"));
		Assert.True(Shows("storyMysteryText: mysteryMap"));
		string clock = Clock;
		Wait(3);
		Assert.Equal(clock, Clock);
		Click("storyButton");
		Assert.False(Shows("Mystery found!"));
		Wait(2);
		Assert.True(Shows("Gather 10 tools 6/10"));
		Assert.NotEqual(clock, Clock);
		AssertNoErrors();
	}

	[Fact]
	public void FinishedObjectStartsADialogueThatPausesThePlay()
	{
		Player(tutorials: false);
		Level("b06", "toolRes1|triggerdialogue|b06sundial");
		Load("b06");
		StartLevel();
		Work(3, "toolRes1");
		Assert.True(Shows("textForLeft: The sundial is turning."));
		string clock = Clock;
		Wait(3);
		Assert.Equal(clock, Clock);
		Assert.True(Shows("Gather 10 tools 0/10"));
		Click("dialogueMenu(Clone)");
		Wait(2);
		Assert.False(Shows("The sundial is turning."));
		Assert.True(Shows("Gather 10 tools 6/10"));
		Assert.NotEqual(clock, Clock);
		AssertNoErrors();
	}

	[Fact]
	public void TutorialStopsTheClockAndOpensOnlyThePointedObjects()
	{
		Player();
		Load("a01");
		PastIntro();
		StartLevel();
		Assert.True(Shows("tutorialDesc: Tutorial hint a01 1."));
		Wait(0.5f);
		Click("tutorialOkButton");
		Assert.True(Shows("tutorialDesc: Tutorial hint a01 1b."));
		// PotAPlant1 is not among the pointed objects: clicking it spends no seed.
		Click("PotAPlant1");
		Assert.Equal(new[] { "0", "1", "0", "0" }, Stock());
		Work(25, "toolRes3", "toolRes4", "seedRes1");
		Assert.Equal("5:00", Clock);
		Assert.True(Shows("tutorialDesc: Tutorial hint a01 2."));
		AssertNoErrors();
	}

	[Fact]
	public void PauseMenuResumesRestartsOrLeavesForTheMap()
	{
		Player();
		Level("b10", "toolRes1");
		Load("b10");
		StartLevel();
		Work(5, "toolRes1");
		Assert.Equal("6", Stock()[0]);
		Click("menuButton(Clone)");
		Assert.True(Shows("pauseButtonResume: Resume"));
		string clock = Clock;
		Wait(3);
		Assert.Equal(clock, Clock);
		Click("pauseButtonResume");
		Assert.False(Shows("pauseButtonResume"));
		Wait(2);
		Assert.NotEqual(clock, Clock);

		Click("menuButton(Clone)");
		Click("pauseButtonRestart");
		Click("confirmYes");
		Assert.Equal("b10", Application.loadedLevelName);
		Assert.True(Shows("briefGoalText: Gather 10 tools 0/10"));
		Assert.Equal("5:00", Clock);
		Assert.Equal("5", Stock()[0]);

		StartLevel();
		Click("menuButton(Clone)");
		Click("pauseButtonMap");
		Click("confirmYes");
		Assert.Equal("levelMenu", Application.loadedLevelName);
		AssertNoErrors();
	}

	[Fact]
	public void GoalsAndTheBonusDesignGoalAreCompleted()
	{
		Player(tutorials: false);
		Level("a01", "toolRes1", "toolRes2", "seedRes1", "seedRes2", "Leafs1", "Leafs2",
			"PotAPlant1=flowerplant", "PotAPlant2=flowerplant", "PotAPlant3=flowerplant");
		Load("a01");
		PastIntro();
		StartLevel();
		Work(15, "toolRes1", "toolRes2", "seedRes1", "seedRes2");
		Work(12, "Leafs1", "Leafs2");
		Assert.True(Shows("goalLine(Clone): Clear 2 leaves 2/2"));
		Assert.Null(Find("finishButton(Clone)"));
		Work(20, "PotAPlant1", "PotAPlant2", "PotAPlant3");
		Assert.True(Shows("goalLine(Clone): Plant 3 flowers 3/3"));
		Assert.Equal(new Color(0.4f, 1f, 0.4f), Find("goalBonus(Clone)").GetComponent<GuiBehavior>().Label.color);
		Assert.NotNull(Find("finishButton(Clone)"));
		AssertNoErrors();
	}

	[Fact]
	public void ClockRunsDownFromTheLevelTimeAndGivesTheMedal()
	{
		Player();
		Level("b10", "toolRes1", "toolRes2", "toolRes3", "toolRes4", "toolRes5");
		Load("b10");
		Assert.Equal("5:00", Clock);
		Click("briefingOk");
		Wait(5);
		Assert.Equal("5:00", Clock);
		Click("clock(Clone)");
		Work(0, "toolRes1", "toolRes2", "toolRes3", "toolRes4", "toolRes5");
		FastForward(60);
		Assert.Equal("3:59", Clock);
		Finish();
		Assert.True(Shows("summaryTypeText: Gold time!"));
		AssertNoErrors();
	}

	[Fact]
	public void FinishingShowsTheSummaryAndSavesTheProfile()
	{
		Player();
		Level("b10", "toolRes1", "toolRes2", "toolRes3", "toolRes4", "toolRes5");
		Load("b10");
		StartLevel();
		Work(20, "toolRes1", "toolRes2", "toolRes3", "toolRes4", "toolRes5");
		int secondsLeft = ClockSeconds;
		Finish();
		Assert.True(Shows("summarySuccessText: Success!"));
		Assert.Equal(45, Line("summaryRewardTotal"));
		Assert.Equal(5, Line("summaryRewardFunds"));
		Click("summaryContinueButton");
		Assert.Equal("levelMenu", Application.loadedLevelName);

		Restart();
		Assert.True(Saved("b10").LevelCompleted);
		Assert.True(Saved("c01").LevelUnlocked);
		Assert.Equal("c01", Profile.SelectedLevel);
		Assert.InRange(Saved("b10").BestCompletionTime, 298 - secondsLeft, 299.2f - secondsLeft);
		Assert.Equal(45, Saved("b10").BestLevelScore);
		Assert.Equal(5, Profile.VillaMoneyAmount);
		AssertNoErrors();
	}

	[Fact]
	public void TrophyUnlockedDuringPlayIsAnnouncedAndSaved()
	{
		Player();
		Profile.TrophyResourceCount = 99;
		Level("b10", "toolRes1");
		SaveAndLoad("b10");
		StartLevel();
		Assert.False(Shows("trophyDescTitle"));
		Work(3, "toolRes1");
		Assert.True(Shows("trophyDescTitle: trophyRealResources (level 1)"));
		Wait(3);
		Assert.False(Shows("trophyDescTitle"));
		Restart();
		Assert.Equal(1, Profile.GetTrophyLevel("trophyRealResources"));
		AssertNoErrors();
	}

	/// <summary>
	/// The rules the level jobs rest on: goal counting, medal times and the summary's arithmetic.
	/// </summary>
	public class Rules : LevelTest
	{
		// No level row has a goal whose subtype only an object's BaseId matches, nor one with an
		// empty subtype: b10's row gets such goal lines for this test.
		[Fact]
		public void ObjectGoalCountsFinishedObjectsByIdBaseIdOrGoalTypeAndEmptyCountsAll()
		{
			Player();
			LevelManager.Instance.GetById("b10").Goal = new[] { "heal Leafs 2", "heal Pier 2", "heal AllPlant 2", "heal  9" };
			Level("b10", "Leafs1", "Leafs2", "Leafs3", "Pier1=Pier2", "PotAPlant1=flowerplant", "toolRes1");
			Load("b10");
			StartLevel();
			Work(40, "Leafs1", "Leafs2", "Leafs3", "Pier1", "PotAPlant1", "toolRes1");
			Assert.True(Shows("goalLine(Clone): Clear 2 leaves 2/2"));
			Assert.True(Shows("goalLine(Clone): Finish 2 Pier 1/2"));
			Assert.True(Shows("goalLine(Clone): Plant 2 flowers 1/2"));
			Assert.True(Shows("goalLine(Clone): Finish 9  6/9"));
			Assert.Null(Find("finishButton(Clone)"));
			AssertNoErrors();
		}

		// The goal line is crossed out.
		static bool Crossed { get { return Find("goalLine(Clone)").transform.FindChild("cross").renderer.enabled; } }

		[Fact]
		public void GatherGoalCountsTheStockAndReopensWhenItIsSpent()
		{
			Player();
			Level("b10", "toolRes1", "toolRes2", "toolRes3", "toolRes4", "toolRes5", "Leafs1");
			Load("b10");
			StartLevel();
			Work(5, "toolRes1");
			Assert.True(Shows("goalLine(Clone): Gather 10 tools 6/10"));
			Work(15, "toolRes2", "toolRes3", "toolRes4", "toolRes5");
			Assert.True(Shows("goalLine(Clone): Gather 10 tools 10/10"));
			Assert.True(Crossed);
			Assert.NotNull(Find("finishButton(Clone)"));
			Work(1, "Leafs1");
			Assert.True(Shows("goalLine(Clone): Gather 10 tools 9/10"));
			Assert.False(Crossed);
			AssertNoErrors();
		}

		[Fact]
		public void MedalIsSilverAfterTheExpertTimeAndNoneAfterTheLevelTime()
		{
			Player();
			Level("b10", "toolRes1", "toolRes2", "toolRes3", "toolRes4", "toolRes5");
			Load("b10");
			StartLevel();
			Work(15, "toolRes1", "toolRes2", "toolRes3", "toolRes4", "toolRes5");
			FastForward(170);
			Finish();
			Assert.True(Shows("summaryTypeText: Silver time!"));

			Click("summaryRestartButton");
			StartLevel();
			Work(15, "toolRes1", "toolRes2", "toolRes3", "toolRes4", "toolRes5");
			FastForward(290);
			Assert.Equal("0:00", Clock);
			Finish();
			Assert.True(Shows("summaryTypeText: Chapter completed!"));
			Assert.Equal(25, Line("summaryReward1"));
			AssertNoErrors();
		}

		// The small a01 played (score 75: 5 a resource, 10 a leaf or plant; one tool left; the
		// three pots of one plant complete the bonus design goal) and finished `late` seconds
		// after its work is done; returns the seconds left on the clock.
		int PlayA01(float late)
		{
			StartLevel();
			Work(0, "toolRes1", "toolRes2", "toolRes3", "seedRes1", "seedRes2");
			FastForward(15);
			Work(0, "Leafs1", "Leafs2", "PotAPlant1", "PotAPlant2", "PotAPlant3");
			FastForward(35 + late);
			int secondsLeft = ClockSeconds;
			Finish();
			return secondsLeft;
		}

		static int Tenth(int points) { return (points + 9) / 10; }

		[Fact]
		public void SummaryAddsMedalFractionsBonusGoalTimeAndStockLeft()
		{
			Player(tutorials: false);
			SummaryBonuses(40, 10);
			Level("a01", "toolRes1", "toolRes2", "toolRes3", "seedRes1", "seedRes2", "Leafs1", "Leafs2",
				"PotAPlant1=flowerplant", "PotAPlant2=flowerplant", "PotAPlant3=flowerplant");
			Load("a01");
			PastIntro();
			// Silver adds a quarter of the score, rounded up, the bonus design goal 100; then 40 a
			// second left and 10 a resource left. Over the developer score, but without gold time.
			int left = PlayA01(140);
			Assert.Equal(75 + 19 + 100, Line("summaryReward1"));
			Assert.Equal(40 * left, Line("summaryReward2"));
			Assert.Equal(10, Line("summaryReward3"));
			int first = Line("summaryRewardTotal");
			Assert.Equal(75 + 19 + 100 + 40 * left + 10, first);
			Assert.True(first > 3000);
			Assert.True(Shows("summaryBravoText: Well done!"));
			Assert.Equal(Tenth(first), Line("summaryRewardFunds"));

			// Gold adds a half as well, and beats the developer score.
			Click("summaryRestartButton");
			PastIntro();
			left = PlayA01(0);
			Assert.Equal(75 + 19 + 38 + 100, Line("summaryReward1"));
			int second = Line("summaryRewardTotal");
			Assert.Equal(75 + 19 + 38 + 100 + 40 * left + 10, second);
			Assert.True(Shows("summaryBravoText: Developer score beaten!"));
			Assert.Equal(Tenth(first) + Tenth(second - first), Line("summaryRewardFunds"));
			AssertNoErrors();
		}

		[Fact]
		public void FundsAndBestsChangeOnlyForABetterRun()
		{
			Player();
			SummaryBonuses(39, 0);
			Level("b10", "toolRes1", "toolRes2", "toolRes3", "toolRes4", "toolRes5");
			Load("b10");
			int[] left = new int[3], total = new int[3];
			float[] late = { 180, 200, 167 };
			for (int run = 0; run < 3; run++)
			{
				if (run > 0)
					Click("summaryRestartButton");
				StartLevel();
				Work(0, "toolRes1", "toolRes2", "toolRes3", "toolRes4", "toolRes5");
				FastForward(15 + late[run]);
				left[run] = ClockSeconds;
				Finish();
				total[run] = Line("summaryRewardTotal");
				if (run == 1)
				{
					// Slower and lower: nothing kept changes.
					Assert.True(Shows("summaryBravoText: Well done!"));
					Assert.Equal(Tenth(total[0]), Line("summaryRewardFunds"));
					Assert.InRange(Saved("b10").BestCompletionTime, 298 - left[0], 299.2f - left[0]);
				}
			}
			Assert.True(total[1] < total[0] && total[0] < total[2]);
			Assert.True(Shows("summaryBravoText: New best score!"));
			Assert.Equal(Tenth(total[0]) + Tenth(total[2] - total[0]), Line("summaryRewardFunds"));
			Restart();
			Assert.Equal(total[2], Saved("b10").BestLevelScore);
			Assert.InRange(Saved("b10").BestCompletionTime, 298 - left[2], 299.2f - left[2]);
			Assert.Equal(Tenth(total[0]) + Tenth(total[2] - total[0]), Profile.VillaMoneyAmount);
			AssertNoErrors();
		}
	}

	[Fact]
	public void EscapeDuringTheBriefingLeavesTheLevelUnstarted()
	{
		Player();
		Level("b10", "toolRes1");
		Load("b10");
		Key(KeyCode.Escape);
		Work(3, "toolRes1");
		Assert.Equal("5", Stock()[0]);
		Assert.False(Shows("pauseButtonResume"));
		AssertNoErrors();
	}

	[Fact]
	public void X08BonusGoalIsCompletedByItsOwnSpots()
	{
		Player();
		LevelManager.Instance.GetById("x08").SeedMana = 10;
		Level("x08", "OnWaterXPlant1=flowerplant", "OnWaterXPlant2=flowerplant", "OnWaterXPlant3=flowerplant", "OnWaterXPlant4=flowerplant",
			"SpecialXPlant1=flowerplant", "SpecialXPlant2=flowerplant", "SpecialXPlant3=flowerplant",
			"PotXPlant1=flowerplant", "PotXPlant2=flowerplant", "PotXPlant3=flowerplant");
		Load("x08");
		StartLevel();
		Work(0, "OnWaterXPlant1", "OnWaterXPlant2", "OnWaterXPlant3", "OnWaterXPlant4", "SpecialXPlant1",
			"SpecialXPlant2", "SpecialXPlant3", "PotXPlant1", "PotXPlant2", "PotXPlant3");
		FastForward(80);
		Assert.Equal("0", Stock()[1]);
		Assert.Equal(new Color(0.4f, 1f, 0.4f), Find("goalBonus(Clone)").GetComponent<GuiBehavior>().Label.color);
		AssertNoErrors();
	}

	// The third goal passes the bar's end; the first, done, makes room, but not enough for it.
	[Fact]
	public void GoalTooLongForTheRoomMadeStaysHidden()
	{
		Player();
		string longGoal = "heal " + new string('x', 2000) + " 1";
		LevelManager.Instance.GetById("b10").Goal = new[] { "heal toolRes 1", "heal Leafs 1", longGoal };
		Level("b10", "toolRes1", "Leafs1");
		Load("b10");
		StartLevel();
		Assert.False(Shows("Finish 1 xxx"));
		Work(5, "toolRes1");
		Assert.True(Shows("Clear 1 leaves 0/1"));
		Assert.False(Shows("Finish 1 xxx"));
		AssertNoErrors();
	}

	// a01's second hint points at toolRes3, toolRes4 and seedRes1, which this a01 lacks.
	[Fact]
	public void HintOverMissingObjectsEndsTheTutorial()
	{
		Player();
		Level("a01", "toolRes1", "seedRes2");
		Load("a01");
		PastIntro();
		StartLevel();
		Wait(0.5f);
		Click("tutorialOkButton");
		Wait(1);
		Assert.Contains(Log, l => l.Contains("Tutorial object not found! Object name: toolRes3"));
		Assert.False(Shows("tutorialDesc"));
		Work(5, "toolRes1");
		Assert.Equal("1", Stock()[0]);
	}
}
