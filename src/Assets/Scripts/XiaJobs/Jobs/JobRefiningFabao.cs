/*
 * Carries the command's item to a refining building and runs the refining toils there. The item ID
 * comes from the command, and the building ID from its integer WorkParam; both are looked up on
 * each use. On entry, the command's own locks on the item are released before the toils lock it
 * again for the worker. On leaving, anything still held is removed when the job is done or dropped
 * on the ground otherwise. The command is then finished with !Did as its first argument.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //炼器：取来材料，到炼器炉里炼成法宝
    [JsonObject(MemberSerialization.OptIn)]
    public class JobRefiningFabao : JobBase
    {
        private ItemThing Item
        {
            get { return ThingMgr.Instance.FindThingByID((CMD as CommandRefiningFabao).ItemId) as ItemThing; }
        }

        private BuildingThing Building
        {
            get { return CMD.WorkParam is int ? ThingMgr.Instance.FindThingByID((int)CMD.WorkParam) as BuildingThing : null; }
        }

        protected override void OnInit(params object[] objs)
        {
        }

        protected override bool OnCheckFaildCondition()
        {
            BuildingThing building = Building;
            // The job stays valid only while the building exists; a WorkParam that is not an int
            // counts as no building.
            return building != null && building.IsValid;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            ItemThing item = Item;
            if (item != null)
                item.Lock.UnLockAllByOwner(CMD);
        }

        protected override List<ToilBase> GetToilList()
        {
            ItemThing item = Item;
            BuildingThing building = Building;
            // The work space index is chosen once and reused to lock the space, approach it and
            // enter the building; the last toil leaves the building.
            int space = building.CheckWorkSpace(false);
            return new List<ToilBase>()
            {
                new ToilLockThing(item, 1),
                ToilGoto.GotoThing(item, g_emPathEndMode.Touch),
                new ToilLockThing(item, 1, true),
                new ToilPickUp(item, 1),
                new ToilLockWorkSpace(building, space, false),
                ToilGoto.GotoThing(building, g_emPathEndMode.Touch, space, false),
                new ToilJump2Building(building, space, false),
                new ToilRefining(),
                new ToilJump2Building(null, 0, true),
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            //材料炼完就没了；没炼成时放回地上
            ItemThing left = Worker.PutDownItem(0);
            if (left != null)
            {
                if (Did)
                    ThingMgr.Instance.RemoveThing(left);
                else
                    Worker.map.DropItem(left, Worker.Key);
            }
            if (CMD != null)
                CMD.FinishCommand(!Did, false);
        }
    }
}
