/*
 * Walks to the grid cell of the clean command, sweeps for 3 seconds and, only on success, finishes
 * the command.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //清扫地上的灰尘（清扫命令本身就是灰尘的标记）
    [JsonObject(MemberSerialization.OptIn)]
    public class JobCleanFloor : JobBase
    {
        protected override void OnInit(params object[] objs)
        {
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>()
            {
                ToilGoto.GotoGrid(CMD.GridKey, g_emPathEndMode.Touch),
                new ToilIdle(3f, false, TFMgr.Get("清扫"), "gain"),
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
                CMD.FinishCommand(false, false);
        }
    }
}
