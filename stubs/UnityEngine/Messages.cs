// Stand-in for the Unity 4 engine's script messaging: finds a MonoBehaviour's message method by name at any
// access level (cached per type), calls it with or without the argument, and starts it as a coroutine when it
// returns IEnumerator. Exceptions thrown by scripts are reported (Host.Exceptions) and do not stop the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Candidates(Type type, string name)
		{
			MethodInfo[] found;
			if (s_Cache.TryGetValue((type, name), out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
					// An override is already represented by the most derived declaration.
					if (list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition() && x.GetParameters().Length == m.GetParameters().Length)) continue;
					list.Add(m);
				}
			}
			found = list.ToArray();
			s_Cache[(type, name)] = found;
			return found;
		}

		static MethodInfo Pick(MethodInfo[] candidates, bool hasArg, object arg)
		{
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (none == null) none = m; continue; }
				Type pt = ps[0].ParameterType;
				bool fits = arg == null ? (!pt.IsValueType || !hasArg) : pt.IsInstanceOfType(arg);
				if (fits && one == null) one = m;
			}
			if (hasArg) return one ?? none;
			return none ?? one;
		}

		internal static bool Call(MonoBehaviour mb, string name) { return Call(mb, name, null, false); }

		internal static bool Call(MonoBehaviour mb, string name, object arg, bool hasArg)
		{
			MethodInfo[] candidates = Candidates(mb.GetType(), name);
			if (candidates.Length == 0) return false;
			MethodInfo m = Pick(candidates, hasArg, arg);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new object[] { hasArg && arg != null ? arg : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			object result;
			try
			{
				result = m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Host.Report(e.InnerException ?? e);
				return true;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null) mb.StartCoroutine(routine);
			return true;
		}

		// Awake (once) and OnEnable for every script on a GameObject that just became active in the hierarchy.
		internal static void Activate(MonoBehaviour mb)
		{
			if (mb.m_Destroyed) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Call(mb, "Awake");
			}
			if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Call(mb, "OnEnable");
		}
	}
}
