// Stand-in for FairyGUI (a UI library no registry serves): Stage (focus, pointer over UI) and StageCamera.
using UnityEngine;

namespace FairyGUI
{
	/// <summary>The stage: which input has the keyboard focus, and whether the pointer is on the UI.</summary>
	public class Stage
	{
		static Stage _inst;
		DisplayObject _focus;
		internal static GObject touchTarget;

		public static Stage inst
		{
			get
			{
				if (_inst == null)
					_inst = new Stage();
				return _inst;
			}
		}

		/// <summary>True while a pointer event is on a UI object (set by the clicks UITest makes).</summary>
		public static bool isTouchOnUI { get { return touchTarget != null; } }

		public DisplayObject focus { get { return _focus; } set { SetFocus(value); } }

		public void SetFocus(DisplayObject newFocus)
		{
			_focus = newFocus;
		}
	}

	/// <summary>The camera the UI is drawn with (its culling mask hides or shows the UI).</summary>
	public class StageCamera
	{
		static Camera _main;

		public static Camera main
		{
			get
			{
				if (_main == null)
				{
					GameObject go = new GameObject("Stage Camera");
					Object.DontDestroyOnLoad(go);
					_main = go.AddComponent<Camera>();
				}
				return _main;
			}
		}
	}
}
