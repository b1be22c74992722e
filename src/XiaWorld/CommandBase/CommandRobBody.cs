/*
 * Defines a command on the Npc whose ID comes in objs[0]. The Npc is looked up on init and again
 * in OnAfterLoad, and only the ID is saved.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandRobBody : Command
    {
        [JsonProperty] public int NpcID;
        Npc npc;
        public CommandRobBody() : base()
        {
        }


        public override int GridKey
        {
            get
            {
                if (npc != null)
                {
                    return npc.Key;
                }
                return base.GridKey;
            }
        }


        #region Init
        protected override bool CheckRemoveAble()
        {
            // Removable once the cached Npc is null or invalid.
            if (npc == null || !npc.IsValid) { return true; }
            return false;
        }

        public override void OnAfterLoad()
        {
            npc = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
        }

        protected override void OnInit(params object[] objs)
        {
            NpcID = (int)objs[0];
            npc = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
        }
        #endregion

        #region Calc
        /// <summary>
        /// this.npc is the target, while the parameter npc is the candidate that must reach it by
        /// touch.
        /// </summary>
        protected override bool CouldBeFind(Npc npc)
        {
            if (this.npc == null) { return false; }
            if (!this.npc.IsValid) { return false; }
            return npc.map.CheckPath(npc, this.npc.Key, g_emPathEndMode.Touch) > 0;
        }
        #endregion
    }
}
