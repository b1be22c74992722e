// Stand-in for FairyGUI (a UI library no registry serves): GRoot, the top of the UI tree (windows and popups).
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
	/// <summary>The root: shown windows are its children in front-to-back order (last is on top), popups above them.</summary>
	public class GRoot : GComponent
	{
		internal static GRoot _inst;
		readonly List<GObject> _popups = new List<GObject>();

		public static GRoot inst
		{
			get
			{
				if (_inst == null)
					_inst = new GRoot();
				return _inst;
			}
		}

		public GRoot()
		{
			name = "GRoot";
			SetSize(Screen.width, Screen.height);
			UIUpdater.Hook();
		}

		/// <summary>Shows the window on top (or brings it there when already shown).</summary>
		public void ShowWindow(Window win)
		{
			if (win.parent == this)
			{
				BringToFront(win);
				return;
			}
			AddChildAt(win, WindowInsertIndex());
		}

		public void HideWindow(Window win)
		{
			win.Hide();
		}

		public void HideWindowImmediately(Window win)
		{
			if (win.parent != this)
				return;
			RemoveChild(win);
			win.CallOnHide();
		}

		public void BringToFront(Window win)
		{
			if (win.parent != this)
				return;
			_children.Remove(win);
			_children.Insert(WindowInsertIndex(), win);
		}

		int WindowInsertIndex()
		{
			int i = _children.Count;
			while (i > 0 && _popups.Contains(_children[i - 1]))
				i--;
			return i;
		}

		public void CloseAllWindows()
		{
			foreach (GObject c in _children.ToArray())
				if (c is Window)
					HideWindowImmediately((Window)c);
		}

		/// <summary>The front-most shown window.</summary>
		public Window GetTopWindow()
		{
			for (int i = _children.Count - 1; i >= 0; i--)
			{
				Window w = _children[i] as Window;
				if (w != null)
					return w;
			}
			return null;
		}

		public bool hasModalWindow
		{
			get
			{
				foreach (GObject c in _children)
				{
					Window w = c as Window;
					if (w != null && w.modal && w.visible)
						return true;
				}
				return false;
			}
		}

		public bool hasAnyPopup { get { return _popups.Count > 0; } }

		public void ShowPopup(GObject popup) { ShowPopup(popup, null); }

		/// <summary>Shows popup on top of everything, next to target when given; a click outside it closes it.</summary>
		public void ShowPopup(GObject popup, GObject target)
		{
			if (_popups.Contains(popup))
				HidePopup(popup);
			popup.xy = GetPoupPosition(popup, target);
			_popups.Add(popup);
			AddChild(popup);
		}

		public void HidePopup()
		{
			HidePopup(null);
		}

		/// <summary>Hides popup (all popups when null).</summary>
		public void HidePopup(GObject popup)
		{
			if (popup == null)
			{
				foreach (GObject p in _popups.ToArray())
					HidePopup(p);
				return;
			}
			if (!_popups.Remove(popup))
				return;
			if (popup.parent == this)
				RemoveChild(popup);
			Window w = popup as Window;
			if (w != null)
				w.CallOnHide();
		}

		internal List<GObject> popups { get { return _popups; } }

		/// <summary>Where a popup goes: under target (or at the pointer when no target), kept inside the screen.</summary>
		public Vector2 GetPoupPosition(GObject popup, GObject target = null)
		{
			Vector2 pos;
			float th = 0;
			if (target != null)
			{
				pos = target.LocalToGlobal(Vector2.zero);
				th = target.height;
			}
			else
			{
				Vector3 mp = Input.mousePosition;
				pos = new Vector2(mp.x, height - mp.y);
			}
			float px = pos.x;
			float py = pos.y + th;
			if (px + popup.width > width)
				px = width - popup.width;
			if (py + popup.height > height)
				py = pos.y - popup.height - 1;
			return new Vector2(Mathf.Max(0, px), Mathf.Max(0, py));
		}

		internal void StepWindows(ref System.Exception first)
		{
			if (Screen.width != (int)width || Screen.height != (int)height)
				SetSize(Screen.width, Screen.height);
			foreach (GObject c in _children.ToArray())
			{
				Window w = c as Window;
				if (w != null && w.parent == this)
					UIUpdater.Run(w.CallOnUpdate, ref first);
			}
		}
	}
}
