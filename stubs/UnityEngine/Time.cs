// Stand-in for the Unity 4 engine's UnityEngine.Time, advanced by Host.Step: deltaTime and time are scaled by
// timeScale, realtimeSinceStartup is the unscaled sum of the steps.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static int frameCount { get; internal set; }
		internal static float levelLoadTime;

		internal static void Reset()
		{
			time = 0f; deltaTime = 0f; fixedDeltaTime = 0.02f; timeScale = 1f;
			realtimeSinceStartup = 0f; frameCount = 0; levelLoadTime = 0f;
		}
	}
}
