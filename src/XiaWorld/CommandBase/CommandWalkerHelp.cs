/*
 * Defines a command an Npc takes by reaching the owner, optionally limited to BindNpc. It becomes
 * removable once the owner cannot act. With def.Param 1, init calls AddSchoolData for WaitAccept
 * with its default amount, and finish adds -1 to it.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandWalkerHelp : Command
    {
        [JsonProperty] public int BindNpc;

        public CommandWalkerHelp() : base()
        {
        }

        protected override bool CheckRemoveAble()
        {
            var owner = OwnerThing as Npc;
            if(!owner.CanDoAction){ return true; }
            return false;
        }

        protected override bool CouldBeFind(Npc npc)
        {
            // Zero means any Npc may take it.
            if (BindNpc > 0)
            {
                if (npc.ID != BindNpc) { return false; }
            }
            // The candidate's own ability to act and a nonzero path to the owner are both checked
            // before the base check.
            if(!npc.CanDoAction){ return false; }
            int key = npc.world.map.CheckPath(npc, OwnerThing.Key, g_emPathEndMode.Touch);
            if (key == 0) { return false; }

            bool find = base.CouldBeFind(npc);
            if (!find)
            {
                return false;
            }
            return true;
        }

        #region Init
        protected override void OnFinished(bool did)
        {
            if(def.Param == 1)
            {
                SchoolMgr.Instance.AddSchoolData(g_emSchoolData.WaitAccept, -1);
            }
            base.OnFinished(did);
        }
        protected override void OnInit(params object[] objs)
        {
            if (def.Param == 1)
            {
                SchoolMgr.Instance.AddSchoolData(g_emSchoolData.WaitAccept);
            }
        }
        #endregion
    }
}
