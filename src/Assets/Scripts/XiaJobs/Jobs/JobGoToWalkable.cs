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
            int key = Worker.map.GetWalkableAround(Worker.Key, 5, false, 1);
            if (key <= 0)
                key = Worker.LastWalkable;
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
