// Replacement of the third-party iTween tweening library, written from its callers in src/ (not
// from the library). Each tween is an iTween component of its object that runs frame by frame
// and removes itself when done. Fades and colours act on renderer.material.color (children get
// their own tweens unless "includechildren" is false), moves on the world position, scales on
// localScale, rotations on localEulerAngles. Arguments are copied and read case-insensitively.
// Eases: linear and the In/Out/InOut forms of Quad, Cubic, Quart, Quint, Sine, Expo, Circ, Back.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each launch copies the arguments into a case-insensitive table and adds an iTween component
/// holding that state; colour tweens also launch the same tween on the children, with the
/// completion callback removed. Update counts down the delay, and then Begin captures the start and
/// end values and cancels other running tweens of the same type. Each frame Apply then writes the
/// eased progress until it reaches 1, when the tween loops, reverses or destroys itself and sends
/// the oncomplete message.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, easeInBack, easeOutBack, easeInOutBack
	}

	public enum LoopType { none, loop, pingPong }

	Hashtable m_Args;
	string m_Type, m_Method;
	float m_Time, m_Delay, m_Elapsed;
	EaseType m_Ease;
	LoopType m_Loop;
	bool m_Realtime, m_Running, m_Finished, m_Reverse;
	Renderer m_Renderer;
	Color m_ColorFrom, m_ColorTo;
	Vector3 m_From, m_To;

	/// <summary>
	/// An odd argument count silently drops the last argument here, whereas the real iTween logs an
	/// error and returns null.
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void FadeTo(GameObject target, float alpha, float time) { FadeTo(target, Hash("alpha", alpha, "time", time)); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, "color", "fadeto"); }

	// Sets the alpha at once, then tweens back to the colour the renderer had.
	public static void FadeFrom(GameObject target, float alpha, float time) { Launch(target, Hash("alpha", alpha, "time", time), "color", "fadefrom"); }

	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, "color", "colorto"); }
	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "moveto"); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "moveby"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "scaleto"); }

	// "x", "y", "z" in whole turns.
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotate", "rotateby"); }

	public static void Stop(GameObject target) { Stop(target, false); }

	public static void Stop(GameObject target, bool includechildren)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			tween.Kill();
		if (includechildren)
			foreach (Transform child in target.transform)
				Stop(child.gameObject, true);
	}

	// Stops the tweens of one type ("color" covers FadeTo, FadeFrom and ColorTo).
	public static void Stop(GameObject target, string type)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			if ((tween.m_Type + tween.m_Method).StartsWith(type.ToLowerInvariant()))
				tween.Kill();
	}

	static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		Hashtable a = new Hashtable(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry e in args)
			a[e.Key] = e.Value;
		if (type == "color" && Bool(a, "includechildren", true))
		{
			// Child tweens never call back.
			Hashtable childArgs = (Hashtable)a.Clone();
			childArgs.Remove("oncomplete");
			childArgs.Remove("oncompletetarget");
			childArgs.Remove("oncompleteparams");
			foreach (Transform child in target.transform)
				Launch(child.gameObject, childArgs, type, method);
		}
		iTween tween = target.AddComponent<iTween>();
		tween.m_Args = a;
		tween.m_Type = type;
		tween.m_Method = method;
		tween.m_Time = Float(a, "time", 1);
		tween.m_Delay = Float(a, "delay", 0);
		tween.m_Realtime = Bool(a, "ignoretimescale", false);
		tween.m_Ease = Parse(a["easetype"], type == "color" ? EaseType.linear : EaseType.easeOutExpo);
		tween.m_Loop = Parse(a["looptype"], LoopType.none);
		if (method == "fadefrom")
		{
			Renderer r = target.GetComponent<Renderer>();
			if (r != null)
			{
				tween.m_ColorTo = r.material.color;
				r.material.color = WithAlpha(tween.m_ColorTo, Float(a, "alpha", 0));
			}
		}
	}

	static float Float(Hashtable a, string key, float fallback) { return a[key] != null ? Convert.ToSingle(a[key]) : fallback; }
	static bool Bool(Hashtable a, string key, bool fallback) { return a[key] != null ? Convert.ToBoolean(a[key]) : fallback; }

	static T Parse<T>(object value, T fallback) where T : struct
	{
		T parsed;
		return value is T t ? t : value != null && Enum.TryParse(value.ToString(), true, out parsed) ? parsed : fallback;
	}

	static Color WithAlpha(Color c, float alpha)
	{
		c.a = alpha;
		return c;
	}

	static Vector3 Vector(object value) { return value is Vector2 v ? (Vector3)v : value is Transform t ? t.position : (Vector3)value; }

	// The "x", "y", "z" keys replace those components of v.
	Vector3 Axes(Vector3 v) { return new Vector3(Float(m_Args, "x", v.x), Float(m_Args, "y", v.y), Float(m_Args, "z", v.z)); }

	Vector3 Amount() { return m_Args["amount"] != null ? Vector(m_Args["amount"]) : Axes(Vector3.zero); }

	void Kill()
	{
		m_Finished = true;
		Destroy(this);
	}

	// A running tween of the same type on this object gives way to the one that starts.
	void Begin()
	{
		foreach (iTween other in GetComponents<iTween>())
			if (other != this && other.m_Running && !other.m_Finished && other.m_Type == m_Type)
				other.Kill();
		m_Running = true;
		Transform t = transform;
		switch (m_Method)
		{
			case "fadeto":
			case "fadefrom":
			case "colorto":
				// Only a Renderer colour is tweened here; without one the tween still runs but
				// changes nothing, whereas the real iTween also tweens GUITexture, GUIText and
				// Light colours.
				m_Renderer = GetComponent<Renderer>();
				if (m_Renderer == null)
					break;
				m_ColorFrom = m_Renderer.material.color;
				if (m_Method == "fadeto")
					m_ColorTo = WithAlpha(m_ColorFrom, Float(m_Args, "alpha", 0));
				else if (m_Method == "colorto")
					m_ColorTo = (Color)m_Args["color"];
				break;
			case "moveto":
				m_From = t.position;
				m_To = m_Args["position"] != null ? Vector(m_Args["position"]) : Axes(m_From);
				break;
			case "moveby":
				m_From = t.position;
				m_To = m_From + t.rotation * Amount();
				break;
			case "scaleto":
				m_From = t.localScale;
				m_To = m_Args["scale"] != null ? Vector(m_Args["scale"]) : Axes(m_From);
				break;
			case "rotateby":
				m_From = t.localEulerAngles;
				m_To = m_From + Amount() * 360;
				break;
		}
	}

	void Apply(float e)
	{
		switch (m_Type)
		{
			case "color":
				if (m_Renderer != null)
				{
					Color a = m_ColorFrom, b = m_ColorTo;
					m_Renderer.material.color = new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
				}
				break;
			case "move":
				transform.position = m_From + (m_To - m_From) * e;
				break;
			case "scale":
				transform.localScale = m_From + (m_To - m_From) * e;
				break;
			case "rotate":
				transform.localEulerAngles = m_From + (m_To - m_From) * e;
				break;
		}
	}

	void Update()
	{
		if (m_Args == null)
		{
			// A copy made by Instantiate carries no tween.
			Kill();
			return;
		}
		if (m_Finished)
			return;
		float dt = m_Realtime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!m_Running)
		{
			m_Delay -= dt;
			if (m_Delay > 0)
				return;
			Begin();
			dt = -m_Delay;
		}
		m_Elapsed += dt;
		float p = m_Time > 0 ? Mathf.Clamp01(m_Elapsed / m_Time) : 1;
		Apply(Ease(m_Ease, m_Reverse ? 1 - p : p));
		if (p < 1)
			return;
		m_Elapsed = 0;
		if (m_Loop == LoopType.pingPong)
			m_Reverse = !m_Reverse;
		else if (m_Loop == LoopType.none)
			Kill();
		object callback = m_Args["oncomplete"];
		if (callback != null)
		{
			GameObject target = m_Args["oncompletetarget"] as GameObject ?? gameObject;
			target.SendMessage(callback.ToString(), m_Args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}

	static float Ease(EaseType ease, float t)
	{
		if (ease == EaseType.linear)
			return t;
		int family = ((int)ease - 1) / 3, mode = ((int)ease - 1) % 3;
		if (mode == 0)
			return In(family, t);
		if (mode == 1)
			return 1 - In(family, 1 - t);
		return t < 0.5f ? In(family, 2 * t) / 2 : 1 - In(family, 2 - 2 * t) / 2;
	}

	static float In(int family, float t)
	{
		switch (family)
		{
			case 0: return t * t;
			case 1: return t * t * t;
			case 2: return t * t * t * t;
			case 3: return t * t * t * t * t;
			case 4: return 1 - Mathf.Cos(t * Mathf.PI / 2);
			case 5: return t == 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
			case 6: return 1 - Mathf.Sqrt(1 - t * t);
			default: return t * t * (2.70158f * t - 1.70158f);
		}
	}
}
