// Stand-in for FairyGUI (a UI library no registry serves): GList, a list of items made from a default item, with a pool and selection.
using System.Collections.Generic;
using FairyGUI.Utils;

namespace FairyGUI
{
	public delegate void ListItemRenderer(int index, GObject item);

	public enum ListSelectionMode { Single, Multiple, Multiple_SingleClick, None }

	/// <summary>A list: items made from defaultItem (kept in a pool when removed), itemRenderer called per item when numItems is set,
	/// selection of button items, onClickItem when an item is clicked, a selection controller of its parent kept on the selected item's page.
	/// A virtual list here keeps every item (nothing is scrolled off).</summary>
	public class GList : GComponent
	{
		/// <summary>The URL of the component an item is made from.</summary>
		public string defaultItem;
		public ListItemRenderer itemRenderer;
		public ListSelectionMode selectionMode = ListSelectionMode.Single;
		public bool foldInvisibleItems;
		public bool scrollItemToViewOnClick = true;
		/// <summary>When false, adding items does not move the scroll position.</summary>
		public bool needChangeScrollPos = true;
		public int lineGap;
		public int columnGap;
		/// <summary>The parent's controller whose page follows the selected item (item i selects page i, page i selects item i).</summary>
		public Controller selectionController;

		readonly Dictionary<string, Queue<GObject>> _pool = new Dictionary<string, Queue<GObject>>();
		bool _virtual;

		public GList()
		{
		}

		public EventListener onClickItem { get { return GetListener("onClickItem"); } }

		/// <summary>An item from the pool, or a new one made from url (the default item when null).</summary>
		public GObject GetFromPool(string url)
		{
			if (string.IsNullOrEmpty(url))
				url = defaultItem;
			if (string.IsNullOrEmpty(url))
			{
				UnityEngine.Debug.LogError("GList " + name + " has no default item");
				return new GComponent();
			}
			Queue<GObject> q;
			if (_pool.TryGetValue(url, out q) && q.Count > 0)
			{
				GObject obj = q.Dequeue();
				obj.visible = true;
				return obj;
			}
			return UIPackage.CreateObjectFromURL(url);
		}

		void ReturnToPool(GObject obj)
		{
			string url = obj.packageItem != null ? obj.packageItem.url : string.Empty;
			Queue<GObject> q;
			if (!_pool.TryGetValue(url, out q))
			{
				q = new Queue<GObject>();
				_pool[url] = q;
			}
			q.Enqueue(obj);
		}

		public GObject AddItemFromPool() { return AddItemFromPool(null); }

		public GObject AddItemFromPool(string url)
		{
			return AddChild(GetFromPool(url));
		}

		public override GObject AddChildAt(GObject child, int index)
		{
			base.AddChildAt(child, index);
			GButton b = child as GButton;
			if (b != null)
			{
				b.SetSelectedQuiet(false);
				b.changeStateOnClick = false;
			}
			return child;
		}

		public override GObject RemoveChildAt(int index, bool dispose)
		{
			GObject child = base.RemoveChildAt(index, dispose);
			GButton b = child as GButton;
			if (b != null)
				b.changeStateOnClick = true;
			return child;
		}

		public void RemoveChildToPool(GObject child)
		{
			if (child.parent != this)
				return;
			RemoveChild(child);
			ReturnToPool(child);
		}

		public void RemoveChildToPoolAt(int index)
		{
			GObject child = RemoveChildAt(index);
			ReturnToPool(child);
		}

		public void RemoveChildrenToPool()
		{
			RemoveChildrenToPool(0, -1);
		}

		public void RemoveChildrenToPool(int beginIndex, int endIndex)
		{
			if (endIndex < 0 || endIndex >= numChildren)
				endIndex = numChildren - 1;
			for (int i = beginIndex; i <= endIndex; ++i)
				RemoveChildToPoolAt(beginIndex);
		}

		/// <summary>Items shown; setting it adds or pools items to that count and calls itemRenderer for each.</summary>
		public int numItems
		{
			get { return numChildren; }
			set
			{
				if (value < numChildren)
					RemoveChildrenToPool(value, -1);
				while (numChildren < value)
					AddItemFromPool();
				if (itemRenderer != null)
					for (int i = 0; i < value; i++)
						itemRenderer(i, GetChildAt(i));
			}
		}

		public void SetVirtual()
		{
			_virtual = true;
		}

		/// <summary>Calls itemRenderer again for every item.</summary>
		public void RefreshVirtualList()
		{
			if (itemRenderer != null)
				for (int i = 0; i < numChildren; i++)
					itemRenderer(i, GetChildAt(i));
		}

		public int selectedIndex
		{
			get
			{
				for (int i = 0; i < numChildren; i++)
				{
					GButton b = GetChildAt(i) as GButton;
					if (b != null && b.selected)
						return i;
				}
				return -1;
			}
			set
			{
				if (value >= 0 && value < numChildren)
				{
					if (selectionMode != ListSelectionMode.Single)
						ClearSelection();
					AddSelection(value, false);
				}
				else
					ClearSelection();
			}
		}

