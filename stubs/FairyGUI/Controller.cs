// Stand-in for FairyGUI (a UI library no registry serves): Controller, a component's named set of pages.
using System.Collections.Generic;

namespace FairyGUI
{
	/// <summary>A component's switch: a list of pages, one selected; changing it calls onChanged.</summary>
	public class Controller : EventDispatcher
	{
		public string name;
		public GComponent parent { get; internal set; }
		internal readonly List<string> pageNames = new List<string>();
		int _selectedIndex = -1;

		internal Controller(string name, IEnumerable<string> pages, int selected)
		{
			this.name = name;
			pageNames.AddRange(pages);
			_selectedIndex = pageNames.Count > 0 ? System.Math.Max(0, System.Math.Min(selected, pageNames.Count - 1)) : -1;
		}

		internal override GObject SenderObject { get { return parent; } }

		public EventListener onChanged { get { return GetListener("onChanged"); } }

		public int pageCount { get { return pageNames.Count; } }

		public int selectedIndex
		{
			get { return _selectedIndex; }
			set
			{
				if (_selectedIndex == value)
					return;
				if (value < -1 || value >= pageNames.Count)
					throw new System.IndexOutOfRangeException("Controller " + name + ": no page " + value);
				_selectedIndex = value;
				if (parent != null)
					parent.ApplyController(this);
				onChanged.Call();
			}
		}

		/// <summary>Selects without calling onChanged.</summary>
		public void SetSelectedIndex(int value)
		{
			if (_selectedIndex == value)
				return;
			if (value < -1 || value >= pageNames.Count)
				throw new System.IndexOutOfRangeException("Controller " + name + ": no page " + value);
			_selectedIndex = value;
			if (parent != null)
				parent.ApplyController(this);
		}

		public string selectedPage
		{
			get { return _selectedIndex >= 0 && _selectedIndex < pageNames.Count ? pageNames[_selectedIndex] : null; }
			set
			{
				int i = pageNames.IndexOf(value);
				if (i == -1)
					i = 0;
				selectedIndex = i;
			}
		}

		/// <summary>Selects the page by name without calling onChanged.</summary>
		public void SetSelectedPage(string value)
		{
			int i = pageNames.IndexOf(value);
			if (i == -1)
				i = 0;
			SetSelectedIndex(i);
		}
	}
}
