/*
 * Reads six balance tables from the data folder and returns their rows by id. The first call to
 * any getter or to Villa runs Load, which fills every table in one pass, so callers never need to
 * load anything first. Each table is a dictionary keyed by the row's Id column; a later row with
 * the same Id replaces the earlier one. Find turns a missing or null id into null, so every getter
 * returns null for an unknown id.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// The balance tables: objects, creatures, resources, trophies, villa upgrades and bonuses
/// (data/balance_*.tsv). Every lookup of an id gives the same record, so changes made to a record
/// last for the whole process.
/// </summary>
public class BalanceManager : Singleton<BalanceManager>
{
	/// <summary>
	/// One row of balance_objects.tsv: what a click on the object costs and gives, who works on it
	/// and how long.
	/// </summary>
	public class ObjectData
	{
		public string Id;
		/// <summary>
		/// Taken from the row; when that column is empty, Load uses Id with its trailing digits cut
		/// off.
		/// </summary>
		public string BaseId;
		public string GoalType;
		public string SpawnType;
		public string SpecialTag;
		/// <summary>Indexed by ResourceType; negative is a cost, positive a gain.</summary>
		public int[] Costs;
		/// <summary>Indexed by SpecialResourceType; negative is a cost, positive a gain.</summary>
		public int[] SpecialCosts;
		public int ScoreExtra;
		/// <summary>In milliseconds.</summary>
		public float WorkTime;
		/// <summary>
		/// Number of creatures of each type the action needs, filled by Load from "Type:count"
		/// entries.
		/// </summary>
		public Dictionary<HumanResourceType, int> Creatures;
		public string WorkAnim;
		public Vector3 IndicatorOffset;
		public float IndicatorWidthSizeMod;

		/// <summary>The water the action needs, as a cost (negative).</summary>
		public int Water
		{
			// Reads one slot of SpecialCosts, so it works only after Load has filled that array.
			get { return SpecialCosts[(int)SpecialResourceType.Water]; }
		}

		public int Score
		{
			get { return SpecialCosts[(int)SpecialResourceType.Score]; }
		}
	}

	public class CreatureData
	{
		public string Id;
		public float Speed;
		public float ActionChance;
		public string RandomBehavior;
	}

	public class ResourceData
	{
		public string Id;
		public string Color;
		/// <summary>In milliseconds.</summary>
		public int MinTime;
		public int MaxTime;
	}

	public class TrophyData
	{
		public string Id;
		public string TrophyRealID;
		public string TrophyVariableName;
		public int TrophyForBronze;
		public int TrophyForSilver;
		public int TrophyForGold;
	}

	public class VillaData
	{
		public string Id;
		/// <summary>0 means the cost of the first variant.</summary>
		public int UpgradeCost;
		public string UpgradeRequirement;
		public string[] UpgradeControlling;
		public string UpgradeHideLayers;
		/// <summary>
		/// Null when the row's UpgradeIconPosition column is empty, which keeps "no icon position"
		/// apart from (0, 0).
		/// </summary>
		public Vector2? UpgradeIconPosition;
		public bool UpgradeWeddingReadiness;
		public float UpgradeCostumChoiceRadius;
	}

	public class BonusData
	{
		public string Id;
		/// <summary>In milliseconds.</summary>
		public float Duration;
		public float Cooldown;
		public float Modifier;
	}

	private Dictionary<string, ObjectData> m_Objects;

	private Dictionary<string, CreatureData> m_Creatures;

	private Dictionary<string, ResourceData> m_Resources;

	private Dictionary<string, TrophyData> m_Trophies;

	private Dictionary<string, VillaData> m_Villa;

	private Dictionary<string, BonusData> m_Bonuses;

	/// <summary>
	/// Every villa row, keyed by id.
	/// </summary>
	public Dictionary<string, VillaData> Villa
	{
		// Returns the loaded dictionary itself, so entries added or removed through it change what
		// GetVillaById finds.
		get
		{
			Load();
			return m_Villa;
		}
	}

	public ObjectData GetObjectById(string id)
	{
		Load();
		return Find(m_Objects, id);
	}

	public CreatureData GetCreatureById(string id)
	{
		Load();
		return Find(m_Creatures, id);
	}

	public ResourceData GetResourceById(string id)
	{
		Load();
		return Find(m_Resources, id);
	}

	public TrophyData GetTrophyById(string id)
	{
		Load();
		return Find(m_Trophies, id);
	}

	public BonusData GetBonusById(string id)
	{
		Load();
		return Find(m_Bonuses, id);
	}

	public VillaData GetVillaById(string id)
	{
		Load();
		return Find(m_Villa, id);
	}

	/// <summary>
	/// Looks the row up by the game object's name, so a villa object finds its data only if its
	/// name equals a row Id.
	/// </summary>
	public VillaData GetVillaData(GameObject go)
	{
		return GetVillaById(go.name);
	}

	/// <summary>
	/// Dictionary.TryGetValue throws on a null key, so a null id is checked first and gives null
	/// like an unknown id.
	/// </summary>
	private static T Find<T>(Dictionary<string, T> table, string id) where T : class
	{
		T value;
		if (id == null || !table.TryGetValue(id, out value))
		{
			return null;
		}
		return value;
	}

	/// <summary>
	/// Only m_Objects is tested, because every table is assigned in this same call; once it is set,
	/// the other getters skip loading.
	/// </summary>
	private void Load()
	{
		if (m_Objects != null)
		{
			return;
		}
		m_Objects = new Dictionary<string, ObjectData>();
		foreach (DataLoader.Row row in DataLoader.Load("balance_objects.tsv"))
		{
			ObjectData data = new ObjectData();
			data.Id = row["Id"];
			data.BaseId = row["BaseId"];
			if (data.BaseId.Length == 0)
			{
				// For example Id "stone03" with an empty BaseId gives BaseId "stone". An Id made
				// only of digits gives an empty BaseId.
				data.BaseId = data.Id.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
			}
			data.GoalType = row["GoalType"];
			data.SpawnType = row["SpawnType"];
			data.SpecialTag = row["SpecialTag"];
			data.Costs = row.Ints("Costs", 5);
			data.SpecialCosts = row.Ints("SpecialCosts", 6);
			data.ScoreExtra = row.Int("ScoreExtra");
			data.WorkTime = row.Float("WorkTime");
			data.Creatures = new Dictionary<HumanResourceType, int>();
			foreach (string entry in row.List("Creatures"))
			{
				string[] parts = entry.Split(':');
				// "Worker:2" sets two workers; a bare "Worker" sets one, and ToInt(1) also gives
				// one for an unreadable count. Enum.Parse throws on a type name that
				// HumanResourceType lacks. A repeated type keeps its last count.
				data.Creatures[(HumanResourceType)Enum.Parse(typeof(HumanResourceType), parts[0])] = parts.Length > 1 ? parts[1].ToInt(1) : 1;
			}
			data.WorkAnim = row["WorkAnim"];
			data.IndicatorOffset = Utils.ToVector3(row["IndicatorOffset"]);
			data.IndicatorWidthSizeMod = row.Float("IndicatorWidthSizeMod");
			// Keyed by Id, so a repeated Id in the file keeps only the last row.
			m_Objects[data.Id] = data;
		}

		m_Creatures = new Dictionary<string, CreatureData>();
		foreach (DataLoader.Row row in DataLoader.Load("balance_creatures.tsv"))
		{
			CreatureData data = new CreatureData();
			data.Id = row["Id"];
			data.Speed = row.Float("Speed");
			data.ActionChance = row.Float("ActionChance");
			data.RandomBehavior = row["RandomBehavior"];
			m_Creatures[data.Id] = data;
		}

		m_Resources = new Dictionary<string, ResourceData>();
		foreach (DataLoader.Row row in DataLoader.Load("balance_resources.tsv"))
		{
			ResourceData data = new ResourceData();
			data.Id = row["Id"];
			data.Color = row["Color"];
			data.MinTime = row.Int("MinTime");
			data.MaxTime = row.Int("MaxTime");
			m_Resources[data.Id] = data;
		}

		m_Trophies = new Dictionary<string, TrophyData>();
		foreach (DataLoader.Row row in DataLoader.Load("balance_trophies.tsv"))
		{
			TrophyData data = new TrophyData();
			data.Id = row["Id"];
			data.TrophyRealID = row["TrophyRealID"];
			data.TrophyVariableName = row["TrophyVariableName"];
			data.TrophyForBronze = row.Int("TrophyForBronze");
			data.TrophyForSilver = row.Int("TrophyForSilver");
			data.TrophyForGold = row.Int("TrophyForGold");
			m_Trophies[data.Id] = data;
		}

		m_Villa = new Dictionary<string, VillaData>();
		foreach (DataLoader.Row row in DataLoader.Load("balance_villa.tsv"))
		{
			VillaData data = new VillaData();
			data.Id = row["Id"];
			data.UpgradeCost = row.Int("UpgradeCost");
			data.UpgradeRequirement = row["UpgradeRequirement"];
			data.UpgradeControlling = row.List("UpgradeControlling");
			data.UpgradeHideLayers = row["UpgradeHideLayers"];
			// Without this check the field would stay null; an empty column is never passed to
			// Utils.ToVector2.
			if (row["UpgradeIconPosition"].Length > 0)
			{
				data.UpgradeIconPosition = Utils.ToVector2(row["UpgradeIconPosition"]);
			}
			data.UpgradeWeddingReadiness = row.Bool("UpgradeWeddingReadiness");
			data.UpgradeCostumChoiceRadius = row.Float("UpgradeCostumChoiceRadius");
			m_Villa[data.Id] = data;
		}

		// Bonuses are the last table filled; each later lookup reads the dictionaries built above
		// and never reloads them.
		m_Bonuses = new Dictionary<string, BonusData>();
		foreach (DataLoader.Row row in DataLoader.Load("balance_bonuses.tsv"))
		{
			BonusData data = new BonusData();
			data.Id = row["Id"];
			data.Duration = row.Float("Duration");
			data.Cooldown = row.Float("Cooldown");
			data.Modifier = row.Float("Modifier");
			m_Bonuses[data.Id] = data;
		}
	}
}
