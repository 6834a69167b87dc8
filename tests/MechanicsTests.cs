/*
 * Level-mechanics tests that build small grid scenes through LevelA01 and Build, play them with
 * clicks, hovers and waits, and read the outcome from shown UI text, object frames and creature
 * positions. LevelMechanicsTest holds the shared steps. Play registers a scene builder under a
 * level id and walks the menu, briefing and clock so the level runs before a test's first click.
 * The small readers parse the shown lines or query scene objects. Each test calls Play once with
 * its own layout, then checks stock strings, frames and distances, and ends with AssertNoErrors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Small level scenes for the level mechanics: a player profile, a level row, a few fields with the
/// objects and creatures of the job, and the player's view of them.
/// </summary>
public abstract class LevelMechanicsTest : GameTest
{
	// b10: 5 of each resource, every bonus unlocked, no tutorial, dialogue or bonus-design goal.
	protected const string Level = "b10";

	// The scene is built under the level id, then played as a player starts it: a profile, the
	// briefing's OK, the click that starts the clock (on the clock: a click on the map would also
	// click the object there).
	protected void Play(Action build, string level = Level)
	{
		// The builder lays the shared level base first and the test's layout on top of it, so
		// every layout can rely on the base being present each time the level loads.
		Host.RegisterScene(level, () => { LevelA01.BuildLevelBase(); build(); });
		// The profile is made on the main menu before the level loads: the typed name is submitted
		// with Return.
		Load("mainMenu");
		Wait(0.6f);
		Type("Tester");
		Key(KeyCode.Return);
		Load(level);
		Click("briefingOk");
		Wait(0.5f);
		Click("clock(Clone)");
		Wait(0.5f);
	}

	// The resource counters, left to right: tool, seed, wood, rock.
	protected string Stock()
	{
		// Each shown line starting with resFrame gives its last space-separated token, and the
		// tokens are joined with single spaces, so counters ending in 4, 5, 5 and 5 read "4 5 5
		// 5". In level b10 every counter starts at 5, so tests compare against strings such as "5
		// 5 5 5".
		return string.Join(" ", Shown().Where(l => l.StartsWith("resFrame")).Select(l => l.Substring(l.LastIndexOf(' ') + 1)));
	}

	protected string Score()
	{
		// Takes the last token of the first shown line starting with score, or "0" when no such
		// line is shown yet.
		return Shown().Where(l => l.StartsWith("score")).Select(l => l.Substring(l.LastIndexOf(' ') + 1)).FirstOrDefault() ?? "0";
	}

	protected string Subtitle()
	{
		// Returns the text after the first ": " of the first subtitle line, or null when no
		// subtitle is shown.
		return Shown().Where(l => l.StartsWith("ingameSubtitles")).Select(l => l.Substring(l.IndexOf(": ") + 2)).FirstOrDefault();
	}

	// The tick of a queued click shows above the object.
	protected static bool Ticked(string name)
	{
		Vector2 at = Find(name).transform.position;
		// A click counts as queued when any FrameAssist named chainTick(Clone) lies within one
		// unit of the object. The distance is measured in the x-y plane, because the positions are
		// taken as Vector2.
		return UnityEngine.Object.FindObjectsOfType<FrameAssist>().Any(f => f.name == "chainTick(Clone)" && Vector2.Distance(f.transform.position, at) < 1);
	}

	// A bonus button's overlay: none when ready, the active look (frame 4) or the cooldown (frame 0).
	protected static string Bonus(string button)
	{
		Transform overlay = Find(button).transform.FindChild("bonusButtonActive");
		// Only an inactive overlay reads as ready. An active overlay at frame 4 reads as active,
		// and an active overlay at any other frame reads as cooling.
		return !overlay.gameObject.activeSelf ? "ready" : overlay.GetComponent<FrameAssist>().Frame == 4 ? "active" : "cooling";
	}

	// Out on the map (a creature at home is hidden).
	protected static bool Out(string creature) { return Find(creature).renderer.enabled; }

	// A creature prefab for a home to spawn, with the animations the objects play.
	protected static GameObject CreaturePrefab<T>(string name, string balanceId) where T : Component
	{
		// The prefab carries the same parts as a placed creature, so whatever its home spawns from
		// it has its balance id and animations.
		return Build.Prefab(name, p => Creature<T>(p, balanceId));
	}

	// A creature standing on the field from the start, without a home.
	protected static T Placed<T>(string name, string balanceId, int col, int row) where T : Component
	{
		// The object is made at the world position of the given cell, with no parent.
		return Creature<T>(Build.Obj(name, null, LevelA01.At(col, row).x, LevelA01.At(col, row).y), balanceId);
	}

	/// <summary>
	/// The figure gets 24 by 40 art and an Animator. It then gets a Creature component with the
	/// balance id and three animations, General, Run and Work, each with a controller named after
	/// it. The component T is added last and returned.
	/// </summary>
	static T Creature<T>(GameObject go, string balanceId) where T : Component
	{
		Build.Art(go, 24, 40);
		go.AddComponent<Animator>();
		Build.Add<Creature>(go, "BalanceID", balanceId, "Animations", new List<CreatureAnimation>(
			Array.ConvertAll(new[] { "General", "Run", "Work" }, n => new CreatureAnimation(n, new RuntimeAnimatorController { name = n }))));
		return go.AddComponent<T>();
	}

	// A resource stand with its resource on another cell and its stand worker figure.
	protected static Stand AddStand(string name, int col, int row, int resCol, int resRow, int frame = 0)
	{
		// frame is passed to the stand. The tests use 0 for an unbuilt stand and wait for 1 or
		// more once it is built.
		Stand stand = LevelA01.AddObject<Stand>(name, "ToolStand", col, row, frame);
		// The resource object is named after the stand plus "Res", so ToolStand gives the
		// ToolStandRes that tests click. It starts at frame 1.
		stand.m_GeneratedResource = LevelA01.AddObject<Obstacle>(name + "Res", "toolResStandOne", resCol, resRow, 1).gameObject;
		// The stand worker is a child of the stand and uses the worker balance id.
		Creature<Worker>(Build.Obj("standWorker", stand), "worker");
		return stand;
	}
}

/// <summary>
/// The level mechanics, one test per job, then the rules the jobs rest on: costs, reachability,
/// path finding and the chain of queued clicks.
/// </summary>
public class MechanicsTests : LevelMechanicsTest
{
	/// <summary>
	/// On a 4 by 1 row, clicking the leaves costs one tool (5 to 4) and puts a tick over them. It
	/// also sends out worker1, who is hidden at home before the click. The worker must close in
	/// within 0.5 s and stand within one unit of the leaves by the time the tick goes, within 5 s.
	/// </summary>
	[Fact]
	public void ClickedObjectIsPaidAndAWorkerSent()
	{
		Play(() =>
		{
			LevelA01.AddFields(4, 1);
			LevelA01.AddHome("Van", 0, 0);
			LevelA01.AddObject<Obstacle>("Leafs1", "Leafs", 3, 0);
		});
		Assert.False(Out("worker1"));
		Click("Leafs1");
		Assert.Equal("4 5 5 5", Stock());
		Assert.True(Ticked("Leafs1"));
		Assert.True(Out("worker1"));
		float before = Distance("worker1", "Leafs1");
		Wait(0.5f);
		Assert.True(Distance("worker1", "Leafs1") < before);
		WaitFor(() => !Ticked("Leafs1"), 5);
		Assert.True(Distance("worker1", "Leafs1") < 1);
		AssertNoErrors();
	}

	/// <summary>
	/// Each of the first two storages costs 2 wood, so wood falls 5, 3, 1. The third storage, the
	/// resource behind the column of leaves at 2 and the oxygen station are each refused with their
	/// own subtitle.
	/// </summary>
	[Fact]
	public void ClickIsRefusedForCostReachAndWorkers()
	{
		Play(() =>
		{
			LevelA01.AddFields(4, 3);
			LevelA01.AddHome("Van", 0, 1);
			LevelA01.AddObject<Storage>("Storage1", "StorageStand", 1, 0);
			LevelA01.AddObject<Storage>("Storage2", "StorageStand", 1, 2);
			LevelA01.AddObject<Storage>("Storage3", "StorageStand", 0, 2);
			LevelA01.AddObject<Obstacle>("OxygenStation", "OxygenStation", 0, 0);
			for (int row = 0; row < 3; row++)
				LevelA01.AddObject<Obstacle>("Leafs" + row, "Leafs", 2, row);
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 3, 1);
		});
		Click("Storage1");
		Click("Storage2");
		// Two storages at 2 wood each: 5 - 2 - 2 = 1.
		Assert.Equal("5 5 1 5", Stock());
		Hover("Storage3");
		Wait(0.5f);
		// The cost tooltip is read after the half-second hover. It names the problem and lists the
		// cost of 2 and the +20.
		Assert.Contains("costTooltip(Clone)/problem: Not enough resources.", Shown());
		Assert.Contains("costTooltip(Clone)/tooltipResource(Clone): 2", Shown());
		Assert.Contains("costTooltip(Clone)/tooltipResource(Clone): +20", Shown());
		Click("Storage3");
		Assert.Equal("Not enough wood.", Subtitle());
		Click("toolRes1");
		Assert.Equal("There is no way there.", Subtitle());
		Click("OxygenStation");
		Assert.Equal("Not enough workers.", Subtitle());
		// None of the three refused clicks changed the stock.
		Assert.Equal("5 5 1 5", Stock());
		// After 12 s only the paid storage is built. The refused targets stay at frame 0 and
		// worker1 is back home.
		Wait(12);
		Assert.Equal(1, Frame("Storage2"));
		Assert.Equal(0, Frame("Storage3"));
		Assert.Equal(0, Frame("toolRes1"));
		Assert.False(Out("worker1"));
		AssertNoErrors();
	}

	/// <summary>
	/// The resource at column 3 has no way to it until the leaves at column 2 are built. Building
	/// them takes 2.5 to 4 s from the click, walk included, and costs one tool.
	/// </summary>
	[Fact]
	public void WorkersBuildAnObstacleAndOpenTheWayBehindIt()
	{
		Play(() =>
		{
			LevelA01.AddFields(4, 1);
			LevelA01.AddHome("Van", 0, 0);
			LevelA01.AddObject<Obstacle>("Leafs1", "Leafs", 2, 0);
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 3, 0);
		});
		Click("toolRes1");
		Assert.Equal("There is no way there.", Subtitle());
		Click("Leafs1");
		float took = WaitFor(() => Frame("Leafs1") == 1, 10);
		Assert.InRange(took, 2.5f, 4);
		Assert.Equal("4 5 5 5", Stock());
		Click("toolRes1");
		Assert.True(Ticked("toolRes1"));
		WaitFor(() => Frame("toolRes1") == 1, 10);
		WaitFor(() => !Out("worker1"), 10);
		// The leaves and the pickup together give 15 points. The next test gives 5 for the pickup
		// alone, which leaves 10 for the leaves.
		Assert.Equal("15", Score());
		AssertNoErrors();
	}

	/// <summary>
	/// The pickup is free and leaves the stock unchanged at frame 1. The tool is added only once
	/// worker1 is home again, 5 to 6, with 5 points.
	/// </summary>
	[Fact]
	public void WorkerCarriesAPickedUpResourceHome()
	{
		Play(() =>
		{
			LevelA01.AddFields(4, 1);
			LevelA01.AddHome("Van", 0, 0);
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 3, 0);
		});
		Click("toolRes1");
		WaitFor(() => Frame("toolRes1") == 1, 10);
		Assert.Equal("5 5 5 5", Stock());
		WaitFor(() => !Out("worker1"), 10);
		Assert.Equal("6 5 5 5", Stock());
		Assert.Equal("5", Score());
		AssertNoErrors();
	}

	/// <summary>
	/// Opening the crate costs one tool. It then hides the crate and leaves a seed pile that blocks
	/// the way to the resource behind it until the pile is picked up.
	/// </summary>
	[Fact]
	public void OpenedCrateLeavesItsResourceToPickUp()
	{
		Play(() =>
		{
			LevelA01.AddFields(4, 1);
			LevelA01.AddHome("Van", 0, 0);
			Crate crate = LevelA01.AddObject<Crate>("crate1", "Crate", 2, 0);
			crate.gameObject.AddComponent<Animator>();
			// The crate icon gets a FrameAssist with four frames.
			Build.Set(crate.m_CrateIcon.AddComponent<FrameAssist>(), "m_Frames", new[] { Build.Sprite(), Build.Sprite(), Build.Sprite(), Build.Sprite() });
			// the seeds appear where the crate stood
			crate.m_SwitchTypeOffset = Vector2.zero;
			crate.m_SwitchType = ResourcePrefab("seedRes");
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 3, 0);
		});
		Click("crate1");
		Assert.Equal("4 5 5 5", Stock());
		// The pile is found by its clone name. The wait ends once it shows at frame 0 and the
		// crate is hidden.
		WaitFor(() => Find("seedResPile(Clone)") != null && Frame("seedResPile(Clone)") == 0 && !Find("crate1").renderer.enabled, 10);
		Click("toolRes1");
		Assert.Equal("There is no way there.", Subtitle());
		Click("seedResPile(Clone)");
		// Picking up the pile adds two seeds, 5 to 7. The resource behind it is then reachable and
		// adds one tool.
		WaitFor(() => Stock() == "4 7 5 5", 10);
		Click("toolRes1");
		WaitFor(() => Stock() == "5 7 5 5", 10);
		AssertNoErrors();
	}

	[Fact]
	public void BuiltStandProducesResourcesAgainAndAgain()
	{
		// Building the stand costs 2 wood. Each time the resource is back at frame 0, a pick adds
		// one tool: 5, 6, 7.
		Play(() =>
		{
			LevelA01.AddFields(3, 2);
			LevelA01.AddHome("Van", 0, 0);
			AddStand("ToolStand", 1, 1, 2, 1);
		});
		Click("ToolStandRes");
		Click("ToolStand");
		Assert.Equal("5 5 3 5", Stock());
		WaitFor(() => Frame("ToolStand") == 1, 10);
		Assert.Equal(1, Frame("ToolStandRes"));
		WaitFor(() => Frame("ToolStandRes") == 0, 11);
		Click("ToolStandRes");
		WaitFor(() => Stock() == "6 5 3 5", 10);
		WaitFor(() => Frame("ToolStandRes") == 0, 11);
		Click("ToolStandRes");
		WaitFor(() => Stock() == "7 5 3 5", 10);
		AssertNoErrors();
	}

	[Fact]
	public void WorkerInPowerUpStandBoostsItsStand()
	{
		// The built tool stand (frame 1) is tied to a power-up stand with value 2. The idle
		// power-up stand is tied to a stand that is not built. worker2 stands on the field from
		// the start.
		Play(() =>
		{
			LevelA01.AddFields(4, 3);
			LevelA01.AddHome("Van", 0, 0);
			Stand stand = AddStand("ToolStand", 1, 2, 2, 2, 1);
			PowerUpStand power = LevelA01.AddObject<PowerUpStand>("PowerUp", "PowerUpStand", 1, 1);
			power.m_ConnectedStand = stand;
			power.m_PowerUpValue = 2;
			Build.Obj("pulse", power).AddComponent<ParticleSystem>();
			Stand unbuilt = AddStand("OtherStand", 3, 2, 3, 1);
			PowerUpStand idle = LevelA01.AddObject<PowerUpStand>("PowerUpIdle", "PowerUpStand", 2, 1);
			idle.m_ConnectedStand = unbuilt;
			Build.Obj("pulse", idle).AddComponent<ParticleSystem>();
			Placed<Worker>("worker2", "worker", 3, 0);
		});
		Click("PowerUpIdle");
		Assert.Equal("Build the stand first.", Subtitle());
		// Clicking the power-up stand seats a worker in it: it turns to frame 1 while worker1
		// stays in, not out on the map.
		Click("PowerUp");
		WaitFor(() => Frame("PowerUp") == 1, 10);
		Assert.False(Out("worker1"));
		Click("ToolStandRes");
		WaitFor(() => Stock() == "6 5 5 5", 10);
		WaitFor(() => Frame("ToolStandRes") == 0, 11);
		Click("ToolStandRes");
		// With the power-up seated, the next pick adds three tools, 6 to 9, that is one plus
		// m_PowerUpValue 2.
		WaitFor(() => Stock() == "9 5 5 5", 10);
		// A second click on the power-up stand empties it at once: frame 0, and worker1 is out
		// again.
		Click("PowerUp");
		Assert.Equal(0, Frame("PowerUp"));
		Assert.True(Out("worker1"));
		AssertNoErrors();
	}

	[Fact]
	public void SpecialistStandSendsItsCreatureToTheJobsThatNeedIt()
	{
		// The demo pit is refused for want of workers until the demo stand is built for 2 wood.
		// The built stand spawns DemoGuy1 from its prefab, and worker1 goes home.
		Play(() =>
		{
			LevelA01.AddFields(4, 2);
			LevelA01.AddHome("Van", 0, 0);
			Demostand stand = LevelA01.AddObject<Demostand>("DemoStand", "DemoStand", 2, 1);
			stand.gameObject.AddComponent<HomeObject>();
			stand.m_spawnPrefab = CreaturePrefab<Demoguy>("demoguy", "worker");
			GameObject counter = Build.Obj("Counter", stand);
			// The stand's counter gets a FrameAssist with six frames.
			Build.Set(counter.AddComponent<FrameAssist>(), "m_Frames", Enumerable.Range(0, 6).Select(i => Build.Sprite()).ToArray());
			LevelA01.AddObject<Obstacle>("DemoPit1", "DemoPit", 3, 0);
		});
		Click("DemoPit1");
		Assert.Equal("Not enough workers.", Subtitle());
		Click("DemoStand");
		Assert.Equal("5 5 3 5", Stock());
		WaitFor(() => Find("DemoGuy1") != null, 10);
		WaitFor(() => !Out("worker1"), 10);
		Click("DemoPit1");
		// The pit job goes to DemoGuy1, who must reach the pit within 5 s while worker1 stays
		// home.
		WaitFor(() => Distance("DemoGuy1", "DemoPit1") < 1, 5);
		Assert.False(Out("worker1"));
		AssertNoErrors();
	}

	[Fact]
	public void BuiltStorageTakesDeliveriesNearerThanHome()
	{
		Play(() =>
		{
			// one row: the pile lies behind the storage, out of reach until it is built
			LevelA01.AddFields(5, 1);
			LevelA01.AddHome("Van", 0, 0);
			LevelA01.AddObject<Storage>("StorageStand", "StorageStand", 2, 0);
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 4, 0);
		});
		Click("StorageStand");
		WaitFor(() => Frame("StorageStand") == 1, 10);
		Click("toolRes1");
		// The delivery counts while worker1 is still out and within one unit of the built storage.
		// The pile is therefore dropped at the storage, not at the Van at column 0.
		WaitFor(() => Stock() == "6 5 3 5", 10);
		Assert.True(Out("worker1"));
		Assert.True(Distance("worker1", "StorageStand") < 1);
		AssertNoErrors();
	}

	[Fact]
	public void TraderExchangesResourcesAgainAndAgain()
	{
		// The trader's tradeio takes the negative entry when clicked and pays the positive one
		// later. Each trade costs two wood and brings three seeds: wood 5, 3, 1 and seeds 5, 8,
		// 11.
		Play(() =>
		{
			LevelA01.AddFields(3, 1);
			LevelA01.AddHome("Van", 0, 0);
			LevelA01.AddObject<Trader>("ExchangeOutpost", "ExchangeOutpost", 2, 0, 1, "tradeio", "wood -2 seed 3", "tradetime", "1000");
		});
		Click("ExchangeOutpost");
		Assert.Equal("5 5 3 5", Stock());
		WaitFor(() => Stock() == "5 8 3 5", 10);
		Click("ExchangeOutpost");
		Assert.Equal("5 8 1 5", Stock());
		WaitFor(() => Stock() == "5 11 1 5", 10);
		AssertNoErrors();
	}

	[Fact]
	public void ChapelOfferingRechargesTheBonusesThenTheAltarRests()
	{
		// praycosts "rock 1 2" is worked through the offerings: the first costs one rock and a
		// later one two.
		Play(() =>
		{
			LevelA01.AddFields(3, 1);
			LevelA01.AddHome("Van", 0, 0);
			Chapel chapel = LevelA01.AddObject<Chapel>("Chapel", "Chapel", 2, 0, 1, "praycosts", "rock 1 2", "praysum", "1 2");
			chapel.m_FireObject = Build.Obj("fire", chapel);
			Build.Art(chapel.m_FireObject);
		});
		Click("bonusDoubleCoinsButton");
		Assert.Equal("active", Bonus("bonusDoubleCoinsButton"));
		// After 10.5 s the pressed bonus no longer runs, and pressing it again only shows the
		// cooldown.
		Wait(10.5f);
		Click("bonusDoubleCoinsButton");
		Assert.Equal("cooling", Bonus("bonusDoubleCoinsButton"));
		Click("Chapel");
		Assert.Equal("5 5 5 4", Stock());
		// The offering costs one rock (5 to 4). Once the fire goes out, the bonus is ready and can
		// be pressed at once.
		WaitFor(() => !Find("fire").renderer.enabled, 10);
		Assert.Equal("ready", Bonus("bonusDoubleCoinsButton"));
		Click("bonusDoubleCoinsButton");
		Assert.Equal("active", Bonus("bonusDoubleCoinsButton"));
		WaitFor(() => !Out("worker1"), 10);
		// While the fire is out, a second offering is not charged: rock stays at 4.
		Click("Chapel");
		Assert.Equal("5 5 5 4", Stock());
		WaitFor(() => Find("fire").renderer.enabled, 30);
		Click("Chapel");
		// After the fire is back, within 30 s, the next offering costs two rock, 4 to 3.
		Assert.Equal("5 5 5 3", Stock());
		AssertNoErrors();
	}

	[Fact]
	public void PlantIsWateredWithWaterFromThePump()
	{
		Play(() =>
		{
			// The pump's WaterSpawner gets one spot as its dummy, and the waterguy starts on the
			// field next to the pump.
			LevelA01.AddFields(5, 2);
			LevelA01.AddHome("Van", 0, 0);
			Pump pump = LevelA01.AddObject<Pump>("Pump", "Pump", 4, 1, 1);
			Build.Add<WaterSpawner>(pump.gameObject, "Dummies", new List<GameObject> { Build.Obj("spot", pump) });
			LevelA01.AddObject<Plant>("palm1", "palmplant", 2, 1);
			Placed<Waterguy>("waterguy1", "waterguy", 4, 0);
		});
		Click("palm1");
		// The first click on the plant costs one seed and brings it to frame 1. The second brings
		// it to frame 5 within 20 s. The waterguy must be at the palm then and back at the pump
		// within 5 s.
		Assert.Equal("5 4 5 5", Stock());
		WaitFor(() => Frame("palm1") == 1, 10);
		Click("palm1");
		WaitFor(() => Frame("palm1") == 5, 20);
		Assert.True(Distance("waterguy1", "palm1") < 1);
		WaitFor(() => Distance("waterguy1", "Pump") < 1, 5);
		AssertNoErrors();
	}

	[Fact]
	public void WaterTankRefilledByAWaterguyKeepsTheHomeWorkingFast()
	{
		Play(() =>
		{
			LevelA01.AddFields(5, 3);
			Van van = LevelA01.AddHome("Van", 0, 1);
			// The tank starts empty with refill 8 and maxactions 8. It serves the Van, and its
			// Tank child shows nine frames, 0 to 8.
			WaterTank tank = LevelA01.AddObject<WaterTank>("WaterTank", "WaterTank", 1, 1, 0, "initwater", "0", "refill", "8", "maxactions", "8");
			GameObject units = Build.Obj("Tank", tank);
			Build.Set(units.AddComponent<FrameAssist>(), "m_Frames", Enumerable.Range(0, 9).Select(i => Build.Sprite()).ToArray());
			tank.m_EffectPrefab = Build.Prefab("smoke", p => p.AddComponent<ParticleSystem>());
			tank.m_ConnectTo = van;
			LevelA01.AddObject<Obstacle>("Leafs1", "Leafs", 2, 0);
			LevelA01.AddObject<Obstacle>("Leafs2", "Leafs", 2, 2);
			Pump pump = LevelA01.AddObject<Pump>("Pump", "Pump", 4, 1, 1);
			Build.Add<WaterSpawner>(pump.gameObject, "Dummies", new List<GameObject> { Build.Obj("spot", pump) });
			Placed<Waterguy>("waterguy1", "waterguy", 4, 0);
		});
		Click("WaterTank");
		Click("Leafs1");
		WaitFor(() => Distance("worker1", "Leafs1") < 1, 5);
		// The first leaves take about 3 s from the worker's arrival. The tank has only been
		// clicked for its refill by then.
		Assert.InRange(WaitFor(() => Frame("Leafs1") == 1, 5), 2.9f, 3.1f);
		WaitFor(() => Frame("Tank") == 8, 20);
		Click("Leafs2");
		WaitFor(() => Distance("worker1", "Leafs2") < 1, 5);
		// With a full tank (frame 8), the same job takes about 2 s and uses one unit, 8 to 7.
		Assert.InRange(WaitFor(() => Frame("Leafs2") == 1, 5), 1.9f, 2.1f);
		Assert.Equal(7, Frame("Tank"));
		AssertNoErrors();
	}

	// ---- the rules the jobs rest on ----

	[Fact]
	public void CostsAreCheckedAgainstTheStockResourceByResource()
	{
		// Each trader's negative entries are checked against the stock. Wood -5 with rock -6 is
		// refused for stone. Seed -6 with tool -6 is refused with the tools message. An exact 5
		// and 5 is allowed and empties both counters.
		Play(() =>
		{
			LevelA01.AddFields(3, 3);
			LevelA01.AddHome("Van", 0, 1);
			LevelA01.AddObject<Trader>("TraderShort", "ExchangeOutpost", 1, 0, 1, "tradeio", "wood -5 rock -6 seed 1");
			LevelA01.AddObject<Trader>("TraderBoth", "ExchangeOutpost", 1, 1, 1, "tradeio", "seed -6 tool -6 rock 1");
			LevelA01.AddObject<Trader>("TraderExact", "ExchangeOutpost", 1, 2, 1, "tradeio", "wood -5 rock -5 seed 1");
		});
		Click("TraderShort");
		Assert.Equal("Not enough stone.", Subtitle());
		Click("TraderBoth");
		Assert.Equal("Not enough tools.", Subtitle());
		Assert.Equal("5 5 5 5", Stock());
		Click("TraderExact");
		Assert.Equal("5 5 0 0", Stock());
		Assert.True(Ticked("TraderExact"));
		AssertNoErrors();
	}

	[Fact]
	public void HalfPriceHalvesEveryCostRoundingUpButNoGain()
	{
		// With half price on, the costs round up: storage 2 wood to 1, leaves 1 tool to 1, trader
		// 3 seed to 2, chapel 3 rock to 2. That gives 4 3 4 3.
		Play(() =>
		{
			LevelA01.AddFields(3, 3);
			LevelA01.AddHome("Van", 0, 1);
			LevelA01.AddObject<Storage>("Storage1", "StorageStand", 0, 0);
			LevelA01.AddObject<Storage>("Storage2", "StorageStand", 0, 2);
			LevelA01.AddObject<Obstacle>("Leafs1", "Leafs", 1, 0);
			LevelA01.AddObject<Trader>("Trader", "ExchangeOutpost", 1, 1, 1, "tradeio", "seed -3 tool 3", "tradetime", "1000");
			Chapel chapel = LevelA01.AddObject<Chapel>("Chapel", "Chapel", 1, 2, 1, "praycosts", "rock 3 4", "praysum", "3 4");
			chapel.m_FireObject = Build.Obj("fire", chapel);
			Build.Art(chapel.m_FireObject);
		});
		Click("bonusHalfPriceButton");
		Assert.Equal("active", Bonus("bonusHalfPriceButton"));
		Click("Storage1");
		Click("Leafs1");
		Click("Trader");
		Click("Chapel");
		Assert.Equal("4 3 4 3", Stock());
		WaitFor(() => Bonus("bonusHalfPriceButton") == "cooling", 10);
		Click("Storage2");
		// Once the bonus is cooling, the second storage costs its full 2 wood, 4 to 2.
		Assert.EndsWith(" 3 2 3", Stock());
		// The trader's gain of three tools is not halved: 4 + 3 = 7.
		WaitFor(() => Stock() == "7 3 2 3", 20);
		AssertNoErrors();
	}

	[Fact]
	public void ReachabilitySpreadsFromHomeOverFreeFieldsAndStopsAtBlockedOnes()
	{
		// Home is at column 0, leaves are at (2,0) and (2,2), the resource is at (3,1), a full
		// column of leaves stands at 4, and a second resource is beyond it at (5,1).
		Play(() =>
		{
			LevelA01.AddFields(6, 3);
			LevelA01.AddHome("Van", 0, 1);
			LevelA01.AddObject<Obstacle>("Leafs1", "Leafs", 2, 0);
			LevelA01.AddObject<Obstacle>("Leafs2", "Leafs", 2, 2);
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 3, 1);
			for (int row = 0; row < 3; row++)
				LevelA01.AddObject<Obstacle>("Wall" + row, "Leafs", 4, row);
			LevelA01.AddObject<Obstacle>("toolRes2", "toolRes", 5, 1);
		});
		Click("toolRes2");
		Assert.Equal("There is no way there.", Subtitle());
		Click("Wall1");
		Assert.True(Ticked("Wall1"));
		Click("toolRes1");
		Assert.True(Ticked("toolRes1"));
		Click("Leafs2");
		Assert.True(Ticked("Leafs2"));
		// The wall and the lower leaves cost one tool each, 5 to 3. The resource costs nothing,
		// and the refused one beyond the wall charged nothing.
		Assert.Equal("3 5 5 5", Stock());
		AssertNoErrors();
	}

	[Fact]
	public void WorkerWalksTheShortestWayAroundWaterAndBlockedFields()
	{
		Play(() =>
		{
			LevelA01.AddFields(5, 4);
			LevelA01.AddHome("Van", 0, 1);
			// Column 2 is closed at row 1 by water and at row 2 by leaves, which leaves gaps at
			// rows 0 and 3.
			Find("field2_1").GetComponent<Field>().IsWater = true;
			LevelA01.AddObject<Obstacle>("Leafs1", "Leafs", 2, 2);
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 4, 1);
		});
		Click("toolRes1");
		string[] cells = { "field2_0", "field2_1", "field2_2", "field2_3" };
		float[] nearest = { float.MaxValue, float.MaxValue, float.MaxValue, float.MaxValue };
		// Every poll keeps the nearest distance worker1 has come to each cell of column 2, until
		// the worker is within one unit of the resource.
		float took = WaitFor(() =>
		{
			for (int i = 0; i < cells.Length; i++)
				nearest[i] = Math.Min(nearest[i], Distance("worker1", cells[i]));
			return Distance("worker1", "toolRes1") < 1;
		}, 10);
		// over the upper gap (290 px from the home field, 2.6-3.2 s from the worker's door); the
		// lower gap would take 3.9 s
		Assert.True(nearest[0] < 1);
		// Keeping more than 40 units from the other three cells shows the worker passed only
		// through the upper gap.
		Assert.True(nearest[1] > 40 && nearest[2] > 40 && nearest[3] > 40);
		Assert.InRange(took, 2.45f, 3.3f);
		AssertNoErrors();
	}

	[Fact]
	public void TheWorkerNearestByWayIsSentNeverOneWithoutAWay()
	{
		Play(() =>
		{
			LevelA01.AddFields(7, 3);
			LevelA01.AddHome("Van", 0, 2);
			// Leaves wall in (2,0) on every side. The resource at (4,0) keeps a free way from
			// (2,2) by (3,2), (4,2) and (4,1).
			foreach (int[] cell in new[] { new[] { 1, 0 }, new[] { 1, 1 }, new[] { 2, 1 }, new[] { 3, 0 }, new[] { 3, 1 }, new[] { 5, 0 }, new[] { 5, 1 } })
				LevelA01.AddObject<Obstacle>("Leafs" + cell[0] + cell[1], "Leafs", cell[0], cell[1]);
			LevelA01.AddObject<Obstacle>("toolRes1", "toolRes", 4, 0);
			Placed<Worker>("walledIn", "worker", 2, 0);
			Placed<Worker>("behindWall", "worker", 6, 0);
			Placed<Worker>("roundTheCorner", "worker", 2, 2);
		});
		Click("toolRes1");
		WaitFor(() => Distance("roundTheCorner", "toolRes1") < 1, 3);
		// The walled-in worker and the one behind the wall must stay exactly on their cells. The
		// home's worker stays in as well.
		Assert.Equal(0, Distance("walledIn", "field2_0"));
		Assert.Equal(0, Distance("behindWall", "field6_0"));
		Assert.False(Out("worker1"));
		AssertNoErrors();
	}

	// Undo is the two-finger gesture GameWorld.Update turns into RemoveLastFromChainList; the
	// stand-in has no touches, so the test makes that call, in a frame of its own.
	void Undo()
	{
		// The last queued click is dropped through the ChainManager singleton.
		Singleton<ChainManager>.Instance.RemoveLastFromChainList();
		Host.Step();
	}

	[Fact]
	public void QueuedClicksAreServedInClickOrderAndUndoRefundsThem()
	{
		// The clicks come in the order First, Second, Second, Third, Last, which is not the order
		// of distance from home.
		Play(() =>
		{
			LevelA01.AddFields(5, 2);
			LevelA01.AddHome("Van", 0, 0);
			LevelA01.AddObject<Obstacle>("First", "Leafs", 4, 0);
			LevelA01.AddObject<Obstacle>("Second", "Leafs", 3, 1);
			LevelA01.AddObject<Obstacle>("Third", "Leafs", 1, 1);
			LevelA01.AddObject<Obstacle>("Last", "Leafs", 2, 1);
		});
		foreach (string name in new[] { "First", "Second", "Second", "Third", "Last" })
			Click(name);
		// Five clicks charge four tools, 5 to 1: clicking Second twice is paid once.
		Assert.Equal("1 5 5 5", Stock());
		Undo();
		// Undo drops Last, refunds its tool and removes its tick.
		Assert.Equal("2 5 5 5", Stock());
		Assert.False(Ticked("Last"));
		WaitFor(() => Frame("First") == 1, 10);
		WaitFor(() => Frame("Second") == 1, 10);
		// Second is built before Third, though Third lies nearer the home.
		Assert.Equal(0, Frame("Third"));
		WaitFor(() => Frame("Third") == 1, 10);
		WaitFor(() => !Out("worker1"), 10);
		Assert.Equal(0, Frame("Last"));
		Click("Last");
		Assert.Equal("1 5 5 5", Stock());
		// A click while idle sends worker1 out. The undo then refunds the tool, worker1 turns back
		// within 3 s, and Last is still unbuilt 3 s later.
		Wait(0.3f);
		Assert.True(Out("worker1"));
		Undo();
		Assert.Equal("2 5 5 5", Stock());
		WaitFor(() => !Out("worker1"), 3);
		Wait(3);
		Assert.Equal(0, Frame("Last"));
		AssertNoErrors();
	}

	[Fact]
	public void StandWithoutAStandWorkerStillProducesAgain()
	{
		// The stand and its resource start at frame 1, with no stand worker under the stand.
		Play(() =>
		{
			LevelA01.AddFields(3, 2);
			LevelA01.AddHome("Van", 0, 0);
			Stand stand = LevelA01.AddObject<Stand>("ToolStand", "ToolStand", 1, 1, 1);
			stand.m_GeneratedResource = LevelA01.AddObject<Obstacle>("ToolStandRes", "toolResStandOne", 2, 1, 1).gameObject;
		});
		Click("ToolStandRes");
		// The pick adds one tool, and the resource must return to frame 0 within 11 s.
		WaitFor(() => Stock() == "6 5 5 5", 10);
		WaitFor(() => Frame("ToolStandRes") == 0, 11);
		AssertNoErrors();
	}

	[Fact]
	public void WaterTankOfAnUnbuiltStandServesTheCreatureItGetsLater()
	{
		Play(() =>
		{
			LevelA01.AddFields(4, 2);
			LevelA01.AddHome("Van", 0, 0);
			Demostand stand = LevelA01.AddObject<Demostand>("DemoStand", "DemoStand", 2, 1);
			stand.gameObject.AddComponent<HomeObject>();
			stand.m_spawnPrefab = CreaturePrefab<Demoguy>("demoguy", "worker");
			Build.Set(Build.Obj("Counter", stand).AddComponent<FrameAssist>(), "m_Frames", Enumerable.Range(0, 6).Select(i => Build.Sprite()).ToArray());
			// The tank starts full at 8 units and serves the demo stand, which is not yet built.
			WaterTank tank = LevelA01.AddObject<WaterTank>("WaterTank", "WaterTank", 1, 1, 0, "initwater", "8", "refill", "8", "maxactions", "8");
			Build.Set(Build.Obj("Tank", tank).AddComponent<FrameAssist>(), "m_Frames", Enumerable.Range(0, 9).Select(i => Build.Sprite()).ToArray());
			tank.m_EffectPrefab = Build.Prefab("smoke", p => p.AddComponent<ParticleSystem>());
			tank.m_ConnectTo = stand;
			LevelA01.AddObject<Obstacle>("DemoPit1", "DemoPit", 3, 0);
		});
		Click("DemoStand");
		WaitFor(() => Find("DemoGuy1") != null && !Out("worker1"), 15);
		Click("DemoPit1");
		// The job of the creature spawned later takes one unit from the tank, 8 to 7.
		WaitFor(() => Frame("Tank") == 7, 10);
		AssertNoErrors();
	}

	[Fact]
	public void PierIsReachedFromLandButNotFromWater()
	{
		Play(() =>
		{
			// one row: pier, water, land, home, water, land, pier
			LevelA01.AddFields(7, 1);
			LevelA01.AddHome("Van", 3, 0);
			Find("field1_0").GetComponent<Field>().IsWater = true;
			Find("field4_0").GetComponent<Field>().IsWater = true;
			LevelA01.AddObject<Pier>("PierOffWater", "Pier", 0, 0);
			LevelA01.AddObject<Pier>("PierOffLand", "Pier", 6, 0);
		});
		Click("PierOffWater");
		Assert.Equal("There is no way there.", Subtitle());
		Click("PierOffLand");
		Assert.True(Ticked("PierOffLand"));
		// The pier on land is accepted for 2 wood. The one across water at column 0 is refused and
		// charged nothing.
		Assert.Equal("5 5 3 5", Stock());
		AssertNoErrors();
	}

	[Fact]
	public void AllStandsTrophyWaitsForEveryResourceStandAtLevelFour()
	{
		Play(() =>
		{
			LevelA01.AddFields(4, 2);
			LevelA01.AddHome("Van", 0, 0);
			// The tool stand starts at frame 3 and has its stand worker. The general stand starts
			// at frame 4 with every resource prefab set to the same one.
			AddStand("ToolStand", 1, 1, 2, 1, 3);
			// a general stand at level four does not count
			StandGeneral general = LevelA01.AddObject<StandGeneral>("GeneralStand", "GeneralStand", 3, 1, 4);
			general.m_GeneratedResource = Build.Obj("GeneralStandRes", null, LevelA01.At(3, 0).x, LevelA01.At(3, 0).y);
			general.m_ToolResPrefab = general.m_SeedResPrefab = general.m_WoodResPrefab = general.m_RockResPrefab = ResourcePrefab("toolResStandOne");
		});
		Wait(1);
		// One second in, the trophy level is still 0. It must read 3 once the tool stand has been
		// raised to frame 4.
		Assert.Equal(0, SaveManager.Instance.ProfileData.GetTrophyLevel("trophyRealAllStandsLevel4"));
		Click("ToolStand");
		WaitFor(() => Frame("ToolStand") == 4, 10);
		Assert.Equal(3, SaveManager.Instance.ProfileData.GetTrophyLevel("trophyRealAllStandsLevel4"));
		AssertNoErrors();
	}

	[Fact]
	public void SwayingSpriteWithoutLimitsStaysUpright()
	{
		Play(() =>
		{
			LevelA01.AddFields(2, 1);
			LevelA01.AddHome("Van", 0, 0);
			// The flag gets art and a LevelMovingSprite with none of its fields set.
			Build.Art(Build.Obj("flag", null, LevelA01.At(1, 0).x, LevelA01.At(1, 0).y)).gameObject.AddComponent<LevelMovingSprite>();
		});
		Wait(1);
		// A quaternion w of exactly 1 means no rotation after one second.
		Assert.Equal(1f, Find("flag").transform.rotation.w);
		AssertNoErrors();
	}

	[Fact]
	public void AltarOfferingWithoutAPrayTimeTakesTheAltarsWorkTime()
	{
		Play(() =>
		{
			LevelA01.AddFields(3, 1);
			LevelA01.AddHome("Van", 0, 0);
			// The chapel has praycosts and praysum but no pray time.
			Chapel chapel = LevelA01.AddObject<Chapel>("Chapel", "Chapel", 2, 0, 1, "praycosts", "rock 1 2", "praysum", "1 2");
			chapel.m_FireObject = Build.Obj("fire", chapel);
			Build.Art(chapel.m_FireObject);
		});
		Click("Chapel");
		WaitFor(() => Distance("worker1", "Chapel") < 1, 5);
		// The fire goes out 1.9 to 2.1 s after the worker reaches the chapel.
		Assert.InRange(WaitFor(() => !Find("fire").renderer.enabled, 5), 1.9f, 2.1f);
		AssertNoErrors();
	}

	// A worker sits in the power-up stand: pointing at it shows the marker, as its click is taken.
	[Fact]
	public void PowerUpStandWithItsWorkerShowsTheMarker()
	{
		Play(() =>
		{
			LevelA01.AddFields(4, 3);
			LevelA01.AddHome("Van", 0, 0);
			Stand stand = AddStand("ToolStand", 1, 2, 2, 2, 1);
			PowerUpStand power = LevelA01.AddObject<PowerUpStand>("PowerUp", "PowerUpStand", 1, 1);
			power.m_ConnectedStand = stand;
			Build.Obj("pulse", power).AddComponent<ParticleSystem>();
		});
		Click("PowerUp");
		// Frame 1 means a worker sits in the power-up stand.
		WaitFor(() => Frame("PowerUp") == 1, 10);
		// The pointer rests on the Van before moving to the power-up stand. The marker's renderer
		// must then be on.
		Hover("Van");
		Hover("PowerUp");
		Assert.True(Find("indicator(Clone)").renderer.enabled);
		AssertNoErrors();
	}
}
