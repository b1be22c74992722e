/*
 * Defines a general command for a magic named by a def string, aimed at a list of integer keys.
 * When the magic targets Npcs, each key that resolves to an Npc other than the owner is handled in
 * three steps. It is locked and flagged FLAG_MAGIC on init. It gets a look mood for each new seer.
 * It is unlocked and unflagged on finish. The MagicDef itself is not saved, and OnAfterLoad
 * fetches it again using WorkParam3.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace XiaWorld
{
    //一般法术指令
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandMagicNormal : CommandCanSeeBase
    {
        [JsonProperty] public List<int> keys;
        [JsonProperty] public bool isthing;
        /// <summary>
        /// Not serialized; OnSee and OnFinished rely on it to decide whether the keys are treated
        /// as Npcs.
        /// </summary>
        MagicDef magic;

        public CommandMagicNormal() : base()
        {
        }

        public override void OnAfterLoad()
        {
            magic = PracticeMgr.Instance.GetMagicDef((string)WorkParam3);
        }
        protected override void OnInit(params object[] objs)
        {
            keys = (List<int>)objs[0];
            isthing = (bool)objs[1];
            magic = PracticeMgr.Instance.GetMagicDef((string)objs[2]);
            if (magic.CheckTarget(g_emMagicTarget.Npc))
            {
                foreach (var key in keys)
                {
                    Npc npc = ThingMgr.Instance.FindThingByID(key) as Npc;
                    if (npc != null && npc != OwnerThing)
                    {
                        npc.Lock.Lock(this);
                        npc.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC);
                    }
                }
            }

        }

        protected override void OnSee(Npc npc)
        {
            if (magic.CheckTarget(g_emMagicTarget.Npc))
            {
                foreach (var key in keys)
                {
                    Npc target = ThingMgr.Instance.FindThingByID(key) as Npc;
                    if (target != null && target != OwnerThing)
                    {
                        PracticeMgr.Instance.AddMagicLookMood((string)WorkParam3, target, npc, Caster);
                    }
                }
            }
        }
        protected override void OnFinished(bool did)
        {
            if (magic.CheckTarget(g_emMagicTarget.Npc))
            {
                foreach (var key in keys)
                {
                    Npc npc = ThingMgr.Instance.FindThingByID(key) as Npc;
                    if (npc != null && npc != OwnerThing)
                    {
                        npc.Lock.UnLockAllByOwner(this);
                        npc.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC);
                    }
                }
            }
            
        }
        protected override bool CouldBeFind(Npc npc)
        {
            bool find = base.CouldBeFind(npc);
            if (!find) { return false; }

            //大部分的情况是单体目标
            if(keys != null && keys.Count == 1)
            {
                // With exactly one key and isthing set, the key is a Thing ID and the path goes to
                // that Thing's grid. Without isthing, keys[0] goes to CheckPath directly as a grid
                // key. A null list, or a list of any other length, skips the path check and
                // passes.
                if (isthing)
                {
                    Thing thing = ThingMgr.Instance.FindThingByID(keys[0]);
                    if (thing == null) { return false; }
                    return npc.map.CheckPath(npc, thing.Key, g_emPathEndMode.Touch) > 0;
                }
                else
                {
                    return npc.map.CheckPath(npc, keys[0], g_emPathEndMode.Touch) > 0;
                }
            }
            return true;
        }
    }
}
