/*
 * Enemy mechanics are tested in small levels that each test builds itself. EnemyTest.Play signs a
 * player in through the main menu and registers a scene builder that lays the level base before
 * running the test's own builder. It then loads that scene, closes the briefing and clicks the
 * first field cell. The other helpers make creature prefabs, spawners on grid cells and stands
 * with their worker prefabs. Each test then lets the fixed-step clock run through Wait and Until,
 * clicks as a player would, and checks visibility, resources, score and the profile's trophy
 * counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Small enemy levels: a player signed in, the level scene built under an existing level id (its
/// row gives 5 of each resource and no tutorial), the enemies' prefabs with their components, and
/// the level started as a player starts it.
/// </summary>
public abstract class EnemyTest : GameTest
{
	protected void Play(string level, Action build)
	{
		// Loading the main menu and waiting 0.6 s lets its name field take typing. Twelve
		// backspaces erase up to twelve characters already in the field before "Anna" is typed,
		// and Return confirms the name.
		Load("mainMenu");
		Wait(0.6f);
		Type(new string('\b', 12) + "Anna");
		Key(KeyCode.Return);
		// The builder must be registered before Load(level), because a scene name with no builder
		// loads an empty scene. BuildLevelBase runs first so that build() adds its fields, home
		// and enemies to the finished base.
		Host.RegisterScene(level, () => { LevelA01.BuildLevelBase(); build(); });
		Load(level);
		Click("briefingOk");
		Wait(0.5f);
		Click("field0_0");
	}

	// Lets time pass until the condition holds (false when it did not within the time).
	protected bool Until(Func<bool> condition, float seconds)
	{
		// The condition is checked before each 0.1 s of game time, so a condition that already
		// holds returns at once with no time passing. With seconds at 20 that is up to about 200
		// steps.
		for (float t = 0; t < seconds; t += 0.1f)
		{
			if (condition())
				return true;
			Wait(0.1f);
		}
		// A last check after the loop counts a condition reached during the final step. When
		// seconds is zero or less the loop never runs and this check alone decides.
		return condition();
	}

	// A click off the object's centre, where nothing in front of it covers it.
	protected void ClickAt(string name, float dx, float dy)
	{
		// Host.ScreenPointOf gives the object's point on screen. The offset moves the press off
		// that point, and one frame passes between mouse down and up. The five frames after the
		// release give the click's handlers time to run before the test goes on.
		Vector3 p = Host.ScreenPointOf(Find(name));
		Host.MouseMove(p.x + dx, p.y + dy);
		Host.MouseDown();
		Host.Step();
		Host.MouseUp();
		Host.Step(5);
	}

	/// <summary>
	/// Single throws unless exactly one object of the type exists, so One also asserts that only
	/// one was spawned or placed.
	/// </summary>
	protected static T One<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().Single(); }
	/// <summary>
	/// The tests read a disabled renderer as the creature being off the map, for example after it
	/// has run home or been chased off.
	/// </summary>
	protected static bool Shown(Component c) { return c.renderer.enabled; }
	protected static bool Dead(string obj) { return Get<ObjectBase>(obj).isDead(); }
	protected static SaveData Profile { get { return SaveManager.Instance.ProfileData; } }
	/// <summary>
	/// ScoreNumber is a float; the tests compare it with whole numbers such as 5, 10 and 20.
	/// </summary>
	protected static float Score { get { return GameWorld.Instance.ScoreNumber; } }

	// A creature prefab: art, Animator, Creature (balance id, the animations its scripts play) and
	// the creature script; an enemy also carries its stand-in obstacle (FrameAssist, LevelObject
	// sorted by its feet so it is drawn over the object it stands at, collider, fake).
	protected static GameObject Creature<T>(string creatureId, string objectId, string anims, Action<GameObject> fill = null) where T : Component
	{
		// One 24x32 sprite serves as the art and as both FrameAssist frames. The obstacle parts
		// are added only when objectId is not null; the stands' worker prefabs pass null and get
		// none of them. Crows get a circle collider and every other creature a box collider.
		return Build.Prefab(creatureId, p =>
		{
			Sprite s = Build.Sprite(24, 32);
			p.AddComponent<SpriteRenderer>().sprite = s;
			if (objectId != null)
			{
				Build.Set(p.AddComponent<FrameAssist>(), "m_Frames", new[] { s, s });
				Build.Add<LevelObject>(p, "BalanceID", objectId, "m_SortPoint", new Vector2(0, 1));
				p.AddComponent<DynamicFields>();
				if (typeof(T) == typeof(Crow))
					p.AddComponent<CircleCollider2D>();
				else
					p.AddComponent<BoxCollider2D>();
			}
			p.AddComponent<Animator>();
			// The anims string is split on single spaces. Each name becomes a CreatureAnimation
			// whose controller carries the same name, so "General Run Carry Escape" yields four
			// entries.
			Build.Add<Creature>(p, "BalanceID", creatureId, "Animations", new List<CreatureAnimation>(
				Array.ConvertAll(anims.Split(' '), n => new CreatureAnimation(n, new RuntimeAnimatorController { name = n }))));
			if (objectId != null)
				p.AddComponent<ObstacleCreatureFake>();
			// fill runs after Creature and the obstacle parts are on the prefab and before
			// Build.Add<T>. Vandal, Snake and Wasp use it to set fields on their own script.
			if (fill != null)
				fill(p);
			Build.Add<T>(p);
		});
	}

	/// <summary>
	/// A prefab holding only a ParticleSystem, used below as the vandal's and snake's destroy
	/// effect and as the wasp's glow effect.
	/// </summary>
	protected static GameObject Fx() { return Build.Prefab("fx", p => p.AddComponent<ParticleSystem>()); }

	protected static GameObject Burglar() { return Creature<Burglar>("burglar", "BurglarObjFake", "General Run Carry Escape"); }
	protected static GameObject Vandal() { return Creature<Vandal>("vandal", "VandalObjFake", "General Run Escape Kick", p => Build.Set(p.AddComponent<Vandal>(), "m_DestroyEffectPrefab", Fx())); }
	protected static GameObject Crow() { return Creature<Crow>("crow", "Crow", "Idle Fly"); }
	protected static GameObject Ghost() { return Creature<Ghost>("ghost", "Ghost", "General Run"); }
	protected static GameObject Snake() { return Creature<Snake>("snake", "Snake", "General Run", p => Build.Set(p.AddComponent<Snake>(), "m_DestroyEffectPrefab", Fx())); }
	protected static GameObject Scorpion() { return Creature<Scorpion>("scorpion", "Scorpion", "General Run Attack"); }

	protected static GameObject Wasp()
	{
		return Creature<Wasp>("wasp", "Wasp", "General Run", p =>
		{
			// The wasp gets three named child objects, each with a particle system. Its script is
			// set to an attack range of 40 and a cooldown of 4 s.
			foreach (string n in new[] { "WaspLeft", "WaspRight", "WaspShadow" })
				Build.Obj(n, p).AddComponent<ParticleSystem>();
			Build.Set(p.AddComponent<Wasp>(), "m_AttackRange", 40, "m_AttackCooldown", 4f, "m_GlowEffectPrefab", Fx());
		});
	}

	// A spawner on the cell: a home for its creatures, dynamic fields as name, value pairs.
	protected static T Spawner<T>(string name, int col, int row, GameObject prefab, params string[] dynamicFields) where T : Component
	{
		// The spawner sits at the cell's position, with 16x16 art and a HomeObject for its
		// creatures.
		GameObject go = Build.Obj(name, null, LevelA01.At(col, row).x, LevelA01.At(col, row).y);
		Build.Art(go, 16, 16);
		go.AddComponent<HomeObject>();
		DynamicFields d = go.AddComponent<DynamicFields>();
		// Fields are read in name, value pairs; a trailing name with no value is dropped by the i
		// + 1 bound. For example, ("spawnlimit", "1", "spawntime") adds only spawnlimit.
		for (int i = 0; i + 1 < dynamicFields.Length; i += 2)
			d.Fields.Add(new DynamicFields.Field { Name = dynamicFields[i], Value = dynamicFields[i + 1] });
		T spawner = go.AddComponent<T>();
		// A CrowSpawner takes its prefab in m_SpawnCrowPrefab; every other spawner type takes it
		// in m_SpawnPrefab.
		Build.Set(spawner, typeof(T) == typeof(CrowSpawner) ? "m_SpawnCrowPrefab" : "m_SpawnPrefab", prefab);
		return spawner;
	}

	protected static BurglarSpawner Burglars(string name, int col, int row, int limit, float after = 1)
	{
		BurglarSpawner s = Spawner<BurglarSpawner>(name, col, row, Burglar());
		// Burglar spawners are set through their fields rather than dynamic fields. A chance of
		// 100, and a spawn time between after and after + 1, so the default after of 1 gives (1,
		// 2). This matches the "1 2" spawntime the other spawners get.
		Build.Set(s, "m_SpawnChance", 100, "m_SpawnLimit", limit, "m_SpawnTime", new Vector2(after, after + 1));
		return s;
	}

	// A creature placed in the level.
	protected static GameObject Place(GameObject prefab, string name, int col, int row)
	{
		// The rename replaces the instance name so that Find, Click and Get reach it by the name
		// the test gave.
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, LevelA01.At(col, row), Quaternion.identity);
		go.name = name;
		return go;
	}

	// A built stand of the kind with its worker (the security guard, ghost hunter, insect guy).
	protected static T Stand<T>(string name, string balanceId, int col, int row, int frame, GameObject worker) where T : Creaturestand
	{
		// The frame is passed through to AddObject: Guard uses 1, while the ghost stand tests pass
		// 0 and then click the stand. The HomeObject gives the stand's worker a home, and
		// m_spawnPrefab is the worker it sends out.
		T stand = LevelA01.AddObject<T>(name, balanceId, col, row, frame);
		stand.gameObject.AddComponent<HomeObject>();
		stand.m_spawnPrefab = worker;
		return stand;
	}

	protected static Securitystand Guard(int col, int row)
	{
		return Stand<Securitystand>("securityStand", "SecurityStand", col, row, 1, Creature<Securityguard>("securityguard", null, "General Run Work"));
	}

	protected static void Stealable(string name, string balanceId, int col, int row)
	{
		// The burglar test further down shows that an untagged pile is not a target, so this tag
		// makes a pile stealable.
		LevelA01.AddObject<Obstacle>(name, balanceId, col, row).gameObject.tag = "Stealable";
	}
}

/// <summary>
/// The enemy jobs: each enemy comes, does its harm, and the player's counter works.
/// </summary>
public class MechanicsEnemiesTests : EnemyTest
{
	[Fact]
	public void BurglarStealsAndTheSecurityGuardCatchesHim()
	{
		// Van at (0,0), guard stand at (0,2), tool piles at (3,2) and (5,2), and a one-burglar
		// spawner at (5,0). toolRes2 is 2 cells from the spawner and toolRes1 about 2.8 cells
		// away, so toolRes2 is the nearer pile.
		Play("d07", () =>
		{
			LevelA01.AddFields(6, 3);
			LevelA01.AddHome("Van", 0, 0);
			Guard(0, 2);
			Stealable("toolRes1", "toolRes", 3, 2);
			Stealable("toolRes2", "toolRes", 5, 2);
			Burglars("burglarSpawner", 5, 0, 1);
		});
		// The spawner's burglar already exists when Play returns, so this one reference follows
		// him through all three visits.
		Burglar burglar = One<Burglar>();

		// he takes the nearest pile away and runs home with it
		Assert.True(Until(() => !Dead("toolRes2"), 20));
		Assert.True(Until(() => !Shown(burglar), 5));
		// The row starts the level with 5 tools, and the stolen pile adds none of them.
		Assert.Equal(5, ResourceManager.Instance.GetResource(ResourceType.Tool));

		// back for the other pile: the guard catches him on the way
		Assert.True(Until(() => Get<ObjectBase>("toolRes1").IsBeingStolen, 20));
		// Clicking the burglar sends the guard. Each catch raises the trophy count by one and the
		// score by 10, so the totals are 10 and then 20.
		Click("burglar(Clone)");
		Assert.True(Until(() => Profile.TrophyBurglarCount == 1, 20));
		Assert.True(Until(() => !Shown(burglar), 5));
		Assert.True(Dead("toolRes1"));
		Assert.True(Until(() => Score == 10, 10));

		// the same burglar comes back: caught again, he pays again
		Assert.True(Until(() => Get<ObjectBase>("toolRes1").IsBeingStolen, 30));
		Click("burglar(Clone)");
		Assert.True(Until(() => Profile.TrophyBurglarCount == 2, 20));
		Assert.True(Until(() => Score == 20, 10));
		AssertNoErrors();
	}

	[Fact]
	public void VandalKicksAGrownPlantBackToSeedAndTheGuardChasesHimOff()
	{
		Play("d07", () =>
		{
			LevelA01.AddFields(6, 3);
			LevelA01.AddHome("Van", 0, 0);
			Guard(0, 2);
			LevelA01.AddObject<Plant>("PotAPlant1", "flowerplant", 3, 2, 1);
			LevelA01.AddObject<Plant>("PotAPlant2", "flowerplant", 1, 1, 1);
			Spawner<VandalSpawner>("vandalSpawner", 5, 0, Vandal(), "spawnchance", "100", "spawnlimit", "1", "spawntime", "1 2");
		});
		// Both plants are added at frame 1. The test does not fix which one is hit first, so the
		// check below reads the result to choose the other.
		Vandal vandal = One<Vandal>();

		// he kicks the nearest grown plant back to a seed and runs home
		Assert.True(Until(() => Dead("PotAPlant1") || Dead("PotAPlant2"), 25));
		Assert.True(Until(() => !Shown(vandal), 3));
		string other = Dead("PotAPlant1") ? "PotAPlant2" : "PotAPlant1";
		Assert.False(Dead(other));

		// back for the other one: the guard chases him off first
		Assert.True(Until(() => Get<ObjectBase>(other).IsBeingDestroyed, 20));
		Click("vandal(Clone)");
		Assert.True(Until(() => !Shown(vandal), 20));
		Assert.False(Dead(other));
		Assert.True(Until(() => Score == 10, 10));
		AssertNoErrors();
	}

	[Fact]
	public void CrowLandsOnTheSeedsAndAWorkerScaresItAwayElseItStealsThem()
	{
		Play("d07", () =>
		{
			LevelA01.AddFields(6, 3);
			LevelA01.AddHome("Van", 0, 0);
			Stealable("seedRes1", "seedRes", 3, 2);
			Spawner<CrowSpawner>("crowSpawner", 5, 0, Crow(), "spawnchance", "100", "spawnlimit", "1", "spawntime", "1 2");
		});
		Crow crow = One<Crow>();

		// The crow counts as landed only once the seed pile is being stolen and the crow's
		// collider is enabled, which makes the crow clickable.
		Assert.True(Until(() => Get<ObjectBase>("seedRes1").IsBeingStolen && crow.GetComponent<Collider2D>().enabled, 10));
		Click("crow(Clone)");
		Assert.True(Until(() => Profile.TrophyAnimalCount == 1, 20));
		Assert.True(Until(() => !Shown(crow), 20));
		Assert.True(Dead("seedRes1"));

		// the next crow is left alone: it takes the seeds
		Assert.True(Until(() => !Dead("seedRes1"), 40));
		// The row's 5 seeds are unchanged after the crow takes the pile.
		Assert.Equal(5, ResourceManager.Instance.GetResource(ResourceType.Seed));
		AssertNoErrors();
	}

	[Fact]
	public void GhostsComeWithTheHunterAndScareUntilHeBanishesThem()
	{
		Play("d07", () =>
		{
			LevelA01.AddFields(6, 3);
			LevelA01.AddHome("Van", 0, 0);
			Stand<Ghoststand>("ghostStand", "GhostStand", 0, 2, 0, Creature<Ghosthunter>("ghosthunter", null, "General Run Work"));
			// Leafs1's callghostspawner field names ghostSpawner. The stand is built by the click
			// below, and the leaves are cleared after it; the later rule test shows that both are
			// needed before a ghost comes out.
			LevelA01.AddObject<Obstacle>("Leafs1", "Leafs", 2, 1, 0, "callghostspawner", "ghostSpawner");
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 4, 2);
			Spawner<GhostSpawner>("ghostSpawner", 5, 0, Ghost(), "spawnchance", "100", "spawnlimit", "1", "spawntime", "1 2");
		});
		Ghost ghost = One<Ghost>();
		Click("ghostStand");
		Click("Leafs1");
		Assert.True(Until(() => Shown(ghost), 20));

		// what the player clicks now shows the scared tick
		Click("toolRes1");
		// Frame 1 of the chain tick is the scared tick shown while the ghost is out.
		Assert.Equal(1, Find("chainTick(Clone)").GetComponent<FrameAssist>().Frame);

		// The hunter, named Ghosthunter1, has to be back home before clicking the ghost can send
		// him.
		Assert.True(Until(() => Find("Ghosthunter1") != null && Find("Ghosthunter1").GetComponent<Worker>().IsAtHome, 10));
		Click("ghost(Clone)");
		Assert.True(Until(() => Profile.TrophyCEGhostsCount == 1, 20));
		Assert.False(Shown(ghost));
		Assert.False(GameWorld.Instance.IsScaredMode);
		AssertNoErrors();
	}

	[Fact]
	public void SnakeBlocksTheWayUntilAWorkerClearsItAndTheScorpionDazesPassers()
	{
		Play("d07", () =>
		{
			// A single row of 7 cells, so the only way from the van at 0 to the pile at 6 passes
			// the snake at 1 and the scorpion at 4.
			LevelA01.AddFields(7, 1);
			LevelA01.AddHome("Van", 0, 0);
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 6, 0);
			Place(Snake(), "Snake1", 1, 0);
			Place(Scorpion(), "Scorpion1", 4, 0);
		});
		Click("toolRes1");
		Assert.True(Shows("There is no way there."));

		Click("Snake1");
		Assert.True(Until(() => Find("Snake1") == null, 10));
		Assert.Equal(1, Profile.TrophyAnimalCount);

		// passing the scorpion the worker is stunned for 2.5 s; then it goes on and delivers
		Click("toolRes1");
		Worker worker = One<Worker>();
		// Until notices Dazed within 0.1 s of it starting. The position still equals the stunned
		// one after 2 s, and the daze ends inside the 2.4 to 2.6 s window, which matches a stun of
		// 2.5 s.
		Assert.True(Until(() => worker.Dazed, 10));
		Vector3 stunned = worker.transform.position;
		float since = Time.time;
		Wait(2);
		Assert.Equal(stunned, worker.transform.position);
		Assert.True(Until(() => !worker.Dazed, 3));
		Assert.InRange(Time.time - since, 2.4f, 2.6f);
		// 5 tools from the row plus the one delivered pile.
		Assert.True(Until(() => ResourceManager.Instance.GetResource(ResourceType.Tool) == 6, 15));

		// a worker sent against it is not stunned: it clears the scorpion
		Assert.True(Until(() => worker.IsAtHome, 15));
		Wait(5);
		Click("Scorpion1");
		Assert.True(Until(() => Profile.TrophyAnimalCount == 2, 15));
		Assert.False(worker.Dazed);
		Assert.False(Shown(Get<Scorpion>("Scorpion1")));
		AssertNoErrors();
	}

	[Fact]
	public void AngryWaspsStunAWorkerAndTheInsectGuyDrivesThemBack()
	{
		Play("d07", () =>
		{
			LevelA01.AddFields(7, 3);
			LevelA01.AddHome("Van", 0, 1);
			Stand<InsectStand>("insectStand", "InsectStand", 0, 2, 1, Creature<InsectGuy>("insectguy", null, "General Run Work"));
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 6, 1);
			LevelA01.AddObject<WaspHive>("WaspHive1", "WaspHive", 2, 2).m_WaspPrefab = Wasp();
			LevelA01.AddObject<WaspHive>("WaspHive2", "WaspHive", 5, 0).m_WaspPrefab = Wasp();
		});
		// the insect guy breaks a hive (its swarm sits on it): the other swarm gets angry
		ClickAt("WaspHive1", -18, -18);
		// Two hives each hold one swarm; one wasp left means the first swarm is gone.
		Assert.True(Until(() => UnityEngine.Object.FindObjectsOfType<Wasp>().Length == 1, 15));

		Click("toolRes1");
		// worker1 is the van's worker.
		Worker worker = Get<Worker>("worker1");
		Assert.True(Until(() => worker.Dazed, 15));
		Vector3 stunned = worker.transform.position;
		Wait(3);
		Assert.Equal(stunned, worker.transform.position);

		Click("wasp(Clone)");
		Assert.True(Until(() => !worker.Dazed, 15));
		Assert.Equal(1, Profile.TrophyWaspCount);
		Assert.True(Until(() => ResourceManager.Instance.GetResource(ResourceType.Tool) == 6, 15));
		AssertNoErrors();
	}

	// ---- the rules the jobs rest on ----

	[Fact]
	public void BurglarGoesForTheNearestFreeStealablePileAndGivesItUpToASentWorker()
	{
		Play("d07", () =>
		{
			LevelA01.AddFields(6, 3);
			LevelA01.AddHome("Van", 0, 0);
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 5, 1);
			LevelA01.AddObject<Obstacle>("toolRes2", "toolRes", 4, 2, 1).gameObject.tag = "Stealable";
			Stealable("toolRes3", "toolRes", 2, 2);
			Burglars("burglarSpawner", 5, 0, 1);
		});
		// not the untagged pile beside him, nor the one already taken
		bool other = false;
		// The or-assignment collects every poll, so a brief steal of a wrong pile is caught even
		// if it ends before toolRes3 is reached.
		Assert.True(Until(() =>
		{
			other |= Get<ObjectBase>("toolRes1").IsBeingStolen || Get<ObjectBase>("toolRes2").IsBeingStolen;
			return Get<ObjectBase>("toolRes3").IsBeingStolen;
		}, 20));
		Assert.False(other);

		// a worker sent to the pile makes him leave it
		ClickAt("toolRes3", -18, -18);
		// The sent worker collects the pile, giving 5 + 1 tools, and the burglar is still alive
		// afterwards.
		Assert.True(Until(() => ResourceManager.Instance.GetResource(ResourceType.Tool) == 6, 20));
		Assert.False(Get<ObjectBase>("toolRes3").IsBeingStolen);
		Assert.True(One<Burglar>().IsAlive);
		AssertNoErrors();
	}

	[Fact]
	public void PickpocketTakesTheScoreThereIsAtMostOnceInFiveSeconds()
	{
		Play("d07", () =>
		{
			LevelA01.AddFields(5, 1);
			LevelA01.AddHome("Van", 0, 0);
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 3, 0);
			LevelA01.AddObject<Obstacle>("toolRes2", "toolRes", 4, 0);
			// A second worker already stands beside toolRes2. The spawner's after of 3 puts the
			// burglar out between 3 and 4 s.
			Place(LevelA01.WorkerPrefab(), "worker2", 4, 0);
			Burglars("burglarSpawner", 1, 0, 1, 3);
		});
		// the worker out on the map earns 5 points; the burglar robs it of those 5 (not 100)
		Click("toolRes1");
		Assert.True(Until(() => Score == 5, 3));
		Assert.True(Until(() => Score == 0, 20));
		float robbed = Time.time;
		Click("toolRes2");
		Assert.True(Until(() => Score == 5, 3));
		// he takes nothing more until five seconds are over
		Assert.False(Until(() => Score == 0, robbed + 4.8f - Time.time));
		Assert.True(Until(() => Score == 0, 15));
		AssertNoErrors();
	}

	[Fact]
	public void AtMostThreeBurglarsAndThreeVandalsAreOutWhateverTheSpawners()
	{
		Play("d07", () =>
		{
			LevelA01.AddFields(6, 3);
			LevelA01.AddHome("Van", 0, 0);
			Burglars("burglarSpawnerA", 5, 0, 2);
			Burglars("burglarSpawnerB", 5, 2, 2);
			Spawner<VandalSpawner>("vandalSpawnerA", 3, 0, Vandal(), "spawnchance", "100", "spawnlimit", "2", "spawntime", "1 2");
			Spawner<VandalSpawner>("vandalSpawnerB", 3, 2, Vandal(), "spawnchance", "100", "spawnlimit", "2", "spawntime", "1 2");
		});
		// Two spawners of each kind with a limit of 2 could put out 4, yet only 3 of each are
		// shown after 15 s.
		Wait(15);
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<Burglar>().Count(b => Shown(b)));
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<Vandal>().Count(v => Shown(v)));
		AssertNoErrors();
	}

	[Fact]
	public void GhostsWaitForTheBuiltHunterStandAndTheClearedPath()
	{
		Play("d07", () =>
		{
			LevelA01.AddFields(6, 3);
			LevelA01.AddHome("Van", 0, 0);
			Stand<Ghoststand>("ghostStand", "GhostStand", 0, 2, 0, Creature<Ghosthunter>("ghosthunter", null, "General Run Work"));
			LevelA01.AddObject<Obstacle>("Leafs1", "Leafs", 2, 1, 0, "callghostspawner", "ghostSpawner");
			Spawner<GhostSpawner>("ghostSpawner", 5, 0, Ghost(), "spawnchance", "100", "spawnlimit", "1", "spawntime", "1 2");
		});
		Ghost ghost = One<Ghost>();
		Click("ghostStand");
		// With the stand built but the leaves not cleared, no ghost is shown for 12 s.
		Assert.False(Until(() => Shown(ghost), 12));
		Click("Leafs1");
		Assert.True(Until(() => Shown(ghost), 15));
		AssertNoErrors();
	}

	[Fact]
	public void CrowsGoOnlyForSeedPilesAndANoStealCrowFliesOffAtOnce()
	{
		Play("d07", () =>
		{
			LevelA01.AddFields(6, 3);
			LevelA01.AddHome("Van", 0, 0);
			Stealable("toolRes1", "toolRes", 4, 1);
			Stealable("seedRes1", "seedRes", 1, 2);
			Spawner<CrowSpawner>("crowSpawner", 5, 0, Crow(), "spawnchance", "100", "spawnlimit", "1", "spawntime", "1 2");
			Stealable("seedRes2", "seedRes", 3, 2);
			// The spawner at (0,2) gets crownosteal "true"; the one at (5,0) does not.
			Spawner<CrowSpawner>("noStealSpawner", 0, 2, Crow(), "spawnchance", "100", "spawnlimit", "1", "spawntime", "1 2", "crownosteal", "true");
		});
		Crow[] crows = UnityEngine.Object.FindObjectsOfType<Crow>();
		Assert.True(Until(() => Get<ObjectBase>("seedRes1").IsBeingStolen || Get<ObjectBase>("seedRes2").IsBeingStolen, 10));
		Wait(2);
		// one crow sits on a seed pile; the other flies off without landing
		Assert.Single(crows, c => c.GetComponent<Collider2D>().enabled);
		Assert.False(Get<ObjectBase>("toolRes1").IsBeingStolen);
		Assert.False(Get<ObjectBase>("seedRes1").IsBeingStolen && Get<ObjectBase>("seedRes2").IsBeingStolen);
		AssertNoErrors();
	}

	[Fact]
	public void SpawnersWithASpawnLimitOfZeroStartAndSpawnNothing()
	{
		Play("d07", () =>
		{
			LevelA01.AddFields(6, 3);
			LevelA01.AddHome("Van", 0, 0);
			Spawner<VandalSpawner>("vandalSpawner", 5, 0, Vandal(), "spawnchance", "100", "spawnlimit", "0", "spawntime", "1 2");
			Spawner<GhostSpawner>("ghostSpawner", 5, 2, Ghost(), "spawnchance", "100", "spawnlimit", "0", "spawntime", "1 2");
			Burglars("burglarSpawner", 3, 0, 0);
		});
		// With every limit at 0, five seconds of play must log no error or exception.
		Wait(5);
		AssertNoErrors();
	}

	[Fact]
	public void ABanishedGhostLetsNoGhostOutOfASpawnerWhosePathIsStillBlocked()
	{
		Play("d07", () =>
		{
			LevelA01.AddFields(6, 3);
			LevelA01.AddHome("Van", 0, 0);
			Stand<Ghoststand>("ghostStand", "GhostStand", 0, 2, 0, Creature<Ghosthunter>("ghosthunter", null, "General Run Work"));
			LevelA01.AddObject<Obstacle>("Leafs1", "Leafs", 2, 1, 0, "callghostspawner", "ghostSpawner");
			// ghostSpawner can put out 3 ghosts, one every 0.5 to 0.6 s. No object in the level
			// names blockedSpawner.
			Spawner<GhostSpawner>("ghostSpawner", 5, 0, Ghost(), "spawnchance", "100", "spawnlimit", "3", "spawntime", "0.5 0.6");
			Spawner<GhostSpawner>("blockedSpawner", 5, 2, Ghost(), "spawnchance", "100", "spawnlimit", "1", "spawntime", "0.1 0.1");
		});
		// The blocked ghost is told apart by its Home, which is blockedSpawner's HomeObject.
		Ghost blocked = UnityEngine.Object.FindObjectsOfType<Ghost>().Single(g => g.Home == Get<HomeObject>("blockedSpawner"));
		Click("ghostStand");
		Click("Leafs1");
		Assert.True(Until(() => GameWorld.Instance.IsGhostLimitReached(), 20));
		Assert.True(Until(() => Find("Ghosthunter1") != null && Find("Ghosthunter1").GetComponent<Worker>().IsAtHome, 10));
		// Several ghosts share the clone name, so the first one shown is renamed to give the click
		// a single target.
		UnityEngine.Object.FindObjectsOfType<Ghost>().First(Shown).name = "ghost1";
		Click("ghost1");
		Assert.True(Until(() => Profile.TrophyCEGhostsCount == 1, 20));
		Assert.False(Until(() => Shown(blocked), 5));
		AssertNoErrors();
	}
}
