// Stand-in for the Unity 4 engine's UnityEngine.Application and AsyncOperation: level loads are carried out by
// Host.Step at the end of the frame (the host builds the level through Host.LevelBuilder), OpenURL and Quit are
// recorded on Host, persistentDataPath comes from the GAME_DATA_DIR setting.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		public bool isDone { get { return m_Done; } }
	}

	public static class Application
	{
		internal sealed class PendingLoad
		{
			public string name;
			public bool additive;
			public AsyncOperation operation;
		}

		internal static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
		static string s_PersistentDataPath;

		public static string loadedLevelName { get; internal set; } = "";
		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
				{
					string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "game-data");
					Directory.CreateDirectory(dir);
					s_PersistentDataPath = dir;
				}
				return s_PersistentDataPath;
			}
		}

		// The game's own data folder (read-only assets); the host's working folder here.
		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }

		internal static void ResetPaths() { s_PersistentDataPath = null; }

		public static void LoadLevel(string name) { Queue(name, false); }
		public static AsyncOperation LoadLevelAsync(string name) { return Queue(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Queue(name, true); }

		static AsyncOperation Queue(string name, bool additive)
		{
			PendingLoad load = new PendingLoad();
			load.name = name;
			load.additive = additive;
			load.operation = new AsyncOperation();
			s_Pending.Add(load);
			return load.operation;
		}

		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }

		public static void Quit() { Host.QuitRequested = true; }
	}
}
