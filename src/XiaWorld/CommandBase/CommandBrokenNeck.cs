/*
 * Defines a command tied to a grid key with an optional building passed in objs[1]. When given,
 * the building is locked by this command and only its ID is saved, and OnFinished releases those
 * locks. CouldBeFind first checks the building's availability. It then requires every entry in the
 * Npc's current neck ItemCost to be found, either in the Npc's bag or on the map.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandBrokenNeck : Command
    {
        [JsonProperty] public int targetkey = 0;
        [JsonProperty] public int buildingID = 0;

        public override int IconGridKey
        {
            get
            {
                return targetkey;
            }
        }
        public override int GridKey
        {
            get
            {
                return targetkey;
            }
        }

        public CommandBrokenNeck() : base()
        {
        }
        protected override void OnInit(params object[] objs)
        {
            targetkey = (int)objs[0];
            if(objs[1] != null)
            {
                Thing thing = objs[1] as Thing;
                buildingID = thing.ID;
                thing.Lock.Lock(this);
            }
            
        }

        protected override void OnFinished(bool did)
        {
            Thing thing = ThingMgr.Instance.FindThingByID(buildingID);
            if (thing != null)
            {
                thing.Lock.UnLockAllByOwner(this);
            }
        }
        protected override bool CouldBeFind(Npc npc)
        {
            bool find = base.CouldBeFind(npc);
            if (!find) { return false; }
            if (buildingID != 0)
            {
                var building = ThingMgr.Instance.FindThingByID(buildingID) as BuildingThing;
                // A vanished or invalid building clears buildingID, so later checks skip the
                // building part entirely.
                if (building == null || !building.IsValid) { buildingID = 0; }
                else
                {
                    if (npc.InBuilding == building) { return true; }
                    if (building.CheckWorkSpace(true) <= 0) { return false; }
                }

            }
            // Each cost entry is searched by name, tag and level range, bag first, then map. A
            // single entry found in neither place fails the whole check.
            GongStageNeck neck = npc.PropertyMgr.Practice.CurNeck;
            foreach(var data in neck.ItemCost)
            {
                int count;
                var item = npc.Bag.FindItem(data.name, 1, out count, false, data.tag, data.minlevel, data.maxlevel);
                if (item == null)
                {
                    item = npc.map.Things.FindItem(npc, 9999, data.name, 0, true, data.tag, data.minlevel, data.maxlevel);
                    if (item == null) { return false; }
                }
            }
            return true;
        }
    }
}
