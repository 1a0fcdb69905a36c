// Stand-in for the Unity 4 engine's UnityEngine.Object: a destroyed object reads as null (==, !=, bool),
// Destroy at the end of the frame (or after a delay), DestroyImmediate at once, DontDestroyOnLoad,
// Instantiate (clones a whole GameObject hierarchy) and the Find*OfType searches over the live objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		readonly int m_InstanceID = ++s_NextId;
		string m_Name = "";
		internal bool m_Destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		public int GetInstanceID() { return m_InstanceID; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && ReferenceEquals(o, null)) return false;
			return this == o;
		}
		public override int GetHashCode() { return m_InstanceID; }

		static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			if (ReferenceEquals(x, y)) return true;
			if (ReferenceEquals(y, null)) return !IsAlive(x);
			if (ReferenceEquals(x, null)) return !IsAlive(y);
			return false;
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return IsAlive(exists); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj)) return;
			Host.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsAlive(obj)) return;
			Host.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, false, default(Vector3), default(Quaternion));
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, true, position, rotation);
		}

		// Active objects only, as in Unity (components of active GameObjects, disabled or not).
		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Collect(type, false);
		}

		/// <summary>
		/// Only GameObjects and their components are searched here; Unity's version also returns
		/// assets such as materials and textures.
		/// </summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Collect(type, true);
		}

		static Object[] Collect(Type type, bool includeInactive)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in Host.s_GameObjects)
			{
				if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			Type element = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
			Array result = Array.CreateInstance(element, list.Count);
			for (int i = 0; i < list.Count; i++) result.SetValue(list[i], i);
			return (Object[])result;
		}

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
	}
}
