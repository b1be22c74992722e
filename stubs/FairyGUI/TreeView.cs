// Stand-in for FairyGUI (a UI library no registry serves): TreeView and TreeNode, a tree shown in a GList.
using System.Collections.Generic;

namespace FairyGUI
{
	public delegate void TreeNodeRenderDelegate(TreeNode node);

	/// <summary>A tree of nodes shown in a list: each shown node has a cell (a list item); expanding a folder shows its children's cells
	/// below it, collapsing removes them; treeNodeRender fills a cell; a click on a cell's "expandButton" toggles the folder.</summary>
	public class TreeView : EventDispatcher
	{
		readonly GList _list;
		readonly TreeNode _root;
		public int indent = 30;
		public TreeNodeRenderDelegate treeNodeRender;

		public TreeView(GList list)
		{
			_list = list;
			_list.RemoveChildrenToPool();
			_list.onClickItem.Add(OnClickItem);
			_root = new TreeNode(true);
			_root.SetTree(this);
			_root.cell = null;
			_root.expanded = true;
		}

		internal override GObject SenderObject { get { return _list; } }
		public TreeNode root { get { return _root; } }
		/// <summary>A click on a node's cell (context.data is the node).</summary>
		public EventListener onClickNode { get { return GetListener("onClickNode"); } }

		public void ExpandAll(TreeNode folderNode)
		{
			folderNode.expanded = true;
			for (int i = 0; i < folderNode.numChildren; i++)
			{
				TreeNode c = folderNode.GetChildAt(i);
				if (c.isFolder)
					ExpandAll(c);
			}
		}

		/// <summary>Places the indent object of a node's cell; by default its width grows with the node's depth.</summary>
		protected virtual void indentDid(TreeNode node, GObject indentObj)
		{
			if (indentObj != null)
				indentObj.width = (node.level - 1) * indent;
		}

		void CreateCell(TreeNode node)
		{
			// Cells here come only from the list's pool, falling back to a plain GComponent.
			// FairyGUI's TreeView instead first asks a treeNodeCreateCell delegate, else takes the
			// list's default item from its pool, and throws when that gives no cell.
			GComponent cell = _list.GetFromPool(null) as GComponent;
			if (cell == null)
				cell = new GComponent();
			cell.data = node;
			node.cell = cell;
			indentDid(node, cell.GetChild("indent"));
			GButton expandButton = cell.GetChild("expandButton") as GButton;
			if (expandButton != null)
			{
				expandButton.visible = node.isFolder;
				expandButton.SetSelectedQuiet(node.expanded);
				expandButton.onClick.Remove(OnClickExpandButton);
				expandButton.onClick.Add(OnClickExpandButton);
			}
			if (treeNodeRender != null)
				treeNodeRender(node);
		}

		void OnClickExpandButton(EventContext context)
		{
			context.StopPropagation();
			GButton b = (GButton)context.sender;
			TreeNode node = (TreeNode)b.parent.data;
			node.expanded = !node.expanded;
		}

		void OnClickItem(EventContext context)
		{
			GObject cell = (GObject)context.data;
			DispatchEvent("onClickNode", cell.data, cell, context.inputEvent);
		}

		/// <summary>Index in the list after which node's cell goes (the last shown cell before it in tree order).</summary>
		int CellIndexAfterPrevious(TreeNode node)
		{
			TreeNode prev = node.parent.GetChildIndex(node) > 0 ? node.parent.GetChildAt(node.parent.GetChildIndex(node) - 1) : null;
			if (prev == null)
				return node.parent.cell != null ? _list.GetChildIndex(node.parent.cell) + 1 : 0;
			TreeNode last = LastShownDescendant(prev);
			return last.cell != null ? _list.GetChildIndex(last.cell) + 1 : 0;
		}

		TreeNode LastShownDescendant(TreeNode node)
		{
			while (node.isFolder && node.expanded && node.numChildren > 0)
				node = node.GetChildAt(node.numChildren - 1);
			return node;
		}

		internal void AfterInserted(TreeNode node)
		{
			if (!IsShown(node.parent))
				return;
			CreateCell(node);
			_list.AddChildAt(node.cell, CellIndexAfterPrevious(node));
			if (node.isFolder && node.expanded)
				ShowChildren(node);
		}

