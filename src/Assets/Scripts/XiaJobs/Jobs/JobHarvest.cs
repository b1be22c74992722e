/*
 * Walks the worker to the plant that owns the command and harvests it, finishing the command when
 * the job completes. The plant reference is not saved, so it is read from the command again after
 * loading.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobHarvest : JobBase
    {
        private PlantThing Plant;

        protected override void OnInit(params object[] objs)
        {
            Plant = CMD.OwnerThing as PlantThing;
            GException.G_Assert(Plant != null, null);
        }

        protected override void OnAfterLoad(XiaWorld.SaveLoad.SL_Job data)
        {
            Plant = CMD.OwnerThing as PlantThing;
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>()
            {
                ToilGoto.GotoThing(Plant, g_emPathEndMode.Touch),
                new ToilHarvest(Plant),
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
                CMD.FinishCommand(false, false);
        }
    }
}
