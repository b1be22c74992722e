/*
 * Runs another job as a child of the current one and lets its result decide this toil's outcome.
 * The child is registered at construction, started through the NPC's job engine on enter, and
 * watched through its EventJobFinish. The handler records success, removes the child and ends the
 * unit. Because the subscription is not saved, OnAfterLoad attaches it again from the saved JobID
 * while the toil is running.
 */
using Helper;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilDoJob: ToilBase
    {
        /// <summary>
        /// Zero means the child has already been removed from JobMgr.
        /// </summary>
        [JsonProperty]
        public int JobID;

        private JobBase ToilJob;

        public ToilDoJob()
        {
        }
        public ToilDoJob(JobBase job)
        {
            ToilJob = job;
            JobID = job.ID;
            // Registered at once, so the child can be found by JobID even before the toil runs.
            JobMgr.Instance.RegisterJob(ToilJob);
        }

        public override bool AlwaysSave
        {
            get { return true; }
        }

        protected override void OnAfterLoad(XiaWorld.SaveLoad.SL_Toil data)
        {
            if (JobID > 0)
            {
                ToilJob = JobMgr.Instance.FindJobByID(JobID);

                // The handler is attached again only while running; other states do not wait on
                // the child.
                if (ToilJob != null && State == g_emJobToilState.Runing)
                {
                    ToilJob.EventJobFinish += OnEventCurJobFinish;
                }
            }
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            // An NPC that cannot act ends the unit with m_bDid false, so the toil leaves as
            // Interrupt without starting the child.
            if (!npc.CanDoAction)
            {
                unit.IsFinished = true;
                return;
            }

            ToilJob.EventJobFinish += OnEventCurJobFinish;
            npc.JobEngine.BeginChildJob(ToilJob, Job);
        }

        private void OnEventCurJobFinish(JobBase finishjob, g_emJobToilState jobstate)
        {
            // The handler must only see its own child finish.
            GException.G_Assert(finishjob == ToilJob);
            ToilJob.EventJobFinish -= OnEventCurJobFinish;
            JobMgr.Instance.RemoveJob(ToilJob);
            JobID = 0;
            if (jobstate == g_emJobToilState.Succeeded)
            {
                m_bDid = true;
            }
            else
            {
                m_bDid = false;
            }

            // Ends the single queue unit from outside the step loop, so the queue goes on to
            // LeaveToil.
            state.CurState.IsFinished = true;
        }

        /// <summary>
        /// Empty on purpose: it replaces the base default, which would finish at once, so only the
        /// child's finish event ends the unit.
        /// </summary>
        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            // If this toil leaves first, the child is interrupted rather than left running.
            if (ToilJob != null && !ToilJob.IsFinished)
            {
                ToilJob.InterruptJob("Parent leave");
            }

            JobMgr.Instance.RemoveJob(ToilJob);
            JobID = 0;
        }
        public override string GetDesc()
        {
            if (ToilJob != null)
            {
                return ToilJob.GetDesc();
            }
            return string.Empty;
        }
    }
}
