/*
 * Puts the owner's body into a building. Placing the command locks that building to it, and
 * finishing releases the lock. Another character can take the command only while the body lies
 * free on the ground, can be reached and the building can be reached.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    //把这具遗体葬到指定的建筑（坟墓、棺材）
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandBuryMe : Command
    {
        [JsonProperty] public int BuildingID;

        public BuildingThing Building
        {
            get { return ThingMgr.Instance.FindThingByID(BuildingID) as BuildingThing; }
        }

        protected override void OnInit(params object[] objs)
        {
            BuildingThing building = objs.Length > 0 ? objs[0] as BuildingThing : null;
            BuildingID = building != null ? building.ID : 0;
            // The building stays locked to this command until OnFinished, whether the command ends
            // done or interrupted.
            if (building != null) building.Lock.Lock(this);
        }

        protected override void OnFinished(bool did)
        {
            BuildingThing building = Building;
            if (building != null) building.Lock.UnLockAllByOwner(this);
        }

        protected override bool CheckRemoveAble()
        {
            BuildingThing building = Building;
            // With no building, BuildingID is 0 and the lookup gives null, so the command is
            // removed.
            return building == null || !building.IsValid;
        }

        protected override bool CouldBeFind(Npc npc)
        {
            if (!base.CouldBeFind(npc)) return false;
            Npc me = OwnerThing as Npc;
            // The body must be an Npc other than the searcher, lie on the ground and be held by no
            // lock.
            if (me == null || me == npc || !me.AtG || me.Lock.LockCount > 0) return false;
            if (npc.map.CheckPath(npc, me.Key, g_emPathEndMode.Touch) <= 0) return false;
            BuildingThing building = Building;
            return building != null && building.GetWalkAbleTouchGrid(npc.Key) > 0;
        }
    }
}
