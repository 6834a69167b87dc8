using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The special mechanics, played in small level scenes: TNT and oxygen, rafts, piers and boats,
/// coins and coin frenzy, gates, switches and alarms, thief mode and the bonuses.
/// </summary>
public class MechanicsSpecialTests : GameTest
{
	// ---- playing a small level ----

	// A player "Anna" (tutorials switched off in the settings if asked), then the level scene
	// `level` built by `build` on the in-game HUD, the briefing closed and the level started.
	// Most tests play b10: 5 of each resource, all eight bonuses, no tutorial, dialogue or
	// bonus-design goal. The thief-mode ones play x03 (or the puzzle levels b05 and e08).
	void Play(string level, Action build, bool tutorialsOff = false)
	{
		Load("mainMenu");
		Wait(0.6f);
		if (Shows("Enter your name"))
		{
			Type("Anna");
			Key(KeyCode.Return);
		}
		if (tutorialsOff && Singleton<SaveManager>.Instance.AreTutorialsOn)
		{
			Click("mmOptionsButton");
			Click("profileMenuSettingsTutorials");
			Click("profileMenuButtonOK");
		}
		Host.RegisterScene(level, () => { LevelA01.BuildLevelBase(); build(); });
		Load(level);
		Click("briefingOk");
		Wait(0.5f);
		Click("field0_0");
		Wait(0.5f);
	}

	static SaveData Profile { get { return Singleton<SaveManager>.Instance.ProfileData; } }
	static int Res(ResourceType type) { return Singleton<ResourceManager>.Instance.GetResource(type); }
	static Field FieldAt(int col, int row) { return Get<Field>("field" + col + "_" + row); }

	// A creature prefab: art, animator, Creature (balance "worker": the walking speed) with every
	// animation the special creatures play, and the creature script T with its fields.
	static GameObject CreaturePrefab<T>(string name, params object[] fields) where T : Component
	{
		return Build.Prefab(name, p =>
		{
			Build.Art(p, 24, 40);
			p.AddComponent<Animator>();
			AddCreature(p, "worker");
			Build.Add<T>(p, fields);
		});
	}

	static void AddCreature(GameObject go, string balanceId)
	{
		string[] anims = { "General", "Run", "Work", "Blow", "Dive", "BoatBack", "Catch", "Carry" };
		Build.Add<Creature>(go, "BalanceID", balanceId, "Animations",
			new List<CreatureAnimation>(Array.ConvertAll(anims, n => new CreatureAnimation(n, new RuntimeAnimatorController { name = n }))));
	}

	// A built creature stand (Demostand, DiverStand) with its TNT/oxygen "Counter" (frames 0-5)
	// and one inhabitant from the prefab.
	static T CreatureStand<T>(string name, int col, int row, GameObject inhabitant) where T : Creaturestand
	{
		T stand = LevelA01.AddObject<T>(name, name, col, row, 1);
		stand.gameObject.AddComponent<HomeObject>();
		GameObject counter = Build.Obj("Counter", stand);
		Build.Art(counter);
		Build.Set(counter.AddComponent<FrameAssist>(), "m_Frames", Enumerable.Range(0, 6).Select(i => Build.Sprite()).ToArray());
		stand.m_spawnPrefab = inhabitant;
		return stand;
	}

	static void DemoStand(int col, int row)
	{
		CreatureStand<Demostand>("DemoStand", col, row, CreaturePrefab<Demoguy>("demoguy",
			"SmallExplosionPrefab", Build.Prefab("explosion", p => { }), "BigExplosionPrefab", Build.Prefab("explosion", p => { })));
	}

	static void Water(params string[] fields)
	{
		foreach (string f in fields)
			Get<Field>(f).IsWater = true;
	}

	static void Fields(GameObject go, params string[] nameValues)
	{
		DynamicFields d = go.GetComponent<DynamicFields>() ?? go.AddComponent<DynamicFields>();
		for (int i = 0; i + 1 < nameValues.Length; i += 2)
			d.Fields.Add(new DynamicFields.Field { Name = nameValues[i], Value = nameValues[i + 1] });
	}

	// ---- TNT and oxygen ----

	[Fact]
	public void DemoguyFetchesTntToItsStandAndSpendsItOnRubble()
	{
		Play("b10", () =>
		{
			LevelA01.AddFields(4, 2);
			LevelA01.AddHome("Van", 0, 0);
			DemoStand(1, 0);
			LevelA01.AddObject<Obstacle>("DemoPit1", "DemoPit", 2, 1);
			LevelA01.AddObject<Obstacle>("DemoSmall1", "DemoSmall", 3, 0);
		});
		Assert.Equal(0, Frame("Counter"));
		Click("DemoPit1");
		WaitFor(() => Frame("Counter") == 1);
		Assert.Equal(0, Frame("DemoPit1"));
		Click("DemoSmall1");
		Assert.Equal(0, Frame("Counter"));
		WaitFor(() => Frame("DemoSmall1") == 1);
		WaitFor(() => Shows("score(Clone): 20"));
		Assert.Equal(1, Profile.GetTrophyLevel("trophyRealRubbles"));
		AssertNoErrors();
	}

