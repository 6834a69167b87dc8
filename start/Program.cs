// The start program: plays the engine's part. It registers the scene builders, loads the splash
// scene and runs frames as the commands typed on standard input ask, printing the game's log and
// what is on screen. Persistent data goes under $GAME_DATA_PATH.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
	const string Help = "commands: click <name> | hover <name> | drag <name> <dx> [dy] | type <text> (\\b backspace, \\n enter) | key <KeyCode> | wait <seconds> | show | quit";

	public static void Main()
	{
		Application.logMessageReceived += (text, stack, type) =>
		{
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			if (type == LogType.Exception)
				foreach (string l in stack.Split('\n'))
					if (l.Trim().Length > 0)
						Console.WriteLine("    " + l.Trim());
		};
		Scenes.RegisterAll();
		Host.Start(Scenes.First);
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			int space = line.IndexOf(' ');
			string cmd = space < 0 ? line : line.Substring(0, space), arg = space < 0 ? "" : line.Substring(space + 1).Trim();
			try
			{
				Run(cmd, arg);
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + e.Message);
			}
		}
		if (!Host.QuitRequested)
			Application.Quit();
		Console.WriteLine("run ended");
	}

	// One command; the tests drive the game through it too.
	public static void Run(string cmd, string arg)
	{
		switch (cmd)
		{
			case "click":
				Point(arg);
				Host.MouseDown();
				Host.Step();
				Host.MouseUp();
				Host.Step(5);
				break;
			case "hover":
				Point(arg);
				Host.Step(2);
				break;
			case "drag":
				string[] a = arg.Split(' ');
				Vector3 p = Point(a[0]);
				Host.MouseDown();
				Host.Step();
				Host.MouseMove(p.x + Num(a[1]), p.y + (a.Length > 2 ? Num(a[2]) : 0));
				Host.Step();
				Host.MouseUp();
				Host.Step(5);
				break;
			case "type":
				Host.Type(arg.Replace("\\b", "\b").Replace("\\n", "\n"));
				Host.Step(2);
				break;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
				Host.KeyDown(key);
				if (key == KeyCode.Return || key == KeyCode.KeypadEnter)
					Host.Type("\n");
				else if (key == KeyCode.Backspace)
					Host.Type("\b");
				Host.Step();
				Host.KeyUp(key);
				Host.Step(2);
				break;
			case "wait":
				Host.Run(Num(arg));
				break;
			case "show":
				Console.WriteLine("scene: " + Application.loadedLevelName);
				foreach (string l in Shown())
					Console.WriteLine("  " + l);
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("! " + Help);
				break;
		}
	}

	static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// Moves the mouse onto the active object of that name.
	static Vector3 Point(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
			throw new ArgumentException("no active object named '" + name + "'");
		Vector3 p = Host.ScreenPointOf(go);
		Host.MouseMove(p.x, p.y);
		return p;
	}

	// The texts drawn: active objects, enabled renderers, not faded out; grouped by root object,
	// top to bottom, left to right.
	public static List<string> Shown()
	{
		List<TextMesh> shown = new List<TextMesh>();
		foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
		{
			Renderer r = t.GetComponent<Renderer>();
			if (t.text.Trim().Length > 0 && r != null && r.enabled && r.sharedMaterial.color.a > 0.01f && t.color.a > 0.01f)
				shown.Add(t);
		}
		shown.Sort((a, b) =>
		{
			Vector3 p = a.transform.position, q = b.transform.position;
			int c = string.CompareOrdinal(a.transform.root.name, b.transform.root.name);
			return c != 0 ? c : p.y != q.y ? q.y.CompareTo(p.y) : p.x.CompareTo(q.x);
		});
		return shown.ConvertAll(t => t.transform.root.name + "/" + (t.name == "label" ? t.transform.parent.name : t.name) + ": " + t.text.Replace("\n", " / "));
	}
}
