/*
 * Drives the game's menus through a test host as a player would, by clicking named objects, typing
 * and pressing keys, then checks the shown text, the log, the loaded scene and the save files. The
 * abstract base adds helpers on top of GameTest: it builds a main menu with the given players,
 * restarts on the same data folder, and saves profile changes before loading a scene. A test can
 * set up state by editing Profile directly, but only SaveAndLoad or a restart makes the game read
 * it back. Restart keeps the files under DataPath, so each test can check that a change survives a
 * fresh start.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// What the menu tests share: the save folder and the ways a player gets to a menu.
/// </summary>
public abstract class MenuTest : GameTest
{
	protected string Saves { get { return Path.Combine(DataPath, "Saves"); } }

	// The saved files whose names start and end so, in name order.
	protected string[] Files(string start, string end = "")
	{
		// OrderBy uses the default string comparison, so the order is by text, not by number:
		// Anna_10.sav sorts before Anna_8.sav.
		return Directory.GetFiles(Saves).Select(Path.GetFileName).Where(f => f.StartsWith(start) && f.EndsWith(end)).OrderBy(f => f).ToArray();
	}

	// Clears the name box once it takes input, types a name, then Enter.
	protected void EnterName(string name)
	{
		// Without this pause the typed keys would arrive before the name box takes input.
		Wait(0.6f);
		// Twelve backspaces clear up to twelve characters already in the box before the name goes
		// in.
		Type(new string('\b', 12) + name);
		Key(KeyCode.Return);
	}

	// The main menu of a fresh install with these players created in turn (the last is current).
	protected void MainMenuWith(params string[] players)
	{
		Load("mainMenu");
		for (int i = 0; i < players.Length; i++)
		{
			// The first name goes into the box a fresh install shows at once, and later names go
			// through the player list's create button.
			if (i > 0)
			{
				Click("mmChangePlayerButton");
				Click("playerListCreateBtn");
			}
			EnterName(players[i]);
			// Selecting makes the new player current, so the last name given ends up welcomed.
			if (i > 0)
				Click("playerListSelectBtn");
		}
	}

	// The game started again on the same data folder.
	protected void Restart(string scene = "mainMenu")
	{
		// The reset leaves the files under DataPath, so the next Load reads what the last run
		// saved.
		Host.Reset();
		Load(scene);
	}

	// Profile state a player reaches by playing, stored the game's own way before the next scene.
	protected SaveData Profile { get { return SaveManager.Instance.ProfileData; } }

	/// <summary>
	/// Edits made through Profile reach the game only once they are written here, before the scene
	/// loads and reads them.
	/// </summary>
	protected void SaveAndLoad(string scene)
	{
		SaveManager.Instance.SaveProfile();
		Load(scene);
	}
}

/// <summary>
/// The menu jobs, played as a player does from the splash or the main menu.
/// </summary>
public partial class MenuTests : MenuTest
{
	[Fact]
	public void SplashScreensLeadToTheMainMenu()
	{
		Host.Start(Scenes.First);
		// The splash is expected at three seconds and the main menu by seven in all.
		Wait(3);
		Assert.Equal("splash", Application.loadedLevelName);
		Wait(4);
		Assert.Equal("mainMenu", Application.loadedLevelName);
		Assert.True(Shows("Enter your name"));
		AssertNoErrors();
	}

	[Fact]
	public void LoadingScreenShowsWhileTheMenuLoads()
	{
		Host.Start(Scenes.First);
		// This steps at most 600 frames until the loading text appears, so a missing loading
		// screen fails the next assert instead of hanging.
		for (int i = 0; i < 600 && !Shows("Loading..."); i++)
			Host.Step();
		Assert.True(Shows("Loading..."));
		Host.Step(3);
		Assert.Equal("mainMenu", Application.loadedLevelName);
		Assert.False(Shows("Loading..."));
		Assert.Contains("Loading level: mainMenu", Log);
	}

	[Fact]
	public void FirstProfileIsCreatedFromTheNameTyped()
	{
		MainMenuWith("Anna");
		Assert.True(Shows("Welcome, Anna!"));
		Assert.False(Shows("Enter your name"));
		// A first player's save is numbered 1.
		Assert.Equal(new[] { "Anna_1.sav" }, Files("", ".sav"));
		Restart();
		Assert.True(Shows("Welcome, Anna!"));
		AssertNoErrors();
	}

	[Fact]
	public void EmptyOrDuplicateNameIsRefused()
	{
		MainMenuWith("Anna");
		Click("mmChangePlayerButton");
		Click("playerListCreateBtn");
		EnterName("");
		Click("playerCreateBtn");
		Assert.True(Shows("Enter your name"));
		// A lowercase copy of an existing name is also expected to be refused.
		Type("anna");
		Key(KeyCode.Return);
		Click("playerCreateBtn");
		Assert.True(Shows("Enter your name"));
		Assert.Equal(new[] { "Anna_1.sav" }, Files("", ".sav"));
		AssertNoErrors();
	}

	[Fact]
	public void SwitchingProfilesWelcomesTheOtherPlayer()
	{
		MainMenuWith("Anna", "Bob");
		Assert.True(Shows("Welcome, Bob!"));
		Click("mmChangePlayerButton");
		Assert.True(Shows("playerListButton2: Bob"));
		Click("playerListButton1");
		Click("playerListSelectBtn");
		Assert.True(Shows("Welcome, Anna!"));
		Restart();
		Assert.True(Shows("Welcome, Anna!"));
		AssertNoErrors();
	}

	[Fact]
	public void DeletingAProfileRemovesItAndItsFiles()
	{
		MainMenuWith("Anna", "Bob");
		Click("mmChangePlayerButton");
		// Bob is current, so the delete applies to him.
		Click("playerListDeleteBtn");
		Assert.True(Shows("Delete this player?"));
		Click("confirmYes");
		Assert.False(Shows("playerListButton2"));
		Assert.True(Shows("playerListButton1: Anna"));
		Assert.Empty(Files("Bob"));
		Click("playerListSelectBtn");
		Assert.True(Shows("Welcome, Anna!"));
		Restart();
		Click("mmChangePlayerButton");
		Assert.False(Shows("Bob"));
		AssertNoErrors();
	}

	[Fact]
	public void SettingsChangedAreKept()
	{
		MainMenuWith("Anna");
		Click("mmOptionsButton");
		Assert.True(Shows("Music"));
		Click("profileMenuSettingsMusicMute");
		// The slider drag is expected to leave the volume at 0.25, checked to two decimals after
		// the restart.
		Program.Run("drag", "profileMenuSettingsMusic -50");
		Click("profileMenuButtonOK");
		Assert.False(Shows("Music"));
		Restart();
		Assert.True(SaveManager.Instance.IsMuteMusic);
		Assert.Equal(0.25f, SaveManager.Instance.MusicVolume, 2);
		Click("mmOptionsButton");
		// The tick's renderer shows that the restored mute state also reaches the switch in the
		// menu.
		Assert.True(Find("profileMenuSettingsMusicMute").transform.FindChild("profileMenuSwitchTick").renderer.enabled);
		AssertNoErrors();
	}

	[Fact]
	public void CreditsOpenAndClose()
	{
		MainMenuWith("Anna");
		Click("mmCreditsButton");
		Assert.True(Shows("Thanks for playing."));
		Click("creditsClose");
		Assert.False(Shows("Thanks for playing."));
		Click("mmCreditsButton");
		Assert.True(Shows("Thanks for playing."));
		AssertNoErrors();
	}

	// Application.Quit ends the world of a process, so the start program runs as a child.
	[Fact]
	public void QuitAsksForConfirmation()
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Start.dll") + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		// The child process uses the same data folder as this test.
		start.Environment["GAME_DATA_PATH"] = DataPath;
		string output;
		using (Process p = Process.Start(start))
		{
			// The script reaches the main menu and names the player. It tries quit and refuses,
			// then tries again and confirms, with a show after each step.
			p.StandardInput.Write("wait 7\ntype \\b\\b\\b\\b\\b\\bAnna\nkey Return\nclick mmQuitButton\nshow\nclick confirmNo\nshow\n" +
				"click mmQuitButton\nclick confirmYes\nshow\n");
			// Closing input ends the script, so ReadToEnd can return once the child exits.
			p.StandardInput.Close();
			output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
		}
		// The echoed confirm commands split the output in three: before confirmNo, between the
		// two, and after confirmYes.
		string[] parts = output.Split("> click confirm");
		Assert.Equal(3, parts.Length);
		Assert.Contains("Quit the game?", parts[0]);
		Assert.Contains("Welcome, Anna!", parts[1]);
		Assert.DoesNotContain("Quit the game?", parts[1]);
		Assert.Contains("run ended", parts[2]);
		// The last show must not run, because the game quit first.
		Assert.DoesNotContain("> show", parts[2]);
	}

	[Fact]
	public void IntroPlaysOnTheFirstStartOnly()
	{
		MainMenuWith("Anna");
		Click("mmStartButton");
		Assert.Contains("CutsceneMenu: playing CutIntro", Log);
		Assert.Equal("levelMenu", Application.loadedLevelName);
		Restart();
		// Clearing the log keeps the first run's intro entry from counting.
		Log.Clear();
		Click("mmStartButton");
		Assert.DoesNotContain("CutsceneMenu: playing CutIntro", Log);
		Assert.Equal("levelMenu", Application.loadedLevelName);
		AssertNoErrors();
	}

	[Fact]
	public void LevelMapShowsUnlockedLevelsAndStartsTheSelectedOne()
	{
		MainMenuWith("Anna");
		// With the intro seen, a01 done and a02 open, a03 should stay hidden.
		Profile.IntroViewed = true;
		Profile.GetLevelData("a01").LevelCompleted = true;
		Profile.GetLevelData("a02").LevelUnlocked = true;
		SaveAndLoad("mainMenu");
		Click("mmStartButton");
		Wait(0.5f);
		// The map shows a tutorial that must be dismissed before the region takes a click.
		Click("tutorialOkButton");
		Click("regionA");
		Wait(1);
		Assert.NotNull(Find("levelBtna01"));
		Assert.NotNull(Find("levelBtna02"));
		Assert.Null(Find("levelBtna03"));
		Click("levelBtna02");
		// The indicator moves over the selected level button.
		Assert.Equal(Find("levelBtna02").transform.position.x, Find("levelIndicator").transform.position.x);
		Assert.True(Shows("subtitle: Level a02"));
		Assert.True(Shows("Not completed yet"));
		Click("levelBtna01");
		Click("levelPlayButton");
		Assert.Contains("Loading level: a01", Log);
		Assert.Equal("a01", Application.loadedLevelName);
		AssertNoErrors();
	}

	[Fact]
	public void TrophyScreenDescribesTheTrophyPointedAt()
	{
		MainMenuWith("Anna");
		Profile.UnlockTrophy("trophyRealVilla", 1);
		SaveAndLoad("levelMenu");
		Click("levelTrophiesButton");
		Assert.Equal("trophyMenu", Application.loadedLevelName);
		Hover("trophyRealVilla");
		Assert.True(Shows("trophyDescTitle: trophyRealVilla (level 1)"));
		// Pointing at something that is not a trophy clears the description.
		Hover("trophyText");
		Assert.False(Shows("trophyDescTitle"));
		Click("trophyMapButton");
		Assert.Equal("levelMenu", Application.loadedLevelName);
		AssertNoErrors();
	}

	[Fact]
	public void VillaUpgradeBoughtRaisesWeddingReadiness()
	{
		MainMenuWith("Anna");
		Profile.VillaMoneyAmount = 1000;
		SaveAndLoad("levelMenu");
		// e10 just won: the villa tells that it is not ready yet
		VillaGui.m_StartDialog = true;
		Click("levelVillaButton");
		Wait(1);
		Assert.True(Shows("The villa is not ready yet."));
		Click("dialogueMenu");
		Wait(1);
		Assert.True(Shows("Money: 1000"));
		Assert.True(Shows("Wedding readiness: 0%"));
		Click("villaStoreButton");
		Wait(0.5f);
		Click("villaBuyButton(Clone)");
		Click("choice1");
		Click("villaIconBuy");
		// The upgrade costs 800, so 1000 leaves 200.
		Assert.True(Shows("Money: 200"));
		// one of the 13 upgrades the player buys for the wedding
		Assert.True(Shows("Wedding readiness: 7%"));
		Restart("villaMenu");
		Assert.True(Shows("Money: 200"));
		Assert.True(Profile.HasUpgrade("villauphousebase1"));
		AssertNoErrors();
	}

	[Fact]
	public void SelectWithNoPlayerLeftWaitsForANewName()
	{
		MainMenuWith("Anna");
		Click("mmChangePlayerButton");
		Click("playerListDeleteBtn");
		Click("confirmYes");
		// With no players left, selecting brings up the name box instead of the menu.
		Click("playerListSelectBtn");
		Assert.True(Shows("Enter your name"));
		EnterName("Bob");
		Assert.True(Shows("playerListButton1: Bob"));
		Click("playerListSelectBtn");
		Assert.True(Shows("Welcome, Bob!"));
		AssertNoErrors();
	}

	[Fact]
	public void DefaultSettingsApplyTheHighestResolution()
	{
		MainMenuWith("Anna");
		Click("mmOptionsButton");
		Click("profileMenuButtonDefault");
		// Default settings pick 1920 wide, full screen.
		Assert.Equal(1920, Screen.width);
		Assert.True(Screen.fullScreen);
		AssertNoErrors();
	}

	[Fact]
	public void VillaBuyButtonsHiddenAtOnceTakeNoClick()
	{
		MainMenuWith("Anna");
		Profile.VillaMoneyAmount = 1000;
		SaveAndLoad("villaMenu");
		Click("villaStoreButton");
		Click("villaBackButton");
		Wait(0.5f);
		// The store is closed half a second before this click, so the hidden buy button must not
		// open its cost.
		Click("villaBuyButton(Clone)");
		Assert.False(Shows("Cost: 800"));
		AssertNoErrors();
	}

	// The CE trophy screen, as the map's trophy button opens it in the CE variant.
	[Fact]
	public void EscapeLeavesTheCETrophyScreenForTheCEMap()
	{
		MainMenuWith("Anna");
		// The CE scene name is mapped onto the ordinary trophy scene, so Escape is expected to go
		// to the CE map.
		Host.RegisterScene("CEtrophyMenu", Scenes.TrophyMenu);
		Load("CEtrophyMenu");
		Key(KeyCode.Escape);
		Assert.Equal("CElevelMenu", Application.loadedLevelName);
	}
}
