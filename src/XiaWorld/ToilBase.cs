/*
 * Base class for one step of an NPC job. It wraps a one-unit KStateQ whose enter, step and leave
 * callbacks route to the private EnterToil, StepToil and LeaveToil, which do shared bookkeeping
 * and then call the virtual On* hooks that subclasses override. A subclass reports success by
 * setting m_bDid, and LeaveToil turns that flag into Succeeded or Interrupt and raises
 * FinishEvent. Saving copies the queue state and then lets subclasses add fields. Loading needs
 * LoadSaveData first and AfterLoad later, so that subclasses can resolve saved IDs once the world
 * exists.
 */
using System;
using System.Collections.Generic;
using Helper;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// OptIn means only members marked [JsonProperty] go into JSON; npc, Job, Progress and the
    /// state queue do not, and the queue travels through SL_Toil instead.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class ToilBase: SLClassDataAddion<SL_Toil>
    {
        [JsonProperty]
        public g_emJobToilState State { get; private set; }

        [JsonProperty]
        public string Flag { get; private set; }

        /// <summary>
        /// Outcome flag that LeaveToil reads: true gives Succeeded, false gives Interrupt.
        /// Subclasses set it when their work completes, and StepToil clears it on a failed check or
        /// an exception.
        /// </summary>
        [JsonProperty]
        protected bool m_bDid;

        /// <summary>
        /// Story threshold, drawn from 0.1–0.9 on each enter; zero means it is disarmed.
        /// </summary>
        [JsonProperty]
        public float NpcStoryP { get; private set; }

        public float Progress { get; private set; }

        protected KStateQ state;

        public bool IsFinished
        {
            get { return State == g_emJobToilState.Succeeded || State == g_emJobToilState.Interrupt; }
        }

        public Npc npc { get; set; }
        public JobBase Job { get; set; }

        /// <summary>
        /// When true, subclasses ask for the toil to be saved in every case; the base answers
        /// false.
        /// </summary>
        public virtual bool AlwaysSave
        {
            get { return false; }
        }

        public ToilBase()
        {
            // The queue holds a single unit, so one toil is exactly one enter, a run of steps, and
            // one leave.
            state = new KStateQ(
                new List<KStateQUnit>()
                {
                    new KStateQUnit()
                    {
                        EnterState = EnterToil,
                        StateStep = StepToil,
                        LeaveState = LeaveToil,
                    }
                }, true);
        }

        public virtual string ToilAnimation
        {
            get { return null; }
        }

        public Npc GetActor()
        {
            return npc;
        }

        public ToilBase SetFlag(string name)
        {
            Flag = name;
            return this;
        }

        public override SL_Toil GetSaveData()
        {
            SL_Toil data = new SL_Toil();
            // The queue state is stored before the hook runs, so a hook that throws still leaves a
            // usable record; the exception is only logged.
            data.State = state;

            try
            {
                OnGetSaveData(data);
            }
            catch (Exception e)
            {
                KLog.Err(e.ToString());
            }
            return data;
        }

        public void SetProgress(float p)
        {
            // Progress is clamped to 0–1, but the story check uses the raw p.
            Progress = UnityEngine.Mathf.Clamp(p, 0.0f, 1.0f);

            // Example: NpcStoryP 0.4 and SetProgress(0.45) fires the story and zeroes the
            // threshold, so later calls cannot fire it again during this run.
            if (NpcStoryP > 0 && p >= NpcStoryP)
            {
                NpcStoryP = 0;
                OnNpcStoryTrigger();
            }
        }

        public override void LoadSaveData(SL_Toil data)
        {
            // The data is kept until AfterLoad because subclasses often hold only IDs of other
            // things, which can be looked up only after every thing has loaded.
            TempLoadData = data;
            state.LoadFrom(data.State);
            OnLoadSaveData(data);
        }

        protected SL_Toil TempLoadData;
        public void AfterLoad()
        {
            OnAfterLoad(TempLoadData);
            TempLoadData = null;
        }

        protected virtual void OnAfterLoad(SL_Toil data)
        {
        }

        protected virtual void OnGetSaveData(SL_Toil data)
        {
        }

        protected virtual void OnLoadSaveData(SL_Toil data)
        {
        }

        public virtual void OnAdd2Job()
        {
        }

        /// <summary>
        /// The queue decides which callback runs, so callers only feed it elapsed time.
        /// </summary>
        public void Step(float dt)
        {
            state.Step(dt);
        }


        /// <summary>
        /// Fails when the NPC is invalid, or when the job needs a command and the command it holds
        /// is no longer valid. The subclass hook runs only if both checks pass, and any exception
        /// counts as failure.
        /// </summary>
        private bool CheckCondition()
        {

            try
            {
                bool result = true;
                if (!npc.IsValid)
                {
                    result = false;
                }

                if (Job.CMD != null && Job.NeedCMD && !Job.CMD.IsValid())
                {
                    result = false;
                }

                if (!result)
                {
                    return false;
                }

                result = OnCheckCondition();
                return result;
            }
            catch (Exception e)
            {
                KLog.Err(e.ToString());
                return false;
            }

        }

        protected virtual bool OnCheckCondition()
        {
            return true;
        }

        protected virtual void OnEnterToil(KStateQUnit unit)
        {
        }

        /// <summary>
        /// The default finishes on the first step and marks it a success, so a subclass that must
        /// wait has to override this, even with an empty body.
        /// </summary>
        protected virtual void OnStepToil(float dt, KStateQUnit unit)
        {
            unit.IsFinished = true;
            m_bDid = true;
        }

        protected virtual void OnLeaveToil(KStateQUnit unit)
        {
        }

        protected virtual void OnNpcStoryTrigger()
        {
            NpcMgr.Instance.TriggerNpcStory("Normal", npc, null,null);
        }

        private void EnterToil(KStateQUnit unit)
        {
            // Keeps a second enter on an already running toil from redoing setup and redrawing the
            // story threshold.
            if (State == g_emJobToilState.Runing)
                return;

            npc.IsSleeping = false;

            if (!string.IsNullOrEmpty(ToilAnimation))
            {
                npc.PlayAnimation(ToilAnimation);
            }

            State = g_emJobToilState.Runing;
            // The story fires once, at a random point between 10% and 90% progress.
            NpcStoryP = World.RandomRange(0.1f, 0.9f);
            
            OnEnterToil(unit);
        }

        private void StepToil(float dt, KStateQUnit unit)
        {
            // A failed check ends the unit with m_bDid false, so the toil leaves as Interrupt.
            if (!CheckCondition())
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }

            try
            {
                OnStepToil(dt, unit);
            }
            catch (Exception e)
            {
                // LeaveToil is called here directly so that the state becomes Interrupt and
                // FinishEvent fires before the wrapped exception is rethrown. Its Runing guard
                // stops a second leave from the queue from repeating the work.
                LeaveToil(unit);
                unit.IsFinished = true;
                m_bDid = false;
                throw new ArgumentException("StepToil", e);
            }
        }

        public void InterruptToil()
        {
            // m_bDid is left as it is, so the outcome is whatever the subclass last set, which is
            // false unless it already succeeded.
            state.Jump2End();
        }

        public void FinishToil(bool did = true)
        {
            // The flag must be set before the jump, since the jump leads to LeaveToil, which reads
            // it.
            m_bDid = did;
            state.Jump2End();
        }

        public Action<ToilBase, g_emJobToilState> FinishEvent;
        private void LeaveToil(KStateQUnit unit)
        {
            // Leave logic runs only once per run, and never for a toil that was not entered.
            if (State != g_emJobToilState.Runing)
                return;

            OnLeaveToil(unit);

            State = m_bDid ? g_emJobToilState.Succeeded : g_emJobToilState.Interrupt;
            if (FinishEvent != null) FinishEvent(this, State);

            // Idle is restored only when the toil has an animation of its own, so toils that play
            // animations directly in their hooks are not reset here.
            if (!string.IsNullOrEmpty(ToilAnimation))
            {
                npc.PlayAnimation("Idle");
            }
        }

        public virtual string GetDesc()
        {
            return ToString();
        }

        public virtual string GetToilKey()
        {
            return "toil";
        }
    }
}
