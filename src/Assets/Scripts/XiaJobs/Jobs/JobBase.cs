/*
 * Base of every job: a job runs an ordered list of toils inside a one-unit state queue whose
 * enter, step and leave callbacks are EnterJob, StepJob and LeaveJob. Init binds the definition,
 * command and parameters, and Start or LoadStart binds the worker. Step then advances one toil at
 * a time until the list runs out, a check fails, or a toil is interrupted. Ending goes through
 * End, FinishJob or InterruptJob and then LeaveJob, which interrupts the running toil, releases
 * command locks, runs subclass cleanup, sets Succeeded or Interrupt and raises EventJobFinish.
 * Saving keeps IDs rather than object references, and LoadStart resolves them again.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    //工作基类：由若干Toil组成，在状态队列中依次执行，直到完成或失败
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class JobBase : SLClassDataAddion<SL_Job>
    {
        [JsonProperty]
        public int ID { get; set; }

        [JsonProperty]
        private string m_sJobName;

        /// <summary>
        /// Saved alongside Worker; Worker itself is set again by Start or LoadStart.
        /// </summary>
        [JsonProperty]
        private int m_nWorkerID;

        /// <summary>
        /// ID of the command, or 0 when the job has none. It lets LoadStart find the command again,
        /// and it lets the checks notice a command that has vanished.
        /// </summary>
        [JsonProperty]
        private int m_nCMDID;

        [JsonProperty]
        public int ParentJobID { get; private set; }

        [JsonProperty]
        public string ParentAni { get; private set; }

        [JsonProperty]
        public g_emBehaviourWorkKind BehaviourWorkKind { get; set; }

        [JsonProperty]
        public int BehavioursSort { get; set; }

        [JsonProperty]
        public bool CantInterruptJob { get; set; }

        [JsonProperty]
        public bool NeedCMD { get; set; }

        [JsonProperty]
        public bool DontDrop { get; set; }

        [JsonProperty]
        public g_emJobToilState State { get; private set; }

        /// <summary>
        /// Outcome flag read by LeaveJob: true ends as Succeeded, false as Interrupt.
        /// </summary>
        [JsonProperty]
        protected bool m_bDid;

        [JsonProperty]
        private bool m_bLoveDone;

        /// <summary>
        /// Set once EnterJob has built the toils; LeaveJob runs subclass cleanup only after that.
        /// </summary>
        [JsonProperty]
        private bool m_bEntered;

        [JsonProperty]
        protected List<ToilBase> m_lisToils = new List<ToilBase>();

        /// <summary>
        /// Index of the current toil; a value past the end means every toil is done.
        /// </summary>
        [JsonProperty]
        protected int curTolisIndex;

        /// <summary>
        /// Not marked for JSON; GetSaveData and LoadSaveData carry its progress through SL_Job
        /// instead.
        /// </summary>
        protected KStateQ state;

        /// <summary>
        /// Holds the loaded data from LoadSaveData until LoadStart passes it to OnAfterLoad.
        /// </summary>
        protected SL_Job TempLoadData;

        public JobDef jobdef { get; private set; }

        public Npc Worker { get; private set; }

        public Command CMD { get; private set; }

        public event Action<JobBase, g_emJobToilState> EventJobFinish;

        public bool Did
        {
            get { return m_bDid; }
        }

        public bool IsFinished
        {
            get { return State == g_emJobToilState.Succeeded || State == g_emJobToilState.Interrupt; }
        }

        public JobBase()
        {
            // Jobs require a live command by default; a subclass may clear this partway through,
            // as JobCarry does.
            NeedCMD = true;
            state = new KStateQ(
                new List<KStateQUnit>()
                {
                    new KStateQUnit()
                    {
                        EnterState = EnterJob,
                        StateStep = StepJob,
                        LeaveState = LeaveJob,
                    }
                }, true);
        }

        public void Init(JobDef def, Command cmd, params object[] objs)
        {
            jobdef = def ?? new JobDef() { Name = GetType().Name };
            m_sJobName = jobdef.Name;
            CMD = cmd;
            m_nCMDID = cmd != null ? cmd.ID : 0;
            // A null objs becomes an empty array, so OnInit can check objs.Length without a null
            // test.
            OnInit(objs ?? new object[0]);
        }

        protected abstract void OnInit(params object[] objs);

        protected abstract List<ToilBase> GetToilList();

        protected virtual bool OnCheckFaildCondition()
        {
            return true;
        }

        protected virtual void OnEnterJob(KStateQUnit unit)
        {
        }

        protected virtual void OnStepJob(float dt, KStateQUnit unit)
        {
        }

        protected virtual void OnLeaveJob(KStateQUnit unit)
        {
        }

        protected virtual void OnToilBegin(ToilBase toil)
        {
        }

        protected virtual void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }

        protected virtual void OnGetSaveData(SL_Job data)
        {
        }

        protected virtual void OnAfterLoad(SL_Job data)
        {
        }

        public virtual string GetDesc()
        {
            ToilBase toil = GetCurToil();
            // A DisplayName in the def wins; otherwise the current toil describes itself, and the
            // class name is the last fallback.
            if (jobdef != null && !string.IsNullOrEmpty(jobdef.DisplayName))
                return jobdef.DisplayName;
            return toil != null ? toil.GetDesc() : GetType().Name;
        }

        public bool CanInterruptJob()
        {
            return !CantInterruptJob;
        }

        public void SetParentJob(JobBase parent)
        {
            //还没走第一步的父工作先进入(排好要做的几步),子工作做完回来时要有当前的一步
            if (parent != null)
                parent.state.Enter();
            // ParentJobID is 0 when there is no parent.
            ParentJobID = parent != null ? parent.ID : 0;
            ToilBase toil = parent != null ? parent.GetCurToil() : null;
            ParentAni = toil != null ? toil.ToilAnimation : null;
        }

        public ToilBase GetCurToil()
        {
            if (curTolisIndex < 0 || curTolisIndex >= m_lisToils.Count)
                return null;
            return m_lisToils[curTolisIndex];
        }

        public void AddToil(ToilBase toil)
        {
            // Binding comes before Add and OnAdd2Job, so the toil already knows its worker and job
            // when it is added.
            BindToil(toil);
            m_lisToils.Add(toil);
            toil.OnAdd2Job();
        }

        private void BindToil(ToilBase toil)
        {
            toil.npc = Worker;
            toil.Job = this;
            // Removing before adding keeps a single handler when a toil is bound twice, as
            // LoadStart does for saved toils.
            toil.FinishEvent -= ToilFinished;
            toil.FinishEvent += ToilFinished;
        }

        private void ToilFinished(ToilBase toil, g_emJobToilState s)
        {
            OnToilFinish(toil, s);
        }

        public void Start(Npc npc)
        {
            // jobdef is null here only when Init was skipped; the def is then looked up by class
            // name.
            if (jobdef == null)
            {
                jobdef = JobMgr.Instance.GetDef(GetType().Name) ?? new JobDef() { Name = GetType().Name };
                m_sJobName = jobdef.Name;
            }
            Worker = npc;
            m_nWorkerID = npc.ID;
            // From here on Step runs and LeaveJob does its cleanup; both check for Runing.
            State = g_emJobToilState.Runing;
            //一接下就锁住命令，同一轮里别的角色不会再接
            LockCommand();
        }

        public void LoadStart(Npc npc)
        {
            Worker = npc;
            m_nWorkerID = npc.ID;
            // The def is looked up by its saved name because jobdef itself is not saved.
            if (!string.IsNullOrEmpty(m_sJobName))
                jobdef = JobMgr.Instance.GetDef(m_sJobName);
            if (jobdef == null)
                jobdef = new JobDef() { Name = m_sJobName ?? GetType().Name };
            // A command ID of 0 means none; if the lookup finds nothing, CMD stays null and
            // CheckFaildCondition ends the job.
            if (m_nCMDID > 0)
                CMD = CommandMgr.Instance.FindCommandByID(m_nCMDID);
            for (int i = 0; i < m_lisToils.Count; i++)
            {
                BindToil(m_lisToils[i]);
                m_lisToils[i].AfterLoad();
            }
            // Subclasses restore extra fields here, after the worker, command and toils are bound
            // again.
            OnAfterLoad(TempLoadData ?? new SL_Job());
            TempLoadData = null;
        }

        public void Step(float dt)
        {
            if (State != g_emJobToilState.Runing)
                return;
            state.Step(dt);
        }

        public bool InterruptJob(string msg, bool checkInterrupt = true)
        {
            // A job that has already ended counts as interrupted, so callers get true.
            if (IsFinished)
                return true;
            // Returns false, without changing anything, when the job refuses interruption; passing
            // checkInterrupt as false overrides that.
            if (checkInterrupt && CantInterruptJob)
                return false;
            KLog.Dbg(string.Format("{0} Interrupt:{1}", GetType().Name, msg));
            ToilBase toil = GetCurToil();
            if (toil != null && toil.State == g_emJobToilState.Runing)
                toil.InterruptToil();
            End(false);
            return true;
        }

        public void FinishJob(bool did = true)
        {
            ToilBase toil = GetCurToil();
            if (toil != null && toil.State == g_emJobToilState.Runing)
                toil.FinishToil(did);
            End(did);
        }

        private void End(bool did)
        {
            m_bDid = did;
            // LeaveJob is also called directly. Its check for Runing makes a second call a no-op,
            // so cleanup and the finish event happen once.
            state.Jump2End();
            LeaveJob(null);
            // A job that never ran still stays Pause after LeaveJob, so its final state is set
            // here without cleanup or the event.
            if (State == g_emJobToilState.Pause)
                State = did ? g_emJobToilState.Succeeded : g_emJobToilState.Interrupt;
        }

        private bool CheckFaildCondition()
        {
            if (Worker == null || !Worker.IsValid)
                return false;
            // With NeedCMD set, a present command must be valid. A missing command fails only if
            // one was recorded (ID above 0); a job made without a command passes.
            if (NeedCMD && (CMD != null ? !CMD.IsValid() : m_nCMDID > 0))
                return false;
            return OnCheckFaildCondition();
        }

        private void EnterJob(KStateQUnit unit)
        {
            m_bEntered = true;
            // Toils are built on first entry, not at creation, so they use the world state at the
            // moment work begins. Null entries are skipped.
            List<ToilBase> toils = GetToilList();
            if (toils != null)
            {
                for (int i = 0; i < toils.Count; i++)
                {
                    if (toils[i] != null)
                        AddToil(toils[i]);
                }
            }
            OnEnterJob(unit);
        }

        private void StepJob(float dt, KStateQUnit unit)
        {
            // A failed check ends the unit as not done; LeaveJob then sets Interrupt.
            if (!CheckFaildCondition())
            {
                m_bDid = false;
                unit.IsFinished = true;
                return;
            }

            OnStepJob(dt, unit);
            // OnStepJob may end the job itself, and nothing more is stepped after that.
            if (unit.IsFinished || State != g_emJobToilState.Runing)
                return;

            ToilBase toil = GetCurToil();
            // Having no current toil, for example an empty list, ends the job as done.
            if (toil == null)
            {
                m_bDid = true;
                unit.IsFinished = true;
                return;
            }

            // A toil still in Pause has not started, so OnToilBegin fires exactly before its first
            // step.
            if (toil.State == g_emJobToilState.Pause)
                OnToilBegin(toil);
            toil.Step(dt);

            // The index moves only if the stepped toil is still the current one, so an index
            // changed during the step is not advanced again.
            if (toil.IsFinished && toil == GetCurToil())
            {
                if (toil.State == g_emJobToilState.Interrupt)
                {
                    m_bDid = false;
                    unit.IsFinished = true;
                    return;
                }
                // With three toils, finishing index 2 moves the index to 3, which is at least
                // Count, so the job ends as done.
                curTolisIndex++;
                if (curTolisIndex >= m_lisToils.Count)
                {
                    m_bDid = true;
                    unit.IsFinished = true;
                }
            }
        }

        private void LeaveJob(KStateQUnit unit)
        {
            // Runs only once: the State set below stops any further call.
            if (State != g_emJobToilState.Runing)
                return;

            ToilBase toil = GetCurToil();
            if (toil != null && toil.State == g_emJobToilState.Runing)
                toil.InterruptToil();

            UnLockCommand();
            //没开始做的工作，不用收尾
            if (m_bEntered)
            {
                try
                {
                    // Errors in subclass cleanup are logged and not rethrown, so locks, state and
                    // the finish event still go through.
                    OnLeaveJob(unit);
                }
                catch (Exception e)
                {
                    KLog.Err(e.ToString());
                }
            }

            // A failed job drops what the worker is holding, unless DontDrop keeps it.
            if (!m_bDid && !DontDrop && Worker != null && Worker.IsValid && Worker.ItemInHand != null)
                Worker.ClearHand();

            State = m_bDid ? g_emJobToilState.Succeeded : g_emJobToilState.Interrupt;
            if (EventJobFinish != null)
                EventJobFinish(this, State);
        }

        protected virtual void LockCommand()
        {
            if (CMD != null && CMD.m_cLock != null && Worker != null)
                CMD.m_cLock.Lock(Worker);
        }

        protected virtual void UnLockCommand()
        {
            // Releases every command lock held by this worker, not just the one taken in
            // LockCommand.
            if (CMD != null && Worker != null)
                CMD.UnLockAllByOwner(Worker);
        }

        public void RandomDamage()
        {
            // Does nothing when there is no worker or the def lists no damages.
            if (Worker == null || jobdef == null || jobdef.Damages == null || jobdef.Damages.Count == 0)
                return;
            GameDefine.RandomDamage(Worker, jobdef.Damages, 1f, jobdef.DisplayName);
        }

        //做喜欢的工作时心情变好，每个工作一次
        public void DoLoveJob()
        {
            if (m_bLoveDone || Worker == null)
                return;
            // A work kind with no mapped skill, or a skill the worker does not love (love of 0 or
            // less), gives no mood.
            g_emNpcSkillType skill = WorkSkill(BehaviourWorkKind);
            if (skill == g_emNpcSkillType.None || Worker.PropertyMgr.SkillData.GetSkillLove(skill) <= 0)
                return;
            // Set before the mood is added, so later calls within the same job return early.
            m_bLoveDone = true;
            Worker.AddMood("DoLoveJob", string.Empty);
        }

        private static g_emNpcSkillType WorkSkill(g_emBehaviourWorkKind kind)
        {
            switch (kind)
            {
                case g_emBehaviourWorkKind.Build: return g_emNpcSkillType.Building;
                case g_emBehaviourWorkKind.Cooking: return g_emNpcSkillType.Cooking;
                case g_emBehaviourWorkKind.Plant: return g_emNpcSkillType.Farming;
                // Plant and Cutoff both map to Farming, and Smithing and Sew both to Art; kinds
                // not listed give None.
                case g_emBehaviourWorkKind.Cutoff: return g_emNpcSkillType.Farming;
                case g_emBehaviourWorkKind.Mine: return g_emNpcSkillType.Mining;
                case g_emBehaviourWorkKind.Handwork: return g_emNpcSkillType.Manual;
                case g_emBehaviourWorkKind.Smithing: return g_emNpcSkillType.Art;
                case g_emBehaviourWorkKind.Sew: return g_emNpcSkillType.Art;
                case g_emBehaviourWorkKind.Treat: return g_emNpcSkillType.Medicine;
                case g_emBehaviourWorkKind.Hunting: return g_emNpcSkillType.Fight;
                case g_emBehaviourWorkKind.Xiulian: return g_emNpcSkillType.Qi;
            }
            return g_emNpcSkillType.None;
        }

        public override SL_Job GetSaveData()
        {
            SL_Job data = new SL_Job();
            // Saves the state queue's progress; toils and fields marked with JsonProperty are
            // written by the serializer.
            data.State = state;
            try
            {
                // A subclass error is logged, and the base data is still returned, so saving goes
                // on.
                OnGetSaveData(data);
            }
            catch (Exception e)
            {
                KLog.Err(e.ToString());
            }
            return data;
        }

        public override void LoadSaveData(SL_Job data)
        {
            TempLoadData = data;
            // Only the queue is restored here; binding the worker and command waits until
            // LoadStart.
            state.LoadFrom(data.State);
        }
    }
}
