// Stand-in for FairyGUI (a UI library no registry serves): GComponent, an object holding children, controllers and transitions.
using System.Collections.Generic;
using FairyGUI.Utils;

namespace FairyGUI
{
	/// <summary>A container: children by index and name, controllers, transitions, and a scroll pane when it scrolls.</summary>
	public class GComponent : GObject
	{
		internal readonly List<GObject> _children = new List<GObject>();
		internal readonly List<Controller> _controllers = new List<Controller>();
		internal readonly List<Transition> _transitions = new List<Transition>();
		ScrollPane _scrollPane;

		/// <summary>When false, clicks fall through the component's empty area (kept; nothing is hit-tested by area).</summary>
		public bool opaque = true;

		public GComponent()
		{
		}

		public int numChildren { get { return _children.Count; } }

		public ScrollPane scrollPane
		{
			get
			{
				// This stub creates the pane on first read, so every component has one; FairyGUI
				// gives null here unless the component scrolls.
				if (_scrollPane == null)
					_scrollPane = new ScrollPane(this);
				return _scrollPane;
			}
		}

		public GObject AddChild(GObject child)
		{
			return AddChildAt(child, _children.Count);
		}

		public virtual GObject AddChildAt(GObject child, int index)
		{
			if (index < 0 || index > _children.Count)
				throw new System.ArgumentOutOfRangeException("index", "Invalid child index " + index);
			if (child.parent == this)
			{
				SetChildIndex(child, index);
				return child;
			}
			child.RemoveFromParent();
			_children.Insert(index, child);
			child.parent = this;
			return child;
		}

		public GObject RemoveChild(GObject child)
		{
			return RemoveChild(child, false);
		}

		public GObject RemoveChild(GObject child, bool dispose)
		{
			int i = _children.IndexOf(child);
			if (i != -1)
				RemoveChildAt(i, dispose);
			return child;
		}

		public GObject RemoveChildAt(int index)
		{
			return RemoveChildAt(index, false);
		}

		public virtual GObject RemoveChildAt(int index, bool dispose)
		{
			if (index < 0 || index >= _children.Count)
				throw new System.ArgumentOutOfRangeException("index", "Invalid child index " + index);
			GObject child = _children[index];
			_children.RemoveAt(index);
			child.parent = null;
			if (dispose)
				child.Dispose();
			return child;
		}

		public void RemoveChildren()
		{
			RemoveChildren(0, -1, false);
		}

		public void RemoveChildren(int beginIndex, int endIndex, bool dispose)
		{
			if (endIndex < 0 || endIndex >= _children.Count)
				endIndex = _children.Count - 1;
			for (int i = beginIndex; i <= endIndex; ++i)
				RemoveChildAt(beginIndex, dispose);
		}

		public GObject GetChildAt(int index)
		{
			if (index < 0 || index >= _children.Count)
				throw new System.ArgumentOutOfRangeException("index", "Invalid child index " + index + " in " + this + " (" + _children.Count + " children)");
			return _children[index];
		}

		public GObject GetChild(string name)
		{
			foreach (GObject c in _children)
				if (c.name == name)
					return c;
			return null;
		}

		public int GetChildIndex(GObject child)
		{
			return _children.IndexOf(child);
		}

		internal void SetChildIndex(GObject child, int index)
		{
			int old = _children.IndexOf(child);
			if (old == -1)
				throw new System.ArgumentException("Not a child of this container");
			_children.RemoveAt(old);
			if (index > _children.Count)
				index = _children.Count;
			if (index < 0)
				index = 0;
			_children.Insert(index, child);
		}

		public GObject[] GetChildren()
		{
			return _children.ToArray();
		}

		internal bool IsAncestorOf(GObject obj)
		{
			GComponent p = obj != null ? obj.parent : null;
			while (p != null)
			{
				if (p == this)
					return true;
				p = p.parent;
			}
			return false;
		}

		public Controller GetController(string name)
		{
			foreach (Controller c in _controllers)
				if (c.name == name)
					return c;
			return null;
		}

		public Controller GetControllerAt(int index)
		{
			return _controllers[index];
		}

		internal void AddController(Controller controller)
		{
			_controllers.Add(controller);
			controller.parent = this;
		}

		public Transition GetTransition(string name)
		{
			foreach (Transition t in _transitions)
				if (t.name == name)
					return t;
			return null;
		}

		public Transition GetTransitionAt(int index)
		{
			return _transitions[index];
		}

		/// <summary>Called when one of this component's controllers changes page: radio buttons bound to it follow.</summary>
		internal virtual void ApplyController(Controller c)
		{
			foreach (GObject child in _children)
			{
				if (child._gearController == c)
					child.ApplyGear();
				GButton b = child as GButton;
				if (b != null && b.relatedController == c)
					b.SetSelectedQuiet(c.selectedIndex == b.relatedPageIndex);
			}
		}

		public override void SetSize(float wv, float hv)
		{
			base.SetSize(wv, hv);
			foreach (GObject child in _children)
				if (child._sizeSource == this)
					child.SetSize(wv, hv);
		}

		/// <summary>Called after the children are built from the view; the generated UI_* classes bind their children here.</summary>
		public virtual void ConstructFromXML(XML xml)
		{
		}

		public override void Dispose()
		{
			if (_disposed)
				return;
			foreach (Transition t in _transitions)
				t.Stop(false, false);
			foreach (GObject c in _children.ToArray())
				c.Dispose();
			base.Dispose();
		}
	}

	/// <summary>The scroll state of a component: position in pixels, kept between 0 and the content's overflow.</summary>
	public class ScrollPane
	{
		readonly GComponent _owner;
		float _posX, _posY;

		public ScrollPane(GComponent owner)
		{
			_owner = owner;
		}

		public float posY { get { return _posY; } }

		public void ScrollTop() { _posY = 0; }
		/// <summary>
		/// The stub adds ratio as pixels, caps the result at the overflow and ignores ani; FairyGUI
		/// moves by ratio times its scroll step (or the page size in page mode) and can tween.
		/// </summary>
		public void ScrollDown(float ratio, bool ani) { _posY = System.Math.Min(ContentHeight(), _posY + ratio); }

		public void ScrollToView(GObject obj) { ScrollToView(obj, false); }

		/// <summary>Scrolls so the child's top-left shows.</summary>
		public void ScrollToView(GObject obj, bool ani)
		{
			// The stub always jumps straight to the child's top-left; FairyGUI scrolls only when
			// the child is not already in view, and can animate the move.
			if (obj == null)
				return;
			_posX = System.Math.Max(0, obj.x);
			_posY = System.Math.Max(0, obj.y);
		}

		float ContentHeight()
		{
			float bottom = 0;
			foreach (GObject c in _owner._children)
				bottom = System.Math.Max(bottom, c.y + c.height);
			return System.Math.Max(0, bottom - _owner.height);
		}
	}
}
