// Stand-in for the Unity 4 engine's UnityEngine.Resources: Load returns what a host registered under that path
// in Host.Resources (null otherwise); unloading does nothing.
namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			Object found;
			return path != null && Host.Resources.TryGetValue(path, out found) && found ? found : null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.m_Done = true;
			return op;
		}

		public static void UnloadAsset(Object assetToUnload) { }
	}
}