		internal void AfterRemoved(TreeNode node)
		{
			RemoveCells(node);
		}

		internal void AfterExpanded(TreeNode node)
		{
			GButton eb = node.cell != null ? node.cell.GetChild("expandButton") as GButton : null;
			if (eb != null)
				eb.SetSelectedQuiet(true);
			if (node == _root || node.cell != null && node.cell.parent == _list)
				ShowChildren(node);
		}

		internal void AfterCollapsed(TreeNode node)
		{
			GButton eb = node.cell != null ? node.cell.GetChild("expandButton") as GButton : null;
			if (eb != null)
				eb.SetSelectedQuiet(false);
			for (int i = 0; i < node.numChildren; i++)
				RemoveCells(node.GetChildAt(i));
		}

		bool IsShown(TreeNode folder)
		{
			TreeNode p = folder;
			while (p != null)
			{
				if (!p.expanded)
					return false;
				if (p == _root)
					return true;
				if (p.cell == null || p.cell.parent != _list)
					return false;
				p = p.parent;
			}
			return false;
		}

		void ShowChildren(TreeNode folder)
		{
			for (int i = 0; i < folder.numChildren; i++)
			{
				TreeNode c = folder.GetChildAt(i);
				if (c.cell != null && c.cell.parent == _list)
					continue;
				CreateCell(c);
				_list.AddChildAt(c.cell, CellIndexAfterPrevious(c));
				if (c.isFolder && c.expanded)
					ShowChildren(c);
			}
		}

		void RemoveCells(TreeNode node)
		{
			for (int i = 0; i < node.numChildren; i++)
				RemoveCells(node.GetChildAt(i));
			if (node.cell != null && node.cell.parent == _list)
				_list.RemoveChildToPool(node.cell);
		}
	}

	/// <summary>A node of a TreeView: a folder holds children and can be expanded; data and data2 are the caller's.</summary>
	public class TreeNode
	{
		readonly List<TreeNode> _children;
		bool _expanded;
		TreeView _tree;
		public object data;
		public object data2;

		public TreeNode(bool hasChild)
		{
			if (hasChild)
				_children = new List<TreeNode>();
		}

		public TreeNode parent { get; private set; }
		public GComponent cell { get; internal set; }
		public bool isFolder { get { return _children != null; } }
		public int numChildren { get { return _children != null ? _children.Count : 0; } }

		public int level
		{
			get
			{
				int l = 0;
				TreeNode p = parent;
				while (p != null)
				{
					l++;
					p = p.parent;
				}
				return l;
			}
		}

		public bool expanded
		{
			get { return _expanded; }
			set
			{
				if (_children == null || _expanded == value)
					return;
				_expanded = value;
				if (_tree != null)
				{
					if (_expanded)
						_tree.AfterExpanded(this);
					else
						_tree.AfterCollapsed(this);
				}
			}
		}

		internal void SetTree(TreeView value)
		{
			_tree = value;
			if (_children != null)
				foreach (TreeNode c in _children)
					c.SetTree(value);
		}

		public TreeNode AddChild(TreeNode child)
		{
			if (_children == null)
				throw new System.InvalidOperationException("TreeNode is not a folder");
			if (child.parent != null)
				child.parent.RemoveChild(child);
			_children.Add(child);
			child.parent = this;
			child.SetTree(_tree);
			if (_tree != null)
				_tree.AfterInserted(child);
			return child;
		}

		TreeNode RemoveChild(TreeNode child)
		{
			int i = _children != null ? _children.IndexOf(child) : -1;
			if (i != -1)
				RemoveChildAt(i);
			return child;
		}

		TreeNode RemoveChildAt(int index)
		{
			TreeNode child = _children[index];
			if (_tree != null)
				_tree.AfterRemoved(child);
			_children.RemoveAt(index);
			child.parent = null;
			child.SetTree(null);
			return child;
		}

		public void RemoveChildren()
		{
			if (_children == null)
				return;
			for (int i = _children.Count - 1; i >= 0; i--)
				RemoveChildAt(i);
		}

		public TreeNode GetChildAt(int index) { return _children[index]; }
		internal int GetChildIndex(TreeNode child) { return _children != null ? _children.IndexOf(child) : -1; }
	}
}
