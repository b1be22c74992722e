/*
 * Moves a stuck worker to a walkable grid. It tries a random adjacent walkable grid first, then
 * the map's search within 5, then the last walkable grid remembered for the worker.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //卡住了（站在不能走的地方，或久久不动）：直接走到附近另一个可走格子
    [JsonObject(MemberSerialization.OptIn)]
    public class JobGoToWalkable : JobBase
    {
        public JobGoToWalkable()
        {
        }

        protected override void OnInit(params object[] objs)
        {
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            //身边随便一个可走的格子：每次挪动方向不同，人还在原地附近
            List<int> around = GridMgr.Inst.GetAroundGrid(Worker.Key, 1, false).FindAll(k => Worker.map.CheckGridWalkAble(k));
            int key = around.Count > 0 ? around[World.RandomRange(0, around.Count)] : Worker.map.GetWalkableAround(Worker.Key, 5, false, 1);
            if (key <= 0)
                key = Worker.LastWalkable;
            // The walk is built with justfly set; if no key above 0 was found, the list stays
            // empty.
            if (key > 0)
            {
                ToilGoto go = ToilGoto.GotoGrid(key, g_emPathEndMode.OnPos);
                go.justfly = true;
                list.Add(go);
            }
            return list;
        }
    }
}
