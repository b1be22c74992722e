// Stand-in for FairyGUI (a UI library no registry serves): GComboBox, a drop-down choice of items.
using System.Collections.Generic;
using FairyGUI.Utils;

namespace FairyGUI
{
	/// <summary>A drop-down: items (shown texts) and values; a click shows them as a popup list, picking one sets selectedIndex and calls onChanged.</summary>
	public class GComboBox : GComponent
	{
		string[] _items = new string[0];
		string[] _values = new string[0];
		int _selectedIndex = -1;
		GObject _titleObject;
		GList _dropdown;

		public GComboBox()
		{
		}

		public EventListener onChanged { get { return GetListener("onChanged"); } }

		public string[] items
		{
			get { return _items; }
			set
			{
				_items = value ?? new string[0];
				if (_items.Length > 0 && (_selectedIndex < 0 || _selectedIndex >= _items.Length))
					_selectedIndex = 0;
				else if (_items.Length == 0)
					_selectedIndex = -1;
				UpdateTitle();
			}
		}

		public string[] values { get { return _values; } set { _values = value ?? new string[0]; } }

		public int selectedIndex
		{
			get { return _selectedIndex; }
			set
			{
				_selectedIndex = value >= 0 && value < _items.Length ? value : -1;
				UpdateTitle();
			}
		}

		public string value
		{
			get { return _selectedIndex >= 0 && _selectedIndex < _values.Length ? _values[_selectedIndex] : null; }
			set { selectedIndex = System.Array.IndexOf(_values, value); }
		}

		public override string text
		{
			get { return _selectedIndex >= 0 ? _items[_selectedIndex] : string.Empty; }
			set { }
		}

		void UpdateTitle()
		{
			if (_titleObject != null)
				_titleObject.text = text;
		}

		/// <summary>Opens the item list as a popup under the box; clicking an item picks it.</summary>
		internal void ShowDropdown()
		{
			if (_dropdown == null)
			{
				_dropdown = new GList();
				_dropdown.name = "ComboBoxPopup";
				_dropdown.onClickItem.Add(context =>
				{
					GRoot.inst.HidePopup(_dropdown);
					int i = _dropdown.GetChildIndex((GObject)context.data);
					if (i != _selectedIndex)
					{
						selectedIndex = i;
						onChanged.Call();
					}
				});
			}
			_dropdown.RemoveChildrenToPool();
			for (int i = 0; i < _items.Length; i++)
			{
				GButton b = GButton.CreateTitled(_items[i]);
				b.name = _items[i];
				_dropdown.AddChild(b);
			}
			GRoot.inst.ShowPopup(_dropdown, this);
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			_titleObject = GetChild("title");
			ReadItems(xml);
			onClick.Add(ShowDropdown);
		}

		internal override void Setup(XML xml)
		{
			base.Setup(xml);
			ReadItems(xml);
		}

		/// <summary>The choices a view gives (item elements with title and value).</summary>
		void ReadItems(XML xml)
		{
			List<string> its = new List<string>();
			List<string> vals = new List<string>();
			foreach (XML e in xml.Elements("item"))
			{
				string t = e.GetAttribute("title") ?? string.Empty;
				its.Add(t);
				vals.Add(e.GetAttribute("value") ?? t);
			}
			if (its.Count > 0)
			{
				_values = vals.ToArray();
				items = its.ToArray();
			}
		}
	}
}
