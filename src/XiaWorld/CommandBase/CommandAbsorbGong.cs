/*
 * Defines a command aimed at one Npc that other Npcs can witness. On init it stores the target and
 * its ID. Unless the target is the owner, it also locks the target under this command and sets
 * FLAG_MAGIC on it, and OnFinished undoes both. Only thingId is saved, so OnAfterLoad resolves
 * target again from it. A candidate Npc passes only if the base check passes, the target exists
 * without BrokenNeck or MapExploring, and a touch path to the target exists.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandAbsorbGong : CommandCanSeeBase
    {
        [JsonProperty] public int thingId = 0;
        public Npc target;
        /// <summary>
        /// Returns the target's current grid while a target is held, and the base grid key
        /// otherwise.
        /// </summary>
        public override int GridKey
        {
            get
            {
                if (target != null) { return target.Key; }
                return base.GridKey;
            }
        }

        public CommandAbsorbGong() : base()
        {
        }
        public override void OnAfterLoad()
        {
            if (thingId > 0)
            {
                target = ThingMgr.Instance.FindThingByID(thingId) as Npc;
            }
        }
        protected override void OnInit(params object[] objs)
        {
            target = (Npc)objs[0];
            thingId = target.ID;
            if (target != null && target != OwnerThing)
            {
                target.Lock.Lock(this);
                target.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC);
            }

        }

        protected override void OnSee(Npc npc)
        {
            PracticeMgr.Instance.AddMagicLookMood((string)WorkParam3, target, npc, Caster);
        }
        protected override void OnFinished(bool did)
        {
            if (target != null && target != OwnerThing)
            {
                target.Lock.UnLockAllByOwner(this);
                target.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC);
            }

        }
        protected override bool CouldBeFind(Npc npc)
        {
            bool find = base.CouldBeFind(npc);
            if (!find) { return false; }
            if (target == null || target.HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck) || target.HasSpecialFlag(g_emNpcSpecailFlag.MapExploring)) { return false; }
            return npc.map.CheckPath(npc, target.Key, g_emPathEndMode.Touch) > 0;
        }
    }
}
