// Stand-in for the Unity engine (UnityEngine): the player loop. Object registry, Awake/Start/
// FixedUpdate/Update, messages by name, coroutines, Invoke, the destroy queue, scene loading,
// engine mouse messages and Instantiate's deep copy. Internal; driven through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Runtime
	{
		// Unity's Script Execution Order setting: lower runs first, unlisted scripts are 0.
		static readonly Dictionary<string, int> s_ExecutionOrder = new Dictionary<string, int> { { "IngameMenu", -100 }, { "PauseMenu", -50 } };

		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		internal static bool Building, QuitRequested;

		static int s_NextId;
		static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_Updating = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<LoadRequest> s_Loads = new List<LoadRequest>();
		static GameObject s_MousePressed;

		sealed class Invocation
		{
			public MonoBehaviour Target;
			public string Name;
			public float Time;
			public int Frame;
		}

		sealed class LoadRequest
		{
			public string Name;
			public bool Additive;
			public AsyncOperation Op;
		}

		internal static int NextId() { return ++s_NextId; }

		// ---- messages ----

		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

		// First method of that name with at most maxParams parameters, most-derived type first, any access.
		internal static MethodInfo FindMethod(Type type, string name, int maxParams)
		{
			var key = (type, name, maxParams);
			if (s_Methods.TryGetValue(key, out MethodInfo found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Any))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= maxParams)
					{
						found = m;
						break;
					}
			return s_Methods[key] = found;
		}

		// Calls like the engine: an exception is logged, not thrown to the caller.
		internal static object Call(object target, MethodInfo m, object arg = null)
		{
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (Exception e)
			{
				Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
				return null;
			}
		}

		static void Message(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name, 0);
			if (m != null)
				Call(b, m);
		}

		internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			if (!go.m_Destroyed && go.activeInHierarchy)
				foreach (Component c in go.m_Components.ToArray())
				{
					MethodInfo m = c is MonoBehaviour && !c.m_Destroyed ? FindMethod(c.GetType(), name, 1) : null;
					if (m != null)
					{
						received = true;
						Call(c, m, value);
					}
				}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// Sends to every awoken behaviour of the live objects (OnApplicationQuit, OnApplicationPause).
		internal static void Broadcast(string name, object value)
		{
			foreach (GameObject go in Objects.ToArray())
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour b && b.m_Awoken && !b.m_Destroyed)
					{
						MethodInfo m = FindMethod(b.GetType(), name, 1);
						if (m != null)
							Call(b, m, value);
					}
		}

		// ---- object life ----

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform))
				return go.transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(rc.m_Type) == null)
					AddComponent(go, rc.m_Type);
			Component c = (Component)Activator.CreateInstance(type, true);
			go.Attach(c);
			Serializer.ApplyDefaults(c, 0);
			if (c is MonoBehaviour b)
				Awake(b);
			return c;
		}

		static void Awake(MonoBehaviour b)
		{
			GameObject go = b.gameObject;
			if (b.m_Awoken || b.m_Destroyed || Building || !go.activeInHierarchy || go.IsAsset)
				return;
			b.m_Awoken = true;
			s_PendingStart.Add(b);
			Message(b, "Awake");
		}

		static void AwakeTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour b)
					Awake(b);
			foreach (Transform t in go.transform.m_Children.ToArray())
				AwakeTree(t.gameObject);
		}

		// After SetActive or a reparenting: Awake on activation, coroutines stop on deactivation.
		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			// Activation sends only Awake, through AwakeTree, and deactivation only stops
			// coroutines; Unity also sends OnEnable after Awake and OnDisable when a behaviour's
			// object goes inactive.
			bool now = go.activeInHierarchy;
			if (now && !wasActive)
				AwakeTree(go);
			else if (wasActive && !now)
				foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
					StopCoroutines(b, null);
		}

		internal static List<Object> FindLive(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Objects)
				if (go.IsLiveActive)
					foreach (Component c in go.m_Components)
						if (type.IsInstanceOfType(c))
							found.Add(c);
			return found;
		}

		internal static void Destroy(Object obj, bool now)
		{
			if (obj == null)
				return;
			if (now)
				DestroyNow(obj);
			else if (!s_DestroyQueue.Contains(obj))
				s_DestroyQueue.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed)
				return;
			if (obj is GameObject go)
			{
				DestroyTree(go);
				go.transform.Detach();
			}
			else if (obj is Component c)
			{
				// A Transform is left in place with no message; Unity keeps it too but logs an
				// error.
				if (c is Transform)
					return;
				DestroyComponent(c);
				c.gameObject.m_Components.Remove(c);
			}
			else
				obj.m_Destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
				DestroyComponent(c);
			foreach (Transform t in go.transform.m_Children.ToArray())
				DestroyTree(t.gameObject);
			go.m_Destroyed = true;
			Objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed)
				return;
			if (c is MonoBehaviour b)
			{
				StopCoroutines(b, null);
				CancelInvoke(b, null);
				s_PendingStart.Remove(b);
				s_Updating.Remove(b);
				if (b.m_Awoken)
				{
					b.m_Awoken = false;
					Message(b, "OnDestroy");
				}
			}
			c.m_Destroyed = true;
		}

		// ---- Instantiate: a deep copy of the hierarchy ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(src, null, map);
			root.name = src.name + "(Clone)";
			root.transform.position = position ?? src.transform.position;
			root.transform.rotation = position.HasValue ? rotation : src.transform.rotation;
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform))
					Serializer.Copy(c, pair.Value, map);
			AwakeTree(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
			go.m_ActiveSelf = src.m_ActiveSelf;
			Transform t = go.transform, s = src.transform;
			t.SetParent(parent, false);
			t.m_LocalPosition = s.m_LocalPosition;
			t.m_LocalRotation = s.m_LocalRotation;
			t.m_LocalScale = s.m_LocalScale;
			map[src] = go;
			map[s] = t;
			foreach (Component c in src.m_Components)
				if (!(c is Transform) && !c.m_Destroyed)
				{
					Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
					go.Attach(copy);
					map[c] = copy;
				}
			foreach (Transform child in s.m_Children)
				CloneTree(child.gameObject, t, map);
			return go;
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_Name = name };
			Resume(co);
			if (!co.m_Done)
				s_Coroutines.Add(co);
			return co;
		}

		static void Resume(Coroutine co)
		{
			co.m_Frame = Time.frameCount;
			bool more;
			try
			{
				more = co.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				co.m_Done = true;
				s_Coroutines.Remove(co);
				return;
			}
			co.m_Wait = co.m_Routine.Current;
			if (co.m_Wait is WaitForSeconds w)
				co.m_Until = Time.time + w.m_Seconds;
		}

		static bool Ready(Coroutine co)
		{
			if (co.m_Frame >= Time.frameCount)
				return false;
			switch (co.m_Wait)
			{
				case WaitForSeconds _: return Time.time >= co.m_Until;
				case Coroutine c: return c.m_Done;
				case AsyncOperation op: return op.isDone;
				// Any other yielded value, null or an IEnumerator among them, just resumes the
				// routine on a later frame's pass; Unity runs a yielded IEnumerator as a nested
				// coroutine and resumes the outer one only when it ends.
				default: return true;
			}
		}

		static void CoroutinePass()
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (co.m_Owner.m_Destroyed)
					s_Coroutines.Remove(co);
				else if (s_Coroutines.Contains(co) && Ready(co))
					Resume(co);
		}

		// A stopped coroutine never finishes: whatever waits on it keeps waiting, as in Unity.
		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			s_Coroutines.RemoveAll(co => ReferenceEquals(co.m_Owner, owner) && (name == null || co.m_Name == name));
		}

		internal static void Invoke(MonoBehaviour target, string name, float time)
		{
			s_Invokes.Add(new Invocation { Target = target, Name = name, Time = Time.time + time, Frame = Time.frameCount });
		}

		internal static bool IsInvoking(MonoBehaviour target, string name)
		{
			return s_Invokes.Exists(i => ReferenceEquals(i.Target, target) && i.Name == name);
		}

		internal static void CancelInvoke(MonoBehaviour target, string name)
		{
			s_Invokes.RemoveAll(i => ReferenceEquals(i.Target, target) && (name == null || i.Name == name));
		}

		static void InvokePass()
		{
			List<Invocation> due = s_Invokes.FindAll(i => i.Frame < Time.frameCount && Time.time >= i.Time);
			due.Sort((a, b) => a.Time.CompareTo(b.Time));
			foreach (Invocation i in due)
			{
				if (!s_Invokes.Remove(i) || i.Target.m_Destroyed)
					continue;
				MethodInfo m = FindMethod(i.Target.GetType(), i.Name, 0);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + i.Target.GetType().Name + "." + i.Name + " couldn't be called.");
				else
					Call(i.Target, m);
			}
		}

		// ---- scenes ----

		internal static void RequestLoad(string name, bool additive, AsyncOperation op)
		{
			s_Loads.Add(new LoadRequest { Name = name, Additive = additive, Op = op });
		}

		static void LoadPass()
		{
			foreach (LoadRequest r in s_Loads.ToArray())
			{
				if (r.Op != null)
				{
					// Progress is faked: it grows 0.3 a pass and stops at 0.9, so a request reads
					// 0.3, 0.6, 0.9 and loads on its third pass if activation is allowed, else
					// waits at 0.9; Unity's progress follows the actual loading.
					r.Op.m_Progress = Math.Min(0.9f, r.Op.m_Progress + 0.3f);
					if (!r.Op.allowSceneActivation || r.Op.m_Progress < 0.9f)
						continue;
				}
				s_Loads.Remove(r);
				LoadScene(r.Name, r.Additive);
				if (r.Op != null)
				{
					r.Op.m_Progress = 1;
					r.Op.m_Done = true;
				}
			}
		}

		static void LoadScene(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in Objects.ToArray())
					if (!go.m_Destroyed && go.transform.parent == null && !go.m_Asset && !go.m_DontDestroy)
						DestroyNow(go);
				Application.s_LoadedLevelName = name;
				Time.s_LevelStart = Time.time;
			}
			// A name that was never registered has already cleared the old scene above and leaves
			// an empty one; Unity logs an error for a scene it cannot find and keeps the current
			// scene.
			Action build;
			if (!Scenes.TryGetValue(name, out build))
				Debug.LogWarning("Scene '" + name + "' is not registered: loading an empty scene.");
			Building = true;
			try
			{
				build?.Invoke();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				Building = false;
			}
			// Awake for every active object of the scene, in creation order, before any Start.
			foreach (GameObject go in Objects.ToArray())
				if (go.IsLiveActive)
					foreach (Component c in go.m_Components.ToArray())
						if (c is MonoBehaviour b)
							Awake(b);
		}

		// ---- the frame ----

		static int Order(MonoBehaviour b)
		{
			int order;
			return s_ExecutionOrder.TryGetValue(b.GetType().Name, out order) ? order : 0;
		}

		static int Compare(MonoBehaviour a, MonoBehaviour b)
		{
			int c = Order(a).CompareTo(Order(b));
			return c != 0 ? c : a.m_Id.CompareTo(b.m_Id);
		}

		static bool Runs(MonoBehaviour b) { return !b.m_Destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		static void StartPass()
		{
			for (;;)
			{
				List<MonoBehaviour> ready = s_PendingStart.FindAll(Runs);
				if (ready.Count == 0)
					return;
				ready.Sort(Compare);
				foreach (MonoBehaviour b in ready)
				{
					if (!s_PendingStart.Remove(b) || !Runs(b))
						continue;
					b.m_Started = true;
					if (FindMethod(b.GetType(), "Update", 0) != null || FindMethod(b.GetType(), "FixedUpdate", 0) != null)
					{
						int i = s_Updating.BinarySearch(b, Comparer<MonoBehaviour>.Create(Compare));
						s_Updating.Insert(i < 0 ? ~i : i, b);
					}
					Message(b, "Start");
				}
			}
		}

		static void UpdatePass(string name)
		{
			foreach (MonoBehaviour b in s_Updating.ToArray())
				if (Runs(b))
					Message(b, name);
		}

		static void MousePass()
		{
			// A press only records the object hit: no OnMouseDown is sent, nor OnMouseEnter,
			// OnMouseOver or OnMouseExit, while Unity sends all of them.
			if (Input.GetMouseButtonDown(0))
				s_MousePressed = MouseHit();
			else if (Input.GetMouseButton(0) && s_MousePressed != null)
				SendMessage(s_MousePressed, "OnMouseDrag", null, SendMessageOptions.DontRequireReceiver);
			if (Input.GetMouseButtonUp(0) && s_MousePressed != null)
			{
				GameObject pressed = s_MousePressed;
				s_MousePressed = null;
				SendMessage(pressed, "OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
				if (ReferenceEquals(MouseHit(), pressed))
					SendMessage(pressed, "OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
			}
		}

		// The topmost collider under the mouse, cameras of higher depth first.
		static GameObject MouseHit()
		{
			List<Camera> cameras = new List<Camera>(Camera.allCameras);
			cameras.Sort((a, b) => b.depth.CompareTo(a.depth));
			foreach (Camera cam in cameras)
			{
				Collider2D[] hits = Physics2D.OverlapPointAll(cam.ScreenToWorldPoint(Input.mousePosition), cam.cullingMask & Physics2D.DefaultRaycastLayers);
				if (hits.Length > 0)
					return hits[0].gameObject;
			}
			return null;
		}

		internal static void Frame()
		{
			Time.Advance();
			LoadPass();
			StartPass();
			while (Time.s_FixedPending >= Time.fixedDeltaTime - 1e-5f)
			{
				Time.s_FixedPending -= Time.fixedDeltaTime;
				Time.s_InFixed = true;
				UpdatePass("FixedUpdate");
				Time.s_InFixed = false;
			}
			MousePass();
			// No LateUpdate pass follows; Unity sends LateUpdate to running behaviours after
			// Update in every frame.
			UpdatePass("Update");
			InvokePass();
			CoroutinePass();
			while (s_DestroyQueue.Count > 0)
			{
				Object[] batch = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in batch)
					DestroyNow(o);
			}
		}

		internal static void Quit()
		{
			Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
			QuitRequested = true;
		}

		internal static void Reset(bool prefabs)
		{
			// OnDestroy handlers may create objects (a singleton touched again): repeat until none is left.
			for (int pass = 0; pass < 10 && Objects.Exists(go => prefabs || !go.IsAsset); pass++)
				foreach (GameObject go in Objects.ToArray())
					if (!go.m_Destroyed && go.transform.parent == null && (prefabs || !go.m_Asset))
						DestroyNow(go);
			s_PendingStart.Clear();
			s_Updating.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_DestroyQueue.Clear();
			s_Loads.Clear();
			s_MousePressed = null;
			Building = QuitRequested = false;
		}
	}

	// Unity's serialization rules, as far as Instantiate and AddComponent need them.
	internal static class Serializer
	{
		static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

		// Public or [SerializeField] instance fields that are neither readonly nor [NonSerialized].
		static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> list;
			if (s_Fields.TryGetValue(type, out list))
				return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						list.Add(f);
			return s_Fields[type] = list;
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
				&& !(t.Namespace ?? "").StartsWith("System");
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		// Unity never deserializes null strings, arrays, lists or [Serializable] classes.
		internal static void ApplyDefaults(object obj, int depth)
		{
			foreach (FieldInfo f in Fields(obj.GetType()))
			{
				Type ft = f.FieldType;
				object v = f.GetValue(obj);
				if (v == null && ft == typeof(string))
					f.SetValue(obj, "");
				else if (v == null && ft.IsArray && ft.GetArrayRank() == 1)
					f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
				else if (v == null && IsList(ft))
					f.SetValue(obj, Activator.CreateInstance(ft));
				else if (IsSerializableClass(ft) && depth < 7)
				{
					if (v == null)
						f.SetValue(obj, v = New(ft));
					ApplyDefaults(v, depth + 1);
				}
			}
		}

		// Unity deserializes [Serializable] classes without calling a constructor when they have none.
		static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static void Copy(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				object v;
				if (TryClone(f.GetValue(src), map, depth, out v))
					f.SetValue(dst, v);
			}
			ApplyDefaults(dst, depth);
		}

		// Engine objects inside the copied hierarchy are remapped, others are shared; arrays, lists
		// and [Serializable] classes are copied by value (7 levels deep, as Unity); anything else is
		// not serialized.
		static bool TryClone(object v, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			// Any value-type field is copied as it stands, with references inside a struct shared;
			// Unity copies a custom struct only when it is [Serializable], member by member, and
			// leaves other custom struct fields out of the copy.
			if (v == null || v is string || v.GetType().IsValueType)
				return true;
			if (v is Object o)
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped))
					result = mapped;
				return true;
			}
			Type t = v.GetType();
			if (v is Array a && t.GetArrayRank() == 1)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (!TryClone(a.GetValue(i), map, depth, out e))
						return false;
					copy.SetValue(e, i);
				}
				result = copy;
				return true;
			}
			if (IsList(t))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
				{
					object e;
					if (!TryClone(item, map, depth, out e))
						return false;
					copy.Add(e);
				}
				result = copy;
				return true;
			}
			if (!IsSerializableClass(t) || depth >= 7)
				return false;
			result = New(t);
			Copy(v, result, map, depth + 1);
			return true;
		}
	}
}
