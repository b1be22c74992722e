// Stand-in for Unity's UnityEngine.Transform (the engine is not rebuilt): position, rotation and scale in a parent tree.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		private Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		private Vector3 localPos = Vector3.zero;
		private Quaternion localRot = Quaternion.identity;
		private Vector3 localScl = Vector3.one;

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return parentT; }
			set { SetParent(value); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.parentT != null)
					t = t.parentT;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == (object)parentT)
				return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			if ((object)parentT != null)
				parentT.children.Remove(this);
			parentT = p;
			if ((object)p != null)
				p.children.Add(this);
			// Only world position and rotation are restored here; Unity, given worldPositionStays,
			// also adjusts localScale to keep the world scale.
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			bool nowActive = gameObject.activeInHierarchy;
			if (!wasActive && nowActive)
				Host.Activated(gameObject);
			else if (wasActive && !nowActive)
				Host.Deactivated(gameObject);
		}

		// A child by name, or by a path "child/grandchild".
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
				{
					if (c.name == part)
					{
						next = c;
						break;
					}
				}
				if ((object)next == null)
					return null;
				t = next;
			}
			return t;
		}

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 position
		{
			get { return (object)parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPos = (object)parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = (object)parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public void SetPositionAndRotation(Vector3 pos, Quaternion rot)
		{
			position = pos;
			rotation = rot;
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPos + localRot * new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
			return (object)parentT == null ? local : parentT.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = (object)parentT == null ? p : parentT.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRot) * (local - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}

		private static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}
	}
}
