/*
 * Runs a worker's routine practice, either scheduled by the school's time plan or as free practice
 * passed as the first init argument. The step list prefers practising inside a building tagged
 * "BasePractice", then a random reachable cell of the activity scope, then the current spot, and
 * it always ends with ToilBasePractice. Only freepractice is saved; newjobT is not.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobBasePractice : JobBase
    {
        [JsonProperty]
        bool freepractice;
        /// <summary>
        /// World time of the last job search during free practice, used to throttle that search.
        /// </summary>
        float newjobT = 0;
        public JobBasePractice() { }

        protected override void OnInit(params object[] objs)
        {
            newjobT = 0;
            freepractice = false;
            if (objs.Length > 0)
            {
                freepractice = (bool)objs[0];
            }
        }
        protected override bool OnCheckFaildCondition()
        {
            // Scheduled practice holds only while the time plan is Free or Practice.
            if (!freepractice)
            {
                g_emTimePlanning p = SchoolMgr.Instance.GetTimePlanning();
                if ((p != g_emTimePlanning.Free && p != g_emTimePlanning.Practice) && !freepractice)
                {
                    return false;
                }
            }
            else
            {
                // Free practice searches for another job at most once every 5 world seconds. It
                // returns false when the job found has a lower BehavioursSort than this job.
                if (World.Instance.TolSecond - newjobT >= 5)
                {
                    newjobT = World.Instance.TolSecond;
                    var j = Worker.JobEngine.TryFindJob();
                    if (j != null && j.BehavioursSort < BehavioursSort)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            bool InFactory = false;
            if (Worker.InBuilding == null || Worker.InBuilding.TagData.CheckTag("BasePractice") <= 0)
            {
                // Free practice searches for a building within 10, scheduled practice within 100.
                var f = Worker.map.Things.FindBuilding(Worker, freepractice ? 10 : 100, "BasePractice");
                if (f != null)
                {
                    InFactory = true;

                    int p = f.CheckWorkSpace(false);
                    list.Add(new ToilLockWorkSpace(f, p,false));
                    list.Add(ToilGoto.GotoThing(f, g_emPathEndMode.Touch, p));
                    list.Add(new ToilJump2Building(f, p,false));
                }
            }
            // Covers a worker already inside a practice building, for which no entry steps were
            // added.
            if(Worker.InBuilding != null &&  Worker.InBuilding.TagData.CheckTag("BasePractice") > 0)
            {
                InFactory = true;
            }

            if (!InFactory)
            {
                int pos = 0;
                {
                    var v = Worker.map.GetActivityScope();
                    pos = v[World.RandomRange(0, v.Count)];
                    //如果能到达就去.否则就原地修炼吧
                    if (Worker.CheckKeyStayOK(pos) && GridMgr.Inst.sqrDistance(pos, Worker.Key) <= 200 && Worker.map.CheckPath(Worker, pos, g_emPathEndMode.OnPos, true, true) != g_emPath.None)
                        list.Add(ToilGoto.GotoGrid(pos, g_emPathEndMode.OnPos));
                }

            }
            list.Add(new ToilBasePractice(freepractice));
            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
        }
        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }
    }
}
