// Stand-in for FairyGUI (a UI library no registry serves): GObject, the base of every UI object (nothing is drawn).
using System;
using UnityEngine;

namespace FairyGUI
{
	public enum RelationType
	{
		Left_Left, Left_Center, Left_Right, Center_Center, Right_Left, Right_Center, Right_Right,
		Top_Top, Top_Middle, Top_Bottom, Middle_Middle, Bottom_Top, Bottom_Middle, Bottom_Bottom,
		Width, Height, Size
	}

	/// <summary>A node of the UI tree: name, data, position, size, visibility, touchability and the pointer events.</summary>
	public class GObject : EventDispatcher
	{
		public string name = string.Empty;
		public object data;
		public object data2;
		public object data3;
		public object data4;

		float _x, _y, _z, _width, _height;
		float _scaleX = 1, _scaleY = 1;
		bool _visible = true;
		bool _touchable = true;
		bool _grayed;
		float _alpha = 1;
		string _tooltips;
		Func<GObject, object, string> _tooltipGetter;
		object _tooltipData;
		internal GObject _sizeSource;
		/// <summary>The parent's controller and the pages on which this object shows (from the view's show="Controller:0,2").</summary>
		internal Controller _gearController;
		internal int[] _gearPages;
		internal bool _gearHidden;
		internal bool _disposed;

		public GComponent parent { get; internal set; }
		public GGroup group;
		/// <summary>The view item this object was built from (null when made by code).</summary>
		internal PackageItem packageItem;

		public GObject()
		{
		}

		internal override EventDispatcher BubbleParent { get { return parent; } }

		/// <summary>A click that passed through a list's item tells the list (onClickItem).</summary>
		internal override void AfterBubble(EventContext context)
		{
			GList list = parent as GList;
			if (list != null && context.type == "onClick")
				list.DispatchItemClick(this, context.inputEvent);
		}

		public EventListener onClick { get { return GetListener("onClick"); } }
		public EventListener onRightClick { get { return GetListener("onRightClick"); } }
		public EventListener onRollOver { get { return GetListener("onRollOver"); } }
		public EventListener onRollOut { get { return GetListener("onRollOut"); } }
		public EventListener onKeyDown { get { return GetListener("onKeyDown"); } }

		public float x { get { return _x; } set { SetPosition(value, _y, _z); } }
		public float y { get { return _y; } set { SetPosition(_x, value, _z); } }
		public float z { get { return _z; } set { SetPosition(_x, _y, value); } }
		public Vector2 xy { get { return new Vector2(_x, _y); } set { SetPosition(value.x, value.y, _z); } }
		public Vector3 position { get { return new Vector3(_x, _y, _z); } set { SetPosition(value.x, value.y, value.z); } }
		public void SetXY(float xv, float yv) { SetPosition(xv, yv, _z); }
		public virtual void SetPosition(float xv, float yv, float zv) { _x = xv; _y = yv; _z = zv; }

		public float width { get { return _width; } set { SetSize(value, _height); } }
		public float height { get { return _height; } set { SetSize(_width, value); } }
		public virtual void SetSize(float wv, float hv) { _width = wv; _height = hv; }

		public float scaleX { get { return _scaleX; } set { _scaleX = value; } }
		public float scaleY { get { return _scaleY; } set { _scaleY = value; } }
		public Vector2 scale { get { return new Vector2(_scaleX, _scaleY); } set { SetScale(value.x, value.y); } }
		public void SetScale(float sx, float sy) { _scaleX = sx; _scaleY = sy; }

		public float alpha { get { return _alpha; } set { _alpha = value; } }

		public bool visible { get { return _visible; } set { _visible = value; } }
		public bool touchable { get { return _touchable; } set { _touchable = value; } }
		public bool grayed { get { return _grayed; } set { _grayed = value; } }
		public bool enabled
		{
			get { return !_grayed && _touchable; }
			set { grayed = !value; touchable = value; }
		}

		public virtual string text { get { return null; } set { } }
		public virtual string icon { get { return null; } set { } }

		public string tooltips { get { return _tooltips; } set { _tooltips = value; } }

		/// <summary>A tooltip worked out when shown: getter(this, obj); no getter clears it.</summary>
		public void SetTooltip(Func<GObject, object, string> getter = null, object obj = null)
		{
			_tooltipGetter = getter;
			_tooltipData = obj;
		}

		/// <summary>The tooltip text shown on roll-over: the getter's answer if one is set, else tooltips.</summary>
		public string GetTooltipText()
		{
			if (_tooltipGetter != null)
				return _tooltipGetter(this, _tooltipData);
			return _tooltips;
		}

		/// <summary>True when this object and all its parents are visible up to the root.</summary>
		public bool onStage
		{
			get
			{
				GObject cur = this;
				while (cur.parent != null)
					cur = cur.parent;
				return cur is GRoot;
			}
		}

