// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour (the engine is not rebuilt).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return go.transform; } }

		public string tag
		{
			get { return go.tag; }
			set { go.tag = value; }
		}

		internal override string GetName()
		{
			return (object)go != null ? go.name : base.GetName();
		}

		internal override void SetName(string value)
		{
			if ((object)go != null)
				go.name = value;
			else
				base.SetName(value);
		}

		public bool CompareTag(string tag)
		{
			return go.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return go.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return go.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return go.GetComponents<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return go.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return go.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return go.GetComponentInParent<T>();
		}
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			// Here enabled is only a stored flag; in Unity, changing it on an active object also
			// calls OnEnable or OnDisable.
			set { isEnabled = value; }
		}
	}
}
