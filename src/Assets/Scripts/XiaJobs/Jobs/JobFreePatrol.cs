/*
 * Wanders over a wider area: takes a walkable grid from a radius-15 scan around the worker, walks
 * there, then idles 2 to 5 seconds.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //巡游：在一片较大的范围里随机走动
    [JsonObject(MemberSerialization.OptIn)]
    public class JobFreePatrol : JobBase
    {
        protected override void OnInit(params object[] objs)
        {
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            int target = 0;
            int skip = World.RandomRange(0, 200);
            // Nodes with an index below 50 are passed over. Each later walkable node overwrites
            // target and lowers skip, and the callback returns false once skip reaches 0. For
            // example, skip 3 stops at the third such node, and skip 0 stops at the first.
            GridMgr.Inst.DoAroundKey(Worker.Key, 15, (int index, int node) =>
            {
                if (index < 50 || !Worker.map.CheckGridWalkAble(node, false))
                    return true;
                target = node;
                return --skip > 0;
            });
            if (target > 0)
                list.Add(ToilGoto.GotoGrid(target, g_emPathEndMode.OnPos, TFMgr.Get("巡游")));
            list.Add(new ToilIdle(World.RandomRange(2f, 5f), false, TFMgr.Get("巡游")));
            return list;
        }
    }
}
