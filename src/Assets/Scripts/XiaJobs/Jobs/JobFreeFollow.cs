/*
 * Keeps the worker near the closest living NPC whose race flag is Zhuyao. The worker walks toward
 * it when it is too far away and then idles 1 to 3 seconds; with no such NPC, the worker only
 * idles.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //跟随：跟在同伴首领（种族标记为 Zhuyao）身边，找不到就原地游荡
    [JsonObject(MemberSerialization.OptIn)]
    public class JobFreeFollow : JobBase
    {
        protected override void OnInit(params object[] objs)
        {
        }

        private Npc FindLeader()
        {
            Npc best = null;
            int bestdis = int.MaxValue;
            foreach (Npc n in Worker.map.Things.GetActiveNpcs())
            {
                if (n == Worker || !n.IsValid || n.IsDeath || n.Race.Flag != "Zhuyao")
                    continue;
                // The candidate with the smallest sqrDistance wins; on equal values the first one
                // enumerated is kept, because the comparison is strict.
                int dis = GridMgr.Inst.sqrDistance(n.Key, Worker.Key);
                if (dis < bestdis)
                {
                    bestdis = dis;
                    best = n;
                }
            }
            return best;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            Npc leader = FindLeader();
            // A sqrDistance of exactly 9 or less counts as close enough, so no walk is added.
            if (leader != null && GridMgr.Inst.sqrDistance(leader.Key, Worker.Key) > 9)
                list.Add(ToilGoto.GotoThing(leader, g_emPathEndMode.Touch, 0, false, TFMgr.Get("跟随")).SetMinDis(2));
            list.Add(new ToilIdle(World.RandomRange(1f, 3f), false, TFMgr.Get("跟随")));
            return list;
        }
    }
}
