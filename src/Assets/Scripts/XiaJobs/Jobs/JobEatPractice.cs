/*
 * Eats the item that the command carries as a Thing object in WorkParam1. Only its ID is saved,
 * and Item looks it up again on each call. The toils and the fail check match those for an
 * ordinary item: lock, walk and lock again only for an item on the ground, then pick up one unit
 * and eat it. Leaving releases the worker's locks on the item; this job does not finish the
 * command itself.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //服食修炼用的食物（命令找到的物品在 WorkParam1，WorkParam2 为 1 时在背包里）
    [JsonObject(MemberSerialization.OptIn)]
    public class JobEatPractice : JobBase
    {
        [JsonProperty]
        private int ItemID;

        protected override void OnInit(params object[] objs)
        {
            // WorkParam1 is read as an ItemThing object, not as an ID; any other value leaves
            // ItemID at 0.
            ItemThing item = CMD != null ? CMD.WorkParam1 as ItemThing : null;
            ItemID = item != null ? item.ID : 0;
        }

        private ItemThing Item
        {
            get { return ThingMgr.Instance.FindThingByID(ItemID) as ItemThing; }
        }

        protected override bool OnCheckFaildCondition()
        {
            ItemThing item = Item;
            return GetCurToil() is ToilEatItem || item != null && item.IsValid;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            ItemThing item = Item;
            if (item == null)
                return list;
            if (item.AtG)
            {
                list.Add(new ToilLockThing(item, 1));
                list.Add(ToilGoto.GotoThing(item, g_emPathEndMode.Touch));
                list.Add(new ToilLockThing(item, 1, true));
            }
            list.Add(new ToilPickUp(item, 1));
            list.Add(new ToilEatItem(null));
            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            ItemThing item = Item;
            if (item != null && item.IsValid)
                item.Lock.UnLockAllByOwner(Worker);
        }
    }
}
