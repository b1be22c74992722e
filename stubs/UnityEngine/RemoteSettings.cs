// Stand-in for Unity's UnityEngine.RemoteSettings (the engine is not rebuilt): there is no network here, so no remote
// values ever arrive: ForceUpdate raises Updated at once and the getters give their defaults.
namespace UnityEngine
{
	public static class RemoteSettings
	{
		public delegate void UpdatedEventHandler();

		public static event UpdatedEventHandler Updated;

		public static void ForceUpdate()
		{
			UpdatedEventHandler handler = Updated;
			if (handler != null)
				handler();
		}

		public static bool GetBool(string key, bool defaultValue = false)
		{
			return defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return defaultValue;
		}

		internal static void Reset()
		{
			Updated = null;
		}
	}
}
