// Stand-in for the Unity 4 engine's Object.Instantiate: clones a GameObject hierarchy with its components.
// As the engine's serializer does, a script's public and [SerializeField] fields are copied (engine components:
// all their fields), arrays and lists are copied, and references to objects inside the cloned hierarchy are
// re-pointed to the clones; references to anything outside stay. Awake/OnEnable run on the clone at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceRoot = original as GameObject;
			if (sourceRoot == null && original is Component) sourceRoot = ((Component)original).gameObject;
			if (sourceRoot == null)
			{
				// Objects other than GameObjects and components get a memberwise copy here, so
				// their reference fields, lists and arrays stay shared with the original; Unity
				// copies them through serialization.
				Object copy = original.ShallowCopy();
				copy.m_Destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			Host.BeginDefer();
			GameObject root;
			try
			{
				root = CloneTree(sourceRoot, null, map);
				root.name = sourceRoot.name + "(Clone)";
				Transform st = sourceRoot.transform, rt = root.transform;
				rt.localPosition = placed ? position : st.position;
				rt.localRotation = placed ? rotation : st.rotation;
				rt.localScale = st.localScale;
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					Component from = pair.Key as Component;
					if (from != null && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
				}
			}
			finally
			{
				Host.EndDefer();
			}
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			Transform st = source.transform, t = go.transform;
			map[st] = t;
			t.SetParentLocal(parent);
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in source.m_Components.ToArray())
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				go.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.m_Children.ToArray())
				if (!child.m_Destroyed) CloneTree(child.m_GameObject, t, map);
			// Scripts wake once the whole clone is wired (Host.EndDefer).
			foreach (Component c in go.m_Components)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) Host.Awaken(mb);
				if (c is Animation) Host.Awaken((Animation)c);
			}
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
				f.SetValue(to, Remap(f.GetValue(from), f.FieldType, map, 0));
			Behaviour b = from as Behaviour;
			if (b != null) ((Behaviour)to).m_Enabled = b.m_Enabled;
			Animation a = from as Animation;
			if (a != null) ((Animation)to).CopyStatesFrom(a);
		}

		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] found;
			if (s_Fields.TryGetValue(type, out found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Namespace == "UnityEngine";
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (engine || Serialized(f)) list.Add(f);
				}
			}
			found = list.ToArray();
			s_Fields[type] = found;
			return found;
		}

		// Public, [SerializeField], or the backing field of an auto-property (stand-in widgets keep state there).
		static bool Serialized(FieldInfo f)
		{
			// Auto-property backing fields are copied here too; Unity does not serialize them
			// unless they are marked for it.
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.Name.StartsWith("<", StringComparison.Ordinal);
		}

		static object Remap(object value, Type declared, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return null;
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array copy = (Array)source.Clone();
				Type element = type.GetElementType();
				if (!element.IsPrimitive && element != typeof(string) && source.Rank == 1)
					for (int i = 0; i < source.Length; i++)
						copy.SetValue(Remap(source.GetValue(i), element, map, depth + 1), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList source = (IList)value;
				IList copy = (IList)Activator.CreateInstance(type);
				Type element = type.GetGenericArguments()[0];
				foreach (object item in source) copy.Add(Remap(item, element, map, depth + 1));
				return copy;
			}
			// A [Serializable] plain class or struct is serialized by value: copy it with its references re-pointed.
			if (depth < 8 && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsPrimitive && !type.IsEnum
				&& type != typeof(string) && type.Namespace != "System")
			{
				object copy = type.IsValueType ? value : MemberwiseCopy(value);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || f.FieldType.IsPrimitive) continue;
					f.SetValue(copy, Remap(f.GetValue(value), f.FieldType, map, depth + 1));
				}
				return copy;
			}
			return value;
		}

		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static object MemberwiseCopy(object value) { return s_MemberwiseClone.Invoke(value, null); }

		sealed class ReferenceComparer : IEqualityComparer<Object>
		{
			internal static readonly ReferenceComparer Instance = new ReferenceComparer();
			public bool Equals(Object x, Object y) { return ReferenceEquals(x, y); }
			public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}
}
