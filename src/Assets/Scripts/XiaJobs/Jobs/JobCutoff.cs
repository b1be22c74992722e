/*
 * Walks to the plant that owns the command and cuts it, possibly removing it. On success it
 * finishes the command.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobCutoff : JobBase
    {
        /// <summary>
        /// Not saved, so OnAfterLoad looks it up again from the command.
        /// </summary>
        private PlantThing Plant;

        protected override void OnInit(params object[] objs)
        {
            Plant = CMD.OwnerThing as PlantThing;
            GException.G_Assert(Plant != null, null);
        }

        /// <summary>
        /// Restores the field that the serializer skips; the command was already resolved in
        /// LoadStart.
        /// </summary>
        protected override void OnAfterLoad(XiaWorld.SaveLoad.SL_Job data)
        {
            Plant = CMD.OwnerThing as PlantThing;
        }

        protected override List<ToilBase> GetToilList()
        {
            //砍伐后是否连根清除，由放命令时的参数决定
            bool remove = CMD.WorkParam1 is bool && (bool)CMD.WorkParam1;
            return new List<ToilBase>()
            {
                ToilGoto.GotoThing(Plant, g_emPathEndMode.Touch),
                new ToilCutoff(Plant, remove),
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
                CMD.FinishCommand(false, false);
        }
    }
}
