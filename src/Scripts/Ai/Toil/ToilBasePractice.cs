/*
 * Meditation. Each tick the NPC either practises its Gong or, without one, gains ZhuJi at its
 * Potential rate and is flagged as having done base practice. In both cases it gains tree
 * experience at half a point per second. The practice behaviour is set on enter and cleared on
 * leave. The session length is drawn once at construction, and a scheduled session checks every 5
 * seconds for a job that ranks before it and yields to that job.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    //基础修炼：打坐一段时间，积累感悟
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilBasePractice : ToilBase
    {
        /// <summary>
        /// True for free practice, which skips the check for higher-ranked jobs.
        /// </summary>
        [JsonProperty]
        private bool freepractice;

        /// <summary>
        /// Total length in seconds. It is saved, so a loaded toil keeps the duration it drew.
        /// </summary>
        [JsonProperty]
        private float keeptime;

        /// <summary>
        /// Time of the last job check. It is not saved, so it starts at 0 after loading.
        /// </summary>
        private float newjobT;

        public ToilBasePractice()
        {
        }

        public ToilBasePractice(bool free)
        {
            freepractice = free;
            // Free practice lasts 96 to 144 seconds, and scheduled practice 240 to 360.
            keeptime = World.RandomRange(0.8f, 1.2f) * (free ? 120f : 300f);
        }

        public override string ToilAnimation
        {
            get { return "dazuo"; }
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            npc.PropertyMgr.Practice.SetBehavourKind(g_emPracticeBehaviourKind.Practice);
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            //守作息的修炼（JobBasePractice 不看别的活）也每隔几秒看有没有排在修炼前面的事（玩家的命令等），有就收功让路
            if (!freepractice && World.Instance.TolSecond - newjobT >= 5)
            {
                newjobT = World.Instance.TolSecond;
                JobBase newjob = npc.JobEngine.TryFindJob();
                // A lower BehavioursSort comes first. The toil then ends without setting m_bDid.
                if (newjob != null && newjob.BehavioursSort < Job.BehavioursSort)
                {
                    unit.IsFinished = true;
                    return;
                }
            }
            if (npc.PropertyMgr.Practice.Gong != null)
            {
                npc.PropertyMgr.Practice.DoPractice(dt);
            }
            else
            {
                //外门弟子打坐积累筑基值，满了才能晋升内门；当天打坐过的，过日时筑基值不减 (NpcEvent.OnDayChange)
                npc.PropertyMgr.Practice.AddZhuJi(npc.PropertyMgr.Practice.Potential * dt);
                npc.SetSpecialFlag((int)g_emNpcSpecailFlag.FLAG_BASEPRACTICE);
            }
            npc.PropertyMgr.Practice.AddTreeExp(dt * 0.5f);
            // Progress is elapsed time over the drawn length. For example, 150 of 300 seconds
            // shows half.
            SetProgress(unit.keeptime / keeptime);
            if (unit.keeptime >= keeptime)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            npc.PropertyMgr.Practice.SetBehavourKind(g_emPracticeBehaviourKind.None);
        }

        public override string GetToilKey()
        {
            return "practice";
        }

        public override string GetDesc()
        {
            return TFMgr.Get("修炼");
        }
    }
}
