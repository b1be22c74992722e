// Stand-in for Unity's UnityEngine.Screen and QualitySettings (the engine is not rebuilt): a window of a fixed size;
// nothing is drawn, so the quality level is the lowest.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
		public static bool fullScreen { get; set; }
	}

	public static class QualitySettings
	{
		public static int GetQualityLevel()
		{
			return 0;
		}
	}
}
