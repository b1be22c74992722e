// Stand-in for Unity's UnityEngine.Application (the engine is not rebuilt): paths set by Host.Init; Quit saves PlayerPrefs,
// as Unity does on quitting, and ends the host loop.
namespace UnityEngine
{
	public static class Application
	{
		public static string dataPath { get; internal set; }
		public static string persistentDataPath { get; internal set; }

		public static string version { get { return "1.0"; } }

		public static void Quit()
		{
			PlayerPrefs.Save();
			Host.Quit = true;
		}
	}
}
