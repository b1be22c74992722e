// Stand-in for Unity's immediate-mode GUI: UnityEngine.GUI, GUILayout and GUIUtility (the engine is not rebuilt).
// Nothing is drawn, so no button is ever pressed and no control is hot; scroll positions stay where they are.
namespace UnityEngine
{
	public static class GUI
	{
		public static bool Button(Rect position, string text)
		{
			return false;
		}
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}

		public static bool Button(string text)
		{
			return false;
		}

		public static void Label(string text)
		{
		}
	}

	public static class GUIUtility
	{
		public static int hotControl { get; set; }
	}
}
