/*
 * A job to carry one chosen item into the owner's bag. The item is held by ID and looked up on
 * each use. Position, removal and findability all follow that item. Counting is left to the
 * CommandMulCount base.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    //把选定的物品搬进本物体（建筑）的背包
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandBagCarryItem : CommandMulCount
    {
        [JsonProperty] public int ItemID;

        public ItemThing Item
        {
            get { return ThingMgr.Instance.FindThingByID(ItemID) as ItemThing; }
        }

        //图标与位置在物品处
        public override int GridKey
        {
            get
            {
                ItemThing item = Item;
                // Once the item is gone, the command falls back to the owner's position.
                return item != null ? item.Key : base.GridKey;
            }
        }

        protected override void OnInit(params object[] objs)
        {
            base.OnInit(objs);
            // The item is the second argument. The base OnInit receives the full list as well.
            ItemThing item = objs.Length > 1 ? objs[1] as ItemThing : null;
            ItemID = item != null ? item.ID : 0;
        }

        protected override bool CheckRemoveAble()
        {
            ItemThing item = Item;
            // Removed when the item is missing or invalid, or when the base rule says so.
            return item == null || !item.IsValid || base.CheckRemoveAble();
        }

        protected override bool CouldBeFind(Npc npc)
        {
            if (!base.CouldBeFind(npc) || FreeCount <= 0) return false;
            ItemThing item = Item;
            if (item == null || !item.AtG || item.FreeCount <= 0) return false;
            if (npc.map.CheckPath(npc, item.Key, g_emPathEndMode.Touch) <= 0) return false;
            // For a building owner, the character's position must also have a walkable grid next
            // to the building. Other owners pass.
            return OwnerThing.ThingType != g_emThingType.Building || (OwnerThing as BuildingThing).GetWalkAbleTouchGrid(npc.Key) > 0;
        }
    }
}
