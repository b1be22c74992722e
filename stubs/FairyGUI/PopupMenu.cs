// Stand-in for FairyGUI (a UI library no registry serves): PopupMenu, a popup list of items that call back.
using System.Collections.Generic;
using FairyGUI.Utils;

namespace FairyGUI
{
	/// <summary>A menu of captioned items shown as a popup; clicking an item hides the menu and calls the item's callback
	/// (an EventCallback1 gets the item as context.data).</summary>
	public class PopupMenu : EventDispatcher
	{
		const string ItemEvent = "onMenuItem";
		readonly GComponent _contentPane;
		readonly GList _list;

		public PopupMenu()
		{
			_contentPane = new GComponent();
			_contentPane.name = "PopupMenu";
			_list = new GList();
			_list.name = "list";
			_list.selectionMode = ListSelectionMode.None;
			_contentPane.AddChild(_list);
			_list.onClickItem.Add(OnClickItem);
		}

		internal override GObject SenderObject { get { return _contentPane; } }

		public GButton AddItem(string caption, EventCallback0 callback)
		{
			GButton item = NewItem(caption);
			item.AddEventListener(ItemEvent, callback);
			return item;
		}

		public GButton AddItem(string caption, EventCallback1 callback)
		{
			GButton item = NewItem(caption);
			item.AddEventListener(ItemEvent, callback);
			return item;
		}

		GButton NewItem(string caption)
		{
			GButton item = GButton.CreateTitled(caption);
			item.name = caption;
			_list.AddChild(item);
			return item;
		}

		public void Show()
		{
			Show(null, null);
		}

		/// <summary>Shows the menu as a popup under target (at the pointer when null).</summary>
		public void Show(GObject target, object downward)
		{
			_list.ResizeToFit(_list.numChildren);
			_contentPane.SetSize(_list.width, _list.height);
			GRoot.inst.ShowPopup(_contentPane, target);
		}

		void OnClickItem(EventContext context)
		{
			GButton item = context.data as GButton;
			if (item == null || item.grayed)
				return;
			GRoot.inst.HidePopup(_contentPane);
			item.DispatchEvent(ItemEvent, item);
		}

		public void Dispose()
		{
			GRoot.inst.HidePopup(_contentPane);
			_contentPane.Dispose();
		}
	}
}
