// Stand-in for the Unity engine (UnityEngine): Application (scene loading, platform, paths,
// log) and AsyncOperation. Scenes are not data: each is built by code registered with
// Host.RegisterScene; an unknown name loads an empty scene.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public class AsyncOperation : YieldInstruction
	{
		internal float m_Progress;
		internal bool m_Done;

		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Progress; } }
		public bool allowSceneActivation { get; set; } = true;
	}

	public static class Application
	{
		internal static string s_LoadedLevelName = "";

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		// Loads run at the start of the next frame, in the order asked.
		public static void LoadLevel(string name) { Runtime.RequestLoad(name, false, null); }
		public static void LoadLevelAdditive(string name) { Runtime.RequestLoad(name, true, null); }

		// Progress rises to 0.9 over a few frames; the scene switches once activation is allowed.
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			Runtime.RequestLoad(name, false, op);
			return op;
		}

		public static string loadedLevelName { get { return s_LoadedLevelName; } }

		// The engine licence check: this player is not a Pro licence.
		public static bool HasProLicense() { return false; }

		public static bool isPlaying { get { return true; } }
		public static bool runInBackground { get; set; }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		// GAME_DATA_PATH if set, else ~/.local/share/game2d.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game2d");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath { get { return Directory.CreateDirectory(Path.Combine(persistentDataPath, "Data")).FullName; } }

		// Sends OnApplicationQuit, saves PlayerPrefs and ends the run (Host.QuitRequested).
		public static void Quit() { Runtime.Quit(); }

		public static void OpenURL(string url) { }

		internal static void Log(object message, LogType type)
		{
			Exception e = message as Exception;
			string text = e != null ? e.GetType().Name + ": " + e.Message : message == null ? "Null" : message.ToString();
			string stack = e != null ? e.StackTrace ?? "" : "";
			LogCallback handler = logMessageReceived;
			if (handler != null)
				handler(text, stack, type);
			else
				Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text + (stack.Length > 0 ? "\n" + stack : ""));
		}
	}
}
