// Stand-in for the Unity engine's player loop (the engine is not rebuilt): the host example and the tests drive
// the scene with it, one Frame at a time, and feed it input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();
		private static string pendingScene;
		private static bool inFrame;
		private static readonly bool[] dragging = new bool[3];
		private static readonly Vector3[] pressedAt = new Vector3[3];
		private static Vector3 lastMouse;

		// Set by Application.Quit: the host loop ends.
		public static bool Quit { get; set; }

		// Called once each frame after Update (other stand-ins step their own state here).
		public static event Action OnFrame;

		// Exceptions thrown by Awake/Start/Update/coroutines and the like: logged and kept, and the frame goes on, as in Unity.
		public static readonly List<Exception> Exceptions = new List<Exception>();

		internal static bool BuildingAsset { get; private set; }

		// Points the engine at the game's Data/ folder and a writable folder, and starts afresh: no objects,
		// no scenes, no prefabs, time at zero, no input, PlayerPrefs only as last saved there. OnFrame subscribers stay.
		public static void Init(string dataPath, string persistentPath)
		{
			foreach (GameObject go in new List<GameObject>(objects))
			{
				if ((object)go.transform.parent == null)
					DestroyNow(go);
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			toDestroy.Clear();
			scenes.Clear();
			prefabs.Clear();
			Exceptions.Clear();
			pendingScene = null;
			inFrame = false;
			Array.Clear(dragging);
			lastMouse = Vector3.zero;
			Quit = false;
			Application.dataPath = dataPath;
			Application.persistentDataPath = persistentPath;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Resources.Reset();
			RemoteSettings.Reset();
			SceneManager.active = new Scene("");
		}

		// The builder runs when the scene of that name is loaded; it creates the scene's objects by code.
		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		// Resources.Load(path) answers a prefab built by this (a GameObject outside the scene, given its components by build).
		public static void RegisterPrefab(string path, Action<GameObject> build)
		{
			prefabs[path] = build;
		}

		public static void LoadFirstScene(string name)
		{
			LoadSceneNow(name);
		}

		// One frame: time advances, pending Start calls, Update, OnFrame, coroutines, LateUpdate, OnGUI (nothing is drawn),
		// end-of-frame waits, destruction of what was destroyed, a scene load asked for, and input's per-frame state cleared.
		public static void Frame(float dt = 1f / 30f)
		{
			inFrame = true;
			try
			{
				Time.Advance(dt);
				Input.BeginFrame();
				SendPointerEvents();
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (!mb.started && Runs(mb))
					{
						mb.started = true;
						mb.SendMessageNow("Start");
					}
				}
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (mb.updateMethod != null && mb.started && Runs(mb))
						Call(mb, mb.updateMethod);
				}
				if (OnFrame != null)
				{
					foreach (Action handler in OnFrame.GetInvocationList())
					{
						try
						{
							handler();
						}
						catch (Exception e)
						{
							Report(e);
						}
					}
				}
				StepCoroutines(false);
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (mb.lateUpdateMethod != null && mb.started && Runs(mb))
						Call(mb, mb.lateUpdateMethod);
				}
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (mb.onGUIMethod != null && mb.started && Runs(mb))
						Call(mb, mb.onGUIMethod);
				}
				StepCoroutines(true);
				foreach (KeyValuePair<Object, float> d in toDestroy.ToArray())
				{
					if (d.Value <= Time.time)
					{
						toDestroy.Remove(d);
						if (d.Key)
							DestroyNow(d.Key);
					}
				}
				if (pendingScene != null)
				{
					string name = pendingScene;
					pendingScene = null;
					LoadSceneNow(name);
				}
			}
			finally
			{
				Input.EndFrame();
				inFrame = false;
			}
		}

		// The event system's part, every active behaviour counting as under the pointer: a held button that moves from where
		// it went down begins a drag, and drags each frame it moves; its release clicks, then ends the drag; the wheel scrolls.
		private static void SendPointerEvents()
		{
			Vector3 pos = Input.mousePosition;
			bool moved = pos != lastMouse;
			lastMouse = pos;
			for (int b = 0; b < 3; b++)
			{
				EventSystems.PointerEventData data = new EventSystems.PointerEventData();
				data.button = (EventSystems.PointerEventData.InputButton)b;
				if (Input.GetMouseButtonDown(b))
					pressedAt[b] = pos;
				if (Input.GetMouseButton(b) && moved && !dragging[b] && pos != pressedAt[b])
				{
					dragging[b] = true;
					Send<EventSystems.IBeginDragHandler>(h => h.OnBeginDrag(data));
				}
				if (dragging[b] && moved)
					Send<EventSystems.IDragHandler>(h => h.OnDrag(data));
				if (Input.GetMouseButtonUp(b))
				{
					Send<EventSystems.IPointerClickHandler>(h => h.OnPointerClick(data));
					if (dragging[b])
					{
						dragging[b] = false;
						Send<EventSystems.IEndDragHandler>(h => h.OnEndDrag(data));
					}
				}
			}
			if (Input.mouseScrollDelta != Vector2.zero)
			{
				EventSystems.PointerEventData data = new EventSystems.PointerEventData();
				data.scrollDelta = Input.mouseScrollDelta;
				Send<EventSystems.IScrollHandler>(h => h.OnScroll(data));
			}
		}

		private static void Send<T>(Action<T> call) where T : class
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				T handler = mb as T;
				if (handler != null && mb.started && Runs(mb))
				{
					try
					{
						call(handler);
					}
					catch (Exception e)
					{
						Report(e);
					}
				}
			}
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n && !Quit; i++)
				Frame();
		}

		// The key counts as pressed (down) during the next frame.
		public static void PressKey(KeyCode key)
		{
			Input.Press(key);
		}

		public static void SetMouse(Vector3 screenPos)
		{
			Input.mousePosition = screenPos;
		}

		// The button goes down and up again during the next frame.
		public static void Click(int button = 0)
		{
			Input.Click(button);
		}

		// The button goes down during the next frame and is held until released.
		public static void PressButton(int button = 0)
		{
			Input.PressButton(button);
		}

		// The held button goes up during the next frame.
		public static void ReleaseButton(int button = 0)
		{
			Input.ReleaseButton(button);
		}

		// The mouse wheel turns by delta (y: away from the player is positive) during the next frame.
		public static void Scroll(Vector2 delta)
		{
			Input.Scroll(delta);
		}

		// ---- engine side ----

		internal static IEnumerable<GameObject> Objects()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go)
					yield return go;
			}
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		private static bool Runs(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		internal static void Call(MonoBehaviour mb, MethodInfo m)
		{
			try
			{
				m.Invoke(mb, null);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
			}
		}

		private static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		// A component of an active object comes to life: Awake now, Start before its first Update.
		internal static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null || mb.awakened || mb.destroyed)
				return;
			mb.awakened = true;
			mb.updateMethod = mb.FindMessage("Update");
			mb.lateUpdateMethod = mb.FindMessage("LateUpdate");
			mb.onGUIMethod = mb.FindMessage("OnGUI");
			behaviours.Add(mb);
			mb.SendMessageNow("Awake");
		}

		internal static void Activated(GameObject go)
		{
			if (go.isAsset)
				return;
			foreach (Component c in go.GetComponentsInChildren<Component>())
				Awaken(c);
		}

		// A deactivated object's coroutines stop, as in Unity.
		internal static void Deactivated(GameObject go)
		{
			foreach (Coroutine co in coroutines)
			{
				if (!co.done && !co.owner.gameObject.activeInHierarchy)
					co.done = true;
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				for (int i = go.transform.childCount - 1; i >= 0; i--)
					DestroyNow(go.transform.GetChild(i).gameObject);
				foreach (Component c in go.components.ToArray())
				{
					if (c is Transform)
						continue;
					DestroyNow(c);
				}
				if ((object)go.transform.parent != null)
					go.transform.parent.children.Remove(go.transform);
				go.transform.destroyed = true;
				go.destroyed = true;
				objects.Remove(go);
				return;
			}
			if (obj is Transform)
			{
				return;
			}
			Component comp = obj as Component;
			if ((object)comp != null)
			{
				MonoBehaviour mb = comp as MonoBehaviour;
				if ((object)mb != null && mb.awakened && !mb.destroyed)
				{
					mb.SendMessageNow("OnDestroy");
					behaviours.Remove(mb);
				}
				comp.destroyed = true;
				comp.gameObject.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		// ---- Instantiate ----

		// A copy of a GameObject (with its children and components; references inside the copied tree point at the copies),
		// of a Component (its GameObject is copied), or of another object (its fields copied).
		internal static Object Clone(Object original, Vector3? position = null, Quaternion? rotation = null)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject source = (object)comp != null ? comp.gameObject : original as GameObject;
			if ((object)source == null)
				return original.Copy();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasAsset = BuildingAsset;
			BuildingAsset = false;
			GameObject copy;
			try
			{
				copy = CopyTree(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields((Component)pair.Key, (Component)pair.Value, map);
				}
			}
			finally
			{
				BuildingAsset = wasAsset;
			}
			copy.name = source.name + "(Clone)";
			if (position.HasValue)
				copy.transform.SetPositionAndRotation(position.Value, rotation.Value);
			if (copy.activeInHierarchy)
				Activated(copy);
			return (object)comp != null ? map[comp] : copy;
		}

		private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, false);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.keepOnLoad = false;
			copy.SetActiveQuiet(source.activeSelf);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.SetParent(parent, false);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				if (c is Behaviour)
					((Behaviour)cc).enabled = ((Behaviour)c).enabled;
				map[c] = cc;
			}
			for (int i = 0; i < source.transform.childCount; i++)
				CopyTree(source.transform.GetChild(i).gameObject, copy.transform, map);
			return copy;
		}

		// Unity copies the serialized fields: the public ones of game classes, all of the engine's own (and the other stand-ins').
		private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour))
					break;
				bool engine = t.Assembly == typeof(Host).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || (!engine && !f.IsPublic) || f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if ((object)o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array arr = value as Array;
			if (arr != null)
			{
				Array copy = (Array)arr.Clone();
				if (typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
				{
					for (int i = 0; i < copy.Length; i++)
						copy.SetValue(Remap(copy.GetValue(i), map), i);
				}
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}

		// ---- coroutines ----

		internal static void StartCoroutine(Coroutine co)
		{
			coroutines.Add(co);
			Advance(co);
		}

		// Runs the coroutine on until it yields something to wait for, or ends.
		private static void Advance(Coroutine co)
		{
			co.waitingFor = null;
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Report(e);
					co.done = true;
					return;
				}
				if (!more)
				{
					co.stack.Pop();
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					co.stack.Push(nested);
					continue;
				}
				co.waitingFor = y;
				if (y is WaitForSeconds)
					co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is WaitForSecondsRealtime)
					co.resumeAt = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)y).seconds;
				return;
			}
			co.done = true;
		}

		private static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitingFor;
			if (w is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (w is WaitForSeconds)
				return Time.time >= co.resumeAt;
			if (w is WaitForSecondsRealtime)
				return Time.realtimeSinceStartup >= co.resumeAt;
			if (w is WaitUntil)
				return ((WaitUntil)w).predicate();
			if (w is Coroutine)
				return ((Coroutine)w).done;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).isDone;
			return true;
		}

		private static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done)
					continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					co.done = true;
					continue;
				}
				bool ready;
				try
				{
					ready = Ready(co, endOfFrame);
				}
				catch (Exception e)
				{
					Report(e);
					co.done = true;
					continue;
				}
				if (ready)
					Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- scenes ----

		internal static void LoadScene(string name)
		{
			if (inFrame)
				pendingScene = name;
			else
				LoadSceneNow(name);
		}

		// Destroys every object not kept by DontDestroyOnLoad, then runs the scene's builder.
		private static void LoadSceneNow(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
				throw new ArgumentException("Scene '" + name + "' is not registered with Host.RegisterScene.");
			foreach (GameObject go in new List<GameObject>(objects))
			{
				if (go && (object)go.transform.parent == null && !go.keepOnLoad)
					DestroyNow(go);
			}
			SceneManager.active = new Scene(name);
			Time.timeSinceLevelLoad = 0f;
			build();
		}

		// ---- prefabs ----

		internal static bool HasPrefab(string path)
		{
			return prefabs.ContainsKey(path);
		}

		// A prefab lives outside the scene: it gets no Awake and no Update; Instantiate makes scene copies of it.
		internal static GameObject BuildPrefab(string path)
		{
			GameObject go = new GameObject(System.IO.Path.GetFileName(path), true);
			Action<GameObject> build;
			if (prefabs.TryGetValue(path, out build))
			{
				bool was = BuildingAsset;
				BuildingAsset = true;
				try
				{
					build(go);
				}
				finally
				{
					BuildingAsset = was;
				}
			}
			return go;
		}
	}
}
