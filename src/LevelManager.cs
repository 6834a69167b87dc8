using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// The level table (data/levels.tsv). The level being played is the loaded scene, whose name is
/// the level id.
/// </summary>
public class LevelManager : Singleton<LevelManager>
{
	public class LevelData
	{
		public string Id;
		public string Next;
		public string SpecialValue;
		public string Time;
		public string Expert;
		public int Soundtrack;
		public string Ambient;
		public int ToolMana;
		public int SeedMana;
		public int WoodMana;
		public int RockMana;
		public int CashMana;
		public string[] Goal;
		public string BonusDesignGoal;
		public string IntroDialogue;
		public string OutroDialogue;
		public float RewardGold;
		public float RewardSilver;
		public int RewardBonus;
		public int DevScore;
		public string UnlockedBonuses;
		public string AvailablePlants;
		public int WoodStandLev;
		public int SeedStandLev;
		public int ToolStandLev;
		public int RockStandLev;
		public int GeneralStandLev;
		public int PierLev;
		public bool HappyEnd;
		public int VandalsMaxCount;
	}

	private Dictionary<string, LevelData> m_Levels;

	/// <summary>
	/// The id of the level being played: the loaded scene's name.
	/// </summary>
	public string LevelID
	{
		get { return Application.loadedLevelName; }
	}

	/// <summary>
	/// The row of the level being played; null outside level scenes.
	/// </summary>
	public LevelData CurrentLevel
	{
		get { return GetById(LevelID); }
	}

	/// <summary>
	/// The row for the id, or null for an unknown id.
	/// </summary>
	public LevelData GetById(string id)
	{
		if (m_Levels == null)
		{
			Load();
		}
		LevelData level;
		if (id == null || !m_Levels.TryGetValue(id, out level))
		{
			return null;
		}
		return level;
	}

	private void Load()
	{
		m_Levels = new Dictionary<string, LevelData>();
		foreach (DataLoader.Row row in DataLoader.Load("levels.tsv"))
		{
			LevelData level = new LevelData();
			level.Id = row["Id"];
			level.Next = row["Next"];
			level.SpecialValue = row["SpecialValue"];
			level.Time = row["Time"];
			level.Expert = row["Expert"];
			level.Soundtrack = row.Int("Soundtrack");
			level.Ambient = row["Ambient"];
			level.ToolMana = row.Int("ToolMana");
			level.SeedMana = row.Int("SeedMana");
			level.WoodMana = row.Int("WoodMana");
			level.RockMana = row.Int("RockMana");
			level.CashMana = row.Int("CashMana");
			level.Goal = row.List("Goal");
			level.BonusDesignGoal = row["BonusDesignGoal"];
			level.IntroDialogue = row["IntroDialogue"];
			level.OutroDialogue = row["OutroDialogue"];
			level.RewardGold = row.Float("RewardGold");
			level.RewardSilver = row.Float("RewardSilver");
			level.RewardBonus = row.Int("RewardBonus");
			level.DevScore = row.Int("DevScore");
			level.UnlockedBonuses = row["UnlockedBonuses"];
			level.AvailablePlants = row["AvailablePlants"];
			level.WoodStandLev = row.Int("WoodStandLev");
			level.SeedStandLev = row.Int("SeedStandLev");
			level.ToolStandLev = row.Int("ToolStandLev");
			level.RockStandLev = row.Int("RockStandLev");
			level.GeneralStandLev = row.Int("GeneralStandLev");
			level.PierLev = row.Int("PierLev");
			level.HappyEnd = row.Bool("HappyEnd");
			level.VandalsMaxCount = row.Int("VandalsMaxCount");
			m_Levels[level.Id] = level;
		}
	}
}