	[Fact]
	public void TntStandRefusesWhatItCannotPayOrHold()
	{
		Play("b10", () =>
		{
			LevelA01.AddFields(4, 2);
			LevelA01.AddHome("Van", 0, 0);
			DemoStand(1, 0);
			LevelA01.AddObject<Obstacle>("DemoPit1", "DemoPit", 2, 1);
			LevelA01.AddObject<Obstacle>("DemoPit2", "DemoPit", 1, 1);
			LevelA01.AddObject<Obstacle>("DemoSmall1", "DemoSmall", 3, 0);
		});
		// nothing to pay with
		Click("DemoSmall1");
		Assert.True(Shows("Not enough TNT."));
		Wait(3);
		Assert.Equal(0, Frame("DemoSmall1"));
		// four on the stand: one more fits, a second queued at once does not
		for (int n = 1; n <= 4; n++)
		{
			Click("DemoPit1");
			WaitFor(() => Frame("Counter") == n);
		}
		Click("DemoPit1");
		Click("DemoPit2");
		Assert.True(Shows("No room for more TNT."));
		Wait(10);
		Assert.Equal(5, Frame("Counter"));
		Assert.Equal(0, Frame("DemoPit2"));
		Assert.False(Get<ObjectBase>("DemoPit2").Chained);
		AssertNoErrors();
	}

	[Fact]
	public void DiverFetchesOxygenToItsStand()
	{
		Play("b10", () =>
		{
			LevelA01.AddFields(4, 2);
			LevelA01.AddHome("Van", 0, 0);
			CreatureStand<DiverStand>("DiverStand", 1, 0, CreaturePrefab<Diver>("diver"));
			LevelA01.AddObject<Obstacle>("OxygenStation1", "OxygenStation", 3, 1);
		});
		Click("OxygenStation1");
		WaitFor(() => Frame("Counter") == 1);
		// the station stays workable, and the diver brings more
		Assert.Equal(0, Frame("OxygenStation1"));
		Click("OxygenStation1");
		WaitFor(() => Frame("Counter") == 2);
		Assert.Equal(1, Profile.GetTrophyLevel("trophyRealOxygen"));
		AssertNoErrors();
	}

	// ---- rafts, piers and boats ----

