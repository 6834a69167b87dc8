// Stand-in for the Unity engine (UnityEngine): Host is not part of Unity. It is the stand-in's
// interface for the program that plays the role of the engine's player: the start program
// (start/) and the tests register scenes, build prefabs, drive frames and feed input here.
using System;

namespace UnityEngine
{
	public static class Host
	{
		// The builder creates the scene's objects and sets their inspector fields; no Awake runs
		// while it does. Afterwards Awake runs for every active object of the scene, then the
		// Starts before the first Update.
		public static void RegisterScene(string name, Action build) { Runtime.Scenes[name] = build; }

		// Loads the first scene and plays the frame that builds it.
		public static void Start(string firstScene)
		{
			Application.LoadLevel(firstScene);
			Step();
		}

		// A prefab asset: never awoken, started or updated, invisible to the Find functions and
		// kept across scene loads; everything parented under it is part of the asset. Instantiate
		// gives a live copy. Outside a scene builder, parent a child under the prefab before
		// adding its components (a live object's components are awoken when added).
		public static GameObject Prefab(string name) { return new GameObject(name) { m_Asset = true }; }

		// Application.Quit was called; frames no longer run.
		public static bool QuitRequested { get { return Runtime.QuitRequested; } }

		// One frame of Time.fixedDeltaTime (0.02 s) unscaled time.
		public static void Step()
		{
			if (!Runtime.QuitRequested)
				Runtime.Frame();
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames && !Runtime.QuitRequested; i++)
				Runtime.Frame();
		}

		public static void Run(float seconds) { Step((int)Math.Ceiling(seconds / Time.Step - 1e-4)); }

		// Input for the next frame. Positions are screen pixels, origin bottom-left. (The screen
		// size is set with Unity's own Screen.SetResolution.)
		public static void MouseMove(float x, float y) { Input.s_MousePosition = new Vector3(x, y, 0); }

		public static void MouseDown(int button = 0)
		{
			Input.s_Buttons[button] = true;
			Input.s_ButtonDown[button] = Time.frameCount + 1;
		}

		public static void MouseUp(int button = 0)
		{
			Input.s_Buttons[button] = false;
			Input.s_ButtonUp[button] = Time.frameCount + 1;
		}

		public static void KeyDown(KeyCode key)
		{
			Input.s_Keys.Add(key);
		}

		public static void KeyUp(KeyCode key)
		{
			Input.s_Keys.Remove(key);
			Input.s_KeyUp[key] = Time.frameCount + 1;
		}

		// Input.inputString of the next frame ('\b' backspace, '\n' enter).
		public static void Type(string characters)
		{
			Input.s_Typed = (Input.s_TypedFrame == Time.frameCount + 1 ? Input.s_Typed : "") + characters;
			Input.s_TypedFrame = Time.frameCount + 1;
		}

		// The screen pixel of the centre of the object's collider (else renderer, else position),
		// as seen by the highest-depth camera whose culling mask includes the object's layer.
		public static Vector3 ScreenPointOf(GameObject go)
		{
			Collider2D collider = go.GetComponent<Collider2D>();
			Renderer renderer = go.GetComponent<Renderer>();
			Vector3 centre = collider != null ? collider.bounds.center : renderer != null ? renderer.bounds.center : go.transform.position;
			Camera best = null;
			foreach (Camera c in Camera.allCameras)
				if ((c.cullingMask & (1 << go.layer)) != 0 && (best == null || c.depth > best.depth))
					best = c;
			if (best == null)
				throw new InvalidOperationException("No camera sees layer " + go.layer + " of " + go.name);
			return best.WorldToScreenPoint(centre);
		}

		// For tests: destroys every object (OnDestroy runs; prefabs too unless asked not to),
		// drops pending invokes, coroutines and loads, and resets time, input, Screen, Random and
		// loadedLevelName. Registered scenes stay; PlayerPrefs are read again from the
		// (possibly changed) persistent folder.
		public static void Reset(bool prefabs = true)
		{
			Runtime.Reset(prefabs);
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Random.seed = Random.DefaultSeed;
			Application.s_LoadedLevelName = "";
			PlayerPrefs.Reload();
		}
	}
}
