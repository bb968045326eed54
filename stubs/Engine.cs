// Stand-in for the Unity engine's player loop, written from what the game calls: it runs frames
// (Start, Update, coroutines, LateUpdate, destroys, scene loads) and records what the stand-ins
// print. This class is the host's handle and not Unity API.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<(Object obj, float time)> destroys = new List<(Object, float)>();
		internal static bool building, pendingLoad;
		internal static int frameCount;
		static Action builder;

		/// <summary>Lines printed by the stand-ins (URLs, ads, vibration, logs), newest last.</summary>
		public static List<string> printed = new List<string>();
		/// <summary>Exceptions thrown by game code; like Unity, the frame goes on after each.</summary>
		public static List<Exception> exceptions = new List<Exception>();

		public static IReadOnlyList<GameObject> Roots => roots;

		public static void Print(string line)
		{
			printed.Add(line);
			Console.WriteLine(line);
		}

		internal static void Fail(Exception e)
		{
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			exceptions.Add(e);
			Console.Error.WriteLine("Exception: " + e);
		}

		/// <summary>Registers the scene builder and loads the scene at once.</summary>
		public static void Start(Action sceneBuilder)
		{
			builder = sceneBuilder;
			LoadScene();
		}

		/// <summary>Destroys every object, kept ones too, and resets time (tests start clean).</summary>
		public static void Reset()
		{
			foreach (GameObject root in roots.ToArray()) DestroyNow(root);
			roots.Clear();
			behaviours.Clear();
			destroys.Clear();
			pendingLoad = false;
			Time.timeScale = 1;
			Time.time = Time.unscaledTime = 0;
			Input.SetTouch(false, Vector3.zero);
			printed.Clear();
			exceptions.Clear();
		}

		public static void Frame(float dt = 1f / 60f)
		{
			frameCount++;
			// Time moves by the dt the caller passes (a sixtieth of a second by default) times
			// timeScale, not by measured real time as in Unity's player loop.
			Time.unscaledDeltaTime = dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledTime += dt;
			Input.NewFrame();
			StartNew();
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.Live && b.started) Call(b, "Update");
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.coroutines.Count > 0) b.RunCoroutines();
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.Live && b.started) Call(b, "LateUpdate");
			foreach (var d in destroys.ToArray())
			{
				if (d.time <= Time.time)
				{
					destroys.Remove(d);
					DestroyNow(d.obj);
				}
			}
			if (pendingLoad) LoadScene();
		}

		static void StartNew()
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.Live && !b.started)
				{
					b.started = true;
					if (Call(b, "Start") is System.Collections.IEnumerator routine) b.StartCoroutine(routine);
				}
			}
		}

		/// <summary>A loaded scene gets its Starts at once, before anything else runs or shows.</summary>
		internal static void LoadScene()
		{
			pendingLoad = false;
			foreach (GameObject root in roots.ToArray())
				if (!root.keep) DestroyNow(root);
			building = true;
			// The scene comes from the registered builder delegate, not from a scene asset as with
			// Unity's SceneManager.
			try { builder(); }
			finally { building = false; }
			foreach (GameObject root in roots.ToArray())
				if (root.activeSelf) Activated(root);
			StartNew();
		}

		internal static void Destroy(Object obj, float t)
		{
			if (obj) destroys.Add((obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				bool active = go.activeInHierarchy;
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c, active);
				go.transform.Detach();
				go.destroyed = true;
			}
			else if (obj is Component c)
			{
				DestroyComponent(c, c.gameObject.activeInHierarchy);
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour b)
			{
				if (active && b.awoken && b.enabled) Call(b, "OnDisable");
				if (b.awoken) Call(b, "OnDestroy");
				b.StopAllCoroutines();
				behaviours.Remove(b);
			}
			c.destroyed = true;
		}

		/// <summary>Wakes a hierarchy that has become active: Awake then OnEnable, in hierarchy order.</summary>
		internal static void Activated(GameObject go)
		{
			if (building || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour b) || b.destroyed || !go.activeInHierarchy) continue;
				if (!b.awoken)
				{
					b.awoken = true;
					Call(b, "Awake");
					if (b.destroyed || !go.activeInHierarchy) continue;
				}
				if (b.enabled) Call(b, "OnEnable");
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) Activated(child.gameObject);
		}

		internal static void Deactivated(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour b && b.awoken)
				{
					if (b.enabled) Call(b, "OnDisable");
					b.StopAllCoroutines();
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) Deactivated(child.gameObject);
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (found != null) break;
			}
			return methods[(type, name)] = found;
		}

		internal static object Call(MonoBehaviour b, string name)
		{
			MethodInfo m = Find(b.GetType(), name);
			if (m == null) return null;
			try { return m.Invoke(b, null); }
			catch (Exception e) { Fail(e); return null; }
		}
	}
}
