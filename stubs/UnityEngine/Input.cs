// Stand-in for Unity's UnityEngine.Input (the engine is not rebuilt): no device; it reports what Host feeds it.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		private static readonly HashSet<int> pressing = new HashSet<int>();
		private static readonly HashSet<int> releasing = new HashSet<int>();
		private static readonly HashSet<int> buttonsDown = new HashSet<int>();
		private static readonly HashSet<int> buttonsHeld = new HashSet<int>();
		private static readonly HashSet<int> buttonsUp = new HashSet<int>();
		private static Vector2 turning;

		// The wheel's turn during this frame (read by the event system in Host.Frame).
		internal static Vector2 mouseScrollDelta { get; private set; }

		public static Vector3 mousePosition { get; internal set; }

		// A key pressed through Host.PressKey is down, held and up within the one frame it is fed to.
		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		public static bool GetKey(KeyCode key)
		{
			return down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return down.Contains(key);
		}

		public static bool anyKeyDown
		{
			get { return down.Count > 0 || buttonsDown.Count > 0; }
		}

		public static bool GetMouseButtonDown(int button)
		{
			return buttonsDown.Contains(button);
		}

		// A button pressed through Host.PressButton is held until the frame Host.ReleaseButton feeds; a click is held for its one frame.
		public static bool GetMouseButton(int button)
		{
			return buttonsHeld.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return buttonsUp.Contains(button);
		}

		internal static void Press(KeyCode key)
		{
			pressed.Add(key);
		}

		internal static void Click(int button)
		{
			pressing.Add(button);
			releasing.Add(button);
		}

		internal static void PressButton(int button)
		{
			pressing.Add(button);
		}

		internal static void ReleaseButton(int button)
		{
			releasing.Add(button);
		}

		internal static void Scroll(Vector2 delta)
		{
			turning += delta;
		}

		internal static void BeginFrame()
		{
			down.UnionWith(pressed);
			pressed.Clear();
			buttonsDown.UnionWith(pressing);
			buttonsUp.UnionWith(releasing);
			buttonsHeld.ExceptWith(releasing);
			buttonsHeld.UnionWith(pressing);
			pressing.Clear();
			releasing.Clear();
			mouseScrollDelta = turning;
			turning = Vector2.zero;
		}

		internal static void EndFrame()
		{
			down.Clear();
			buttonsHeld.ExceptWith(buttonsUp);
			buttonsDown.Clear();
			buttonsUp.Clear();
			mouseScrollDelta = Vector2.zero;
		}

		internal static void Reset()
		{
			pressed.Clear();
			down.Clear();
			pressing.Clear();
			releasing.Clear();
			buttonsDown.Clear();
			buttonsHeld.Clear();
			buttonsUp.Clear();
			turning = Vector2.zero;
			mouseScrollDelta = Vector2.zero;
			mousePosition = Vector3.zero;
		}
	}
}
