/*
 * Defines a marker command that no Npc can take; its only use of init arguments is an optional
 * icon name from objs[0].
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandSysFlag : Command
    {
        public CommandSysFlag() : base()
        {
        }

        protected override bool CouldBeFind(Npc npc)
        {
            return false;
        }
        protected override void OnInit(params object[] objs)
        {
            if (objs.Length > 0)
            {
                Icon = (string)objs[0];
            }
        }
    }
}
