using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts: parsing of data strings, visibility, fades, text layout
/// and effects.
/// </summary>
public static class Utils
{
	/// <summary>
	/// The element with the 1-based number id.
	/// </summary>
	public static T ByID<T>(List<T> list, int id)
	{
		return list[id - 1];
	}

	/// <summary>
	/// Shows or hides the object with what is under it: a frame's amount, say, is a TextMesh on a
	/// child.
	/// </summary>
	public static void SetVisible(GameObject go, bool visible)
	{
		SetVisibleRecursively(go, visible);
	}

	/// <summary>
	/// Shows or hides every renderer of the object and its children.
	/// </summary>
	public static void SetVisibleRecursively(GameObject go, bool visible)
	{
		foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
		{
			renderer.enabled = visible;
		}
	}

	public static int ToInt(this string s, int defaultValue = 0)
	{
		int value;
		if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return defaultValue;
	}

	public static uint ToUInt(string s)
	{
		uint value;
		if (uint.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return 0;
	}

	public static float ToFloat(string s)
	{
		float value;
		if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return 0f;
	}

	/// <summary>
	/// "true" or "1" in any case gives true; anything else false.
	/// </summary>
	public static bool ToBool(string s)
	{
		if (s == null)
		{
			return false;
		}
		s = s.Trim();
		return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Space-separated numbers, e.g. "min max". Missing parts are 0; null or empty gives zero.
	/// </summary>
	public static Vector2 ToVector2(string s)
	{
		float[] v = ToFloats(s, 2);
		return new Vector2(v[0], v[1]);
	}

	public static Vector3 ToVector3(string s)
	{
		float[] v = ToFloats(s, 3);
		return new Vector3(v[0], v[1], v[2]);
	}

	public static Vector4 ToVector4(string s)
	{
		float[] v = ToFloats(s, 4);
		return new Vector4(v[0], v[1], v[2], v[3]);
	}

	private static float[] ToFloats(string s, int count)
	{
		float[] values = new float[count];
		if (string.IsNullOrEmpty(s))
		{
			return values;
		}
		string[] parts = s.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < count && i < parts.Length; i++)
		{
			values[i] = ToFloat(parts[i]);
		}
		return values;
	}

	/// <summary>
	/// Sets the text, breaking lines between words so that no line is wider than maxWidth
	/// (world units), and returns the number of lines.
	/// </summary>
	public static int SetText(TextMesh mesh, string text, float maxWidth)
	{
		if (text == null)
		{
			text = string.Empty;
		}
		StringBuilder result = new StringBuilder();
		int lines = 0;
		foreach (string paragraph in text.Split('\n'))
		{
			if (lines > 0)
			{
				result.Append('\n');
			}
			lines++;
			string line = string.Empty;
			foreach (string word in paragraph.Split(' '))
			{
				string candidate = line.Length == 0 ? word : line + " " + word;
				mesh.text = candidate;
				if (line.Length > 0 && mesh.renderer.bounds.size.x > maxWidth)
				{
					result.Append(line).Append('\n');
					lines++;
					line = word;
				}
				else
				{
					line = candidate;
				}
			}
			result.Append(line);
		}
		mesh.text = result.ToString();
		return lines;
	}

	/// <summary>
	/// Plays the effect from its start and waits until it has finished. With destroyWhenDone the
	/// effect's GameObject is destroyed afterwards.
	/// </summary>
	public static IEnumerator PlayEffect(ParticleSystem effect, bool destroyWhenDone = false)
	{
		if (effect == null)
		{
			yield break;
		}
		effect.Clear();
		effect.Play();
		yield return null;
		while (effect != null && effect.isPlaying)
		{
			yield return null;
		}
		if (effect == null)
		{
			yield break;
		}
		effect.Stop();
		if (destroyWhenDone)
		{
			UnityEngine.Object.Destroy(effect.gameObject);
		}
	}

	/// <summary>
	/// Sets the alpha of the object and its children to fromAlpha, then fades it to toAlpha over
	/// time seconds; time 0 sets it at once.
	/// </summary>
	public static void FadeFromTo(GameObject go, float fromAlpha, float toAlpha, float time)
	{
		SetAlpha(go, fromAlpha);
		iTween.FadeTo(go, toAlpha, time);
		if (time <= 0f)
		{
			SetAlpha(go, toAlpha);
		}
	}

	private static void SetAlpha(GameObject go, float alpha)
	{
		foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
		{
			Color color = renderer.material.color;
			color.a = alpha;
			renderer.material.color = color;
		}
	}

	public static void MoveTo(GameObject go, Vector3 position, float time)
	{
		iTween.MoveTo(go, position, time);
	}

	/// <summary>
	/// "M:SS"; negative values get a leading "-".
	/// </summary>
	public static string TimeToString(float seconds)
	{
		int total = Mathf.FloorToInt(Mathf.Abs(seconds));
		string text = (total / 60).ToString(CultureInfo.InvariantCulture) + ":" + (total % 60).ToString("00", CultureInfo.InvariantCulture);
		return seconds < 0f && total > 0 ? "-" + text : text;
	}

	/// <summary>
	/// The value of the named property, or of a field of that name.
	/// </summary>
	public static object GetPropValue(object obj, string name)
	{
		PropertyInfo property = obj.GetType().GetProperty(name);
		if (property != null)
		{
			return property.GetValue(obj, null);
		}
		FieldInfo field = obj.GetType().GetField(name);
		return field != null ? field.GetValue(obj) : null;
	}

	public static bool HasProperty(object obj, string name)
	{
		return obj.GetType().GetProperty(name) != null;
	}

	/// <summary>
	/// The rendered size of the text, width and height.
	/// </summary>
	public static Vector2 GetPixelSize(this TextMesh mesh)
	{
		Vector3 size = mesh.renderer.bounds.size;
		return new Vector2(size.x, size.y);
	}

	/// <summary>
	/// Snaps x and y to whole units so that filtered sprites stay sharp; z is kept.
	/// </summary>
	public static void BilinearPositionFix(GameObject go)
	{
		Vector3 position = go.transform.position;
		go.transform.position = new Vector3(Mathf.Round(position.x), Mathf.Round(position.y), position.z);
	}
}
