// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in the file "PlayerPrefs.txt"
// of Application.persistentDataPath (one "type key value" line per entry, escaped), written by
// Save and on quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null)
					return s_Values;
				s_Values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split(' ');
						if (p.Length != 3)
							continue;
						string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
						var ci = CultureInfo.InvariantCulture;
						s_Values[key] = p[0] == "i" ? int.Parse(v, ci) : p[0] == "f" ? (object)float.Parse(v, ci) : v;
					}
				return s_Values;
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is T t ? t : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (var pair in Values)
			{
				string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string v = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				lines.Add(type + " " + Uri.EscapeDataString(pair.Key) + " " + Uri.EscapeDataString(v));
			}
			File.WriteAllLines(FilePath, lines);
		}

		// Forgets the cache: the next access reads the file of the current persistent folder.
		internal static void Reload() { s_Values = null; }
	}
}
