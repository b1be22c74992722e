/*
 * Makes another NPC idle facing a thing by starting a JobFaceIdle on them, then finishes its own
 * toil at once while the two jobs stay linked through events. When this job ends, the other NPC's
 * idle job is interrupted if it is still running. When the idle job ends first, this job is
 * finished on success and interrupted otherwise. IdleJobID is saved so the links can be rebuilt
 * after loading.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    //让另一个角色（npcid）面朝 faceid 发呆：本工作结束时对方不再发呆；对方发呆到时，本工作也完成。本Toil随即完成
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilFaceIdle : ToilBase
    {
        [JsonProperty]
        private int NpcID;

        [JsonProperty]
        private int FaceID;

        [JsonProperty]
        private float Keep;

        [JsonProperty]
        private string Desc;

        [JsonProperty]
        private bool Follow;

        [JsonProperty]
        private string Ani;

        [JsonProperty]
        private string Story;

        /// <summary>
        /// Id of the idle job started on the other NPC. It is 0 when no link is active.
        /// </summary>
        [JsonProperty]
        private int IdleJobID;

        public ToilFaceIdle()
        {
        }

        public ToilFaceIdle(int npcid, int faceid, float t, string desc, bool follow = false, string anim = null, string story = null)
        {
            NpcID = npcid;
            FaceID = faceid;
            Keep = t;
            Desc = desc;
            Follow = follow;
            Ani = anim;
            Story = story;
        }

        public override bool AlwaysSave
        {
            get { return true; }
        }

        protected override void OnAfterLoad(XiaWorld.SaveLoad.SL_Toil data)
        {
            // Event subscriptions are not serialized, so they are made again here. If the idle job
            // no longer exists, only this job's handler is attached.
            if (IdleJobID > 0)
            {
                Job.EventJobFinish += OnJobFinish;
                JobBase idle = JobMgr.Instance.FindJobByID(IdleJobID);
                if (idle != null)
                    idle.EventJobFinish += OnIdleFinish;
            }
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            Npc him = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
            Thing face = ThingMgr.Instance.FindThingByID(FaceID);
            if (him == null || !him.IsValid || him == npc)
            {
                // Targeting oneself counts as done, while a missing or invalid NPC counts as
                // failed.
                m_bDid = him == npc;
                unit.IsFinished = true;
                return;
            }
            JobBase job = JobMgr.Instance.CreateJob("JobFaceIdle", null, face, Keep, Desc, Ani, Follow);
            him.JobEngine.BeginJob(job);
            if (him.JobEngine.CurJob != job)
            {
                //对方正忙、不能停下，就不等他
                m_bDid = true;
                unit.IsFinished = true;
                return;
            }
            IdleJobID = job.ID;
            // Both sides subscribe, so whichever job ends first can end the other.
            Job.EventJobFinish += OnJobFinish;
            job.EventJobFinish += OnIdleFinish;
            if (!string.IsNullOrEmpty(Story))
                NpcMgr.Instance.TriggerNpcStory(Story, npc, him, him.GetName());
            m_bDid = true;
            unit.IsFinished = true;
        }

        //本工作结束时，对方也不再发呆
        private void OnJobFinish(JobBase job, g_emJobToilState state)
        {
            Npc him = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
            // The interrupt happens only if the NPC is still running this same idle job, not some
            // later job.
            if (him != null && him.JobEngine.CurJob != null && him.JobEngine.CurJob.ID == IdleJobID)
                him.JobEngine.InterruptJob("FaceIdleEnd", false);
            IdleJobID = 0;
        }

        private void OnIdleFinish(JobBase idle, g_emJobToilState state)
        {
            // Unsubscribes first so a finished idle job cannot call back again.
            idle.EventJobFinish -= OnIdleFinish;
            // The call is ignored when the link was cleared or now points at another job, or when
            // this job is gone or already finished.
            if (IdleJobID != idle.ID || Job == null || Job.IsFinished)
                return;
            IdleJobID = 0;
            if (state == g_emJobToilState.Succeeded)
                Job.FinishJob(true);
            else
                Job.InterruptJob("FaceIdle broken", false);
        }

        public override string GetDesc()
        {
            return Desc;
        }
    }
}
