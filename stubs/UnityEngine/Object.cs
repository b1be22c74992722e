// Stand-in for Unity's UnityEngine.Object (the engine is not rebuilt): the base of every engine object;
// a destroyed object compares equal to null, as in Unity.
namespace UnityEngine
{
	public class Object
	{
		private static int nextId = 1;
		private int instanceId = nextId++;
		private string objName = "";
		internal bool destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value ?? ""); }
		}

		internal virtual string GetName()
		{
			return objName;
		}

		internal virtual void SetName(string value)
		{
			objName = value;
		}

		// Instantiate of an object that is not in the scene (a material, a texture...): a copy with the same fields.
		internal virtual Object Copy()
		{
			Object o = (Object)MemberwiseClone();
			o.instanceId = nextId++;
			return o;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// A destroyed object equals null, as in Unity.
		public override bool Equals(object other)
		{
			if (other == null)
				return destroyed;
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		private static bool IsAlive(Object o)
		{
			return (object)o != null && !o.destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = !IsAlive(x);
			bool yNull = !IsAlive(y);
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object o)
		{
			return IsAlive(o);
		}

		// Marks the object for destruction at the end of this frame (or after t seconds).
		public static void Destroy(Object obj, float t = 0f)
		{
			if (!IsAlive(obj))
				return;
			Host.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsAlive(obj))
				return;
			Host.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
				go = ((Component)target).gameObject;
			// A child object is handled by keeping its root here; Unity keeps only root objects
			// and just warns for a child.
			if ((object)go != null)
				go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Host.Clone(original);
		}

		public static Object Instantiate(Object original)
		{
			return Host.Clone(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Host.Clone(original, position, rotation);
		}
	}
}
