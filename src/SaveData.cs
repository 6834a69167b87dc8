/*
 * Holds one player's saved progress and converts it to and from a SerializationInfo through
 * ISerializable. It covers villa state, tutorial flags, per-level results, trophy counters and
 * tiers, and unlocked upgrades, regions and memorials. Each of the two classes writes its values
 * under string keys in GetObjectData and reads them back by the same keys in a deserialization
 * constructor. That constructor first runs the parameterless one, so defaults fill in anything an
 * older save lacks. The two dictionaries are flattened into a count key plus indexed keys.
 * GetLevelData and GetTrophyLevel create missing entries on demand, and UnlockTrophy and
 * UnlockMemorial ask SaveManager to save after a change.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class SaveData : ISerializable
{
	/// <summary>
	/// Per-level record stored in ProfileLevelsData under a level name. It is written as a nested
	/// object and rebuilt through its own GetObjectData and deserialization constructor pair.
	/// </summary>
	[Serializable]
	public class ProfileLevelData : ISerializable
	{
		/// <summary>
		/// Defaults for a level with no saved record: every flag false and score 0.
		/// BestCompletionTime starts at float.MaxValue, so any finite time is smaller than it, and
		/// debug starts true.
		/// </summary>
		public ProfileLevelData()
		{
			LevelUnlocked = false;
			LevelCompleted = false;
			BonusRewardEarned = false;
			GoldRewardEarned = false;
			SilverRewardEarned = false;
			BestLevelScore = 0;
			BestCompletionTime = float.MaxValue;
			DevScoreBeaten = false;
			CoinsOnLevelCleared = false;
			CoinsBuoysOnLevelCleared = false;
			ChestFound = false;
			TrophyCoinFrenzyFriendsOnLevel = false;
			ThiefModeCaughtOnLevel = false;
			
			debug = true;
		}
		
		/// <summary>
		/// Chains to this() so any key not read keeps its default. The thirteen keys before the try
		/// are required, and a missing one throws SerializationException out of the constructor.
		/// LevelJustUnlocked and debug share one try, so if LevelJustUnlocked is absent, debug is
		/// not read and stays true. If only debug is absent, the LevelJustUnlocked value already
		/// read is kept.
		/// </summary>
		public ProfileLevelData(SerializationInfo info, StreamingContext ctxt) : this()
		{
			LevelUnlocked = (bool)info.GetValue("LevelUnlocked", typeof(bool));
			LevelCompleted = (bool)info.GetValue("LevelCompleted", typeof(bool));
			BonusRewardEarned = (bool)info.GetValue("BonusRewardEarned", typeof(bool));
			GoldRewardEarned = (bool)info.GetValue("GoldRewardEarned", typeof(bool));
			SilverRewardEarned = (bool)info.GetValue("SilverRewardEarned", typeof(bool));
			BestLevelScore = (int)info.GetValue("BestLevelScore", typeof(int));
			BestCompletionTime = (float)info.GetValue("BestCompletionTime", typeof(float));
			DevScoreBeaten = (bool)info.GetValue("DevScoreBeaten", typeof(bool));
			CoinsOnLevelCleared = (bool)info.GetValue("CoinsOnLevelCleared", typeof(bool));
			CoinsBuoysOnLevelCleared = (bool)info.GetValue("CoinsBuoysOnLevelCleared", typeof(bool));
			ChestFound = (bool)info.GetValue("ChestFound", typeof(bool));
			TrophyCoinFrenzyFriendsOnLevel = (bool)info.GetValue("TrophyCoinFrenzyFriendsOnLevel", typeof(bool));
			ThiefModeCaughtOnLevel = (bool)info.GetValue("ThiefModeCaughtOnLevel", typeof(bool));
			try{LevelJustUnlocked = (bool)info.GetValue("LevelJustUnlocked", typeof(bool));
				debug = (bool)info.GetValue("debug", typeof(bool));
			}catch(SerializationException){
				
			}

		}
		
		public bool LevelUnlocked {get;set;}
		public bool LevelCompleted {get;set;}
		public bool BonusRewardEarned {get;set;}
		public bool GoldRewardEarned {get;set;}
		public bool SilverRewardEarned {get;set;}
		public int BestLevelScore {get;set;}
		public float BestCompletionTime {get;set;}
		public bool DevScoreBeaten {get;set;}
		public bool CoinsOnLevelCleared {get;set;}
		public bool CoinsBuoysOnLevelCleared {get;set;}
		public bool ChestFound {get;set;}
		public bool TrophyCoinFrenzyFriendsOnLevel {get;set;}
		public bool ThiefModeCaughtOnLevel {get;set;}
		public bool LevelJustUnlocked {get;set;}
		public bool debug {get;set;}
		
		/// <summary>
		/// Writes each property under a key equal to its name. These keys must stay identical to
		/// the ones the deserialization constructor reads, since lookups are by name and a renamed
		/// key is treated as missing.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("LevelUnlocked", LevelUnlocked);
			info.AddValue("LevelCompleted", LevelCompleted);
			info.AddValue("BonusRewardEarned", BonusRewardEarned);
			info.AddValue("GoldRewardEarned", GoldRewardEarned);
			info.AddValue("SilverRewardEarned", SilverRewardEarned);
			info.AddValue("BestLevelScore", BestLevelScore);
			info.AddValue("BestCompletionTime", BestCompletionTime);
			info.AddValue("DevScoreBeaten", DevScoreBeaten);
			info.AddValue("CoinsOnLevelCleared", CoinsOnLevelCleared);
			info.AddValue("CoinsBuoysOnLevelCleared", CoinsBuoysOnLevelCleared);
			info.AddValue("ChestFound", ChestFound);
			info.AddValue("TrophyCoinFrenzyFriendsOnLevel", TrophyCoinFrenzyFriendsOnLevel);
			info.AddValue("ThiefModeCaughtOnLevel", ThiefModeCaughtOnLevel);
			info.AddValue("LevelJustUnlocked", LevelJustUnlocked);
			info.AddValue("debug", debug);
		}
	}
	
	#region Variable
	/// <summary>
	/// Maps a trophy name to the highest tier unlocked so far; UnlockTrophy only ever raises a
	/// stored tier. It is saved as TrophyCount plus TrophyName{i} and TrophyValue{i} pairs.
	/// </summary>
	private Dictionary<string, int> TrophyBase = new Dictionary<string, int>();
	/// <summary>
	/// Keyed by level name. Entries appear lazily through GetLevelData or from a loaded save.
	/// </summary>
	private Dictionary<string, ProfileLevelData> ProfileLevelsData = new Dictionary<string, ProfileLevelData>();
	/// <summary>
	/// AddUpgrade stores names lowercased, and HasUpgrade matches them by substring rather than by
	/// equality.
	/// </summary>
	private List<string> VillaUpgrades = new List<string>();
	/// <summary>
	/// Names are trimmed before being added, and UnlockRegion skips duplicates.
	/// </summary>
	private List<string> RegionsUnlocked = new List<string>();
	/// <summary>
	/// Saved and loaded under the key "MemorialsViewed", not under the field's own name; both sides
	/// must keep that key.
	/// </summary>
	private List<string> MemorialsUnlocked = new List<string>();
	#endregion

	#region Variable quick access
	public int VillaMoneyAmount {get;set;}
	public bool VillaUnlocked {get;set;}
	public bool VillaTutorialSeen {get;set;}
	public bool VillaFirstTime {get;set;}
	public bool MapTutorialSeen {get;set;}
	
	public string SelectedLevel {get;set;}
	public int TrophyBonusesUsed {get;set;}
	public int TrophyGoldCount {get;set;}
	public int TrophyBonusCount {get;set;}
	public int TrophyDevRecordCount {get;set;}
	public int TrophyEarnedCount {get;set;}
	public int TrophyResourceCount {get;set;}
	public int TrophyPlantCount {get;set;}
	public int TrophyWateringCount {get;set;}
	public int TrophyTrader {get;set;}
	public int TrophyVillaUpgrades {get;set;}
	public int TrophyBuildingsCount {get;set;}
	public int TrophyUpgradesCount {get;set;}
	public int TrophyDecorativesCount {get;set;}
	public int TrophyAltarCount {get;set;}
	public int TrophyPierCount {get;set;}
	public int TrophyTimeCount {get;set;}
	public int TrophyGhostCount {get;set;}
	public int TrophyAnimalCount {get;set;}
	public int TrophyVandalCount {get;set;}
	public int TrophyRubbleCount {get;set;}
	public int TrophyTNTCount {get;set;}
	public int TrophyWatertankRefillCount {get;set;}
	public int TrophySwitcherCount {get;set;}
	public int TrophyCoinsOnLevelsCollected {get;set;}
	public int TrophyChestsCollectedA {get;set;}
	public int TrophyChestsCollectedB {get;set;}
	public int TrophyChestsCollectedC {get;set;}
	public int TrophyChestsCollectedD {get;set;}
	public int TrophyChestsCollectedE {get;set;}
	public int TrophyScorpionStingCount {get;set;}
	public int TrophyThiefModeCaught {get;set;}
	public int TrophyCoinFrenzyFriends {get;set;}
	public int TrophyCrowCount {get;set;}
	public int TrophyBurglarCount {get;set;}
	public int TrophySpecialLevelCount {get;set;}
	public int TrophyBoatshackCount {get;set;}
	public int TrophyWaspCount {get;set;}
	public int TrophyWorkerStandCount {get;set;}
	public int TrophyWorkbenchCount {get;set;}
	public int TrophyDiveCount {get;set;}
	public int TrophyOxygenCount {get;set;}
	public int TrophyWeddingReadinesCount {get;set;}
	public int TrophyCoinsBuoysOnLevelsCollected {get;set;}
	public int TrophyChestsCollectedAB {get;set;}
	/// <summary>
	/// A new profile has eight entries. A loaded save replaces the whole array with whatever length
	/// was stored.
	/// </summary>
	public bool[] TrophyAllBonussUsed {get;set;}
	public int TrophyNicoleCount {get;set;}
	
	// CE
	public int TrophyCEGoldCount {get;set;}
	public int TrophyCEBonusCount {get;set;}
	public int TrophyCEDevRecordCount {get;set;}
	public int TrophyCECatStatueCount {get;set;}
	public int TrophyCEOxygensCount {get;set;}
	public int TrophyCEGhostsCount {get;set;}
	public int TrophyCECoinsOnLevelsCollected {get;set;}
	public float TimePlayed {get;set;}

	public bool IntroViewed {get;set;}
	public bool CEIntroViewed {get;set;}

	public bool FullAcess{get;set;}
	#endregion
	
	#region Save Serialization Methodes
	/// <summary>
	/// The deserialization constructor also runs this through this(), so each value set here is
	/// what a key missing from an older save falls back to. SelectedLevel starts at "a01" and the
	/// villa starts unlocked.
	/// </summary>
	public SaveData()
	{
		// If this save data object is completely new, ensure it's values are filled with default values.
		
		// VILLA DATA
		VillaMoneyAmount = 0;
		VillaUnlocked = true; // Starting Villa is unlocked
		VillaTutorialSeen = false;
		VillaFirstTime = false;
		MapTutorialSeen = false;
		RegionsUnlocked = new List<string>();
		
		// Trophy data
		SelectedLevel = "a01";
		TrophyBonusesUsed = 0;
		TrophyDevRecordCount = 0;
		TrophyGoldCount = 0;
		TrophyBonusCount = 0;
		TrophyEarnedCount = 0;
		TrophyResourceCount = 0;
		TrophyPlantCount = 0;
		TrophyWateringCount = 0;
		TrophyTrader = 0;
		TrophyVillaUpgrades = 0;
		TrophyBuildingsCount = 0;
		TrophyDecorativesCount = 0;
		TrophyUpgradesCount = 0;
		TrophyAltarCount = 0;
		TrophyPierCount = 0;
		TrophyTimeCount = 0;
		TrophyAnimalCount = 0;
		TrophyVandalCount = 0;
		TrophyRubbleCount = 0;
		TrophyTNTCount = 0;
		TrophyWatertankRefillCount = 0;
		TrophySwitcherCount = 0;
		TrophyCoinsOnLevelsCollected = 0;
		TrophyChestsCollectedA = 0;
		TrophyChestsCollectedB = 0;
		TrophyChestsCollectedC = 0;
		TrophyChestsCollectedD = 0;
		TrophyChestsCollectedE = 0;
		TrophyScorpionStingCount = 0;
		TrophyThiefModeCaught = 0;
		TrophyCoinFrenzyFriends = 0;
		TrophyGhostCount = 0;
		TrophyCrowCount = 0;
		TrophyBurglarCount = 0;
		TrophySpecialLevelCount = 0;
		TrophyBoatshackCount = 0;
		TrophyWaspCount = 0;
		TrophyWorkerStandCount = 0;
		TrophyWorkbenchCount = 0;
		TrophyDiveCount = 0;
		TrophyOxygenCount = 0;
		TrophyWeddingReadinesCount = 0;
		TrophyCoinsBuoysOnLevelsCollected = 0;
		TrophyChestsCollectedAB = 0;
		TrophyAllBonussUsed = new bool[8];
		TrophyNicoleCount = 0;
		FullAcess = false;
				
		// CE
		TrophyCEGoldCount = 0;
		TrophyCEBonusCount = 0;
		TrophyCEDevRecordCount = 0;
		TrophyCECatStatueCount = 0;
		TrophyCEOxygensCount = 0;
		TrophyCEGhostsCount = 0;
		TrophyCECoinsOnLevelsCollected = 0;
		
		for(int i=0;i<TrophyAllBonussUsed.Length;i++)
		{
			TrophyAllBonussUsed[i] = false;
		}
		
		IntroViewed = false;
		CEIntroViewed = false;
		
		MemorialsUnlocked = new List<string>();
		TimePlayed = 0;
	}
	
	/// <summary>
	/// Reads run in two phases. Keys read outside any try block, from VillaMoneyAmount through
	/// FullAcess, are required, and one missing key aborts loading with SerializationException.
	/// Each later try block is an optional group: the first missing key in a group skips the rest
	/// of that group, leaving those defaults from this(). Some keys are read in both phases; if the
	/// required read succeeded, the optional re-read finds the same key and assigns the same value.
	/// </summary>
	public SaveData(SerializationInfo info, StreamingContext ctxt) : this()
	{
		VillaMoneyAmount = (int)info.GetValue("VillaMoneyAmount", typeof(int));
		VillaUnlocked = (bool)info.GetValue("VillaUnlocked", typeof(bool));
		VillaTutorialSeen = (bool)info.GetValue("VillaTutorialSeen", typeof(bool));
		
		SelectedLevel = (string)info.GetValue("SelectedLevel", typeof(string));
		TrophyBonusesUsed = (int)info.GetValue("TrophyBonusesUsed", typeof(int));
		
		TrophyDevRecordCount = (int)info.GetValue("TrophyDevRecordCount", typeof(int));

		TrophyGoldCount = (int)info.GetValue("TrophyGoldCount", typeof(int));
		TrophyBonusCount = (int)info.GetValue("TrophyBonusCount", typeof(int));
		TrophyEarnedCount = (int)info.GetValue("TrophyEarnedCount", typeof(int));

		TrophyResourceCount = (int)info.GetValue("TrophyResourceCount", typeof(int));
		TrophyPlantCount = (int)info.GetValue("TrophyPlantCount", typeof(int));
		TrophyWateringCount = (int)info.GetValue("TrophyWateringCount", typeof(int));
		TrophyTrader = (int)info.GetValue("TrophyTrader", typeof(int));
		TrophyVillaUpgrades = (int)info.GetValue("TrophyVillaUpgrades", typeof(int));
		TrophyDecorativesCount = (int)info.GetValue("TrophyDecorativesCount", typeof(int));
		TrophyBuildingsCount = (int)info.GetValue("TrophyBuildingsCount", typeof(int));
		TrophyUpgradesCount = (int)info.GetValue("TrophyUpgradesCount", typeof(int));
		TrophyAltarCount = (int)info.GetValue("TrophyAltarCount", typeof(int));
		TrophyPierCount = (int)info.GetValue("TrophyPierCount", typeof(int));
		TrophyAnimalCount = (int)info.GetValue("TrophyAnimalCount", typeof(int));
		TrophyVandalCount = (int)info.GetValue("TrophyVandalCount", typeof(int));
		TrophyRubbleCount = (int)info.GetValue("TrophyRubbleCount", typeof(int));
		TrophyTNTCount = (int)info.GetValue("TrophyTNTCount", typeof(int));
		TrophyWatertankRefillCount = (int)info.GetValue("TrophyWatertankRefillCount", typeof(int));
		TrophySwitcherCount = (int)info.GetValue("TrophySwitcherCount", typeof(int));
		TrophyCoinsOnLevelsCollected = (int)info.GetValue("TrophyCoinsOnLevelsCollected", typeof(int));
		TrophyChestsCollectedA = (int)info.GetValue("TrophyChestsCollectedA", typeof(int));
		TrophyChestsCollectedB = (int)info.GetValue("TrophyChestsCollectedB", typeof(int));
		TrophyChestsCollectedC = (int)info.GetValue("TrophyChestsCollectedC", typeof(int));
		TrophyChestsCollectedD = (int)info.GetValue("TrophyChestsCollectedD", typeof(int));
		TrophyChestsCollectedE = (int)info.GetValue("TrophyChestsCollectedE", typeof(int));
		
		TrophyScorpionStingCount = (int)info.GetValue("TrophyScorpionStingCount", typeof(int));
		TrophyThiefModeCaught = (int)info.GetValue("TrophyThiefModeCaught", typeof(int));
		TrophyCoinFrenzyFriends = (int)info.GetValue("TrophyCoinFrenzyFriends", typeof(int));
		
		TrophyTimeCount = (int)info.GetValue("TrophyTimeCount", typeof(int));
		TrophyGhostCount = (int)info.GetValue("TrophyGhostCount", typeof(int));
		
		TrophyCrowCount = (int)info.GetValue("TrophyCrowCount", typeof(int));
		TrophyBurglarCount = (int)info.GetValue("TrophyBurglarCount", typeof(int));
		TrophySpecialLevelCount = (int)info.GetValue("TrophySpecialLevelCount", typeof(int));
		
		TrophyBoatshackCount = (int)info.GetValue("TrophyBoatshackCount", typeof(int));
		TrophyWaspCount = (int)info.GetValue("TrophyWaspCount", typeof(int));
		
		TrophyWorkerStandCount = (int)info.GetValue("TrophyWorkerStandCount", typeof(int));
				
		TrophyWorkbenchCount = (int)info.GetValue("TrophyWorkbenchCount", typeof(int));
		
		TrophyDiveCount = (int)info.GetValue("TrophyDiveCount", typeof(int));
		TrophyOxygenCount = (int)info.GetValue("TrophyOxygenCount", typeof(int));
		
		TrophyWeddingReadinesCount = (int)info.GetValue("TrophyWeddingReadinesCount", typeof(int));
		
		TrophyCoinsBuoysOnLevelsCollected = (int)info.GetValue("TrophyCoinsBuoysOnLevelsCollected", typeof(int));
		
		TrophyChestsCollectedAB = (int)info.GetValue("TrophyChestsCollectedAB", typeof(int));
		
		TrophyNicoleCount = (int)info.GetValue("TrophyNicoleCount", typeof(int));
		
		FullAcess = (bool)info.GetValue("FullAcess", typeof(bool));
		
		try{
			// Rebuilds the dictionary from a count plus indexed keys. For example, saved levels
			// "a01" and "a02" give ProfileLevelsCount 2, then ProfileLevelName0 "a01" with
			// ProfileLevelData0, and ProfileLevelName1 "a02" with ProfileLevelData1. If a key is
			// missing partway, the entries already added stay and the rest are skipped. Names
			// written by GetObjectData come from a dictionary, so Add sees no duplicates from that
			// source.
			int tmp_ProfileLevelsDataCount = (int)info.GetValue("ProfileLevelsCount", typeof(int));
			for(int i = 0; i < tmp_ProfileLevelsDataCount; ++i)
			{
				string tmp_name = (string)info.GetValue("ProfileLevelName" + i, typeof(string));
				ProfileLevelData tmp_data = (ProfileLevelData)info.GetValue("ProfileLevelData" + i, typeof(ProfileLevelData));
				ProfileLevelsData.Add(tmp_name, tmp_data);
			}
		}catch (SerializationException){}
		
		// IntroViewed is optional; when absent it stays false from this().
		try {
			IntroViewed = (bool)info.GetValue("IntroViewed", typeof(bool));
		}catch (SerializationException){}
		
		try{

			// Rebuilds TrophyBase the same way, using TrophyCount and the indexed TrophyName{i}
			// and TrophyValue{i} keys.
			int tmp_TrophyCount = (int)info.GetValue("TrophyCount", typeof(int));
			for(int i = 0; i < tmp_TrophyCount; ++i)
			{
				string tmp_name = (string)info.GetValue("TrophyName" + i, typeof(string));
				int tmp_data = (int)info.GetValue("TrophyValue" + i, typeof(int));
				TrophyBase.Add(tmp_name, tmp_data);
			}
			
		}catch (SerializationException){}
		
		// A loaded list replaces the empty list from the field initializer; when the key is
		// absent, that empty list stays.
		try{VillaUpgrades = (List<string>)info.GetValue("VillaUpgrades", typeof(List<string>));
		}catch (SerializationException){}
		
		try{VillaFirstTime = (bool)info.GetValue("VillaFirstTime", typeof(bool));
		}catch (SerializationException){}
		
		// Replaces the empty list set in this(); the names are taken as stored, without trimming
		// again.
		try{RegionsUnlocked = (List<string>)info.GetValue("RegionsUnlocked", typeof(List<string>));
		}catch (SerializationException){}
		
		// The key is "MemorialsViewed", matching what GetObjectData writes for MemorialsUnlocked.
		try{MemorialsUnlocked = (List<string>)info.GetValue("MemorialsViewed", typeof(List<string>));
		}catch (SerializationException){}
		
		
		try{TrophySpecialLevelCount = (int)info.GetValue("TrophySpecialLevelCount", typeof(int));
		}catch (SerializationException){}		

		try{
		TrophyBoatshackCount = (int)info.GetValue("TrophyBoatshackCount", typeof(int));
		TrophyWaspCount = (int)info.GetValue("TrophyWaspCount", typeof(int));
		}catch (SerializationException){}
		
		try{
		TrophyWeddingReadinesCount = (int)info.GetValue("TrophyWeddingReadinesCount", typeof(int));
		}catch (SerializationException){}
		
		try{
		TrophyDiveCount = (int)info.GetValue("TrophyDiveCount", typeof(int));
		}catch (SerializationException){}
		
		try{
		TrophyWorkbenchCount = (int)info.GetValue("TrophyWorkbenchCount", typeof(int));
		}catch (SerializationException){}
		
		try{
		TrophyOxygenCount = (int)info.GetValue("TrophyOxygenCount", typeof(int));
		}catch (SerializationException){}
		
		try{
		TrophyWorkerStandCount = (int)info.GetValue("TrophyWorkerStandCount", typeof(int));
		}catch (SerializationException){}
		
		try{
		TrophyCoinsBuoysOnLevelsCollected = (int)info.GetValue("TrophyCoinsBuoysOnLevelsCollected", typeof(int));
		}catch (SerializationException){}
		
		try{
		TrophyChestsCollectedAB = (int)info.GetValue("TrophyChestsCollectedAB", typeof(int));
		}catch (SerializationException){}
		
		// The loaded array's length comes from the save, so code indexing it should not assume
		// eight entries.
		try{
		TrophyAllBonussUsed = (bool[])info.GetValue("TrophyAllBonussUsed", typeof(bool[]));
		}catch (SerializationException){}
		
		try{
		TrophyNicoleCount = (int)info.GetValue("TrophyNicoleCount", typeof(int));
		}catch (SerializationException){}
		
		// One try covers ten keys. If TrophyCEGoldCount is absent, then MapTutorialSeen,
		// TimePlayed and CEIntroViewed also keep their defaults, even though GetObjectData writes
		// all three.
		try{
		TrophyCEGoldCount = (int)info.GetValue("TrophyCEGoldCount", typeof(int));
		TrophyCEBonusCount = (int)info.GetValue("TrophyCEBonusCount", typeof(int));
		TrophyCEDevRecordCount = (int)info.GetValue("TrophyCEDevRecordCount", typeof(int));
		TrophyCECatStatueCount = (int)info.GetValue("TrophyCECatStatueCount", typeof(int));
		TrophyCEOxygensCount = (int)info.GetValue("TrophyCEOxygensCount", typeof(int));
		TrophyCEGhostsCount = (int)info.GetValue("TrophyCEGhostsCount", typeof(int));
		TrophyCECoinsOnLevelsCollected = (int)info.GetValue("TrophyCECoinsOnLevelsCollected", typeof(int));
		
		MapTutorialSeen = (bool)info.GetValue("MapTutorialSeen", typeof(bool));

		TimePlayed = (float)info.GetValue("TimePlayed", typeof(float));

		CEIntroViewed = (bool)info.GetValue("CEIntroViewed", typeof(bool));

		}catch (SerializationException){}
		
		// I simple type was added to the save, load it like this, with a Try/Catch block to make sure the user can still keep
		// his profile saved.
	}
	
	/// <summary>
	/// Key order here does not matter to the reader, which looks each value up by name. Only the
	/// key strings and value types must match the deserialization constructor.
	/// </summary>
	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		info.AddValue("VillaMoneyAmount", VillaMoneyAmount);
		info.AddValue("VillaUnlocked", VillaUnlocked);
		info.AddValue("VillaTutorialSeen", VillaTutorialSeen);
		info.AddValue("MapTutorialSeen", MapTutorialSeen);
		
		info.AddValue("SelectedLevel", SelectedLevel);
		info.AddValue("TrophyBonusesUsed", TrophyBonusesUsed);
		
		info.AddValue("TrophyGoldCount", TrophyGoldCount);
		info.AddValue("TrophyBonusCount", TrophyBonusCount);
		info.AddValue("TrophyDevRecordCount", TrophyDevRecordCount);
		info.AddValue("TrophyEarnedCount", TrophyEarnedCount);
		info.AddValue("TrophyResourceCount", TrophyResourceCount);
		info.AddValue("TrophyPlantCount", TrophyPlantCount);
		info.AddValue("TrophyWateringCount", TrophyWateringCount);
		info.AddValue("TrophyTrader", TrophyTrader);
		info.AddValue("TrophyVillaUpgrades", TrophyVillaUpgrades);
		info.AddValue("TrophyBuildingsCount", TrophyBuildingsCount);
		info.AddValue("TrophyUpgradesCount", TrophyUpgradesCount);
		info.AddValue("TrophyDecorativesCount", TrophyDecorativesCount);
		info.AddValue("TrophyAltarCount", TrophyAltarCount);
		info.AddValue("TrophyPierCount", TrophyPierCount);
		info.AddValue("TrophyTimeCount", TrophyTimeCount);
		info.AddValue("TrophyGhostCount", TrophyGhostCount);
		info.AddValue("TrophyAnimalCount", TrophyAnimalCount);
		info.AddValue("TrophyVandalCount", TrophyVandalCount);
		info.AddValue("TrophyRubbleCount", TrophyRubbleCount);
		info.AddValue("TrophyTNTCount", TrophyTNTCount);
		info.AddValue("TrophyWatertankRefillCount", TrophyWatertankRefillCount);
		info.AddValue("TrophySwitcherCount", TrophySwitcherCount);
		info.AddValue("TrophyCoinsOnLevelsCollected", TrophyCoinsOnLevelsCollected);
		info.AddValue("TrophyChestsCollectedA", TrophyChestsCollectedA);
		info.AddValue("TrophyChestsCollectedB", TrophyChestsCollectedB);
		info.AddValue("TrophyChestsCollectedC", TrophyChestsCollectedC);
		info.AddValue("TrophyChestsCollectedD", TrophyChestsCollectedD);
		info.AddValue("TrophyChestsCollectedE", TrophyChestsCollectedE);
		
		info.AddValue("TrophyScorpionStingCount", TrophyScorpionStingCount);
		info.AddValue("TrophyThiefModeCaught", TrophyThiefModeCaught);
		info.AddValue("TrophyCoinFrenzyFriends", TrophyCoinFrenzyFriends);
		
		info.AddValue("TrophyCrowCount", TrophyCrowCount);
		info.AddValue("TrophyBurglarCount", TrophyBurglarCount);
		
		info.AddValue("FullAcess", FullAcess);
		info.AddValue("IntroViewed", IntroViewed);

		info.AddValue("CEIntroViewed", CEIntroViewed);
		
		info.AddValue("VillaUpgrades", VillaUpgrades);
		
		info.AddValue("VillaFirstTime", VillaFirstTime);
		
		info.AddValue("RegionsUnlocked", RegionsUnlocked);

		info.AddValue("TrophySpecialLevelCount", TrophySpecialLevelCount);
		
		info.AddValue("TrophyBoatshackCount", TrophyBoatshackCount);
		info.AddValue("TrophyWaspCount", TrophyWaspCount);
		
		info.AddValue("TrophyWorkerStandCount", TrophyWorkerStandCount);
		
		info.AddValue("TrophyWorkbenchCount", TrophyWorkbenchCount);
		
		info.AddValue("TrophyDiveCount", TrophyDiveCount);
		info.AddValue("TrophyOxygenCount", TrophyOxygenCount);
		
		info.AddValue("TrophyWeddingReadinesCount", TrophyWeddingReadinesCount);
		
		info.AddValue("TrophyCoinsBuoysOnLevelsCollected", TrophyCoinsBuoysOnLevelsCollected);
		
		info.AddValue("TrophyChestsCollectedAB", TrophyChestsCollectedAB);
		
		info.AddValue("TrophyAllBonussUsed", TrophyAllBonussUsed);
		
		info.AddValue("TrophyNicoleCount", TrophyNicoleCount);

		info.AddValue("TrophyCEGoldCount", TrophyCEGoldCount);
		info.AddValue("TrophyCEBonusCount", TrophyCEBonusCount);
		info.AddValue("TrophyCEDevRecordCount", TrophyCEDevRecordCount);
		info.AddValue("TrophyCECatStatueCount", TrophyCECatStatueCount);
		info.AddValue("TrophyCEOxygensCount", TrophyCEOxygensCount);
		info.AddValue("TrophyCEGhostsCount", TrophyCEGhostsCount);
		info.AddValue("TrophyCECoinsOnLevelsCollected", TrophyCECoinsOnLevelsCollected);
				
		// Adding Profile Levels Data
		info.AddValue("ProfileLevelsCount", ProfileLevelsData.Count);
		// The index starts at 0 so the names match the reader's loop, which counts from 0 up to
		// ProfileLevelsCount.
		int i = 0;
		foreach(KeyValuePair<string, ProfileLevelData> pair in ProfileLevelsData)
		{
			info.AddValue("ProfileLevelName" + i, pair.Key);
			info.AddValue("ProfileLevelData" + i, pair.Value);
			++i;
		}
		
		info.AddValue("TrophyCount", TrophyBase.Count);
		// Reset to 0 so TrophyName{i} and TrophyValue{i} also start at index 0, as the reader
		// expects.
		i = 0;
		foreach(KeyValuePair<string, int> pair in TrophyBase)
		{
			info.AddValue("TrophyName" + i, pair.Key);
			info.AddValue("TrophyValue" + i, pair.Value);
			++i;
		}
		
		// MemorialsUnlocked goes out under "MemorialsViewed", the key the constructor reads it
		// back from.
		info.AddValue("MemorialsViewed", MemorialsUnlocked);
		info.AddValue("TimePlayed", TimePlayed);

	}

	/// <summary>
	/// Never returns null for a non-null name. Asking for an unknown level adds a default record,
	/// which GetObjectData will then save, so merely reading creates state. A null levelName makes
	/// ContainsKey throw ArgumentNullException.
	/// </summary>
	public ProfileLevelData GetLevelData(string levelName)
	{
		// Check if there is a Profile Level Data container for this level.
		// If not, create one.
		if(!ProfileLevelsData.ContainsKey(levelName))
		{
			ProfileLevelsData[levelName] = new ProfileLevelData();
		}
		
		// Return the data container for this level name.
		return ProfileLevelsData[levelName];
	}
	
	/// <summary>
	/// An unknown trophy is inserted at tier 0 and that 0 is returned. Like GetLevelData, reading
	/// adds an entry that will be saved.
	/// </summary>
	public int GetTrophyLevel(string trophyRealName)
	{
		if(!TrophyBase.ContainsKey(trophyRealName))
		{
			TrophyBase[trophyRealName] = 0;
		}
		
		return TrophyBase[trophyRealName];
	}
	
	/// <summary>
	/// Acts only when the name is new or the level is higher than the stored tier. For example,
	/// with tier 2 stored, UnlockTrophy(name, 3) stores 3, shows it, may count it, and saves. A
	/// later call with 3 or 2 does nothing, not even saving.
	/// </summary>
	public void UnlockTrophy(string trophyRealName, int level)
	{
		if(!TrophyBase.ContainsKey(trophyRealName) || TrophyBase[trophyRealName] < level)
		{
			TrophyBase[trophyRealName] = level;

			if (IngameTrophy.Instance != null)
			{
				IngameTrophy.Instance.showTrophy(trophyRealName, level);
			}

			// Only a new tier 3 counts, and never for the aggregate trophy or any name containing
			// "trophyCE". A trophy adds at most one to TrophyEarnedCount, because once stored at 3
			// the guard above blocks another tier-3 call.
			if(level == 3 && trophyRealName != "trophyRealAllTrophies" && !trophyRealName.Contains("trophyCE"))
			{
				++TrophyEarnedCount;
			}
			// Equality, not >=, so this fires only on the call that brings the count to exactly
			// 59. The nested call stores the aggregate trophy without incrementing. The count is
			// still 59 there, so it calls itself once more, and that call finds the entry already
			// at 3 and returns at the guard.
			if(TrophyEarnedCount == 59)
			{
				// all trophies completed
				UnlockTrophy("trophyRealAllTrophies",3);
				Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealAllTrophies",3);
			}

			// Saves after every accepted unlock, including each nested one.
			Singleton<SaveManager>.Instance.SaveProfile();
		}
	}
	
	/// <summary>
	/// Reads a property of this object by name via reflection. variableName must name a public int
	/// property such as TrophyGoldCount. A missing name makes GetProperty return null and the call
	/// then throws, and a non-int property such as TimePlayed fails the unboxing cast.
	/// </summary>
	public int GetTrophyValue(string variableName)
	{
		return (int)GetType().GetProperty(variableName).GetValue(this, null);
	}
	#endregion

	/// <summary>
	/// Lowercased before storing, so "Pier" and "pier" become the same entry. Duplicates are not
	/// filtered.
	/// </summary>
	public void AddUpgrade(string upgradeName)
	{
		VillaUpgrades.Add(upgradeName.ToLower());
	}
	
	/// <summary>
	/// Removes only the first entry exactly equal to the lowercased name; nothing happens if none
	/// matches.
	/// </summary>
	public void RemoveUpgrade(string upgradeName)
	{
		VillaUpgrades.Remove(upgradeName.ToLower());
	}
	
	/// <summary>
	/// Empties the upgrade list without saving.
	/// </summary>
	public void ClearUpgrade()
	{
		VillaUpgrades.Clear();
	}
	
	/// <summary>
	/// Matches by substring after lowercasing. For example, HasUpgrade("Pier") returns true if any
	/// stored entry contains "pier", such as "pier2". With an empty name, the first stored entry
	/// matches, so the result is true whenever that entry is non-empty.
	/// </summary>
	public bool HasUpgrade(string upgradeName)
	{
		upgradeName = upgradeName.ToLower();
		string toTest = VillaUpgrades.FirstOrDefault ( x => x.Contains(upgradeName) );
		return !string.IsNullOrEmpty(toTest);
	}
	
	/// <summary>
	/// Trimmed and compared case-sensitively, and a duplicate is ignored. Unlike UnlockMemorial,
	/// this does not save the profile.
	/// </summary>
	public void UnlockRegion(string region)
	{
		region = region.Trim();
		if(RegionsUnlocked.Contains(region))
		{
			return;
		}
		RegionsUnlocked.Add(region);
	}
	
	/// <summary>
	/// Trims the query the same way UnlockRegion trims stored names, so " a " and "a" match.
	/// </summary>
	public bool IsRegionUnlocked(string region)
	{
		return RegionsUnlocked.Contains(region.Trim());
	}

	/// <summary>
	/// Trims the name and returns early on a duplicate. The profile is saved only when a new
	/// memorial is actually added.
	/// </summary>
	public void UnlockMemorial(string memorial)
	{
		memorial = memorial.Trim();
		if(MemorialsUnlocked.Contains(memorial))
		{
			return;
		}
		MemorialsUnlocked.Add(memorial);
		
		Singleton<SaveManager>.Instance.SaveProfile();
	}
	/// <summary>
	/// Case-sensitive lookup of the trimmed name.
	/// </summary>
	public bool IsMemorialUnlocked(string memorial)
	{
		return MemorialsUnlocked.Contains(memorial.Trim());
	}

}
