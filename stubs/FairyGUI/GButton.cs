// Stand-in for FairyGUI (a UI library no registry serves): GButton, a clickable component with a title, icon and selection.
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
	public enum ButtonMode { Common, Check, Radio }

	/// <summary>A button: title/icon go to its "title"/"icon" children, selection to its "button" controller;
	/// a Check button toggles on click, a Radio button selects, and one bound to a parent's controller selects that page.</summary>
	public class GButton : GComponent
	{
		public ButtonMode mode = ButtonMode.Common;
		public bool changeStateOnClick = true;
		/// <summary>The parent's controller this button selects a page of, and which page.</summary>
		public Controller relatedController;
		public int relatedPageIndex = -1;

		string _title = string.Empty;
		string _icon;
		bool _selected;
		Color _titleColor = Color.black;
		GObject _titleObject;
		GObject _iconObject;
		Controller _buttonController;

		public GButton()
		{
		}

		public EventListener onChanged { get { return GetListener("onChanged"); } }

		public string title
		{
			get { return _title; }
			set
			{
				_title = value;
				if (_titleObject != null)
					_titleObject.text = value;
			}
		}

		public override string text { get { return title; } set { title = value; } }

		public override string icon
		{
			get { return _icon; }
			set
			{
				_icon = value;
				if (_iconObject != null)
					_iconObject.icon = value;
			}
		}

		public Color titleColor
		{
			get { return _titleColor; }
			set
			{
				_titleColor = value;
				GTextField tf = _titleObject as GTextField;
				if (tf != null)
					tf.color = value;
			}
		}

		public bool selected
		{
			get { return _selected; }
			set
			{
				if (mode == ButtonMode.Common || _selected == value)
					return;
				SetSelectedQuiet(value);
				if (_selected && relatedController != null && relatedPageIndex >= 0)
					relatedController.selectedIndex = relatedPageIndex;
			}
		}

		internal void SetSelectedQuiet(bool value)
		{
			_selected = value;
			if (_buttonController != null && _buttonController.pageCount > 1)
				_buttonController.SetSelectedIndex(value ? 1 : 0);
		}

		/// <summary>Does what a click does to the button's state (Check toggles, Radio selects, a list item selects in its list);
		/// onClick is not called here.</summary>
		public void FireClick(bool downEffect)
		{
			ApplyClick();
		}

		internal void ApplyClick()
		{
			GList list = parent as GList;
			if (list != null && list.HandleItemSelect(this))
				return;
			if (!changeStateOnClick)
				return;
			if (mode == ButtonMode.Check)
			{
				SetSelectedQuiet(!_selected);
				onChanged.Call();
			}
			else if (mode == ButtonMode.Radio && !_selected)
			{
				selected = true;
				onChanged.Call();
			}
			else if (mode == ButtonMode.Common && relatedController != null && relatedPageIndex >= 0)
				relatedController.selectedIndex = relatedPageIndex;
		}

		/// <summary>A plain button whose title is shown by a "title" text child (popup menu and drop-down items).</summary>
		internal static GButton CreateTitled(string title)
		{
			GButton b = new GButton();
			GTextField tf = new GTextField();
			tf.name = "title";
			b.AddChild(tf);
			b.ConstructFromXML(XML.Empty);
			b.title = title;
			return b;
		}

		internal override void Setup(XML xml)
		{
			base.Setup(xml);
			string s = xml.GetAttribute("title");
			if (s != null)
				title = s;
			s = xml.GetAttribute("icon");
			if (s != null)
				icon = s;
			if (xml.GetAttributeBool("selected", false))
				SetSelectedQuiet(true);
			s = xml.GetAttribute("controller");
			if (s != null && parent != null)
			{
				relatedController = parent.GetController(s);
				if (relatedController != null)
				{
					relatedPageIndex = xml.GetAttributeInt("page", 0);
					SetSelectedQuiet(relatedController.selectedIndex == relatedPageIndex);
				}
			}
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			string m = xml.GetAttribute("mode");
			if (m == "check")
				mode = ButtonMode.Check;
			else if (m == "radio")
				mode = ButtonMode.Radio;
			_titleObject = GetChild("title");
			_iconObject = GetChild("icon");
			_buttonController = GetController("button");
			if (_titleObject != null && _titleObject.text != null)
				_title = _titleObject.text;
			if (_iconObject != null)
				_icon = _iconObject.icon;
		}
	}
}
