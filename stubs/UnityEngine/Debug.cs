// Stand-in for the Unity 4 engine's UnityEngine.Debug: the log calls print to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(Text(message)); }
		/// <summary>
		/// The context argument is ignored in this stub; Unity uses it to highlight that object in
		/// the editor.
		/// </summary>
		public static void Log(object message, Object context) { Console.WriteLine(Text(message)); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + Text(message)); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
