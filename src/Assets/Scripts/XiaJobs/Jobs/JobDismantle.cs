/*
 * Walks to the building that owns the command and dismantles it. On success it finishes the
 * command.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobDismantle : JobBase
    {
        /// <summary>
        /// Not saved, so OnAfterLoad takes it from the command again.
        /// </summary>
        private BuildingThing Building;

        protected override void OnInit(params object[] objs)
        {
            Building = CMD.OwnerThing as BuildingThing;
            GException.G_Assert(Building != null, null);
        }

        protected override void OnAfterLoad(XiaWorld.SaveLoad.SL_Job data)
        {
            Building = CMD.OwnerThing as BuildingThing;
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>()
            {
                ToilGoto.GotoThing(Building, g_emPathEndMode.Touch),
                new ToilDismantle(Building),
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
                CMD.FinishCommand(false, false);
        }
    }
}
