// Stand-in for the Unity 4 engine's player loop (not a Unity type): the host program or a test drives frames
// with Step/Run/RunFor, builds each level's objects through LevelBuilder, and reads what the code asked of the
// engine (OpenedUrls, QuitRequested, Exceptions thrown by scripts). It also holds the project's script execution
// order (a Unity project's settings, see ExecutionOrder).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<(Object obj, float due)> s_PendingDestroys = new List<(Object, float)>();
		static readonly List<MonoBehaviour> s_Deferred = new List<MonoBehaviour>();
		static readonly List<Animation> s_DeferredAnimations = new List<Animation>();
		static int s_DeferDepth;
		static float s_FixedTime;

		// The project's script execution order settings. Each physics step CharMap empties the unit maps and Goal
		// refreshes the goals that heroes walk to; LifeguardMapRegistrar, then Character and MinionMapRegistrar
		// register the units again (a hero's own FixedUpdate looks for lifeguards); then the traps and minions read
		// them. Scripts not named here run after these, in the order their objects were made. Every event (Awake,
		// OnEnable, Start, FixedUpdate, Update, LateUpdate) keeps this order.
		static readonly Dictionary<string, int> ExecutionOrder = new Dictionary<string, int>
		{
			{ "CharMap", -3 }, { "Goal", -3 }, { "LifeguardMapRegistrar", -2 }, { "Character", -1 }, { "MinionMapRegistrar", -1 },
		};

		static List<MonoBehaviour> InOrder(IEnumerable<MonoBehaviour> scripts)
		{
			return scripts.OrderBy(mb => { int order; return ExecutionOrder.TryGetValue(mb.GetType().Name, out order) ? order : 0; }).ToList();
		}

		// Called with the level's name when a level loads, inside BuildScene: create that level's objects.
		public static Action<string> LevelBuilder;
		// Level names in build order (index = the OnLevelWasLoaded argument); names not listed are added on first load.
		public static readonly List<string> Levels = new List<string>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;
		// Objects that Resources.Load(path) returns.
		public static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();
		// Exceptions thrown by scripts (messages, coroutines); the frame goes on, as in the engine.
		public static readonly List<Exception> Exceptions = new List<Exception>();

		// Destroys every object, clears time, levels and records; PlayerPrefs are read again from their file.
		public static void Reset()
		{
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyGameObject(go);
			s_GameObjects.Clear();
			s_PendingDestroys.Clear();
			s_Deferred.Clear();
			s_DeferredAnimations.Clear();
			s_DeferDepth = 0;
			s_FixedTime = 0f;
			Coroutines.running.Clear();
			Application.s_Pending.Clear();
			Application.loadedLevelName = "";
			Application.ResetPaths();
			Time.Reset();
			Physics.Reset();
			Levels.Clear();
			OpenedUrls.Clear();
			QuitRequested = false;
			Resources.Clear();
			Exceptions.Clear();
			LevelBuilder = null;
			PlayerPrefs.Unload();
		}

		// Creates objects as a scene does: Awake/OnEnable run after build returns, once every field is set.
		public static void BuildScene(Action build)
		{
			s_DeferDepth++;
			try { build(); }
			finally { s_DeferDepth--; }
			if (s_DeferDepth == 0) FlushDeferred();
		}

		// Turns a GameObject (and its children) into a prefab asset, as one that Resources.Load or an inspector
		// field gives: not active in the hierarchy (no Awake, Update or Find), kept across level loads, and
		// cloned active by Instantiate. Build it inside BuildScene so that its scripts never wake.
		public static GameObject MakePrefab(GameObject go)
		{
			go.transform.parent = null;
			bool wasActive = go.activeInHierarchy;
			go.m_IsPrefab = true;
			if (wasActive) ActiveChanged(go, false);
			return go;
		}

		public static void SendMessageTo(GameObject go, string msg, object arg = null)
		{
			if (arg == null) go.SendMessage(msg);
			else go.SendMessage(msg, arg);
		}

		public static void Run(int frames, float dt = 1f / 60f)
		{
			for (int i = 0; i < frames; i++) Step(dt);
		}

		public static void RunFor(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds - 0.0001f;
			while (Time.realtimeSinceStartup < end) Step();
		}

		// One frame: as many fixed steps (FixedUpdate, physics; deltaTime is fixedDeltaTime there) as fit in the
		// game time elapsed, then Update, animations, coroutines, LateUpdate.
		public static void Step(float dt = 1f / 60f)
		{
			Time.frameCount++;
			Time.time += dt * Time.timeScale;
			Time.realtimeSinceStartup += dt;

			FlushDeferred();
			RunStarts();
			while (s_FixedTime + Time.fixedDeltaTime <= Time.time)
			{
				s_FixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Call("FixedUpdate");
				Physics.Step();
			}
			Time.deltaTime = dt * Time.timeScale;
			Call("Update");
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					Animation a = c as Animation;
					if (a != null && !a.m_Destroyed && a.m_Enabled) a.Tick(Time.deltaTime);
				}
			}
			Coroutines.Tick();
			Call("LateUpdate");
			EndOfFrame();
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in Behaviours())
				{
					if (mb.m_Started || !mb.m_Awoken || mb.m_Destroyed || !mb.m_Enabled || !mb.m_GameObject.activeInHierarchy) continue;
					mb.m_Started = true;
					any = true;
					Messages.Call(mb, "Start");
				}
				if (!any) break;
			}
		}

		static void Call(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (!mb.m_Started || mb.m_Destroyed || !mb.m_Enabled || !mb.m_GameObject.activeInHierarchy) continue;
				Messages.Call(mb, message);
			}
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_Destroyed) list.Add(mb);
				}
			}
			return InOrder(list);
		}

		static void EndOfFrame()
		{
			for (int i = 0; i < s_PendingDestroys.Count; i++)
			{
				var entry = s_PendingDestroys[i];
				if (entry.due > Time.time) continue;
				s_PendingDestroys.RemoveAt(i--);
				if (entry.obj) DestroyNow(entry.obj);
			}
			if (Application.s_Pending.Count > 0)
			{
				Application.PendingLoad[] loads = Application.s_Pending.ToArray();
				Application.s_Pending.Clear();
				foreach (Application.PendingLoad load in loads)
				{
					LoadLevelNow(load.name, load.additive);
					load.operation.m_Done = true;
				}
			}
		}

		// ---- levels ----

		static int LevelIndex(string name)
		{
			for (int i = 0; i < Levels.Count; i++)
				if (string.Equals(Levels[i], name, StringComparison.OrdinalIgnoreCase)) return i;
			Levels.Add(name);
			return Levels.Count - 1;
		}

		static void LoadLevelNow(string name, bool additive)
		{
			int index = LevelIndex(name);
			string canonical = Levels[index];
			if (!additive)
			{
				foreach (GameObject go in s_GameObjects.ToArray())
					if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_DontDestroyOnLoad && !go.m_IsPrefab) DestroyGameObject(go);
				Application.loadedLevelName = canonical;
				Time.levelLoadTime = Time.time;
			}
			Action<string> builder = LevelBuilder;
			if (builder != null) BuildScene(() => builder(canonical));
			if (!additive)
			{
				foreach (MonoBehaviour mb in Behaviours())
					if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy) Messages.Call(mb, "OnLevelWasLoaded", index, true);
			}
		}

		// ---- object life ----

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		internal static void Awaken(MonoBehaviour mb)
		{
			if (s_DeferDepth > 0) s_Deferred.Add(mb);
			else Messages.Activate(mb);
		}

		// An Animation made active: its default clip plays once its fields are set (after a build or a clone).
		internal static void Awaken(Animation a)
		{
			if (s_DeferDepth > 0) s_DeferredAnimations.Add(a);
			else a.PlayAutomatically();
		}

		internal static void BeginDefer() { s_DeferDepth++; }
		internal static void EndDefer() { s_DeferDepth--; if (s_DeferDepth == 0) FlushDeferred(); }

		static void FlushDeferred()
		{
			while (s_Deferred.Count > 0)
			{
				List<MonoBehaviour> list = InOrder(s_Deferred);
				s_Deferred.Clear();
				foreach (MonoBehaviour mb in list)
					if (!mb.m_Destroyed && !mb.m_Awoken && mb.m_GameObject.activeInHierarchy) Messages.Activate(mb);
			}
			foreach (Animation a in s_DeferredAnimations.ToArray())
				if (!a.m_Destroyed && a.m_GameObject.activeInHierarchy) a.PlayAutomatically();
			s_DeferredAnimations.Clear();
		}

		// A GameObject became active or inactive in the hierarchy: Awake/OnEnable or OnDisable down the tree.
		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			List<MonoBehaviour> scripts = new List<MonoBehaviour>();
			CollectScripts(go, nowActive, scripts);
			foreach (MonoBehaviour mb in InOrder(scripts))
			{
				if (mb.m_Destroyed) continue;
				if (nowActive)
				{
					if (!mb.m_GameObject.activeInHierarchy) continue;   // turned off again by a script woken before it
					if (!mb.m_Awoken) Awaken(mb);
					else if (mb.m_Enabled) Messages.Call(mb, "OnEnable");
				}
				else if (mb.m_Awoken && mb.m_Enabled) Messages.Call(mb, "OnDisable");
			}
		}

		static void CollectScripts(GameObject go, bool nowActive, List<MonoBehaviour> scripts)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				Animation anim = c as Animation;
				if (anim != null && nowActive && !anim.m_Destroyed) Awaken(anim);
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed) scripts.Add(mb);
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf && !child.m_Destroyed) CollectScripts(child.m_GameObject, nowActive, scripts);
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			s_PendingDestroys.Add((obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyGameObject(go); return; }
			if (obj is Transform) { Debug.LogError("Can't destroy Transform component of " + obj.name); return; }
			Component c = obj as Component;
			if (c != null) { DestroyComponent(c); return; }
			obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.m_Awoken)
			{
				if (mb.m_Enabled && c.m_GameObject.activeInHierarchy) Messages.Call(mb, "OnDisable");
				Messages.Call(mb, "OnDestroy");
			}
			c.m_GameObject.m_Components.Remove(c);
			c.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroyed) return;
			bool wasActive = go.activeInHierarchy;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_Awoken && mb.m_Enabled && wasActive && !mb.m_Destroyed) Messages.Call(mb, "OnDisable");
			}
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_Awoken && !mb.m_Destroyed) Messages.Call(mb, "OnDestroy");
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				DestroyGameObject(child.m_GameObject);
			if (go.m_Destroyed) return;
			go.transform.SetParentLocal(null);
			go.m_Destroyed = true;
			foreach (Component c in go.m_Components) c.m_Destroyed = true;
			s_GameObjects.Remove(go);
		}
	}
}
