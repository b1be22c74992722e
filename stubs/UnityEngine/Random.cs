// Stand-in for Unity's UnityEngine.Random (the engine is not rebuilt).
namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random rng = new System.Random();

		private static float value { get { return (float)rng.NextDouble(); } }

		// Both ends included for floats.
		public static float Range(float min, float max)
		{
			return min + (float)rng.NextDouble() * (max - min);
		}

		// max excluded for ints, as in Unity; an empty range gives min.
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return rng.Next(min, max);
		}

		public static Color ColorHSV()
		{
			return Color.HSVToRGB(value, value, value);
		}

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
		{
			return Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax));
		}
	}
}
