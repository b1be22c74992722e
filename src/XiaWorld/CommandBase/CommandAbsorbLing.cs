/*
 * Defines a command whose target is a grid key with an optional building, or a Thing, depending on
 * def.Param. With Param 0 or 6, objs[0] is a grid key and objs[1] an optional BuildingThing, and
 * Param 6 also reads an age from objs[2]. Any other Param of 1 or more takes a Thing from objs[0].
 * A resolved target is locked by this command and, if it is an Npc, flagged FLAG_MAGIC. OnFinished
 * reverses this and also releases locks this command holds on the Thing whose ID is in WorkParam2.
 * Only keys and IDs are saved, and OnAfterLoad restores target from thingId.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandAbsorbLing : CommandCanSeeBase
    {
        [JsonProperty] public int targetkey=0;
        [JsonProperty] public int thingId = 0;
        [JsonProperty] public int age = 0;
        public Thing target;
        /// <summary>
        /// The icon always uses the stored targetkey, even when a target Thing is held.
        /// </summary>
        public override int IconGridKey
        {
            get
            {
                return targetkey;
            }
        }
        /// <summary>
        /// target.Key is read on each call while a target is held, so the grid follows the target;
        /// without a target the saved targetkey is used.
        /// </summary>
        public override int GridKey
        {
            get
            {
                if (target != null) { return target.Key; }
                return targetkey;
            }
        }

        public CommandAbsorbLing() : base()
        {
        }
        public override void OnAfterLoad()
        {
            if (thingId > 0)
            {
                target = ThingMgr.Instance.FindThingByID(thingId);
            }
        }
        protected override void OnSee(Npc npc)
        {
            PracticeMgr.Instance.AddMagicLookMood((string)WorkParam3, target as Npc, npc, Caster);
        }
        protected override void OnInit(params object[] objs)
        {
            if(def.Param == 0 || def.Param == 6)
            {
                targetkey = (int)objs[0];
                if (objs.Length > 1 && objs[1] != null)
                {
                    target = objs[1] as BuildingThing;
                    thingId = target.ID;
                }
                if (def.Param == 6)
                {
                    age = (int)objs[2];
                }
            }
            else if(def.Param >=1)
            {
                target = (Thing)objs[0];
                thingId = target.ID;
            }
            
            if (target != null)
            {
                target.Lock.Lock(this);
                if(target.ThingType == g_emThingType.Npc)
                {
                    (target as Npc).AddSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC);
                }
            }

        }

        protected override void OnFinished(bool did)
        {
            if (target != null)
            {
                target.Lock.UnLockAllByOwner(this);
                if (target.ThingType == g_emThingType.Npc)
                {
                    (target as Npc).SubSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC);
                }
            }
            // A positive ID in WorkParam2 names another Thing, and any locks this command owns on
            // it are released here as well.
            if(WorkParam2 != null && (int)WorkParam2 > 0)
            {
                Thing thing = ThingMgr.Instance.FindThingByID((int)WorkParam2);
                if (thing != null)
                {
                    thing.Lock.UnLockAllByOwner(this);
                }
            }
        }
        protected override bool CouldBeFind(Npc npc)
        {
            bool find = base.CouldBeFind(npc);
            if (!find) { return false; }
            // With Param 0 or 6, a building that is gone or invalid clears thingId and the check
            // passes. An Npc already inside the building passes, and otherwise the building must
            // report work space above zero. With no building ID at all, the check simply passes.
            if(def.Param == 0 || def.Param == 6)
            {
                if(thingId != 0)
                {
                    var building = ThingMgr.Instance.FindThingByID(thingId) as BuildingThing;
                    if (building == null || !building.IsValid) { thingId = 0; }
                    else
                    {
                        if(npc.InBuilding == building) { return true; }
                        if (building.CheckWorkSpace(true) <= 0) { return false; }
                    }

                }
                
            }
            else
            {
                // For the other params the target must exist, must not be an Npc with BrokenNeck
                // or MapExploring, and must be reachable by touch.
                if (target == null) { return false; }
                if(target.ThingType == g_emThingType.Npc)
                {
                    if ((target as Npc).HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck) || (target as Npc).HasSpecialFlag(g_emNpcSpecailFlag.MapExploring)) { return false; }
                }
                return npc.map.CheckPath(npc, target.Key, g_emPathEndMode.Touch) > 0;
            }
            
            return true;
        }
    }
}
