/*
 * Keeps a building's workspace in sync with what occupies its cells. When a sitable building
 * enters or leaves a cell, it is recorded or cleared as that cell's chair. Solid buildings and
 * tall or mine plants lock or unlock the cell. NPC entries and exits are forwarded to the
 * building's helper.
 */
namespace XiaWorld
{
    public class AreaBuildingWorkSpace : AreaBase
    {
        public AreaBuildingWorkSpace()
            : base(null)
        {
        }
        protected override void OnInit(AreaTypeDef def)
        {
            
        }
        /// <summary>
        /// Must be assigned before any enter or leave callback runs, because every handler
        /// dereferences it without a null check.
        /// </summary>
        public BuildingThing Building
        {
            get;
            set;
        }
        protected override void OnThingEnter(int key, Thing thing)
        {
            if (thing.ThingType == g_emThingType.Building && thing.TagData.CheckTag("Sitable") > 0)
            {
                Building.SetWorkSpaceChair(key, thing);
            }
            else if (thing != Building)
            {
                // Virtual buildings and other plant kinds do not block the workspace, and the
                // owning building itself is excluded by the check above.
                if ((thing.ThingType == g_emThingType.Building && thing.def.Building.IsVirtualBuilding <= 0)
                   || (thing.ThingType == g_emThingType.Plant
                   && (thing.def.Plant.Kind == g_emPlantKind.HighPlant || thing.def.Plant.Kind == g_emPlantKind.Mine)))
                {
                    Building.LockWorkSpace(thing, key);
                }
                
            }
        }
        protected override void OnThingLeave(int key, Thing thing)
        {
            if (thing.ThingType == g_emThingType.Building && thing.TagData.CheckTag("Sitable") > 0)
            {
                Building.SetWorkSpaceChair(key, null);
            }
            else if (thing != Building)
            {
                // Unlike entry, leaving unlocks for any building, virtual or not, and passes true
                // as the third argument.
                if (thing.ThingType == g_emThingType.Building 
                    || (thing.ThingType == g_emThingType.Plant
                    && (thing.def.Plant.Kind == g_emPlantKind.HighPlant || thing.def.Plant.Kind == g_emPlantKind.Mine)))
                {
                    Building.LockWorkSpace(thing, key, true);
                }
            }

        }
        protected override void OnNpcEnter(int key, Npc thing)
        {
            if (Building.Helper != null)
            {
                Building.Helper.OnNpcEnter(thing);
            }
        }
        protected override void OnNpcLeave(int key, Npc thing)
        {
            if (Building.Helper != null)
            {
                Building.Helper.OnNpcLeave(thing);
            }
        }
    }
}