	[Fact]
	public void BuiltPierLaunchesABoatThatFerriesTheWorkerOverTheWater()
	{
		Play("b10", () =>
		{
			LevelA01.AddFields(5, 2);
			LevelA01.AddHome("Van", 0, 0);
			Water("field2_0", "field3_0", "field2_1", "field3_1");
			Pier pier = LevelA01.AddObject<Pier>("Pier1", "Pier", 1, 0);
			pier.m_BoatBase = new[] { LevelA01.AddObject<Boat>("Boat1", "Boat", 2, 0, 1) };
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 4, 0);
		});
		Assert.False(Find("Boat1").renderer.enabled);
		Click("Pier1");
		WaitFor(() => Find("Boat1").renderer.enabled);
		Assert.Equal(3, Res(ResourceType.Wood));
		Click("toolRes1");
		// over the water in the boat, and back the same way after the work
		WaitFor(() => Find("worker1").transform.position.x > Find("field2_0").transform.position.x);
		Assert.Equal(Find("worker1").transform.position.x, Find("Boat1").transform.position.x);
		WaitFor(() => Res(ResourceType.Tool) == 6);
		Assert.Equal(Find("field2_0").transform.position.x, Find("Boat1").transform.position.x);
		Assert.True(Distance("worker1", "Van") < 1);
		AssertNoErrors();
	}

	// The sailboat on the water of row 1, with its stand-in obstacle, wake, worker figure and a
	// goal at column 4: the resource chosen on its wheel is fetched, unpacked on the shore and
	// carried home by a worker.
	[Fact]
	public void SailboatFetchesTheResourceChosenOnItsWheel()
	{
		Play("b10", () =>
		{
			LevelA01.AddFields(5, 2);
			LevelA01.AddHome("Van", 0, 0);
			Water("field1_1", "field2_1", "field3_1", "field4_1");
			GameObject boat = Build.Obj("Sailboat1", null, LevelA01.At(1, 1).x, LevelA01.At(1, 1).y);
			Sprite s = Build.Sprite(48, 32);
			boat.AddComponent<SpriteRenderer>().sprite = s;
			Build.Set(boat.AddComponent<FrameAssist>(), "m_Frames", new[] { s, s });
			boat.AddComponent<LevelObject>().BalanceID = "Sailboat";
			boat.AddComponent<DynamicFields>();
			boat.AddComponent<BoxCollider2D>();
			boat.AddComponent<ObstacleCreatureFake>();
			boat.AddComponent<Animator>();
			AddCreature(boat, "worker");
			foreach (string n in new[] { "NicoleWake", "NicoleKilwater" })
				Build.Obj(n, boat).AddComponent<ParticleSystem>();
			Build.Add<NicoleBoat>(boat, "m_SwitchTypes", "tool seed", "m_PreparingTime", 0f,
				"m_NicoleFirstGoal", LevelA01.AddObject<ObjectBase>("SailGoal1", "Raft", 4, 1, 1).gameObject,
				"m_GeneratedResource", LevelA01.AddObject<Obstacle>("pile", "toolRes", 1, 0, 1).gameObject,
				"m_ToolResPrefab", ResourcePrefab("toolRes"), "m_SeedResPrefab", ResourcePrefab("seedRes"),
				"m_WoodResPrefab", ResourcePrefab("woodRes"), "m_RockResPrefab", ResourcePrefab("rockRes"));
			GameObject figure = Build.Obj("sailor", boat);
			Build.Art(figure, 16, 24);
			figure.AddComponent<Animator>();
			Build.Add<NicoleWorker>(figure, "m_Direction", "sw");
		});
		Click("Sailboat1");
		Click("choice2");
		WaitFor(() => Distance("Sailboat1", "SailGoal1") < 1);
		WaitFor(() => Distance("Sailboat1", "field1_1") < 1);
		Func<GameObject> seeds = () => UnityEngine.Object.FindObjectsOfType<ObjectBase>().Select(o => o.gameObject)
			.FirstOrDefault(o => o.name.StartsWith("seedResPile") && o.activeInHierarchy && o.GetComponent<ObjectBase>().isDead());
		WaitFor(() => seeds() != null, 5);
		Click(seeds().name);
		WaitFor(() => Res(ResourceType.Seed) > 5);
		Assert.False(Get<ObjectBase>("Sailboat1").Chained);
		AssertNoErrors();
	}

	// A raft: its fake obstacle, a wake and one cargo child per kind (Tool, Wood, Rock, Seed and
	// the CoinRaft of coin frenzy).
	static GameObject RaftPrefab()
	{
		return Build.Prefab("raft", p =>
		{
			foreach (string n in new[] { "Tool", "Wood", "Rock", "Seed", "Wake", "CoinRaft" })
			{
				GameObject c = Build.Obj(n, p);
				c.transform.localPosition = new Vector3(0, 0, -1);
				if (n == "Wake")
				{
					c.AddComponent<ParticleSystem>();
					continue;
				}
				Sprite s = Build.Sprite(24, 24);
				c.AddComponent<SpriteRenderer>().sprite = s;
				Build.Set(c.AddComponent<FrameAssist>(), "m_Frames", new[] { s, s });
				c.AddComponent<LevelObject>().BalanceID = n == "CoinRaft" ? "Coin" : n.ToLower() + "Res";
				c.AddComponent<DynamicFields>();
				if (n == "CoinRaft")
				{
					c.AddComponent<CircleCollider2D>();
					c.AddComponent<Animator>();
					c.AddComponent<CoinRaft>();
				}
				else
				{
					c.AddComponent<BoxCollider2D>();
					c.AddComponent<Obstacle>();
				}
			}
			Sprite r = Build.Sprite(48, 32);
			p.AddComponent<SpriteRenderer>().sprite = r;
			Build.Set(p.AddComponent<FrameAssist>(), "m_Frames", new[] { r, r });
			p.AddComponent<LevelObject>().BalanceID = "Raft";
			p.AddComponent<DynamicFields>();
			p.AddComponent<BoxCollider2D>();
			p.AddComponent<ObstacleCreatureFake>();
			p.AddComponent<Animator>();
			AddCreature(p, "worker");
			p.AddComponent<Raft>();
		});
	}

	// A river along row 1 with a raft spawner at its left end (one raft, launched after 1 s,
	// carrying `cargo`) and two moorings: the first (with the gate Gate1) at column 2, the second
	// at column 4.
	static void River(string cargo, string firstWait, params string[] spawnerFields)
	{
		LevelA01.AddFields(5, 2);
		LevelA01.AddHome("Van", 0, 0);
		Water("field0_1", "field1_1", "field2_1", "field3_1", "field4_1");
		GameObject spawner = Build.Obj("RaftSpawner1", null, LevelA01.At(0, 1).x, LevelA01.At(0, 1).y);
		Fields(spawner, "spawnchance", "100", "spawnlimit", "1", "spawntime", "1 1", "restypes", cargo);
		Fields(spawner, spawnerFields);
		spawner.AddComponent<HomeObject>();
		Build.Add<RaftSpawner>(spawner, "m_SpawnPrefab", RaftPrefab());
		LevelA01.AddObject<Obstacle>("Gate1", "Gate", 3, 0);
		LevelA01.AddObject<RaftGoal>("RaftGoal1", "Raft", 2, 1, 0, "raftgoalid", "1", "raftspawnerid", "RaftSpawner1", "raftwaittime", firstWait, "raftgateid", "Gate1");
		LevelA01.AddObject<RaftGoal>("RaftGoal2", "Raft", 4, 1, 0, "raftgoalid", "2", "raftspawnerid", "RaftSpawner1", "raftwaittime", "1 1");
	}

	[Fact]
	public void MooredRaftOpensItsGateAndWaitsWhileItIsUnloaded()
	{
		Play("b10", () => River("Tool", "1 1"));
		WaitFor(() => Frame("Gate1") == 1);
		Assert.True(Distance("raft(Clone)", "RaftGoal1") < 1);
		Click("Tool");
		// its wait is 1 s, the worker needs longer: the raft stays until the cargo is taken
		Wait(1.5f);
		Assert.True(Distance("raft(Clone)", "RaftGoal1") < 1);
		WaitFor(() => Res(ResourceType.Tool) == 6);
		Assert.True(Distance("raft(Clone)", "RaftGoal1") > 1);
		Assert.Equal(0, Frame("Gate1"));
		WaitFor(() => Distance("raft(Clone)", "RaftGoal2") < 1);
		AssertNoErrors();
	}

	// ---- coins and coin frenzy ----

	[Fact]
	public void WorkerCollectsACoinForScoreAndWalksOverCoinsToOtherJobs()
	{
		Play("b10", () =>
		{
			LevelA01.AddFields(3, 1);
			LevelA01.AddHome("Van", 0, 0);
			LevelA01.AddObject<Coin>("Coin1", "Coin", 1, 0);
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 2, 0);
		});
		Click("toolRes1");
		WaitFor(() => Res(ResourceType.Tool) == 6);
		Assert.NotNull(Find("Coin1"));
		Click("Coin1");
		WaitFor(() => Find("Coin1") == null);
		WaitFor(() => Shows("score(Clone): 10"));
		AssertNoErrors();
	}

	[Fact]
	public void BuiltCashStatueLobsACoinAgainAfterEachOneCollected()
	{
		Play("b10", () =>
		{
			LevelA01.AddFields(3, 2);
			LevelA01.AddHome("Van", 0, 0);
			CashStatue statue = LevelA01.AddObject<CashStatue>("CashStatue1", "CashStatue", 1, 1);
			Build.Obj("sparkle", statue).AddComponent<ParticleSystem>();
			statue.m_GeneratedResource = LevelA01.AddObject<Coin>("Coin1", "Coin", 2, 0).gameObject;
		});
		Assert.Null(Find("Coin1"));
		Click("CashStatue1");
		WaitFor(() => Find("Coin1") != null, 20);
		Assert.Equal(3, Res(ResourceType.Wood));
		// in the air it cannot be taken; once landed it can
		Click("Coin1");
		Assert.False(Get<Coin>("Coin1").Chained);
		WaitFor(() => Get<Coin>("Coin1").IsDead);
		Click("Coin1");
		WaitFor(() => Find("Coin1") == null);
		WaitFor(() => Shows("score(Clone): 25"));
		WaitFor(() => Find("Coin1") != null, 12);
		AssertNoErrors();
	}

	// b10 played as a coin frenzy level. The scripts name no coin frenzy level and no row of
	// data/levels.tsv has that mode, so b10's row gets it in memory for this run only (every test
	// starts from a fresh world, which reads the rows again).
	void PlayCoinFrenzy(Action build)
	{
		Singleton<LevelManager>.Instance.GetById("b10").SpecialValue = "CoinFrenzy";
		Play("b10", build);
	}

	[Fact]
	public void CoinFrenzyFreesTrappedFriendsOnceAndEndsWhenThePlayerChooses()
	{
		PlayCoinFrenzy(() =>
		{
			LevelA01.AddFields(4, 1);
			LevelA01.AddHome("Van", 0, 0);
			LevelA01.AddObject<Coin>("Coin1", "Coin", 1, 0);
			LevelA01.AddObject<Obstacle>("Leafs1", "Leafs", 2, 0);
			LevelA01.AddObject<Coin>("Coin2", "Coin", 3, 0);
			UnityEngine.Object.Instantiate(LevelA01.WorkerPrefab(), LevelA01.At(3, 0), Quaternion.identity).name = "friend";
		});
		// the player may end it at any time
		Assert.NotNull(Find("finishButton(Clone)"));
		Assert.Equal(1, Singleton<ResourceManager>.Instance.GetHumanResourceCount(HumanResourceType.Worker));
		Click("Leafs1");
		WaitFor(() => Frame("Leafs1") == 1);
		Assert.Equal(2, Singleton<ResourceManager>.Instance.GetHumanResourceCount(HumanResourceType.Worker));
		// the coin on the friend's field opens that field again: the friend still counts once
		Click("Coin2");
		Click("Coin1");
		WaitFor(() => Find("Coin1") == null && Find("Coin2") == null);
		Assert.Equal(2, Singleton<ResourceManager>.Instance.GetHumanResourceCount(HumanResourceType.Worker));
		Click("finishButton(Clone)");
		Wait(1);
		Assert.True(GameWorld.Instance.IsLevelFinished);
		Assert.Equal(1, Profile.GetTrophyLevel("trophyRealSaveFriends"));
		Assert.Equal(1, Profile.GetTrophyLevel("trophyRealCoins"));
		AssertNoErrors();
	}

	[Fact]
	public void InCoinFrenzyRaftsBringCoins()
	{
		PlayCoinFrenzy(() => River("Tool Coin", "3 3", "coinprobabs", "1 0 0"));
		WaitFor(() => Distance("raft(Clone)", "RaftGoal1") < 1);
		Assert.True(Find("CoinRaft").renderer.enabled);
		Click("CoinRaft");
		WaitFor(() => Shows("score(Clone): 5"));
		Assert.False(Find("CoinRaft").renderer.enabled);
		Assert.Equal(5, Res(ResourceType.Tool));
		AssertNoErrors();
	}

	// ---- gates, switches and alarms ----

	[Fact]
	public void SwitchOpensItsGateAndTheWayBehindIt()
	{
		Play("b10", () =>
		{
			LevelA01.AddFields(4, 2);
			LevelA01.AddHome("Van", 0, 0);
			LevelA01.AddObject<Obstacle>("Gate1", "Gate", 2, 0);
			LevelA01.AddObject<Obstacle>("Gate2", "Gate", 2, 1);
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 3, 0);
			LevelA01.AddObject<Switch>("Switch1", "Switch", 1, 1, 0, "gateobj", "Gate1");
		});
		Click("toolRes1");
		Assert.True(Shows("There is no way there."));
		Click("Gate1");
		Assert.True(Shows("This cannot be opened yet."));
		Click("Switch1");
		WaitFor(() => Frame("Gate1") == 1);
		Assert.Equal(0, Frame("Gate2"));
		Click("toolRes1");
		WaitFor(() => Res(ResourceType.Tool) == 6);
		AssertNoErrors();
	}

	static GameObject Art(string name, UnityEngine.Object parent, int frames)
	{
		GameObject go = Build.Obj(name, parent);
		Build.Art(go);
		Build.Set(go.AddComponent<FrameAssist>(), "m_Frames", Enumerable.Range(0, frames).Select(n => Build.Sprite()).ToArray());
		return go;
	}

	// The choice made on the switch stand's wheel (tool or seed) picks what it produces, at its
	// building and after, when it is switched over.
	[Fact]
	public void SwitchStandProducesTheResourceChosenOnItsWheel()
	{
		Play("b10", () =>
		{
			LevelA01.AddFields(3, 2);
			LevelA01.AddHome("Van", 0, 0);
			StandSwitch stand = LevelA01.AddObject<StandSwitch>("SwitchStand1", "SwitchStand", 1, 1, 0, "switchtypes", "tool seed");
			Build.Set(stand, "m_SwitchIcon", Art("switchIcon", stand, 4), "m_SwitchWheelA", Art("wheelA", stand, 3),
				"m_SwitchWheelB", Art("wheelB", stand, 3), "m_SwitchWheelAnim", Art("wheelAnim", stand, 1),
				"m_ToolResPrefab", ResourcePrefab("toolRes"), "m_SeedResPrefab", ResourcePrefab("seedRes"),
				"m_WoodResPrefab", ResourcePrefab("woodRes"), "m_RockResPrefab", ResourcePrefab("rockRes"),
				"m_GeneratedResource", LevelA01.AddObject<Obstacle>("pile", "toolRes", 2, 0).gameObject);
			// the stand's own worker figure, who shows while it produces
			((GameObject)UnityEngine.Object.Instantiate(LevelA01.WorkerPrefab())).transform.parent = stand.transform;
		});
		Click("SwitchStand1");
		Click("choice2");
		Assert.Equal(3, Res(ResourceType.Wood));
		Func<string, GameObject> pile = kind => UnityEngine.Object.FindObjectsOfType<ObjectBase>().Select(o => o.gameObject)
			.FirstOrDefault(o => o.name.StartsWith(kind + "ResPile") && o.activeInHierarchy && o.GetComponent<ObjectBase>().isDead());
		WaitFor(() => pile("seed") != null, 20);
		Assert.Null(pile("tool"));
		Click(pile("seed").name);
		WaitFor(() => Res(ResourceType.Seed) == 6);
		// switched over to tools: the next pile is a tool pile, and switching costs nothing
		Click("SwitchStand1");
		Click("choice1");
		WaitFor(() => pile("tool") != null, 20);
		Assert.Null(pile("seed"));
		Assert.Equal(3, Res(ResourceType.Wood));
		AssertNoErrors();
	}

	// b05, a thief-mode puzzle: each switch toggles its listed gates; the puzzle is solved when
	// Gate1, 2, 4, 5 and 6 are all closed.
	[Fact]
	public void GatePuzzleSwitchesToggleTheirGatesUntilAllAreClosed()
	{
		Play("b05", () =>
		{
			LevelA01.AddFields(5, 3);
			LevelA01.AddHome("Van", 0, 0);
			string[] gates = { "Gate1", "Gate2", "Gate4", "Gate5", "Gate6" };
			for (int g = 0; g < gates.Length; g++)
				LevelA01.AddObject<ExploraModeGate>(gates[g], "Gate", g, 2, 1).ExploraBlockDir = FieldAt(g, 1);
			LevelA01.AddObject<Switch>("Switch1", "Switch", 1, 0, 0, "exploraswitchgates", "Gate1 Gate2");
			LevelA01.AddObject<Switch>("Switch2", "Switch", 2, 0, 0, "exploraswitchgates", "Gate4");
			LevelA01.AddObject<Switch>("Switch3", "Switch", 3, 0, 0, "exploraswitchgates", "Gate5 Gate6");
			LevelA01.AddObject<Switch>("Switch4", "Switch", 4, 0, 0, "exploraswitchgates", "Gate6");
		}, true);
		Func<string> gates = () => string.Join("", new[] { "Gate1", "Gate2", "Gate4", "Gate5", "Gate6" }.Select(g => Frame(g)));
		Assert.Equal("11111", gates());
		foreach (string[] press in new[] { new[] { "Switch1", "00111" }, new[] { "Switch2", "00011" }, new[] { "Switch4", "00010" }, new[] { "Switch3", "00001" } })
		{
			Click(press[0]);
			WaitFor(() => gates() == press[1]);
			// not solved yet: the switch springs back to be pressed again
			WaitFor(() => Frame(press[0]) == 0);
		}
		Click("Switch4");
		WaitFor(() => gates() == "00000");
		// solved in five presses: the switches stay down, the goal is met and the trophy won
		Wait(1);
		Assert.Equal("1111", string.Join("", new[] { "Switch1", "Switch2", "Switch3", "Switch4" }.Select(g => Frame(g))));
		Assert.True(Shows("goalLine(Clone): Finish 1 GateB05 1/1"));
		Assert.True(Shows("Level completed!"));
		Assert.Equal(3, Profile.GetTrophyLevel("trophyRealPuzzleB05"));
		AssertNoErrors();
	}

	// a06: the workers switch off its five alarms, then the studio gate opens and its alarm stops.
	// e08, a thief-mode puzzle: once switches have turned all five anti-alarms off, GateB opens.
	[Fact]
	public void AntiAlarmsSwitchedOffOpenTheirGate()
	{
		Play("a06", () =>
		{
			LevelA01.AddFields(6, 2);
			LevelA01.AddHome("Van", 0, 0);
			for (int i = 1; i <= 5; i++)
				Build.Obj("pulse", LevelA01.AddObject<Obstacle>("AntiAlarm" + i, "AntiAlarm", i, 1)).AddComponent<ParticleSystem>();
			LevelA01.AddObject<Obstacle>("StudioGate", "Gate", 5, 0);
			Build.Obj("AlarmPulseGate").AddComponent<ParticleSystem>().Play();
		}, true);
		for (int i = 1; i <= 5; i++)
			Click("AntiAlarm" + i);
		WaitFor(() => Frame("AntiAlarm4") == 1, 30);
		Assert.Equal(0, Frame("StudioGate"));
		WaitFor(() => Frame("StudioGate") == 1);
		Assert.Empty(Find("AntiAlarm5").GetComponentsInChildren<ParticleSystem>());
		Assert.False(Get<ParticleSystem>("AlarmPulseGate").isPlaying);
		AssertNoErrors();

		Play("e08", () =>
		{
			LevelA01.AddFields(6, 3);
			LevelA01.AddHome("Van", 0, 0);
			for (int i = 1; i <= 5; i++)
				LevelA01.AddObject<ExploraModeGate>("AntiAlarm" + i, "Gate", i, 2, 1).ExploraBlockDir = FieldAt(i, 1);
			LevelA01.AddObject<Switch>("Switch1", "Switch", 1, 0, 0, "exploraswitchgates", "AntiAlarm1 AntiAlarm2 AntiAlarm3");
			LevelA01.AddObject<Switch>("Switch2", "Switch", 2, 0, 0, "exploraswitchgates", "AntiAlarm4 AntiAlarm5");
			LevelA01.AddObject<Obstacle>("GateB", "Gate", 3, 0);
		});
		Click("Switch1");
		WaitFor(() => Frame("AntiAlarm3") == 0);
		Wait(1);
		Assert.Equal(0, Frame("GateB"));
		Click("Switch2");
		WaitFor(() => Frame("GateB") == 1);
		AssertNoErrors();
	}

	// ---- thief mode ----

	// Thief-mode grid: the player moves the thief by clicking fields, so each has a click circle.
	static void ThiefFields(int cols, int rows)
	{
		for (int c = 0; c < cols; c++)
			for (int r = 0; r < rows; r++)
			{
				GameObject f = Build.Obj("field" + c + "_" + r, null, LevelA01.At(c, r).x, LevelA01.At(c, r).y);
				Build.Art(f);
				f.AddComponent<DynamicFields>();
				f.AddComponent<CircleCollider2D>().radius = 28;
				f.AddComponent<FieldThiefMode>();
			}
	}

	// A patrolling guard with its patrol points (SecurityguardGoal markers), each waited at 1-2 s.
	static void Guard(string name, params int[] colRows)
	{
		GameObject g = Build.Obj(name, null, LevelA01.At(colRows[0], colRows[1]).x, LevelA01.At(colRows[0], colRows[1]).y);
		g.tag = "ThiefModeSecurityGuards";
		Build.Art(g, 24, 40);
		g.AddComponent<Animator>();
		AddCreature(g, "securityguard");
		g.AddComponent<SecurityguardThiefMode>();
		for (int i = 0; i + 1 < colRows.Length; i += 2)
			LevelA01.AddObject<SecurityguardGoal>(name + "Goal" + i, "Gate", colRows[i], colRows[i + 1], 0,
				"secgid", name, "secggoalid", (i / 2 + 1).ToString(), "secgwaittime", "1 2");
	}

	[Fact]
	public void ThiefGoesWhereTheFieldClickedIsAndTakesWhatItIsSentTo()
	{
		Play("x03", () =>
		{
			ThiefFields(5, 2);
			LevelA01.AddHome("Van", 0, 0);
			Guard("Guard1", 4, 1, 4, 0);
			LevelA01.AddObject<Coin>("Coin1", "Coin", 2, 1);
		});
		Click("field2_0");
		WaitFor(() => Distance("worker1", "field2_0") < 1);
		Click("Coin1");
		WaitFor(() => Shows("score(Clone): 5"));
		Assert.Null(Find("Coin1"));
		// the guard walks its round meanwhile
		WaitFor(() => Distance("Guard1", "field4_0") < 1);
		WaitFor(() => Distance("Guard1", "field4_1") < 1);
		AssertNoErrors();
	}

	[Fact]
	public void CaughtThiefRunsBackToItsStartAndTakesNoOrdersOnTheWay()
	{
		Play("x03", () =>
		{
			ThiefFields(6, 1);
			LevelA01.AddHome("Van", 0, 0);
			// standing watch on the only way
			Guard("Guard1", 3, 0);
		});
		Click("field5_0");
		WaitFor(() => Get<Worker>("worker1").ThiefModeEscaping);
		Assert.True(Distance("worker1", "Guard1") < 45);
		Click("field1_0");
		Assert.True(Shows("The workers are busy."));
		WaitFor(() => !Get<Worker>("worker1").ThiefModeEscaping);
		Assert.True(Distance("worker1", "Van") < 1);
		AssertNoErrors();
	}

	// ---- bonuses ----

	[Fact]
	public void BonusRunsForItsTimeThenRechargesForItsCooldown()
	{
		Play("b10", () =>
		{
			LevelA01.AddFields(2, 3);
			LevelA01.AddHome("Van", 0, 1);
			LevelA01.AddObject<Obstacle>("Leafs1", "Leafs", 1, 0);
			LevelA01.AddObject<Obstacle>("Leafs2", "Leafs", 1, 2);
		});
		// the work itself: from the worker's arrival to the finished object
		Click("Leafs1");
		WaitFor(() => Distance("worker1", "Leafs1") < 1);
		Assert.Equal(2, WaitFor(() => Frame("Leafs1") == 1), 1);
		Click("bonusFastWorkButton");
		Assert.Contains("Fast Work has started!", Log);
		Click("Leafs2");
		WaitFor(() => Distance("worker1", "Leafs2") < 1);
		Assert.Equal(1, WaitFor(() => Frame("Leafs2") == 1), 1);
		// 10 s of fast work, then 30 s before it can be used again
		WaitFor(() => Log.Contains("Fast Work has finished!"));
		Log.Clear();
		Click("bonusFastWorkButton");
		Wait(28);
		Click("bonusFastWorkButton");
		Assert.DoesNotContain(Log, l => l.EndsWith("has started!"));
		Wait(2);
		Click("bonusFastWorkButton");
		Assert.Contains("Fast Work has started!", Log);
		AssertNoErrors();
	}

	// Clicks a bonus button; whether the bonus started.
	bool Use(string bonus)
	{
		Log.Clear();
		Click("bonus" + bonus + "Button");
		return Log.Any(l => l.EndsWith("has started!"));
	}

	[Fact]
	public void UsingABonusCoolsTheOthersDownForHalfTheirCooldown()
	{
		Play("b10", () =>
		{
			LevelA01.AddFields(2, 1);
			LevelA01.AddHome("Van", 0, 0);
		});
		Assert.True(Use("TimeHalt"));
		Assert.False(Use("AddOneRes"));
		Wait(14.5f);
		Assert.False(Use("AddOneRes"));
		Wait(0.6f);
		Assert.True(Use("AddOneRes"));
		// Time halt ended at 10 s and cools down for 30 s; the bonus used at 15 s adds half of
		// what was left of its cooldown (25 s): it recharges 2.5 s later than it would have.
		Wait(41 - 15.1f - 0.1f);
		Assert.False(Use("TimeHalt"));
		Wait(1.6f);
		Assert.True(Use("TimeHalt"));
		AssertNoErrors();
	}

	[Fact]
	public void GatherBonusesAddOneOfEachResourceAndDoubleTheScore()
	{
		Play("b10", () =>
		{
			LevelA01.AddFields(3, 1);
			LevelA01.AddHome("Van", 0, 0);
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 1, 0);
			LevelA01.AddObject<Coin>("Coin1", "Coin", 2, 0);
		});
		Assert.True(Use("AddOneRes"));
		Click("toolRes1");
		WaitFor(() => Res(ResourceType.Tool) > 5);
		Assert.Equal(7, Res(ResourceType.Tool));
		WaitFor(() => Shows("score(Clone): 5"));
		Wait(15);
		Assert.True(Use("DoubleCoins"));
		Click("Coin1");
		WaitFor(() => Find("Coin1") == null);
		WaitFor(() => Shows("score(Clone): 15"));
		AssertNoErrors();
	}

	[Fact]
	public void TimeHaltStopsTheClockFastRunSpeedsTheWorkersAndAddOneWorkerLendsOne()
	{
		Play("b10", () =>
		{
			LevelA01.AddFields(6, 1);
			LevelA01.AddHome("Van", 0, 0);
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 5, 0);
			LevelA01.AddObject<Obstacle>("toolRes2", "toolRes", 5, 0);
		});
		// the walk from the first field beside the van to the job, four fields on
		Func<string, float> walk = tool =>
		{
			Click(tool);
			WaitFor(() => Find("worker1").transform.position.x >= Find("field1_0").transform.position.x);
			float t = WaitFor(() => Distance("worker1", tool) < 1);
			WaitFor(() => Get<Worker>("worker1").IsAtHome);
			return t;
		};
		float normal = walk("toolRes1");
		string clock = Shown().First(l => l.StartsWith("clock"));
		Assert.True(Use("TimeHalt"));
		Wait(9.5f);
		Assert.Equal(clock, Shown().First(l => l.StartsWith("clock")));
		Wait(2);
		Assert.NotEqual(clock, Shown().First(l => l.StartsWith("clock")));
		Wait(4);
		Assert.True(Use("FastRun"));
		Assert.Equal(normal / 2, walk("toolRes2"), 1);
		Wait(15);
		int workers = UnityEngine.Object.FindObjectsOfType<Worker>().Length;
		Assert.True(Use("AddOneWorker"));
		Assert.Equal(2, Singleton<ResourceManager>.Instance.GetHumanResourceCount(HumanResourceType.Worker));
		Wait(10.5f);
		Assert.Equal(1, Singleton<ResourceManager>.Instance.GetHumanResourceCount(HumanResourceType.Worker));
		Assert.Equal(workers, UnityEngine.Object.FindObjectsOfType<Worker>().Length);
		AssertNoErrors();
	}

	[Fact]
	public void DemoguyWithoutAnExplosionPrefabStillBlowsTheRubbleAway()
	{
		Play("b10", () =>
		{
			LevelA01.AddFields(4, 2);
			LevelA01.AddHome("Van", 0, 0);
			CreatureStand<Demostand>("DemoStand", 1, 0, CreaturePrefab<Demoguy>("demoguy"));
			LevelA01.AddObject<Obstacle>("DemoPit1", "DemoPit", 2, 1);
			LevelA01.AddObject<Obstacle>("DemoSmall1", "DemoSmall", 3, 0);
		});
		Click("DemoPit1");
		WaitFor(() => Frame("Counter") == 1);
		Click("DemoSmall1");
		WaitFor(() => Frame("DemoSmall1") == 1);
		AssertNoErrors();
	}
}
