/*
 * Has the worker eat one item. The item comes from the first init argument or, failing that, from
 * the command's integer WorkParam1 used as a thing ID. Only the ID is saved, and Item looks the
 * item up again on each use, so an item that no longer exists reads as null. The toils lock the
 * item and walk to it only when it is on the ground, then pick up one unit and eat it. Leaving
 * releases the worker's locks on the item and finishes the command once the job is done.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //吃掉指定的物品（丹药、食物……）
    [JsonObject(MemberSerialization.OptIn)]
    public class JobEatItem : JobBase
    {
        [JsonProperty]
        private int ItemID;

        protected override void OnInit(params object[] objs)
        {
            ItemThing item = objs.Length > 0 ? objs[0] as ItemThing : null;
            if (item == null && CMD != null && CMD.WorkParam1 is int)
                item = ThingMgr.Instance.FindThingByID((int)CMD.WorkParam1) as ItemThing;
            ItemID = item != null ? item.ID : 0;
        }

        private ItemThing Item
        {
            get { return ThingMgr.Instance.FindThingByID(ItemID) as ItemThing; }
        }

        protected override bool OnCheckFaildCondition()
        {
            ItemThing item = Item;
            // Once the eat toil is current, the item no longer has to be valid; before that, the
            // item must exist and be valid.
            return GetCurToil() is ToilEatItem || item != null && item.IsValid;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            ItemThing item = Item;
            // With no item found, the list is empty.
            if (item == null)
                return list;
            // The first lock, the walk and the second lock are added only for an item on the
            // ground; any other item goes straight to picking up one unit.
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
            if (Did && CMD != null)
                CMD.FinishCommand(false, false);
        }
    }
}
