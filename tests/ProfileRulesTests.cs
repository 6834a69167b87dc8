using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public partial class MenuTests
{
	/// <summary>
	/// The rules the menus rest on: profile and settings files with their numbered backups.
	/// </summary>
	public class ProfileRules : MenuTest
	{
		// A save left unreadable, as by a crash while writing.
		void Corrupt(params string[] files)
		{
			foreach (string file in files)
				File.WriteAllText(Path.Combine(Saves, file), "not a save");
		}

		// The highest number among the saved files of that name.
		int Newest(string start)
		{
			return Files(start).Max(f => int.Parse(f.Substring(start.Length, f.IndexOf('.') - start.Length)));
		}

		[Fact]
		public void SavesAreNumberedAndOnlyTheNewestKept()
		{
			MainMenuWith("Anna");
			Assert.Equal(new[] { "Anna_1.sav" }, Files("Anna_"));
			// Before a save is written the oldest beyond five is deleted, and so on loading.
			for (int i = 0; i < 12; i++)
				SaveManager.Instance.SaveProfile();
			Assert.Equal(new[] { "Anna_10.sav", "Anna_11.sav", "Anna_12.sav", "Anna_13.sav", "Anna_8.sav", "Anna_9.sav" }, Files("Anna_"));
			Restart();
			Assert.Contains("Loading profile: Anna_13.sav", Log);
			Assert.Equal(new[] { "Anna_10.sav", "Anna_11.sav", "Anna_12.sav", "Anna_13.sav", "Anna_9.sav" }, Files("Anna_"));
			AssertNoErrors();
		}

		[Fact]
		public void UnreadableNewestProfileFallsBackToTheSaveBefore()
		{
			MainMenuWith("Anna");
			Profile.VillaMoneyAmount = 100;
			SaveManager.Instance.SaveProfile();
			Profile.VillaMoneyAmount = 200;
			SaveManager.Instance.SaveProfile();
			Corrupt("Anna_3.sav");
			Restart();
			Assert.Contains("Loading profile: Anna_2.sav", Log);
			Assert.Equal(100, Profile.VillaMoneyAmount);
			Assert.True(Shows("Welcome, Anna!"));
			// None readable: a new profile, saved after the newest number.
			Corrupt(Files("Anna_"));
			Restart();
			Assert.Equal(0, Profile.VillaMoneyAmount);
			Assert.True(Profile.GetLevelData("a01").LevelUnlocked);
			Assert.Contains("Anna_4.sav", Files("Anna_"));
			Restart();
			Assert.Contains("Loading profile: Anna_4.sav", Log);
		}

		[Fact]
		public void UnreadableNewestSettingsFileFallsBackToTheOneBefore()
		{
			MainMenuWith("Anna");
			Click("mmOptionsButton");
			Click("profileMenuSettingsMusicMute");
			Click("profileMenuButtonOK");
			Click("mmOptionsButton");
			Click("profileMenuSettingsFXMute");
			Click("profileMenuButtonOK");
			Corrupt("Main_" + Newest("Main_") + ".dat");
			Restart();
			Assert.True(SaveManager.Instance.IsMuteMusic);
			Assert.False(SaveManager.Instance.IsMuteFX);
			Assert.True(Shows("Welcome, Anna!"));
			// None readable: default settings and no player, so the name is asked for again.
			int newest = Newest("Main_");
			Corrupt(Files("Main_"));
			Restart();
			Assert.False(SaveManager.Instance.IsMuteMusic);
			Assert.True(Shows("Enter your name"));
			Assert.Equal(newest + 1, Newest("Main_"));
		}

		[Fact]
		public void DeletingAPlayerRemovesAllItsSavesAndNoOneElses()
		{
			MainMenuWith("Ann", "Anna", "Anna 2");
			Click("mmChangePlayerButton");
			Click("playerListButton2");
			Click("playerListSelectBtn");
			SaveManager.Instance.SaveProfile();
			SaveManager.Instance.SaveProfile();
			Assert.Equal(3, Files("Anna_").Length);
			Click("mmChangePlayerButton");
			Click("playerListDeleteBtn");
			Click("confirmYes");
			Assert.Empty(Files("Anna_"));
			Assert.NotEmpty(Files("Ann_"));
			Assert.NotEmpty(Files("Anna 2_"));
			Assert.True(Shows("playerListButton1: Ann"));
			Assert.True(Shows("playerListButton2: Anna 2"));
			// The first of the list deleted: the next one takes its place as the current player.
			Click("playerListDeleteBtn");
			Click("confirmYes");
			Assert.Empty(Files("Ann_"));
			Restart();
			Assert.True(Shows("Welcome, Anna 2!"));
			// The last player deleted: a name is asked for, now and after a restart.
			Click("mmChangePlayerButton");
			Click("playerListDeleteBtn");
			Click("confirmYes");
			Assert.True(Shows("Enter your name"));
			Assert.Empty(Files("", ".sav"));
			Restart();
			Assert.True(Shows("Enter your name"));
			AssertNoErrors();
		}
	}

	/// <summary>
	/// The rules of the level map: which levels, regions and memorials a profile opens.
	/// </summary>
	public class LevelMapRules : MenuTest
	{
		// The map of a player whose levels a01..a06 are completed, each as given; region A is
		// open at once when unlocked.
		void MapAfter(bool regionUnlocked, System.Action<int, SaveData.ProfileLevelData> each)
		{
			MainMenuWith("Anna");
			Profile.MapTutorialSeen = true;
			if (regionUnlocked)
				Profile.UnlockRegion("RegionA");
			for (int i = 0; i < 6; i++)
			{
				SaveData.ProfileLevelData level = Profile.GetLevelData("a0" + (i + 1));
				level.LevelUnlocked = level.LevelCompleted = true;
				each(i, level);
			}
			SaveAndLoad("levelMenu");
		}

		// The special level opens when every other level of its region has gold, or every one has
		// its bonus; not when each level has one of the two.
		[Theory]
		[InlineData(6, 0, true)]
		[InlineData(0, 6, true)]
		[InlineData(5, 5, false)]
		public void SpecialLevelOpensOnAllGoldOrAllBonuses(int golds, int bonuses, bool opens)
		{
			// gold on the first levels, bonuses on the last
			MapAfter(true, (i, l) => { l.GoldRewardEarned = i < golds; l.BonusRewardEarned = i >= 6 - bonuses; });
			Hover("levelBtna07");
			Assert.Equal(!opens, Shows("score: Bonus level / locked"));
			Click("levelBtna07");
			Assert.Equal(opens, Find("levelIndicator").transform.position.x == Find("levelBtna07").transform.position.x);
			Restart("levelMenu");
			Assert.Equal(opens, Profile.GetLevelData("a07").LevelUnlocked);
			AssertNoErrors();
		}

		[Fact]
		public void RegionIsUnlockedOnTheFirstVisitAndOpensOnTheNext()
		{
			MapAfter(false, (i, l) => l.LevelCompleted = l.LevelUnlocked = i == 0);
			Assert.Null(Find("levelBtna01"));
			Assert.Equal(Find("regionA").transform.position.x, Find("levelIndicator").transform.position.x);
			Hover("regionA");
			Assert.True(Shows("Levels completed: 1/7"));
			Restart("levelMenu");
			Assert.NotNull(Find("levelBtna01"));
			Assert.True(Shows("Back"));
			Click("levelBackButton");
			Wait(1);
			Assert.Null(Find("levelBtna01"));
			AssertNoErrors();
		}

		[Fact]
		public void MemorialStandsOnceEveryNormalLevelOfTheRegionIsCompleted()
		{
			MapAfter(true, (i, l) => l.LevelCompleted = i < 5);
			Assert.Null(Find("memorialA"));
			Profile.GetLevelData("a06").LevelCompleted = true;
			SaveAndLoad("levelMenu");
			Assert.NotNull(Find("memorialA"));
			Restart("levelMenu");
			Assert.True(Profile.IsMemorialUnlocked("memorialA"));
			AssertNoErrors();
		}

		[Fact]
		public void FullAccessShowsEveryLevel()
		{
			MapAfter(true, (i, l) => l.LevelUnlocked = l.LevelCompleted = i == 0);
			Assert.Null(Find("levelBtna02"));
			Profile.FullAcess = true;
			SaveAndLoad("levelMenu");
			Assert.NotNull(Find("levelBtna06"));
			AssertNoErrors();
		}
	}
}
