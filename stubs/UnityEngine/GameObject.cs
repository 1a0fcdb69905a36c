// Stand-in for the Unity 4 engine's UnityEngine.GameObject: components, active state (SetActive fires
// Awake/OnEnable/OnDisable through the hierarchy), tag/layer, messages, and Find / FindGameObjectWithTag(s)
// over the live objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		// A prefab asset (Host.MakePrefab): never active in the hierarchy, kept across loads, cloned active.
		internal bool m_IsPrefab;
		Transform m_Transform;
		string m_Tag = "Untagged";
		/// <summary>
		/// Any int is kept here; Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Host.s_GameObjects.Add(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }

		public Animation animation { get { return GetComponent<Animation>(); } }

		public string tag
		{
			get { return m_Tag; }
			// Any string is accepted here and null becomes Untagged; Unity throws for a tag not
			// defined in the tag manager.
			set { m_Tag = value ?? "Untagged"; }
		}

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) return false;
				Transform t = m_Transform;
				for (; t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf) return false;
					if (t.m_Parent == null) return !t.m_GameObject.m_IsPrefab;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			bool after = activeInHierarchy;
			if (before != after) Host.ActiveChanged(this, after);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && activeInHierarchy) Host.Awaken(mb);
			if (c is Animation && activeInHierarchy) Host.Awaken((Animation)c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T) return (T)(object)c;
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default(T);
			T found = GetComponent<T>();
			if (found != null) return found;
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				found = child.m_GameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.m_GameObject.CollectInChildren(list, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				T found = t.m_GameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		// ---- messages ----

		public void SendMessage(string methodName) { Send(methodName, null, false); }
		public void SendMessage(string methodName, object value) { Send(methodName, value, true); }

		public void BroadcastMessage(string methodName) { Broadcast(methodName, null, false); }

		public void SendMessageUpwards(string methodName, object value) { Upwards(methodName, value, true); }

		// Messages reach the scripts of an active GameObject (enabled or not), as in Unity.
		internal bool Deliver(string methodName, object value, bool hasArg)
		{
			if (!activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				if (Messages.Call(mb, methodName, value, hasArg)) received = true;
			}
			return received;
		}

		void Send(string methodName, object value, bool hasArg)
		{
			if (!Deliver(methodName, value, hasArg)) NoReceiver(methodName);
		}

		void Broadcast(string methodName, object value, bool hasArg)
		{
			if (!BroadcastTree(methodName, value, hasArg)) NoReceiver(methodName);
		}

		bool BroadcastTree(string methodName, object value, bool hasArg)
		{
			bool received = Deliver(methodName, value, hasArg);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				if (child.m_GameObject.BroadcastTree(methodName, value, hasArg)) received = true;
			return received;
		}

		void Upwards(string methodName, object value, bool hasArg)
		{
			bool received = false;
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
				if (t.m_GameObject.Deliver(methodName, value, hasArg)) received = true;
			if (!received) NoReceiver(methodName);
		}

		void NoReceiver(string methodName)
		{
			Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		// ---- finds ----

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') >= 0)
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in Host.s_GameObjects.ToArray())
				{
					if (go.m_Destroyed || go.m_Transform.m_Parent != null || go.name != rootName || !go.activeInHierarchy) continue;
					if (slash < 0) return go;
					Transform t = go.m_Transform.Find(path.Substring(slash + 1));
					if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
				}
				return null;
			}
			foreach (GameObject go in Host.s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>
		/// An undefined tag simply finds nothing here; Unity throws for a tag not defined in the
		/// tag manager.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Host.s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.m_Tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Host.s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
	}
}
