// Stand-in for Unity's UnityEngine.Physics2D, Collider2D, BoxCollider2D and RaycastHit2D (the engine is not rebuilt):
// queries answer from the colliders the scene holds (boxes around their object's position, on their object's layer).
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		// The area it covers in the world.
		internal abstract Rect Bounds();
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		internal override Rect Bounds()
		{
			Vector3 s = transform.localScale;
			float w = size.x * Mathf.Abs(s.x);
			float h = size.y * Mathf.Abs(s.y);
			Vector2 p = (Vector2)transform.position;
			return new Rect(p.x - w / 2f, p.y - h / 2f, w, h);
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
	}

	public static class Physics2D
	{
		private static IEnumerable<Collider2D> Colliders(int layerMask)
		{
			foreach (GameObject go in Host.Objects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
					continue;
				foreach (Collider2D c in go.GetComponents<Collider2D>())
				{
					if (c.enabled)
						yield return c;
				}
			}
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask)
		{
			foreach (Collider2D c in Colliders(layerMask))
			{
				Rect r = c.Bounds();
				if (point.x >= r.xMin && point.x <= r.xMax && point.y >= r.yMin && point.y <= r.yMax)
					return c;
			}
			return null;
		}

		// Colliders overlapping the box with corners pointA and pointB.
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask)
		{
			float x0 = Mathf.Min(pointA.x, pointB.x), x1 = Mathf.Max(pointA.x, pointB.x);
			float y0 = Mathf.Min(pointA.y, pointB.y), y1 = Mathf.Max(pointA.y, pointB.y);
			List<Collider2D> found = new List<Collider2D>();
			foreach (Collider2D c in Colliders(layerMask))
			{
				Rect r = c.Bounds();
				if (r.xMin <= x1 && r.xMax >= x0 && r.yMin <= y1 && r.yMax >= y0)
					found.Add(c);
			}
			return found.ToArray();
		}

		// The first collider a circle of that radius meets moving from origin along direction for distance
		// (the boxes grown by the radius, met by the centre's path).
		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D best = new RaycastHit2D();
			float bestT = float.MaxValue;
			Vector2 d = direction.normalized;
			foreach (Collider2D c in Colliders(layerMask))
			{
				Rect r = c.Bounds();
				float t;
				if (SegmentHitsBox(origin, d, distance, r.xMin - radius, r.yMin - radius, r.xMax + radius, r.yMax + radius, out t) && t < bestT)
				{
					bestT = t;
					best.collider = c;
				}
			}
			return best;
		}

		private static bool SegmentHitsBox(Vector2 o, Vector2 d, float length, float x0, float y0, float x1, float y1, out float t)
		{
			float tMin = 0f, tMax = Mathf.Max(0f, length);
			t = 0f;
			if (!Slab(o.x, d.x, x0, x1, ref tMin, ref tMax) || !Slab(o.y, d.y, y0, y1, ref tMin, ref tMax))
				return false;
			t = tMin;
			return true;
		}

		private static bool Slab(float o, float d, float lo, float hi, ref float tMin, ref float tMax)
		{
			if (Mathf.Abs(d) < 1E-08f)
				return o >= lo && o <= hi;
			float t0 = (lo - o) / d, t1 = (hi - o) / d;
			if (t0 > t1)
			{
				float tmp = t0;
				t0 = t1;
				t1 = tmp;
			}
			tMin = Mathf.Max(tMin, t0);
			tMax = Mathf.Min(tMax, t1);
			return tMin <= tMax;
		}
	}
}
