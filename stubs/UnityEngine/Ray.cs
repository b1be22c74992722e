// Stand-in for Unity's UnityEngine.Ray and Plane (the engine is not rebuilt).
namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 o;
		private Vector3 d;

		public Ray(Vector3 origin, Vector3 direction)
		{
			o = origin;
			d = direction.normalized;
		}

		internal Vector3 origin { get { return o; } }
		internal Vector3 direction { get { return d; } }

		public Vector3 GetPoint(float distance)
		{
			return o + d * distance;
		}
	}

	public struct Plane
	{
		private Vector3 n;
		private float dist;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			n = inNormal.normalized;
			dist = -Vector3.Dot(n, inPoint);
		}

		// Where the ray meets the plane (enter = distance along the ray); false when parallel or behind.
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, n);
			float ndot = -Vector3.Dot(ray.origin, n) - dist;
			if (Mathf.Abs(vdot) < 1E-06f)
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}
}
