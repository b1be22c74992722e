// Stand-in for Unity's UnityEngine.GameObject (the engine is not rebuilt): a named scene object holding components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		internal bool isAsset;
		private bool active = true;
		private Transform trans;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, Host.BuildingAsset)
		{
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			tag = "Untagged";
			isAsset = asset;
			if (!isAsset)
				Host.Register(this);
			trans = new Transform();
			Attach(trans);
		}

		public string tag { get; set; }

		public int layer { get; set; }

		public Transform transform { get { return trans; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = trans; (object)t != null; t = t.parent)
				{
					if (!t.gameObject.active)
						return false;
				}
				return true;
			}
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			bool wasActive = activeInHierarchy;
			active = value;
			if (!wasActive && activeInHierarchy)
				Host.Activated(this);
			else if (wasActive && !activeInHierarchy)
				Host.Deactivated(this);
		}

		internal void SetActiveQuiet(bool value)
		{
			active = value;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			if (!isAsset && activeInHierarchy)
				Host.Awaken(c);
			return c;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed)
					return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed)
					found.Add((T)(object)c);
			}
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		// Depth first, this object first; inactive objects only when includeInactive.
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(trans, includeInactive, found);
			return found.ToArray();
		}

		private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy)
				return;
			found.AddRange(t.gameObject.GetComponents<T>());
			for (int i = 0; i < t.childCount; i++)
				Collect(t.GetChild(i), includeInactive, found);
		}

		/// <summary>
		/// This walks up from this object and returns the first match even on inactive objects;
		/// Unity's GetComponentInParent without includeInactive skips components on inactive
		/// GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = trans; (object)t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}

		// Finds an active object by name, or by a path "root/child/..." from a root object.
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in Host.Objects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
					continue;
				if (parts.Length == 1)
					return go;
				Transform t = go.transform;
				int i = parts.Length - 1;
				while (i > 0 && (object)t.parent != null && t.parent.name == parts[i - 1])
				{
					t = t.parent;
					i--;
				}
				if (i == 0 && (name.StartsWith("/") ? (object)t.parent == null : true))
					return go;
			}
			return null;
		}
	}
}
