/*
 * Shows one item on a shelf. The first bag item is moved to the shelf cell, hidden, sent to the
 * view with SetItem, and its own game object is deactivated. OnStep does this once after loading.
 * OnPutDown subscribes to BagUpdate, and that handler keeps a single item on display by dropping
 * the first one when the bag holds more than one. OnPickUp makes the shown item visible again and
 * unsubscribes.
 */
using System;

namespace XiaWorld
{
	public class BuildingHelperItemShelf : BuildingHelperBase
	{
		public BuildingHelperItemShelf()
		{
		}

		public override void OnStep(float dt)
		{
			if (this.update || WorldMgr.Instance.IsLoading)
			{
				return;
			}
			this.update = true;
			if (this.Building.Bag.m_lisItems.Count > 0)
			{
				ItemThing itemThing = this.Building.Bag.m_lisItems[0];
				if (itemThing != null)
				{
					// A loose item already lying on the shelf cell is picked up and passed to the
					// map's DropItem at the shelf's key, so it doesn't share the cell with the
					// displayed item.
					ItemThing itemThing2 = itemThing.map.Things.GetThingAtGrid(this.Building.Key, g_emThingType.Item) as ItemThing;
					if (itemThing2 != null)
					{
						itemThing2.PickUp();
						this.Building.world.map.DropItem(itemThing2, this.Building.Key, true, true, true, false, 0f);
					}
					itemThing.SetPostion(this.Building.Key, true, true);
					itemThing.SetHide(true);
					this.Building.View.SendViewMessage("SetItem", itemThing);
					itemThing.View.gameObject.SetActive(false);
				}
			}
		}

		public override void OnPutDown()
		{
			EventMgr.Instance.RegisterEvent(g_emEvent.BagUpdate, new EventMgr.EventHandler(this.OnBagUpdate));
		}

		private void OnBagUpdate(Thing t, object[] objs)
		{
			// Events for other buildings are ignored, and doing stops this handler from running
			// again while it is changing the bag.
			if (t != this.Building || this.doing)
			{
				return;
			}
			ItemThing itemThing = null;
			this.doing = true;
			// With two or more items, the first one, which is on display, is made visible and
			// dropped out of the bag so the next one moves to index 0. For example, [A, B] drops A
			// and shows B.
			if (this.Building.Bag.m_lisItems.Count > 1)
			{
				ItemThing itemThing2 = this.Building.Bag.m_lisItems[0];
				if (itemThing2.View != null)
				{
					itemThing2.View.gameObject.SetActive(true);
				}
				itemThing2.PickUp();
				itemThing2.SetHide(false);
				this.Building.Bag.DropItem(itemThing2, 0);
			}
			if (this.Building.Bag.m_lisItems.Count > 0)
			{
				itemThing = this.Building.Bag.m_lisItems[0];
			}
			if (itemThing != null)
			{
				itemThing.SetPostion(this.Building.Key, true, true);
				itemThing.SetHide(true);
				this.Building.View.SendViewMessage("SetItem", itemThing);
				itemThing.View.gameObject.SetActive(false);
			}
			this.doing = false;
		}

		public override void OnPickUp()
		{
			if (this.Building.Bag.m_lisItems.Count > 0)
			{
				ItemThing itemThing = this.Building.Bag.m_lisItems[0];
				if (itemThing.View != null)
				{
					itemThing.View.gameObject.SetActive(true);
				}
				itemThing.PickUp();
				itemThing.SetHide(false);
			}
			EventMgr.Instance.RemoveEvent(g_emEvent.BagUpdate, new EventMgr.EventHandler(this.OnBagUpdate));
		}

		private bool update;

		private bool doing;
    }
}
