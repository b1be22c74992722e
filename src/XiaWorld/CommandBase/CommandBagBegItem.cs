/*
 * A standing request on a thing's bag for a matching item. The command holds only the request's ID
 * and reads the request from the owner's bag each time. CouldBeFind looks for a free item on the
 * ground that passes the request's filters. It stores the item in WorkParam1 and the amount to
 * bring in WorkParam2.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    //背包（建筑）求取物品：找到符合的物品，送进背包
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandBagBegItem : Command
    {
        [JsonProperty] public int GetingID;
        [JsonProperty] public ThingsBag.emBegType BegType;

        //求取结束（del：被取消而不是送够）
        public event System.Action<bool> EventOnFinished;

        protected override void OnFinished(bool did)
        {
            if (EventOnFinished != null)
                EventOnFinished(!did);
        }

        public ThingsBag.GetingData Data
        {
            get { return OwnerThing != null && OwnerThing.Bag != null ? OwnerThing.Bag.GetGetingData(GetingID) : null; }
        }

        protected override void OnInit(params object[] objs)
        {
            // Arguments: the request first, then an optional BegType, which overrides the
            // request's own type.
            ThingsBag.GetingData data = objs.Length > 0 ? objs[0] as ThingsBag.GetingData : null;
            GetingID = data != null ? data.ID : 0;
            if (objs.Length > 1 && objs[1] is ThingsBag.emBegType)
                BegType = (ThingsBag.emBegType)objs[1];
            else if (data != null)
                BegType = data.BegType;
        }

        protected override bool CheckRemoveAble()
        {
            ThingsBag.GetingData data = Data;
            // The command is removed once its request is gone from the bag or has stopped being
            // valid.
            return data == null || !data.IsVaild;
        }

        /// <summary>
        /// Does not call the base lock check. How many can work on it is limited by the request's
        /// own locktool instead.
        /// </summary>
        protected override bool CouldBeFind(Npc npc)
        {
            ThingsBag.GetingData data = Data;
            if (data == null || !data.IsVaild || data.locktool.FreeCount <= 0) return false;
            // For a building owner, the searching character's position must have a walkable grid
            // next to the building.
            if (OwnerThing.ThingType == g_emThingType.Building && (OwnerThing as BuildingThing).GetWalkAbleTouchGrid(npc.Key) <= 0)
                return false;
            ItemThing item = npc.map.Things.FindItem(npc, 9999, data.name, 0, true, data.tag, data.tagmin, data.tagmax,
                (ItemThing it) => it.FreeCount > 0 && it.AtG && data.CheckItem(it));
            if (item == null) return false;
            // The item is a Thing, so it is written as null in a save and is found again by a
            // later call. WorkParam2 is kept.
            WorkParam1 = item;
            // If the item has 8 free and the request has 5 free slots, the amount is 5.
            WorkParam2 = System.Math.Min(item.FreeCount, data.locktool.FreeCount);
            return true;
        }
    }
}
