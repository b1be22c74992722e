/*
 * Defines a command about the Npc whose ID comes in objs[0], with an esoterica ID in objs[1]. The
 * Npc is cached on init and after load, and the command becomes removable once that cache is null
 * or invalid. GridKey follows the cached Npc while one is held.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandTeachHim : Command
    {
        [JsonProperty] public int NpcID;
        [JsonProperty] public string EId;
        Npc npc;
        public CommandTeachHim() : base()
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
            EId = (string)objs[1];
        }

        protected override void OnFinished(bool did)
        {
            
        }
        #endregion

        #region Calc
        protected override bool CouldBeFind(Npc npc)
        {
            if (npc == null) { return false; }
            if (!npc.IsValid) { return false; }
            if (npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_BEPICK)) { return false; }
            // The parameter npc is the candidate. owner is the Npc stored in NpcID, which must be
            // alive, valid, in an interruptible job and not exploring the map.
            var owner = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
            if (owner == null) { return false; }
            if (owner.IsDeath) { return false; }
            if (!owner.IsValid) { return false; }
            if (!owner.JobEngine.CanInterruptJob()) { return false; }
            if(owner.HasSpecialFlag(g_emNpcSpecailFlag.MapExploring)) { return false; }
            //外门弟子如果达不到进入内门的努力点太低可能让弟子达到内门，先变成非法指令
            var data = EsotericaMgr.Instance.GetSysEsoterica(EId);
            float Point = owner.PropertyMgr.Practice.GetTreeExpNeed(data.Difficulty);
            // The owner's TreeExp must be at least half of what the esoterica's difficulty needs;
            // for example, a need of 200 requires TreeExp of 100 or more.
            if(Point * 0.5f > owner.PropertyMgr.Practice.TreeExp) { return false; }
            // The path goes to GridKey, which is the cached Npc's grid when one is held and the
            // base key otherwise.
            return npc.map.CheckPath(npc, GridKey, g_emPathEndMode.Touch) > 0;
        }
        #endregion
    }
}
