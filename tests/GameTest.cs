using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh world and an empty data folder for each test, the start program's
/// scene builders registered, and the start program's commands to drive the game as a player.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected readonly List<string> Log = new List<string>();
	readonly Application.LogCallback m_Log;

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
		Host.Reset();
		Scenes.RegisterAll();
		m_Log = (text, stack, type) => Log.Add(type == LogType.Log ? text : type + ": " + text);
		Application.logMessageReceived += m_Log;
	}

	public void Dispose()
	{
		Application.logMessageReceived -= m_Log;
		Host.Reset();
		if (Directory.Exists(DataPath))
			Directory.Delete(DataPath, true);
	}

	// Loads a scene directly (as LoadLevel does) and plays its first frames.
	protected void Load(string scene, int frames = 3)
	{
		Application.LoadLevel(scene);
		Host.Step(frames);
	}

	protected void Click(string name) { Program.Run("click", name); }
	protected void Hover(string name) { Program.Run("hover", name); }
	protected void Type(string text) { Program.Run("type", text); }
	protected void Key(KeyCode key) { Program.Run("key", key.ToString()); }
	protected void Wait(float seconds) { Host.Run(seconds); }

	// The texts on screen, "root/object: text".
	protected List<string> Shown() { return Program.Shown(); }
	protected bool Shows(string text) { return Shown().Any(l => l.Contains(text)); }

	protected static GameObject Find(string name) { return GameObject.Find(name); }
	protected static T Get<T>(string name) where T : Component { return Find(name).GetComponent<T>(); }
	protected static int Frame(string name) { return Get<FrameAssist>(name).Frame; }

	protected static float Distance(string a, string b)
	{
		return Vector2.Distance(Find(a).transform.position, Find(b).transform.position);
	}

	// Lets the game run until the condition holds (at most max seconds); the seconds it took.
	protected static float WaitFor(Func<bool> condition, float max = 20)
	{
		float start = Time.time;
		while (!condition() && Time.time - start < max)
			Host.Step();
		Assert.True(condition(), "not reached in " + max + " s");
		return Time.time - start;
	}

	// A resource pile prefab (a stand's or crate's yield): art with its two frames, the balance id,
	// collider and obstacle.
	protected static GameObject ResourcePrefab(string id)
	{
		return Build.Prefab(id + "Pile", p =>
		{
			Sprite s = Build.Sprite(24, 24);
			p.AddComponent<SpriteRenderer>().sprite = s;
			Build.Set(p.AddComponent<FrameAssist>(), "m_Frames", new[] { s, s });
			p.AddComponent<LevelObject>().BalanceID = id;
			p.AddComponent<DynamicFields>();
			p.AddComponent<BoxCollider2D>();
			p.AddComponent<Obstacle>();
		});
	}

	// No error or exception was logged.
	protected void AssertNoErrors()
	{
		Assert.DoesNotContain(Log, l => l.StartsWith("Error") || l.StartsWith("Exception"));
	}
}
