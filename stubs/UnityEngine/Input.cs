// Stand-in for Unity's UnityEngine.Input (the engine is not rebuilt): no device; it reports what Host feeds it.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		private static readonly HashSet<int> clicked = new HashSet<int>();
		private static readonly HashSet<int> buttonsDown = new HashSet<int>();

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

		public static bool GetMouseButton(int button)
		{
			return buttonsDown.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return buttonsDown.Contains(button);
		}

		internal static void Press(KeyCode key)
		{
			pressed.Add(key);
		}

		internal static void Click(int button)
		{
			clicked.Add(button);
		}

		internal static void BeginFrame()
		{
			down.UnionWith(pressed);
			pressed.Clear();
			buttonsDown.UnionWith(clicked);
			clicked.Clear();
		}

		internal static void EndFrame()
		{
			down.Clear();
			buttonsDown.Clear();
		}

		internal static void Reset()
		{
			pressed.Clear();
			down.Clear();
			clicked.Clear();
			buttonsDown.Clear();
			mousePosition = Vector3.zero;
		}
	}
}
