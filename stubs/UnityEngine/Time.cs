// Stand-in for Unity's UnityEngine.Time (the engine is not rebuilt): set by the frame loop in Host.
namespace UnityEngine
{
	public static class Time
	{
		private static float scale = 1f;

		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		/// <summary>
		/// Only steps per frame here, unlike Unity, which reads the real clock each call.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void Reset()
		{
			scale = 1f;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			time = 0f;
			realtimeSinceStartup = 0f;
			timeSinceLevelLoad = 0f;
		}

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * scale;
			time += deltaTime;
			realtimeSinceStartup += dt;
			timeSinceLevelLoad += deltaTime;
		}
	}
}
