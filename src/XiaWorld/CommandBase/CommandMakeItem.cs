/*
 * A job to make something at the owning production building. It can be found only when the
 * building has working space and the character can reach a grid next to it.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    //在生产建筑上做东西，生产类型来自建筑
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandMakeItem : Command
    {
        public g_emProduceKind ProduceKind
        {
            get
            {
                BuildingThing building = OwnerThing as BuildingThing;
                // An owner that is not a building gives None.
                return building != null ? building.def.Building.ProduceKind : g_emProduceKind.None;
            }
        }

        protected override bool CouldBeFind(Npc npc)
        {
            if (!base.CouldBeFind(npc)) return false;
            BuildingThing building = OwnerThing as BuildingThing;
            if (building == null || building.CheckWorkSpace(true) <= 0) return false;
            return building.GetWalkAbleTouchGrid(npc.Key) > 0;
        }
    }
}
