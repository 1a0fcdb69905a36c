// Stand-in for the Unity 4 engine's UnityEngine.ScriptableObject (a data object outside any GameObject).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)Activator.CreateInstance(typeof(T), true);
		}
	}
}
