/*
 * Accepts an Npc only when a touch path to the owner exists, checked before the base check; a path
 * result of zero fails. OnInit takes no arguments.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandSlaughter : Command
    {
        public CommandSlaughter() : base()
        {
        }

        protected override bool CouldBeFind(Npc npc)
        {
            int key = npc.world.map.CheckPath(npc, OwnerThing.Key, g_emPathEndMode.Touch);
            if (key == 0) { return false; }

            bool find = base.CouldBeFind(npc);
            if (!find)
            {
                return false;
            }
            return true;
        }

        protected override void OnInit(params object[] objs)
        {
        }
    }
}
