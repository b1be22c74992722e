/*
 * Idle behaviour: picks a random walkable grid within a random radius around the worker, walks
 * there, then stands idle for a random time between 3 and 8 seconds.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //无事可做：在附近随意走走，停下发呆
    [JsonObject(MemberSerialization.OptIn)]
    public class JobFree : JobBase
    {
        protected override void OnInit(params object[] objs)
        {
        }

        protected override bool OnCheckFaildCondition()
        {
            // The job is kept only while the worker can act.
            return Worker.CanDoAction;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            int r = World.RandomRange(2, 8);
            List<int> around = GridMgr.Inst.GetAroundGrid(Worker.Key, r, false).FindAll(k => Worker.map.CheckGridWalkAble(k, false));
            // When no walkable grid is found, the walk is skipped and only the idle remains.
            if (around.Count > 0)
                list.Add(ToilGoto.GotoGrid(around[World.RandomRange(0, around.Count)], g_emPathEndMode.OnPos, TFMgr.Get("闲逛")));
            list.Add(new ToilIdle(World.RandomRange(3f, 8f), false, TFMgr.Get("发呆")));
            return list;
        }
    }
}