		public List<int> GetSelection()
		{
			List<int> ret = new List<int>();
			for (int i = 0; i < numChildren; i++)
			{
				GButton b = GetChildAt(i) as GButton;
				if (b != null && b.selected)
					ret.Add(i);
			}
			return ret;
		}

		public void AddSelection(int index, bool scrollItToView = false)
		{
			if (selectionMode == ListSelectionMode.None || index < 0 || index >= numChildren)
				return;
			if (selectionMode == ListSelectionMode.Single)
				ClearSelection();
			if (scrollItToView)
				ScrollToView(index);
			GButton b = GetChildAt(index) as GButton;
			if (b != null)
				b.SetSelectedQuiet(true);
			UpdateSelectionController(index);
		}

		public void RemoveSelection(int index)
		{
			if (index < 0 || index >= numChildren)
				return;
			GButton b = GetChildAt(index) as GButton;
			if (b != null)
				b.SetSelectedQuiet(false);
		}

		public void ClearSelection()
		{
			for (int i = 0; i < numChildren; i++)
			{
				GButton b = GetChildAt(i) as GButton;
				if (b != null)
					b.SetSelectedQuiet(false);
			}
		}

		public void SelectAll()
		{
			for (int i = 0; i < numChildren; i++)
			{
				GButton b = GetChildAt(i) as GButton;
				if (b != null)
					b.SetSelectedQuiet(true);
			}
		}

		public void SelectNone()
		{
			ClearSelection();
		}

		public void ScrollToView(int index, bool ani = false)
		{
			if (index >= 0 && index < numChildren)
				scrollPane.ScrollToView(GetChildAt(index), ani);
		}

		/// <summary>Sizes the list to hold itemCount items in a column (at least minSize items' worth).</summary>
		public void ResizeToFit(int itemCount) { ResizeToFit(itemCount, 0); }

		public void ResizeToFit(int itemCount, int minSize)
		{
			float h = 0;
			float y = 0;
			int n = 0;
			for (int i = 0; i < numChildren && n < itemCount; i++)
			{
				GObject c = GetChildAt(i);
				if (foldInvisibleItems && !c.visible)
					continue;
				if (n > 0)
					y += lineGap;
				y += c.height;
				n++;
			}
			h = y;
			if (n < minSize && numChildren > 0)
				h += (minSize - n) * (GetChildAt(0).height + lineGap);
			height = h;
		}

		/// <summary>A click on an item: selects it as the selection mode says. Returns false when the list does not select.</summary>
		internal bool HandleItemSelect(GButton item)
		{
			if (selectionMode == ListSelectionMode.None)
				return false;
			int index = GetChildIndex(item);
			if (selectionMode == ListSelectionMode.Multiple_SingleClick)
				item.SetSelectedQuiet(!item.selected);
			else
			{
				ClearSelection();
				item.SetSelectedQuiet(true);
			}
			if (item.selected)
				UpdateSelectionController(index);
			if (scrollItemToViewOnClick)
				ScrollToView(index);
			return true;
		}

		bool _syncingController;

		void UpdateSelectionController(int index)
		{
			if (selectionController == null || _syncingController || index >= selectionController.pageCount)
				return;
			_syncingController = true;
			try
			{
				selectionController.selectedIndex = index;
			}
			finally
			{
				_syncingController = false;
			}
		}

		void OnSelectionControllerChanged()
		{
			if (_syncingController)
				return;
			int index = selectionController.selectedIndex;
			if (index < 0 || index >= numChildren || selectionMode == ListSelectionMode.None)
				return;
			_syncingController = true;
			try
			{
				if (selectionMode == ListSelectionMode.Single)
					ClearSelection();
				GButton b = GetChildAt(index) as GButton;
				if (b != null)
					b.SetSelectedQuiet(true);
			}
			finally
			{
				_syncingController = false;
			}
		}

		internal void DispatchItemClick(GObject item, InputEvent evt)
		{
			DispatchEvent("onClickItem", item, item, evt);
		}

		internal override void Setup(XML xml)
		{
			base.Setup(xml);
			string mode = xml.GetAttribute("selectionMode");
			if (mode == "multiple")
				selectionMode = ListSelectionMode.Multiple;
			else if (mode == "multipleSingleClick")
				selectionMode = ListSelectionMode.Multiple_SingleClick;
			else if (mode == "none")
				selectionMode = ListSelectionMode.None;
			lineGap = xml.GetAttributeInt("lineGap", 0);
			columnGap = xml.GetAttributeInt("colGap", 0);
			string c = xml.GetAttribute("controller");
			if (c != null && parent != null)
			{
				selectionController = parent.GetController(c);
				if (selectionController != null)
					selectionController.onChanged.Add(OnSelectionControllerChanged);
			}
		}
	}
}
