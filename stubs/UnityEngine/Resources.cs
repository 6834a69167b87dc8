// Stand-in for the Unity engine (UnityEngine): Resources. The game ships no art: a Sprite or
// Texture2D path gives a blank placeholder (the same object for the same path; a sheet named
// "..._<c>x<r>" gives c*r sprites). There are no audio assets: an AudioClip load gives null.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object[]> s_Loaded = new Dictionary<string, Object[]>();

		public static T Load<T>(string path) where T : Object
		{
			Object[] all = Assets(path, typeof(T));
			return all.Length > 0 ? (T)all[0] : null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = Assets(path, typeof(T));
			T[] result = new T[all.Length];
			System.Array.Copy(all, result, all.Length);
			return result;
		}

		static Object[] Assets(string path, System.Type type)
		{
			string key = type.Name + ":" + path;
			Object[] assets;
			if (s_Loaded.TryGetValue(key, out assets))
				return assets;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Match m = Regex.Match(name, @"_(\d+)x(\d+)$");
			int count = m.Success ? int.Parse(m.Groups[1].Value) * int.Parse(m.Groups[2].Value) : 1;
			if (type == typeof(Texture2D))
				assets = new Object[] { new Texture2D(Sprite.PlaceholderSize, Sprite.PlaceholderSize) { name = name } };
			else if (type == typeof(Sprite))
			{
				assets = new Object[count];
				Texture2D sheet = new Texture2D(Sprite.PlaceholderSize * count, Sprite.PlaceholderSize) { name = name };
				for (int i = 0; i < count; i++)
				{
					Rect r = new Rect(i * Sprite.PlaceholderSize, 0, Sprite.PlaceholderSize, Sprite.PlaceholderSize);
					assets[i] = Sprite.Create(sheet, r, new Vector2(0.5f, 0.5f), 1);
					assets[i].name = count > 1 ? name + "_" + i : name;
				}
			}
			else
				assets = new Object[0];
			return s_Loaded[key] = assets;
		}

		public static void UnloadAsset(Object assetToUnload) { }
		public static void UnloadUnusedAssets() { }
	}
}