		public GRoot root { get { return GRoot.inst; } }

		public GComponent asCom { get { return this as GComponent; } }
		public GButton asButton { get { return this as GButton; } }
		public GLabel asLabel { get { return this as GLabel; } }
		public GProgressBar asProgress { get { return this as GProgressBar; } }
		public GTextInput asTextInput { get { return this as GTextInput; } }
		public GList asList { get { return this as GList; } }
		public GGraph asGraph { get { return this as GGraph; } }

		/// <summary>Point in this object's space to the root's space (translation only; nothing is rotated or scaled here).</summary>
		public Vector2 LocalToGlobal(Vector2 pt)
		{
			GObject cur = this;
			while (cur != null && !(cur is GRoot))
			{
				pt.x += cur._x;
				pt.y += cur._y;
				cur = cur.parent;
			}
			return pt;
		}

		public Vector2 GlobalToLocal(Vector2 pt)
		{
			Vector2 origin = LocalToGlobal(Vector2.zero);
			return new Vector2(pt.x - origin.x, pt.y - origin.y);
		}

		/// <summary>Keeps this object sized like target (RelationType.Size/Width/Height); checked when the target resizes.</summary>
		public void AddRelation(GObject target, RelationType relationType)
		{
			if (relationType == RelationType.Size || relationType == RelationType.Width || relationType == RelationType.Height)
			{
				_sizeSource = target;
				SetSize(relationType == RelationType.Height ? _width : target.width, relationType == RelationType.Width ? _height : target.height);
			}
		}

		public void Center()
		{
			GObject r = parent != null ? (GObject)parent : GRoot.inst;
			SetXY((int)((r.width - width) / 2), (int)((r.height - height) / 2));
		}

		public void MakeFullScreen()
		{
			SetSize(GRoot.inst.width, GRoot.inst.height);
		}

		public void RemoveFromParent()
		{
			if (parent != null)
				parent.RemoveChild(this);
		}

		public virtual void Dispose()
		{
			if (_disposed)
				return;
			_disposed = true;
			RemoveFromParent();
			RemoveEventListeners();
			GTweener.KillTweens(this);
		}

		public GTweener TweenFade(float endValue, float duration)
		{
			return GTweener.Start(this, duration, _alpha, endValue, (t, v) => t.alpha = v);
		}

		public GTweener TweenMove(Vector2 endValue, float duration)
		{
			Vector2 start = xy;
			return GTweener.Start(this, duration, 0, 1, (t, v) => t.SetXY(start.x + (endValue.x - start.x) * v, start.y + (endValue.y - start.y) * v));
		}

		/// <summary>Reads the settings a view gives a child (name, text, position, size, visible, touchable, grayed).</summary>
		internal virtual void Setup(Utils.XML xml)
		{
			string s = xml.GetAttribute("name");
			if (s != null)
				name = s;
			float[] f = xml.GetAttributeFloats("xy");
			if (f != null)
				SetXY(f[0], f[1]);
			f = xml.GetAttributeFloats("size");
			if (f != null)
				SetSize(f[0], f[1]);
			visible = xml.GetAttributeBool("visible", true);
			touchable = xml.GetAttributeBool("touchable", true);
			grayed = xml.GetAttributeBool("grayed", false);
			s = xml.GetAttribute("tooltips");
			if (s != null)
				tooltips = s;
			s = xml.GetAttribute("show");
			if (s != null && parent != null)
			{
				string[] parts = s.Split(':');
				_gearController = parent.GetController(parts[0]);
				if (_gearController == null)
					Debug.LogError("FairyGUI: " + name + " shows on controller " + parts[0] + ", which " + parent + " lacks");
				else
				{
					string[] pages = parts.Length > 1 ? parts[1].Split(',') : new string[0];
					_gearPages = new int[pages.Length];
					for (int i = 0; i < pages.Length; i++)
						_gearPages[i] = int.Parse(pages[i]);
					ApplyGear();
				}
			}
		}

		/// <summary>Shows or hides this object as its controller's page says.</summary>
		internal void ApplyGear()
		{
			if (_gearController != null)
				_gearHidden = System.Array.IndexOf(_gearPages, _gearController.selectedIndex) == -1;
		}

		/// <summary>Visible itself, in a visible group (if any) and under visible parents.</summary>
		internal bool IsShownInTree()
		{
			GObject cur = this;
			while (cur != null)
			{
				if (!cur._visible || cur._gearHidden || (cur.group != null && !cur.group.IsShownInTree()))
					return false;
				cur = cur.parent;
			}
			return true;
		}

		public override string ToString()
		{
			return GetType().Name + "(" + name + ")";
		}
	}
}
