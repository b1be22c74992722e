// Stand-in for Unity's UnityEngine.AnimationCurve (the engine is not rebuilt): keys added by AddKey get smooth tangents,
// Evaluate interpolates between them (cubic Hermite) and holds the end values outside them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationCurve
	{
		private readonly List<float> times = new List<float>();
		private readonly List<float> values = new List<float>();

		// The index of the new key, or -1 when a key already stands at that time.
		public int AddKey(float time, float value)
		{
			int i = 0;
			while (i < times.Count && times[i] < time)
				i++;
			if (i < times.Count && times[i] == time)
				return -1;
			times.Insert(i, time);
			values.Insert(i, value);
			return i;
		}

		public float Evaluate(float time)
		{
			int n = times.Count;
			if (n == 0)
				return 0f;
			if (time <= times[0])
				return values[0];
			if (time >= times[n - 1])
				return values[n - 1];
			int i = 0;
			while (times[i + 1] < time)
				i++;
			float dt = times[i + 1] - times[i];
			float s = (time - times[i]) / dt;
			float m0 = Tangent(i) * dt;
			float m1 = Tangent(i + 1) * dt;
			float s2 = s * s;
			float s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * values[i] + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * values[i + 1] + (s3 - s2) * m1;
		}

		// Smooth: the slope between the neighbouring keys; flat at the ends.
		private float Tangent(int i)
		{
			if (i == 0 || i == times.Count - 1)
				return 0f;
			return (values[i + 1] - values[i - 1]) / (times[i + 1] - times[i - 1]);
		}
	}
}
