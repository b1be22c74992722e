/*
 * Defines a command on one ItemThing from objs[1], with an item label kind from objs[0]. The item
 * is locked by this command on init and unlocked on finish. OnAfterLoad resolves it again from the
 * saved ItemId, and a missing item makes the command removable.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandRefiningFabao : Command
    {
        [JsonProperty] public int ItemId;
        [JsonProperty] public g_emItemLable kind;
        ItemThing item;
        public CommandRefiningFabao() : base()
        {
        }

        public override int GridKey => item != null ? item.Key : base.GridKey;

        protected override void OnInit(params object[] objs)
        {
            base.OnInit(objs);
            kind = (g_emItemLable)objs[0];
            item = objs[1] as ItemThing;
            ItemId = item.ID;
            item.Lock.Lock(this);
        }

        public override void OnAfterLoad()
        {
            item = ThingMgr.Instance.FindThingByID(ItemId) as ItemThing;
        }

        protected override void OnFinished(bool did)
        {
            if(item != null)
            {
                item.Lock.UnLockAllByOwner(this);
            }
        }

        protected override bool CheckRemoveAble()
        {
            if(item == null) { return true; }
            return false;
        }

        /// <summary>
        /// Besides needing a live owner and a reachable item, the check needs FindBuilding with
        /// "Refining" to return a building. That building's ID is written to WorkParam as a side
        /// effect, so each passing call overwrites it.
        /// </summary>
        protected override bool CouldBeFind(Npc npc)
        {
            Npc owner = OwnerThing as Npc;
            if (owner.IsCorpse || owner.IsDeath) { return false; }
            bool find = base.CouldBeFind(npc);
            if (!find) { return false; }
            if (item == null) { return false; }
            if (npc.map.CheckPath(npc, item.Key, g_emPathEndMode.Touch) <= 0) { return false; }
            BuildingThing building = npc.map.Things.FindBuilding(npc, 9999, "Refining");
            if (building == null) { return false; }
            WorkParam = (object)building.ID;
            return true;
        }
    }
}
