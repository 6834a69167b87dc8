/*
 * Scores the bonus goal of the level that is currently loaded, by checking whether its plants meet
 * a rule set for that level. CurrentResult picks the rule by reflection: it looks up a public
 * method named bd_ followed by the loaded level name and invokes it as a static method with no
 * arguments. Each rule gathers plants by numbered object names through Find and returns Neutral
 * while AreAllPlanted finds an empty spot. Otherwise it compares the PlantType strings at fixed
 * positions and returns Complete or Fail. The rules test whole type strings for equality, count
 * distinct types, or compare the last character of a type string with a wanted digit. No state is
 * kept between calls, so each call scans the scene again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;
using System.Linq;

public class BonusDesignGoals {
	/*
	 * 获得当前场景的奖励目标状态
	 */
	public static BonusResult CurrentResult() {
		//根据场景名称调用相应奖励目标检查方法
		MethodInfo methodInfo = typeof(BonusDesignGoals).GetMethod("bd_" + Application.loadedLevelName);
		// GetMethod with only a name finds public methods. A level therefore gets a rule just by
		// adding a public static parameterless method named bd_ plus its level name. A level with
		// no such method falls through to Neutral.
		if (methodInfo != null) {
			// Invoke gets a null target and no arguments, which suits only static parameterless
			// methods. The returned BonusResult is turned into its member name by ToString and
			// parsed back by Enum.Parse, so this round trip yields the same member the rule
			// returned.
			return (BonusResult)Enum.Parse(typeof(BonusResult), methodInfo.Invoke(null, null).ToString());
		}
		// Without a rule for the level, neither success nor failure is reported.
		return BonusResult.Neutral;
	}
	
	/*
	 * 在场景中查找当前奖励目标关联的植物列表
	 */
	public static List<Plant> Find(string name, int count) {
		//初始化植物列表
		List<Plant> list = new List<Plant>();
		//按编号遍历植物
		for (int i = 1; i < count + 1; i++) {
			//按名称加编号查找植物对象
			GameObject gameObject = GameObject.Find(name + i);
			//新增植物进列表
			if (gameObject != null) {
				// Objects are named with a 1-based number, so Find("PotAPlant", 3) looks for
				// PotAPlant1, PotAPlant2 and PotAPlant3. A missing object is skipped and leaves no
				// gap. The list can then be shorter than count, and index i matches number i+1
				// only when every earlier object exists.
				list.Add(gameObject.GetComponent<Plant>());
			}
		}
		// Callers that index the result directly, as plants[i] for i up to count - 1, need all
		// count objects present in the scene.
		return list;
	}
	
	/*
	 * 判断当前奖励目标关联的植物是否全部种植
	 */
	public static bool AreAllPlanted(List<Plant> plants) {
		//遍历植物列表
		foreach (Plant plant in plants) {
			//获得植物系统
			FrameAssist frameAssist = plant.GetComponent<FrameAssist>();
			//判断是否种植，当前有一种植物未种植，则返回否
			if ((frameAssist != null) && (frameAssist.Frame == 0)) {
				// A FrameAssist with Frame 0 marks an empty spot, and one empty spot is enough to
				// answer false. A plant without FrameAssist counts as planted, and an empty list
				// passes, so a group with no objects found never holds a rule at Neutral.
				return false;
			}
		}
		//奖励目标关联所有植物均已种植，返回是
		return true;
	}
	
	/*
	 * 场景a01：3个花盆植物种类全部相同
	 */
	public static BonusResult bd_a01() {
		//查找奖励目标的植物列表
		List<Plant> plants = Find("PotAPlant", 3);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants)) {
			// Neutral means the goal is still open: it is neither met nor failed until all three
			// pots hold a plant.
			return BonusResult.Neutral;
		}
		//行1相邻植物相同
		if (Utils.ByID(plants, 1).PlantType == Utils.ByID(plants, 2).PlantType &&
			Utils.ByID(plants, 2).PlantType == Utils.ByID(plants, 3).PlantType) {
			// The chained tests 1 equals 2 and 2 equals 3 make all three types the same. Types A,
			// A, A complete, and A, A, B fail.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景a02：花坛植物1与2不同、3与4不同
	 */
	public static BonusResult bd_a02() {
		//查找奖励目标的植物列表
		List<Plant> plants = Find("BedAPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants)) {
			// No verdict while any of the four bed spots is empty.
			return BonusResult.Neutral;
		}
		//行1植物两两相邻不同
		if (Utils.ByID(plants, 1).PlantType != Utils.ByID(plants, 2).PlantType && 
			Utils.ByID(plants, 3).PlantType != Utils.ByID(plants, 4).PlantType) {
			// Only the pairs 1-2 and 3-4 are compared, and plants 2 and 3 may match. A, B, B, A
			// completes, and A, A, B, C fails at the first pair.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景a03：6个花盆植物两两成对相同，花坛需种满
	 */
	public static BonusResult bd_a03() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("PotAPlant", 6);
		// The three bed plants only gate the Neutral check. Their types take no part in the
		// Complete test below.
		List<Plant> plants2 = Find("BedAPlant", 3);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			// Both the six pots and the three beds must be full before a result is given.
			return BonusResult.Neutral;
		}
		//花盆植物3对相邻相同
		if (Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 4).PlantType && 
			Utils.ByID(plants1, 5).PlantType == Utils.ByID(plants1, 6).PlantType) {
			// Pots pair as 1-2, 3-4 and 5-6, and different pairs may share a type, so six pots of
			// type A also complete.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
		
	/*
	 * 场景a04：花盆与花坛8株植物共有6个不同种类
	 */
	public static BonusResult bd_a04() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("PotAPlant", 4);
		// Four pots and four beds make up the eight plants whose distinct types are counted
		// together.
		List<Plant> plants2 = Find("BedAPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//初始化不同植物列表
		List<string> strings = new List<string>();
		//收集不同植物种类
		for (int i = 0; i < 4; i++) {
			//花盆植物新增不同元素
			if (!strings.Contains(plants1[i].PlantType)) {
				// The list holds each type once, in first-seen order, with pots and beds taken in
				// turn by position. This order does not change the final count. The direct
				// indexing needs all four objects of each group to exist.
				strings.Add(plants1[i].PlantType);
			}
			//花坛植物新增不同元素
			if (!strings.Contains(plants2[i].PlantType)) {
				strings.Add(plants2[i].PlantType);
			}
		}
		//检查不同元素个数是否为6
		if (strings.Count == 6) {
			// Exactly six distinct types among eight plants complete. Pots A, B, C, D with beds A,
			// E, F, B give A, B, C, D, E, F and pass. Five or seven distinct types fail.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景a05：水生植物1-2相同、3-4相同，且两组不同
	 */
	public static BonusResult bd_a05() {
		//查找奖励目标的植物列表
		List<Plant> plants = Find("WaterAPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants)) {
			return BonusResult.Neutral;
		}
		//植物2对相邻相同，且两对之间不同
		if (Utils.ByID(plants, 1).PlantType == Utils.ByID(plants, 2).PlantType && 
			Utils.ByID(plants, 3).PlantType == Utils.ByID(plants, 4).PlantType &&
			Utils.ByID(plants, 1).PlantType != Utils.ByID(plants, 3).PlantType) {
			// Plants 1-2 share a type and plants 3-4 share a type, and comparing plant 1 with
			// plant 3 keeps the two pairs apart. A, A, B, B completes, and A, A, A, A fails.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景a06：水生植物与花盆植物分别两两成对相同
	 */
	public static BonusResult bd_a06() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("WaterAPlant", 6);
		// Six water plants and four pots are each checked for neighbouring pairs.
		List<Plant> plants2 = Find("PotAPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//植物3对相邻相同，2对相邻相同
		if (Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 4).PlantType && 
			Utils.ByID(plants1, 5).PlantType == Utils.ByID(plants1, 6).PlantType &&
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 3).PlantType == Utils.ByID(plants2, 4).PlantType) {
			// Water pairs are 1-2, 3-4 and 5-6, and pot pairs are 1-2 and 3-4. No test crosses
			// pairs or groups, so ten plants of one type also complete.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景a07：水生植物和花盆植物两两成对相同，且种类末位符合指定值
	 */
	public static BonusResult bd_a07() {
		// plants1 holds the water plants and plants2 the pots, so the pot digits below are read
		// from plants2.
		List<Plant> plants1 = Find("WaterAPlant", 4);
		List<Plant> plants2 = Find("PotAPlant", 4);
		// These are the wanted last characters for pot 1, pot 3, water 1 and water 3. The partners
		// 2 and 4 need no digit test of their own, because the pair tests make them equal to 1 and
		// 3.
		char pot1Wanted = '1';
		char pot3Wanted = '3';
		char water1Wanted = '2';
		char water3Wanted = '1';
		//植物是否全部种植检查
		if (!AreAllPlanted(plants2) || !AreAllPlanted(plants1)) {
			return BonusResult.Neutral;
		}
		// ElementAt(Length - 1) reads the last character of the type string. Stored in an int, it
		// is compared with the wanted char by character code, so '1' matches only a type ending in
		// the character '1'. These reads come after the Neutral return, so they run only once
		// every spot is planted.
		int pot1Last = Utils.ByID(plants2, 1).PlantType.ElementAt(Utils.ByID(plants2, 1).PlantType.Length - 1);
		int pot3Last = Utils.ByID(plants2, 3).PlantType.ElementAt(Utils.ByID(plants2, 3).PlantType.Length - 1);
		int water1Last = Utils.ByID(plants1, 1).PlantType.ElementAt(Utils.ByID(plants1, 1).PlantType.Length - 1);
		int water3Last = Utils.ByID(plants1, 3).PlantType.ElementAt(Utils.ByID(plants1, 3).PlantType.Length - 1);
		//两组植物各2对相邻相同，且末位分别为1、3、2、1
		if (Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 4).PlantType &&
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 3).PlantType == Utils.ByID(plants2, 4).PlantType &&
			pot1Last == pot1Wanted && pot3Last == pot3Wanted && water1Last == water1Wanted && water3Last == water3Wanted) {
			// Pots X1, X1, Y3, Y3 with water Z2, Z2, W1, W1 complete. Swapping the pot pairs
			// fails, because pot 1 would then end in '3' instead of '1'.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景b01：花坛植物1至5、6至8各自相邻不同
	 */
	public static BonusResult bd_b01() {
		//查找奖励目标的植物列表
		List<Plant> plants = Find("BedBPlant", 8);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants)) {
			// All eight bed spots must be planted first.
			return BonusResult.Neutral;
		}
		//植物6对相邻不同
		if (Utils.ByID(plants, 1).PlantType != Utils.ByID(plants, 2).PlantType && 
			Utils.ByID(plants, 2).PlantType != Utils.ByID(plants, 3).PlantType &&
			Utils.ByID(plants, 3).PlantType != Utils.ByID(plants, 4).PlantType &&
			Utils.ByID(plants, 4).PlantType != Utils.ByID(plants, 5).PlantType &&
			Utils.ByID(plants, 6).PlantType != Utils.ByID(plants, 7).PlantType &&
			Utils.ByID(plants, 7).PlantType != Utils.ByID(plants, 8).PlantType) {
			// Two separate runs are checked, 1 to 5 and 6 to 8, and plants 5 and 6 are never
			// compared. Plants that are not neighbours may repeat, so A, B, A, B, A, A, B, A
			// completes.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景b02：花盆与水生植物共有3个不同种类
	 */
	public static BonusResult bd_b02() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("PotBPlant", 2);
		// Two pots and four water plants share one distinct-type list.
		List<Plant> plants2 = Find("WaterBPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//初始化不同植物列表
		List<string> strings = new List<string>();
		for (int i = 0; i < 2; i++) {
			//花盆植物新增不同元素
			if (!strings.Contains(plants1[i].PlantType)) {
				strings.Add(plants1[i].PlantType);
			}
		}
		// The water plants are added after the pots. A type already seen in a pot is not counted
		// again, and all four water objects must exist for the indexing.
		for (int i = 0; i < 4; i++) {
			//水生植物新增不同元素
			if (!strings.Contains(plants2[i].PlantType)) {
				strings.Add(plants2[i].PlantType);
			}
		}
		//检查不同元素个数是否为3
		if (strings.Count == 3) {
			// Pots A, B with water B, C, C, A give three types in total, A, B and C, and complete.
			// Two or four types fail.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景b03：水生植物每4株中前后两对各自相同且两对不同
	 */
	public static BonusResult bd_b03() {
		//查找奖励目标的植物列表
		List<Plant> plants = Find("WaterBPlant", 8);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants)) {
			return BonusResult.Neutral;
		}
		//每组4株中两对相邻相同，且两对之间不同
		if (Utils.ByID(plants, 1).PlantType == Utils.ByID(plants, 2).PlantType && 
			Utils.ByID(plants, 3).PlantType == Utils.ByID(plants, 4).PlantType &&
			Utils.ByID(plants, 1).PlantType != Utils.ByID(plants, 3).PlantType &&
			Utils.ByID(plants, 5).PlantType == Utils.ByID(plants, 6).PlantType &&
			Utils.ByID(plants, 7).PlantType == Utils.ByID(plants, 8).PlantType &&
			Utils.ByID(plants, 5).PlantType != Utils.ByID(plants, 7).PlantType) {
			// The plants form two blocks, 1-4 and 5-8. Each block needs two matching pairs of
			// different types, and the blocks are not compared. A, A, B, B, A, A, B, B completes.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景b04：木本植物1与2不同、3与4不同
	 */
	public static BonusResult bd_b04() {
		//查找奖励目标的植物列表
		List<Plant> plants = Find("WoodBPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants)) {
			return BonusResult.Neutral;
		}
		//植物2对相邻不同
		if (Utils.ByID(plants, 1).PlantType != Utils.ByID(plants, 2).PlantType && 
			Utils.ByID(plants, 3).PlantType != Utils.ByID(plants, 4).PlantType) {
			// Only 1-2 and 3-4 must differ, so B, A, A, B completes and A, A, B, C fails.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景b06：木本植物与花盆植物各自1与2不同、3与4不同
	 */
	public static BonusResult bd_b06() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("WoodBPlant", 4);
		// The wood plants and pots follow the same rule independently. Nothing is compared across
		// the two groups.
		List<Plant> plants2 = Find("PotBPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//植物4对相邻不同
		if (Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 3).PlantType != Utils.ByID(plants1, 4).PlantType &&
			Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 3).PlantType != Utils.ByID(plants2, 4).PlantType) {
			// Wood A, B, A, B with pots C, D, D, C complete, and a matching 3-4 pair in either
			// group fails.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景b07：任意两个位置的植物不能在木本与水生两组中同时相同
	 */
	public static BonusResult bd_b07() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("WoodBPlant", 4);
		// Position n in the wood group and position n in the water group are read together as one
		// combination.
		List<Plant> plants2 = Find("WaterBPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//逐一检查每两个位置，至少一组不同
		if (Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 2).PlantType || 
			Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 2).PlantType) {
			// The nested ifs walk all six pairs of positions: 1-2, 1-3, 1-4, 2-3, 2-4 and 3-4. A
			// pair passes when the wood types differ or the water types differ. The goal is met
			// only when no two positions share both the same wood type and the same water type.
			if (Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 3).PlantType || 
				Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 3).PlantType) {
				if (Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 4).PlantType || 
				Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 4).PlantType) {
					if (Utils.ByID(plants1, 2).PlantType != Utils.ByID(plants1, 3).PlantType || 
						Utils.ByID(plants2, 2).PlantType != Utils.ByID(plants2, 3).PlantType) {
						if (Utils.ByID(plants1, 2).PlantType != Utils.ByID(plants1, 4).PlantType || 
						Utils.ByID(plants2, 2).PlantType != Utils.ByID(plants2, 4).PlantType) {
							if (Utils.ByID(plants1, 3).PlantType != Utils.ByID(plants1, 4).PlantType || 
								Utils.ByID(plants2, 3).PlantType != Utils.ByID(plants2, 4).PlantType) {
								// Wood A, A, B, B with water C, D, C, D gives the combinations AC,
								// AD, BC and BD, all distinct, so the result is Complete.
								return BonusResult.Complete;
							}
						}
					}
				}
			}
		}
		// Any pair of positions matching in both groups lands here. For example, wood A, A with
		// water C, C at positions 1 and 2 fails at the first test.
		return BonusResult.Fail;
	}
	
	/*
	 * 场景b08：花坛植物按1-2、3-6、7-8分组，组内相同，相邻组不同
	 */
	public static BonusResult bd_b08() {
		//查找奖励目标的植物列表
		List<Plant> plants = Find("BedBPlant", 8);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants)) {
			return BonusResult.Neutral;
		}
		//组内相同，组间不同
		if (Utils.ByID(plants, 1).PlantType == Utils.ByID(plants, 2).PlantType && 
			Utils.ByID(plants, 2).PlantType != Utils.ByID(plants, 3).PlantType &&
			Utils.ByID(plants, 3).PlantType == Utils.ByID(plants, 4).PlantType && 
			Utils.ByID(plants, 4).PlantType == Utils.ByID(plants, 5).PlantType &&
			Utils.ByID(plants, 5).PlantType == Utils.ByID(plants, 6).PlantType && 
			Utils.ByID(plants, 6).PlantType != Utils.ByID(plants, 7).PlantType &&
			Utils.ByID(plants, 7).PlantType == Utils.ByID(plants, 8).PlantType && 
			Utils.ByID(plants, 8).PlantType != Utils.ByID(plants, 1).PlantType) {
			// Groups 1-2, 3-6 and 7-8 are each uniform. The tests 2 against 3 and 6 against 7
			// separate neighbours, and 8 against 1 separates the outer groups, so all three types
			// differ. A, A, B, B, B, B, C, C completes, and A, A, B, B, B, B, A, A fails.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景b11：水生、花坛、木本植物各自全部相同，且种类末位分别为2、2、3
	 */
	public static BonusResult bd_b11() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("WaterBPlant", 8);
		// Water, bed and wood groups of eight each, so all 24 spots must be planted before a
		// verdict.
		List<Plant> plants2 = Find("BedBPlant", 8);
		List<Plant> plants3 = Find("WoodBPlant", 8);
		// The wanted last characters are wood '3', water '2' and bed '2'. Only the first plant of
		// each group is read, which is enough once the equality tests make the group uniform.
		char woodWanted = '3';
		char waterWanted = '2';
		char bedWanted = '2';
		//植物是否全部种植检查
		if (!AreAllPlanted(plants3) || !AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//取各组首株植物种类的末位
		int woodLast = Utils.ByID(plants3, 1).PlantType.ElementAt(Utils.ByID(plants3, 1).PlantType.Length - 1);
		int bedLast = Utils.ByID(plants2, 1).PlantType.ElementAt(Utils.ByID(plants2, 1).PlantType.Length - 1);
		int waterLast = Utils.ByID(plants1, 1).PlantType.ElementAt(Utils.ByID(plants1, 1).PlantType.Length - 1);
		//各组植物全部相同且末位符合指定值
		if (Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 1).PlantType &&
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 4).PlantType && 
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 5).PlantType &&
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 6).PlantType && 
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 7).PlantType &&
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 8).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType &&
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 3).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 4).PlantType &&
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 5).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 6).PlantType &&
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 7).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 8).PlantType &&
			Utils.ByID(plants3, 1).PlantType == Utils.ByID(plants3, 2).PlantType && 
			Utils.ByID(plants3, 1).PlantType == Utils.ByID(plants3, 3).PlantType &&
			Utils.ByID(plants3, 1).PlantType == Utils.ByID(plants3, 4).PlantType && 
			Utils.ByID(plants3, 1).PlantType == Utils.ByID(plants3, 5).PlantType &&
			Utils.ByID(plants3, 1).PlantType == Utils.ByID(plants3, 6).PlantType && 
			Utils.ByID(plants3, 1).PlantType == Utils.ByID(plants3, 7).PlantType &&
			Utils.ByID(plants3, 1).PlantType == Utils.ByID(plants3, 8).PlantType && 
			woodLast == woodWanted && bedLast == bedWanted && waterLast == waterWanted) {
			// The water tests use plant 3 as the anchor after tying it to plant 1, and beds and
			// wood use plant 1 directly, so every group ends up a single type.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景c01：岩石植物1-4相同、5-6相同，且两组不同
	 */
	public static BonusResult bd_c01() {
		//查找奖励目标的植物列表
		List<Plant> plants = Find("RockCPlant", 6);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants)) {
			return BonusResult.Neutral;
		}
		//1-4相邻相同，5-6相邻相同，且(1-4组)!=(5-6组)
		if (Utils.ByID(plants, 1).PlantType == Utils.ByID(plants, 2).PlantType && 
			Utils.ByID(plants, 2).PlantType == Utils.ByID(plants, 3).PlantType && 
			Utils.ByID(plants, 3).PlantType == Utils.ByID(plants, 4).PlantType && 
			Utils.ByID(plants, 4).PlantType != Utils.ByID(plants, 5).PlantType &&
			Utils.ByID(plants, 5).PlantType == Utils.ByID(plants, 6).PlantType) {
			// Plants 1-4 form one uniform run and 5-6 another, and comparing 4 with 5 keeps the
			// runs apart. A, A, A, A, B, B completes, and six plants of type A fail.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景c02：花盆与花坛植物各自两两成对相同
	 */
	public static BonusResult bd_c02() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("PotCPlant", 6);
		// Six pots and six beds are checked pair by pair, with no test between the groups.
		List<Plant> plants2 = Find("BedCPlant", 6);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//两组植物各3对相邻相同
		if (Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 4).PlantType && 
			Utils.ByID(plants1, 5).PlantType == Utils.ByID(plants1, 6).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 3).PlantType == Utils.ByID(plants2, 4).PlantType &&
			Utils.ByID(plants2, 5).PlantType == Utils.ByID(plants2, 6).PlantType) {
			// Both groups pair as 1-2, 3-4 and 5-6. Pots A, A, B, B, A, A with beds C, C, C, C, D,
			// D complete.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景c03：浮水植物1-2相同、3-4相同
	 */
	public static BonusResult bd_c03() {
		//查找奖励目标的植物列表
		List<Plant> plants = Find("OnWaterCPlant", 8);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants)) {
			// All eight floating spots must be planted before a result is given, although only
			// plants 1 to 4 are compared.
			return BonusResult.Neutral;
		}
		//1-2为相邻相同，3-4为相邻相同
		if (Utils.ByID(plants, 1).PlantType == Utils.ByID(plants, 2).PlantType && 
			Utils.ByID(plants, 3).PlantType == Utils.ByID(plants, 4).PlantType) {
			// Plants 5 to 8 may be any type, so the result depends only on the pairs 1-2 and 3-4.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景c04：岩石植物相同，花盆植物可两两配对相同，浮水植物无法两两配对相同
	 */
	public static BonusResult bd_c04() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("RockCPlant", 2);
		// Two rocks, four pots and four floating plants take part, and all ten spots must be
		// planted.
		List<Plant> plants2 = Find("PotCPlant", 4);
		List<Plant> plants3 = Find("OnWaterCPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2) || !AreAllPlanted(plants3)) {
			return BonusResult.Neutral;
		}
		// The two rock plants must share a type before the pot and floating tests are tried.
		if (Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType) {
			//花盆植物存在一种两两配对相同的方式
			if ((Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType && 
				Utils.ByID(plants2, 3).PlantType == Utils.ByID(plants2, 4).PlantType) || 
				(Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 3).PlantType && 
				Utils.ByID(plants2, 2).PlantType == Utils.ByID(plants2, 4).PlantType) ||
				(Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 4).PlantType && 
				Utils.ByID(plants2, 2).PlantType == Utils.ByID(plants2, 3).PlantType)) {
				//浮水植物不存在任何两两配对相同的方式
				if ((Utils.ByID(plants3, 1).PlantType != Utils.ByID(plants3, 2).PlantType || 
					Utils.ByID(plants3, 3).PlantType != Utils.ByID(plants3, 4).PlantType) &&
					(Utils.ByID(plants3, 1).PlantType != Utils.ByID(plants3, 3).PlantType || 
					Utils.ByID(plants3, 2).PlantType != Utils.ByID(plants3, 4).PlantType) &&
					(Utils.ByID(plants3, 1).PlantType != Utils.ByID(plants3, 4).PlantType || 
					Utils.ByID(plants3, 2).PlantType != Utils.ByID(plants3, 3).PlantType)) {
					// The pot test tries the three ways to split four plants into two pairs,
					// 1-2/3-4, 1-3/2-4 and 1-4/2-3, and passes if any split has both pairs equal.
					// The floating test needs every split to contain an unequal pair. Pots A, B,
					// B, A pass through 1-4/2-3. Floating A, A, A, B passes, because plant 4
					// breaks every split, while A, B, A, B fails through 1-3/2-4.
					return BonusResult.Complete;
				}
			}
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景c06：花坛植物两两成对相同，且三对种类互不相同
	 */
	public static BonusResult bd_c06() {
		//查找奖励目标的植物列表
		List<Plant> plants = Find("BedCPlant", 6);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants)) {
			return BonusResult.Neutral;
		}
		//1-6对应相同，且1-3-5不同
		if (Utils.ByID(plants, 1).PlantType == Utils.ByID(plants, 2).PlantType && 
			Utils.ByID(plants, 3).PlantType == Utils.ByID(plants, 4).PlantType &&
			Utils.ByID(plants, 5).PlantType == Utils.ByID(plants, 6).PlantType && 
			Utils.ByID(plants, 1).PlantType != Utils.ByID(plants, 3).PlantType &&
			Utils.ByID(plants, 3).PlantType != Utils.ByID(plants, 5).PlantType && 
			Utils.ByID(plants, 1).PlantType != Utils.ByID(plants, 5).PlantType) {
			// The tests 1-3, 3-5 and 1-5 compare one plant from each pair, so the three pair types
			// are all different. A, A, B, B, C, C completes, and A, A, B, B, A, A fails.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景c07：花盆与岩石植物各自相邻不同
	 */
	public static BonusResult bd_c07() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("PotCPlant", 4);
		List<Plant> plants2 = Find("RockCPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//1-2、2-3、3-4相邻不同
		if (Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 2).PlantType != Utils.ByID(plants1, 3).PlantType && 
			Utils.ByID(plants1, 3).PlantType != Utils.ByID(plants1, 4).PlantType &&
			Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 2).PlantType != Utils.ByID(plants2, 3).PlantType && 
			Utils.ByID(plants2, 3).PlantType != Utils.ByID(plants2, 4).PlantType) {
			// Every neighbour must differ in both groups, but types may come back later. A, B, A,
			// B passes a group, and A, B, B, C fails it.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景c08：花盆、花坛、浮水植物各自恰有2个种类
	 */
	public static BonusResult bd_c08() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("PotCPlant", 4);
		List<Plant> plants2 = Find("BedCPlant", 4);
		List<Plant> plants3 = Find("OnWaterCPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2) || !AreAllPlanted(plants3)) {
			return BonusResult.Neutral;
		}
		//初始化不同植物列表
		List<string> strings1 = new List<string>();
		// Each group keeps its own distinct list, so the same two types may serve all three
		// groups.
		List<string> strings2 = new List<string>();
		List<string> strings3 = new List<string>();
		//统计各组不同种类
		for (int i = 0; i < 4; i++) {
			//花盆植物新增不同元素
			if (!strings1.Contains(plants1[i].PlantType)) {
				strings1.Add(plants1[i].PlantType);
			}
			//花坛植物新增不同元素
			if (!strings2.Contains(plants2[i].PlantType)) {
				strings2.Add(plants2[i].PlantType);
			}
			//浮水植物新增不同元素
			if (!strings3.Contains(plants3[i].PlantType)) {
				strings3.Add(plants3[i].PlantType);
			}
		}
		//检查不同元素个数
		if (strings1.Count == 2 && strings2.Count == 2 && strings3.Count == 2) {
			// Each group needs exactly two types, in any split. A, A, A, B and A, B, A, B pass a
			// group, and A, B, C, A fails it.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景c09：岩石植物全部相同，花坛植物两两成对相同
	 */
	public static BonusResult bd_c09() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("BedCPlant", 8);
		// plants1 is the bed group of eight and plants2 the rock group of four.
		List<Plant> plants2 = Find("RockCPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//岩石植物全部相同，花坛植物4对相邻相同
		if (Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 3).PlantType && 
			Utils.ByID(plants2, 2).PlantType == Utils.ByID(plants2, 4).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 4).PlantType && 
			Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType &&
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 4).PlantType && 
			Utils.ByID(plants1, 5).PlantType == Utils.ByID(plants1, 6).PlantType &&
			Utils.ByID(plants1, 7).PlantType == Utils.ByID(plants1, 8).PlantType) {
			// The rock tests 1 with 3, 2 with 4 and 1 with 4 tie all four rocks to one type. The
			// bed plants pair as 1-2, 3-4, 5-6 and 7-8, with no rule between pairs.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景c11：浮水植物与岩石植物各自全部相同，且种类末位分别为3和1
	 */
	public static BonusResult bd_c11() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("OnWaterCPlant", 5);
		List<Plant> plants2 = Find("RockCPlant", 4);
		//指定的种类末位
		char waterWanted = '3';
		// Floating plants must end in '3' and rocks in '1'. Only plant 1 of each group is read for
		// the digit.
		char rockWanted = '1';
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		int rockLast = Utils.ByID(plants2, 1).PlantType.ElementAt(Utils.ByID(plants2, 1).PlantType.Length - 1);
		int waterLast = Utils.ByID(plants1, 1).PlantType.ElementAt(Utils.ByID(plants1, 1).PlantType.Length - 1);
		//两组植物各自全部相同且末位符合指定值
		if (Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 3).PlantType && 
			Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 4).PlantType && 
			Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 5).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType &&
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 3).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 4).PlantType &&
			waterLast == waterWanted && rockLast == rockWanted) {
			// Five floating plants of one type ending in '3' and four rocks of one type ending in
			// '1' complete. A single differing plant in either group fails.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景d01：花坛与水生植物各有2个种类，且按指定数量分布
	 */
	public static BonusResult bd_d01() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("BedDPlant", 3);
		List<Plant> plants2 = Find("WaterDPlant", 6);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//初始化不同植物列表
		List<string> strings1 = new List<string>();
		// strings1 collects the water types and strings2 the bed types, the reverse of the plants1
		// and plants2 order.
		List<string> strings2 = new List<string>();
		//统计水生植物不同种类
		for (int i = 0; i < 6; i++) {
			//水生植物新增不同元素
			if (!strings1.Contains(plants2[i].PlantType)) {
				strings1.Add(plants2[i].PlantType);
			}
		}
		//统计花坛植物不同种类
		for (int i = 0; i < 3; i++) {
			//花坛植物新增不同元素
			if (!strings2.Contains(plants1[i].PlantType)) {
				strings2.Add(plants1[i].PlantType);
			}
		}
		// Both groups must use exactly two types. strings1[0] and strings2[0] are the types of the
		// first plant in each group, because the lists fill in scan order.
		if (strings2.Count == 2 && strings1.Count == 2) {
			int count = 0;
			for (int i = 0; i < 6; i++) {
				//统计第一种类出现次数
				if (strings1[0] == plants2[i].PlantType) {
					// Counts how often the type of water plant 1 appears among the six water
					// plants.
					count++;
				}
			}
			//水生植物中第一种类出现2或4次
			if (count == 2 || count == 4) {
				// A count of two or four of six means the two water types split 2/4. Water A, A,
				// B, B, B, B counts A twice and goes on. A, B, A, B, A, B counts three and fails.
				count = 0;
				for (int i = 0; i < 3; i++) {
					//统计第一种类出现次数
					if (strings2[0] == plants1[i].PlantType) {
						count++;
					}
				}
				// Three bed plants of two types split 1/2 or 2/1. Beds A, B, B count A once and
				// complete.
				if (count == 1 || count == 2) {
					return BonusResult.Complete;
				}
			}
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景d02：特殊植物前4株与后4株中恰有一组两两成对相同
	 */
	public static BonusResult bd_d02() {
		//查找奖励目标的植物列表
		List<Plant> plants = Find("SpecialDPlant", 8);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants)) {
			return BonusResult.Neutral;
		}
		//前4株与后4株是否各自两两成对相同
		bool firstHalfPaired = Utils.ByID(plants, 1).PlantType == Utils.ByID(plants, 2).PlantType && Utils.ByID(plants, 3).PlantType == Utils.ByID(plants, 4).PlantType;
		bool secondHalfPaired = Utils.ByID(plants, 5).PlantType == Utils.ByID(plants, 6).PlantType && Utils.ByID(plants, 7).PlantType == Utils.ByID(plants, 8).PlantType;
		// Exactly one half may be paired, either 1-2 and 3-4 or 5-6 and 7-8. Both halves paired,
		// or neither, fails. A, A, B, B, A, B, C, D completes, and eight plants of type A fail.
		if ((firstHalfPaired && !secondHalfPaired) || (!firstHalfPaired && secondHalfPaired)) {
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景d03：特殊植物与水生植物各自两两成对相同，且三对种类互不相同
	 */
	public static BonusResult bd_d03() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("SpecialDPlant", 6);
		// Six special and six water plants are tested separately, each under the same three-pair
		// rule.
		List<Plant> plants2 = Find("WaterDPlant", 6);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//两组植物各3对相邻相同且三对互不相同
		if (Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 4).PlantType && 
			Utils.ByID(plants1, 5).PlantType == Utils.ByID(plants1, 6).PlantType &&
			Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 3).PlantType &&
			Utils.ByID(plants1, 3).PlantType != Utils.ByID(plants1, 5).PlantType &&
			Utils.ByID(plants1, 5).PlantType != Utils.ByID(plants1, 1).PlantType &&
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 3).PlantType == Utils.ByID(plants2, 4).PlantType && 
			Utils.ByID(plants2, 5).PlantType == Utils.ByID(plants2, 6).PlantType &&
			Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 3).PlantType &&
			Utils.ByID(plants2, 3).PlantType != Utils.ByID(plants2, 5).PlantType &&
			Utils.ByID(plants2, 5).PlantType != Utils.ByID(plants2, 1).PlantType) {
			// Each group needs three matched pairs whose types differ from one another. The groups
			// are independent, so both may use the same three types.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景d04：花盆植物与花坛植物各有3个种类
	 */
	public static BonusResult bd_d04() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("PotDPlant", 10);
		// Ten pots and five beds; all fifteen objects must exist for the indexed loops below.
		List<Plant> plants2 = Find("BedDPlant", 5);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//初始化不同植物列表
		List<string> strings1 = new List<string>();
		List<string> strings2 = new List<string>();
		//统计花盆植物不同种类
		for (int i = 0; i < 10; i++) {
			//花盆植物新增不同元素
			if (!strings1.Contains(plants1[i].PlantType)) {
				// Every pot type is recorded once, whatever its position among the ten.
				strings1.Add(plants1[i].PlantType);
			}
		}
		//统计花坛植物不同种类
		for (int i = 0; i < 5; i++) {
			//花坛植物新增不同元素
			if (!strings2.Contains(plants2[i].PlantType)) {
				strings2.Add(plants2[i].PlantType);
			}
		}
		// Each group needs exactly three distinct types, counted separately. Beds A, A, B, C, C
		// pass, and beds A, B, C, D, A fail with four types.
		if (strings2.Count == 3 && strings1.Count == 3) {
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景d06：特殊植物每3株中前2株相同且与第3株不同
	 */
	public static BonusResult bd_d06() {
		//查找奖励目标的植物列表
		List<Plant> plants = Find("SpecialDPlant", 9);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants)) {
			return BonusResult.Neutral;
		}
		//三个一组，组内前2个相同且与第3个不同
		if (Utils.ByID(plants, 1).PlantType == Utils.ByID(plants, 2).PlantType && 
			Utils.ByID(plants, 1).PlantType != Utils.ByID(plants, 3).PlantType &&
			Utils.ByID(plants, 4).PlantType == Utils.ByID(plants, 5).PlantType && 
			Utils.ByID(plants, 4).PlantType != Utils.ByID(plants, 6).PlantType &&
			Utils.ByID(plants, 7).PlantType == Utils.ByID(plants, 8).PlantType && 
			Utils.ByID(plants, 7).PlantType != Utils.ByID(plants, 9).PlantType) {
			// The plants form triples 1-3, 4-6 and 7-9. In each, the first two match and the third
			// differs from them, and the triples are independent. A, A, B, B, B, A, C, C, A
			// completes.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景d07：花坛与水生植物各自按1、2-3、4-6分组，组内相同，相邻组不同且首尾不同
	 */
	public static BonusResult bd_d07() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("BedDPlant", 6);
		List<Plant> plants2 = Find("WaterDPlant", 6);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//组内相同，相邻组不同，第1株与第6株不同
		if (Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 2).PlantType == Utils.ByID(plants1, 3).PlantType &&
			Utils.ByID(plants1, 3).PlantType != Utils.ByID(plants1, 4).PlantType && 
			Utils.ByID(plants1, 4).PlantType == Utils.ByID(plants1, 5).PlantType &&
			Utils.ByID(plants1, 5).PlantType == Utils.ByID(plants1, 6).PlantType && 
			Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 6).PlantType &&
			Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 2).PlantType == Utils.ByID(plants2, 3).PlantType &&
			Utils.ByID(plants2, 3).PlantType != Utils.ByID(plants2, 4).PlantType && 
			Utils.ByID(plants2, 4).PlantType == Utils.ByID(plants2, 5).PlantType &&
			Utils.ByID(plants2, 5).PlantType == Utils.ByID(plants2, 6).PlantType && 
			Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 6).PlantType) {
			// Each group splits into 1, then 2-3, then 4-6. The tests 1 against 2 and 3 against 4
			// separate neighbours, and 1 against 6 separates the outer parts, so the three types
			// differ. A, B, B, C, C, C completes, and A, B, B, A, A, A fails.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景d08：特殊植物与水生植物各自两两成对相同
	 */
	public static BonusResult bd_d08() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("SpecialDPlant", 6);
		// Six special and six water plants, each group checked for three neighbouring pairs.
		List<Plant> plants2 = Find("WaterDPlant", 6);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//两组植物各3对相邻相同
		if (Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 4).PlantType &&
			Utils.ByID(plants1, 5).PlantType == Utils.ByID(plants1, 6).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 3).PlantType == Utils.ByID(plants2, 4).PlantType && 
			Utils.ByID(plants2, 5).PlantType == Utils.ByID(plants2, 6).PlantType) {
			// Pairs are 1-2, 3-4 and 5-6 in both groups, and different pairs may share a type.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景d09：特殊、水生、花盆植物各自两两成对相同
	 */
	public static BonusResult bd_d09() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("SpecialDPlant", 6);
		// Six special plants, four water plants and four pots, all of which must be planted.
		List<Plant> plants2 = Find("WaterDPlant", 4);
		List<Plant> plants3 = Find("PotDPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2) || !AreAllPlanted(plants3)) {
			return BonusResult.Neutral;
		}
		//三组植物各自相邻成对相同
		if (Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 4).PlantType &&
			Utils.ByID(plants1, 5).PlantType == Utils.ByID(plants1, 6).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 3).PlantType == Utils.ByID(plants2, 4).PlantType && 
			Utils.ByID(plants3, 1).PlantType == Utils.ByID(plants3, 2).PlantType && 
			Utils.ByID(plants3, 3).PlantType == Utils.ByID(plants3, 4).PlantType) {
			// Special plants pair three times and water plants and pots twice each. No test links
			// pairs across groups.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景d10：水生与特殊植物前3株或后3株末位为3，另一半末位均不为3
	 */
	public static BonusResult bd_d10() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("WaterDPlant", 6);
		// plants1 holds the water plants and plants2 the special plants. Both use '3' as the
		// wanted last character.
		List<Plant> plants2 = Find("SpecialDPlant", 6);
		//指定的种类末位
		char waterWanted = '3';
		char specialWanted = '3';
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//一半位置末位均为指定值，另一半均不为指定值
		bool firstHalvesMatch = Utils.ByID(plants1, 1).PlantType.ElementAt(Utils.ByID(plants1, 1).PlantType.Length - 1) == waterWanted && Utils.ByID(plants1, 2).PlantType.ElementAt(Utils.ByID(plants1, 2).PlantType.Length - 1) == waterWanted && Utils.ByID(plants1, 3).PlantType.ElementAt(Utils.ByID(plants1, 3).PlantType.Length - 1) == waterWanted && Utils.ByID(plants2, 1).PlantType.ElementAt(Utils.ByID(plants2, 1).PlantType.Length - 1) == specialWanted && Utils.ByID(plants2, 2).PlantType.ElementAt(Utils.ByID(plants2, 2).PlantType.Length - 1) == specialWanted && Utils.ByID(plants2, 3).PlantType.ElementAt(Utils.ByID(plants2, 3).PlantType.Length - 1) == specialWanted;
		bool secondHalvesMatch = Utils.ByID(plants1, 4).PlantType.ElementAt(Utils.ByID(plants1, 4).PlantType.Length - 1) == waterWanted && Utils.ByID(plants1, 5).PlantType.ElementAt(Utils.ByID(plants1, 5).PlantType.Length - 1) == waterWanted && Utils.ByID(plants1, 6).PlantType.ElementAt(Utils.ByID(plants1, 6).PlantType.Length - 1) == waterWanted && Utils.ByID(plants2, 4).PlantType.ElementAt(Utils.ByID(plants2, 4).PlantType.Length - 1) == specialWanted && Utils.ByID(plants2, 5).PlantType.ElementAt(Utils.ByID(plants2, 5).PlantType.Length - 1) == specialWanted && Utils.ByID(plants2, 6).PlantType.ElementAt(Utils.ByID(plants2, 6).PlantType.Length - 1) == specialWanted;
		// The NoneMatch flags mean the same spots all end in something other than '3'. One half must
		// be all '3' and the other half none, in either order.
		bool firstHalvesNoneMatch = Utils.ByID(plants2, 1).PlantType.ElementAt(Utils.ByID(plants2, 1).PlantType.Length - 1) != specialWanted && Utils.ByID(plants2, 2).PlantType.ElementAt(Utils.ByID(plants2, 2).PlantType.Length - 1) != specialWanted && Utils.ByID(plants2, 3).PlantType.ElementAt(Utils.ByID(plants2, 3).PlantType.Length - 1) != specialWanted && Utils.ByID(plants1, 1).PlantType.ElementAt(Utils.ByID(plants1, 1).PlantType.Length - 1) != waterWanted && Utils.ByID(plants1, 2).PlantType.ElementAt(Utils.ByID(plants1, 2).PlantType.Length - 1) != waterWanted && Utils.ByID(plants1, 3).PlantType.ElementAt(Utils.ByID(plants1, 3).PlantType.Length - 1) != waterWanted;
		bool secondHalvesNoneMatch = Utils.ByID(plants2, 4).PlantType.ElementAt(Utils.ByID(plants2, 4).PlantType.Length - 1) != specialWanted && Utils.ByID(plants2, 5).PlantType.ElementAt(Utils.ByID(plants2, 5).PlantType.Length - 1) != specialWanted && Utils.ByID(plants2, 6).PlantType.ElementAt(Utils.ByID(plants2, 6).PlantType.Length - 1) != specialWanted && Utils.ByID(plants1, 4).PlantType.ElementAt(Utils.ByID(plants1, 4).PlantType.Length - 1) != waterWanted && Utils.ByID(plants1, 5).PlantType.ElementAt(Utils.ByID(plants1, 5).PlantType.Length - 1) != waterWanted && Utils.ByID(plants1, 6).PlantType.ElementAt(Utils.ByID(plants1, 6).PlantType.Length - 1) != waterWanted;
		// Water and special plants 1-3 ending in '3', with 4-6 ending in '1' or '2', complete. If
		// a half mixes '3' and other endings, it is neither all nor none, and the result is Fail.
		if ((firstHalvesMatch && secondHalvesNoneMatch) || (firstHalvesNoneMatch && secondHalvesMatch)) {
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	

	/*
	 * 场景e02：花盆植物1-4相同且5-8与其不同，岩石植物1-2相同且3-6与其不同
	 */
	public static BonusResult bd_e02() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("PotEPlant", 8);
		// Eight pots and six rocks.
		List<Plant> plants2 = Find("RockEPlant", 6);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants2) || !AreAllPlanted(plants1)) {
			return BonusResult.Neutral;
		}
		//花盆前4个相同，岩石前2个相同，其余均与首株不同
		if (Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 3).PlantType && 
			Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 4).PlantType &&
			Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 5).PlantType &&
			Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 6).PlantType &&
			Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 7).PlantType &&
			Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 8).PlantType &&
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 3).PlantType &&
			Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 4).PlantType &&
			Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 5).PlantType &&
			Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 6).PlantType) {
			// Pots 5-8 and rocks 3-6 are compared only with plant 1 of their group, so they may
			// differ among themselves. Pots A, A, A, A, B, C, B, D complete.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景e03：特殊与岩石植物各自前3株互不相同，第4株与第3株相同
	 */
	public static BonusResult bd_e03() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("SpecialEPlant", 4);
		List<Plant> plants2 = Find("RockEPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants2) || !AreAllPlanted(plants1)) {
			return BonusResult.Neutral;
		}
		//两组植物前3株互不相同，3与4相同
		if (Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 2).PlantType != Utils.ByID(plants1, 3).PlantType &&
			Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 3).PlantType &&
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 4).PlantType &&
			Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 2).PlantType != Utils.ByID(plants2, 3).PlantType &&
			Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 3).PlantType &&
			Utils.ByID(plants2, 3).PlantType == Utils.ByID(plants2, 4).PlantType) {
			// In both groups, plants 1-3 are pairwise different and plant 4 repeats plant 3. A, B,
			// C, C completes, and A, B, A, A fails because 1 equals 3.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景e04：特殊、木本、岩石植物各自全部相同，且种类末位分别为2、1、2
	 */
	public static BonusResult bd_e04() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("SpecialEPlant", 3);
		List<Plant> plants2 = Find("RockEPlant", 3);
		List<Plant> plants3 = Find("WoodEPlant", 3);
		//指定的种类末位
		char woodWanted = '1';
		char rockWanted = '2';
		char specialWanted = '2';
		//植物是否全部种植检查
		if (!AreAllPlanted(plants2) || !AreAllPlanted(plants1) || !AreAllPlanted(plants3)) {
			return BonusResult.Neutral;
		}
		//取各组首株植物种类的末位
		int specialLast = Utils.ByID(plants1, 1).PlantType.ElementAt(Utils.ByID(plants1, 1).PlantType.Length - 1);
		int woodLast = Utils.ByID(plants3, 1).PlantType.ElementAt(Utils.ByID(plants3, 1).PlantType.Length - 1);
		int rockLast = Utils.ByID(plants2, 1).PlantType.ElementAt(Utils.ByID(plants2, 1).PlantType.Length - 1);
		//各组植物全部相同且末位符合指定值
		if (Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 3).PlantType && 
			Utils.ByID(plants3, 1).PlantType == Utils.ByID(plants3, 2).PlantType && 
			Utils.ByID(plants3, 1).PlantType == Utils.ByID(plants3, 3).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 3).PlantType &&
			specialLast == specialWanted && rockLast == rockWanted && woodLast == woodWanted) {
			// Three groups of three, each uniform. The first plant's last character stands for the
			// whole group, so special X2, X2, X2 passes that part.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景e06：岩石与木本植物各自1与2不同、3与4不同
	 */
	public static BonusResult bd_e06() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("RockEPlant", 4);
		// Four rocks and four wood plants.
		List<Plant> plants2 = Find("WoodEPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//植物4对相邻不同
		if (Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 3).PlantType != Utils.ByID(plants2, 4).PlantType &&
			Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 3).PlantType != Utils.ByID(plants1, 4).PlantType) {
			// Only 1-2 and 3-4 must differ in each group. Rocks A, B, B, A pass, and wood A, A, B,
			// C fail.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景e07：特殊与花盆植物中每个种类恰好出现2次
	 */
	public static BonusResult bd_e07() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("SpecialEPlant", 4);
		// Four special plants and six pots are counted together in one dictionary.
		List<Plant> plants2 = Find("PotEPlant", 6);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//统计各种类出现次数
		Dictionary<string, int> typeCounts = new Dictionary<string, int>();
		//累计花盆植物
		for (int i = 0; i < 6; i++) {
			//已有种类计数加1
			if (typeCounts.ContainsKey(plants2[i].PlantType)) {
				// The count is read, and the key is removed and added back with value + 1, which
				// acts as an increment.
				int value = typeCounts[plants2[i].PlantType];
				typeCounts.Remove(plants2[i].PlantType);
				typeCounts.Add(plants2[i].PlantType, value + 1);
				continue;
			}
			// The first sighting of a type starts its count at one.
			typeCounts.Add(plants2[i].PlantType, 1);
		}
		//累计特殊植物
		for (int i = 0; i < 4; i++) {
			//已有种类计数加1
			if (typeCounts.ContainsKey(plants1[i].PlantType)) {
				int value = typeCounts[plants1[i].PlantType];
				typeCounts.Remove(plants1[i].PlantType);
				typeCounts.Add(plants1[i].PlantType, value + 1);
				continue;
			}
			typeCounts.Add(plants1[i].PlantType, 1);
		}
		//每个种类必须恰好出现2次
		foreach (int count in typeCounts.Values) {
			if (count != 2) {
				// Counts span both groups, so a type may be used once in each. Any count other
				// than two fails, so the ten plants need five types used twice each. Pots A, A, B,
				// C, D, D with special B, C, E, E complete.
				return BonusResult.Fail;
			}
		}
		return BonusResult.Complete;
	}
	
	/*
	 * 场景e10：特殊、岩石、木本植物各自恰有3个种类
	 */
	public static BonusResult bd_e10() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("SpecialEPlant", 4);
		List<Plant> plants2 = Find("RockEPlant", 4);
		List<Plant> plants3 = Find("WoodEPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2) || !AreAllPlanted(plants3)) {
			return BonusResult.Neutral;
		}
		//初始化不同植物列表
		List<string> strings1 = new List<string>();
		// Each group keeps its own distinct list.
		List<string> strings2 = new List<string>();
		List<string> strings3 = new List<string>();
		//统计各组不同种类
		for (int i = 0; i < 4; i++) {
			//特殊植物新增不同元素
			if (!strings1.Contains(plants1[i].PlantType)) {
				strings1.Add(plants1[i].PlantType);
			}
			//岩石植物新增不同元素
			if (!strings2.Contains(plants2[i].PlantType)) {
				strings2.Add(plants2[i].PlantType);
			}
			//木本植物新增不同元素
			if (!strings3.Contains(plants3[i].PlantType)) {
				strings3.Add(plants3[i].PlantType);
			}
		}
		//检查不同元素个数
		if (strings1.Count == 3 && strings2.Count == 3 && strings3.Count == 3) {
			// Four plants with exactly three types means exactly one type appears twice. A, B, C,
			// A passes a group, and A, A, B, B or A, B, C, D fails it.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景e11：各位置植物种类末位符合指定布局
	 */
	public static BonusResult bd_e11() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("WoodEPlant", 4);
		// Only a single rock and a single special plant take part, along with four wood plants and
		// three pots.
		List<Plant> plants2 = Find("RockEPlant", 1);
		List<Plant> plants3 = Find("PotEPlant", 3);
		List<Plant> plants4 = Find("SpecialEPlant", 1);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2) || !AreAllPlanted(plants3) || !AreAllPlanted(plants4)) {
			return BonusResult.Neutral;
		}
		//各组指定位置的种类末位检查
		bool bool1 = Utils.ByID(plants4, 1).PlantType.ElementAt(Utils.ByID(plants4, 1).PlantType.Length - 1) == '2' && Utils.ByID(plants1, 2).PlantType.ElementAt(Utils.ByID(plants1, 2).PlantType.Length - 1) == '1' && Utils.ByID(plants1, 3).PlantType.ElementAt(Utils.ByID(plants1, 3).PlantType.Length - 1) == '1';
		// bool2 needs pot 1 to end in '3', rock 1 in '1' and wood 1 in '3'.
		bool bool2 = Utils.ByID(plants3, 1).PlantType.ElementAt(Utils.ByID(plants3, 1).PlantType.Length - 1) == '3' && Utils.ByID(plants2, 1).PlantType.ElementAt(Utils.ByID(plants2, 1).PlantType.Length - 1) == '1' && Utils.ByID(plants1, 1).PlantType.ElementAt(Utils.ByID(plants1, 1).PlantType.Length - 1) == '3';
		// bool3 needs pots 3 and 2 to end in '1' and wood 4 in '2'.
		bool bool3 = Utils.ByID(plants3, 3).PlantType.ElementAt(Utils.ByID(plants3, 3).PlantType.Length - 1) == '1' && Utils.ByID(plants1, 4).PlantType.ElementAt(Utils.ByID(plants1, 4).PlantType.Length - 1) == '2' && Utils.ByID(plants3, 2).PlantType.ElementAt(Utils.ByID(plants3, 2).PlantType.Length - 1) == '1';
		// The three flags together test each of the nine planted positions exactly once, so the
		// order of the && terms does not matter.
		if (bool1 && bool3 && bool2) {
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景x01：木本与浮水植物各自恰有3株相同、1株不同
	 */
	public static BonusResult bd_x01() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("WoodXPlant", 4);
		List<Plant> plants2 = Find("OnWaterXPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//每组是否3株相同、1株不同
		bool woodOneOdd = Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 3).PlantType && Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 4).PlantType || Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 2).PlantType && Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 3).PlantType && Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 4).PlantType || Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && Utils.ByID(plants1, 1).PlantType != Utils.ByID(plants1, 3).PlantType && Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 4).PlantType || Utils.ByID(plants1, 2).PlantType != Utils.ByID(plants1, 1).PlantType && Utils.ByID(plants1, 2).PlantType == Utils.ByID(plants1, 3).PlantType && Utils.ByID(plants1, 2).PlantType == Utils.ByID(plants1, 4).PlantType;
		bool onWaterOneOdd = Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType && Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 3).PlantType && Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 4).PlantType || Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 2).PlantType && Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 3).PlantType && Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 4).PlantType || Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType && Utils.ByID(plants2, 1).PlantType != Utils.ByID(plants2, 3).PlantType && Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 4).PlantType || Utils.ByID(plants2, 2).PlantType != Utils.ByID(plants2, 1).PlantType && Utils.ByID(plants2, 2).PlantType == Utils.ByID(plants2, 3).PlantType && Utils.ByID(plants2, 2).PlantType == Utils.ByID(plants2, 4).PlantType;
		// Both groups need exactly one odd plant among four.
		if (onWaterOneOdd && woodOneOdd) {
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景x02：特殊与浮水植物各自种类数之和为5
	 */
	public static BonusResult bd_x02() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("SpecialXPlant", 4);
		List<Plant> plants2 = Find("OnWaterXPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//初始化不同植物列表
		List<string> strings1 = new List<string>();
		List<string> strings2 = new List<string>();
		//统计两组各自的不同种类
		for (int i = 0; i < 4; i++) {
			//特殊植物新增不同元素
			if (!strings1.Contains(plants1[i].PlantType)) {
				strings1.Add(plants1[i].PlantType);
			}
			//浮水植物新增不同元素
			if (!strings2.Contains(plants2[i].PlantType)) {
				strings2.Add(plants2[i].PlantType);
			}
		}
		//检查不同元素个数
		if (strings1.Count + strings2.Count == 5) {
			// Only the sum matters, so 2 + 3, 3 + 2, 1 + 4 and 4 + 1 all complete. Types are
			// counted per group, so a type used in both groups counts in each.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景x04：花盆与岩石植物各自全部相同，且种类末位均为3
	 */
	public static BonusResult bd_x04() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("PotXPlant", 6);
		List<Plant> plants2 = Find("RockXPlant", 6);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants2) || !AreAllPlanted(plants1)) {
			return BonusResult.Neutral;
		}
		//两组植物全部相同且末位为3
		if (Utils.ByID(plants1, 1).PlantType.ElementAt(Utils.ByID(plants1, 1).PlantType.Length - 1) == '3' && Utils.ByID(plants2, 1).PlantType.ElementAt(Utils.ByID(plants2, 1).PlantType.Length - 1) == '3' && 
			Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 3).PlantType && 
			Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 4).PlantType && 
			Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 5).PlantType && 
			Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 6).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 3).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 4).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 5).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 6).PlantType) {
			// Plant 1 of each group must end in '3', and every other plant must equal it. The two
			// groups may use different types, so pots X3 and rocks Y3 complete together.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景x05：特殊植物种类末位均为2，木本植物末位均不为2
	 */
	public static BonusResult bd_x05() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("WoodXPlant", 4);
		List<Plant> plants2 = Find("SpecialXPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//特殊植物末位均为2，木本植物末位均不为2
		if (Utils.ByID(plants2, 1).PlantType.ElementAt(Utils.ByID(plants2, 1).PlantType.Length - 1) == '2' && Utils.ByID(plants2, 2).PlantType.ElementAt(Utils.ByID(plants2, 2).PlantType.Length - 1) == '2' && Utils.ByID(plants2, 3).PlantType.ElementAt(Utils.ByID(plants2, 3).PlantType.Length - 1) == '2' && Utils.ByID(plants2, 4).PlantType.ElementAt(Utils.ByID(plants2, 4).PlantType.Length - 1) == '2' && Utils.ByID(plants1, 1).PlantType.ElementAt(Utils.ByID(plants1, 1).PlantType.Length - 1) != '2' && Utils.ByID(plants1, 2).PlantType.ElementAt(Utils.ByID(plants1, 2).PlantType.Length - 1) != '2' && Utils.ByID(plants1, 3).PlantType.ElementAt(Utils.ByID(plants1, 3).PlantType.Length - 1) != '2' && Utils.ByID(plants1, 4).PlantType.ElementAt(Utils.ByID(plants1, 4).PlantType.Length - 1) != '2') {
			// Every special plant must end in '2', and no wood plant may. Types are not compared
			// for equality, so special X2, Y2, X2, Z2 with wood A1, B3, A1, C1 complete.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景x07：木本与岩石植物各自两两成对相同
	 */
	public static BonusResult bd_x07() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("WoodXPlant", 4);
		List<Plant> plants2 = Find("RockXPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2)) {
			return BonusResult.Neutral;
		}
		//两组植物各2对相邻相同
		if (Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 3).PlantType == Utils.ByID(plants2, 4).PlantType && 
			Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants1, 3).PlantType == Utils.ByID(plants1, 4).PlantType) {
			// Both groups pair as 1-2 and 3-4. Rocks A, A, B, B with wood C, C, C, C complete.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景x08：特殊与浮水植物末位均为1，花盆植物末位均不为3
	 */
	public static BonusResult bd_x08() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("OnWaterXPlant", 4);
		// plants1 holds four floating plants, plants2 three special plants and plants3 three pots.
		List<Plant> plants2 = Find("SpecialXPlant", 3);
		List<Plant> plants3 = Find("PotXPlant", 3);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants1) || !AreAllPlanted(plants2) || !AreAllPlanted(plants3)) {
			return BonusResult.Neutral;
		}
		//种类末位检查
		if (Utils.ByID(plants2, 1).PlantType.ElementAt(Utils.ByID(plants2, 1).PlantType.Length - 1) == '1' && Utils.ByID(plants2, 2).PlantType.ElementAt(Utils.ByID(plants2, 2).PlantType.Length - 1) == '1' && Utils.ByID(plants2, 3).PlantType.ElementAt(Utils.ByID(plants2, 3).PlantType.Length - 1) == '1' && Utils.ByID(plants3, 1).PlantType.ElementAt(Utils.ByID(plants3, 1).PlantType.Length - 1) != '3' && Utils.ByID(plants3, 2).PlantType.ElementAt(Utils.ByID(plants3, 2).PlantType.Length - 1) != '3' && Utils.ByID(plants3, 3).PlantType.ElementAt(Utils.ByID(plants3, 3).PlantType.Length - 1) != '3' && Utils.ByID(plants1, 1).PlantType.ElementAt(Utils.ByID(plants1, 1).PlantType.Length - 1) == '1' && Utils.ByID(plants1, 2).PlantType.ElementAt(Utils.ByID(plants1, 2).PlantType.Length - 1) == '1' && Utils.ByID(plants1, 3).PlantType.ElementAt(Utils.ByID(plants1, 3).PlantType.Length - 1) == '1' && Utils.ByID(plants1, 4).PlantType.ElementAt(Utils.ByID(plants1, 4).PlantType.Length - 1) == '1') {
			// Floating plants 1-4 and special plants 1-3 must all end in '1', and pots 1-3 must
			// not end in '3'. A pot ending in '1' or '2' passes.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
	
	/*
	 * 场景x10：岩石、木本、特殊植物两两成对相同，浮水植物1-3、2-4相同
	 */
	public static BonusResult bd_x10() {
		//查找奖励目标的植物列表
		List<Plant> plants1 = Find("SpecialXPlant", 2);
		// plants1 holds the special plants, plants2 the wood plants, plants3 the rocks and plants4
		// the floating plants.
		List<Plant> plants2 = Find("WoodXPlant", 4);
		List<Plant> plants3 = Find("RockXPlant", 4);
		List<Plant> plants4 = Find("OnWaterXPlant", 4);
		//植物是否全部种植检查
		if (!AreAllPlanted(plants2) || !AreAllPlanted(plants3) || !AreAllPlanted(plants1) || !AreAllPlanted(plants4)) {
			return BonusResult.Neutral;
		}
		//四组植物的配对关系
		if (Utils.ByID(plants3, 1).PlantType == Utils.ByID(plants3, 2).PlantType && 
			Utils.ByID(plants3, 3).PlantType == Utils.ByID(plants3, 4).PlantType && 
			Utils.ByID(plants2, 1).PlantType == Utils.ByID(plants2, 2).PlantType && 
			Utils.ByID(plants2, 3).PlantType == Utils.ByID(plants2, 4).PlantType && 
			Utils.ByID(plants1, 1).PlantType == Utils.ByID(plants1, 2).PlantType && 
			Utils.ByID(plants4, 1).PlantType == Utils.ByID(plants4, 3).PlantType && 
			Utils.ByID(plants4, 2).PlantType == Utils.ByID(plants4, 4).PlantType) {
			// Floating plants pair across, 1 with 3 and 2 with 4, unlike the 1-2 and 3-4 pairs
			// used for rock and wood. Floating A, B, A, B completes, and A, A, B, B fails unless A
			// equals B.
			return BonusResult.Complete;
		}
		return BonusResult.Fail;
	}
}
