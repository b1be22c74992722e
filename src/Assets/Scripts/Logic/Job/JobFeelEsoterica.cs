/*
 * Lets a worker contemplate an equipped esoterica to gain its experience. OnEnterJob forces the
 * Skill behaviour kind and ends the job at once if no esoterica is equipped. GetToilList may walk
 * to a random nearby grid, then idles for about 600 with the Doing flag. Once that toil starts,
 * OnStepJob drains the practice need and adds esoterica experience on every step until either stop
 * condition hits. OnCheckFaildCondition rechecks the practice mode and competing jobs at most
 * every 5 game seconds, and OnLeaveJob resets the behaviour kind.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobFeelEsoterica : JobBase
    {

        /// <summary>
        /// Game time of the last throttled check; saved so the throttle survives a load.
        /// </summary>
        [JsonProperty]
        private float newjobT;

        /// <summary>
        /// Set when the Doing toil begins and saved, so the experience gain in OnStepJob resumes
        /// after a load. It stays false during the walk.
        /// </summary>
        [JsonProperty]
        private bool doing;

        /// <summary>
        /// Alternative reading animations picked at random in GetToilList in place of "dazuo".
        /// </summary>
        string[] readbooks = new string[]
        {
            "Setbook",
            "Standbook"
        };

        public JobFeelEsoterica()
        {

        }

        protected override void OnInit(params object[] objs)
        {
            newjobT = 0;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            base.OnEnterJob(unit);
            // 因为修炼模式没法继续，所以强制切到心法
            Worker.PropertyMgr.Practice.SetBehavourKind(g_emPracticeBehaviourKind.Skill);

            // 穿心法
            if (Worker.Equip.GetEquip(g_emEquipType.Esoterica) == null)
            {
                // 不再穿心法了，但是还处于心法的修行模式，那就退下
                if (Worker.PropertyMgr.Practice.PracticeMode == g_emPracticeBehaviourKind.Skill)
                {
                    Worker.PropertyMgr.Practice.ChangeMode(g_emPracticeBehaviourKind.None);
                }

                // Without an equipped esoterica there is nothing to gain experience from, so the
                // job ends on entry.
                FinishJob();
                return;
            }
           
        }

        #region Cond

        protected override bool OnCheckFaildCondition()
        {

            // Throttle: the heavier checks run at most once per 5 game seconds. For example, with
            // newjobT 100 a call at 104 skips them and a call at 105 runs them and stores 105.
            // Because OnInit sets 0, the first call runs them at once.
            if( World.Instance.TolSecond - newjobT >= 5)
            {
                newjobT = World.Instance.TolSecond;


                // Fails when the practice mode is anything other than None or Skill.
                if(Worker.PropertyMgr.Practice.PracticeMode != g_emPracticeBehaviourKind.None && Worker.PropertyMgr.Practice.PracticeMode!= g_emPracticeBehaviourKind.Skill)
                {
                    return false;
                }

                JobBase job = Worker.JobEngine.TryFindJob();

                // A found job with a smaller BehavioursSort than this one wins and fails this job.
                if (null != job && job.BehavioursSort < BehavioursSort)
                    return false;
            }

            
            
            return true;
        }

        #endregion



        #region ToilList

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> toils = new List<ToilBase>();
            int key = 0;

            var grids = Worker.map.GetActivityScope();
            key = grids[World.RandomRange(0, grids.Count)];

            //先从windowmap取可走的位置
            if(GridMgr.Inst.sqrDistance(key, Worker.Key) <= 400 && Worker.map.CheckPath(Worker, key, g_emPathEndMode.OnPos, true) != 0 )
            {
                toils.Add(ToilGoto.GotoGrid(key));
            }

            string ani = "dazuo";

            // The reading animation requires the LostHand flag below 2, a Feeling body function
            // above 0.3 and a 50% roll.
            if (Worker.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand) < 2)
            {
                if(Worker.PropertyMgr.GetBodyFunction(g_emNpcBasePropertyType.Feeling) > 0.3f)
                {
                    if (World.RandomRate(0.5f))
                    {
                        ani = readbooks[World.RandomRange(0, readbooks.Length)];
                    }
                }
            }

            // The base length of 600 is scaled by 0.8 to 1.2, giving about 480 to 720.
            toils.Add(new ToilIdle(World.RandomRange(0.8f, 1.2f) * 600, false, TFMgr.Get("参悟"), ani, false, 0).SetFlag("Doing"));

            return toils;
        }

        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            if (!doing)
                return;

            // A practice need level of 3 or more ends the job before any further drain or gain.
            if(Worker.Needs.GetNeedLevel(g_emNeedType.Practice)>=3)
            {
                FinishJob();
                return;
            }

            // Drain and gain both scale with dt. For example, dt 0.5 subtracts 0.1 need and adds 1
            // experience.
            Worker.Needs.AddNeedValue(g_emNeedType.Practice, -0.2f* dt);

            // A true result from AddEsotericaExp ends the job.
            if (Worker.PropertyMgr.Practice.AddEsotericaExp(dt*2f, Worker))
            {
                FinishJob();
            }
        }

        protected override void OnToilBegin(ToilBase toil)
        {
            if (toil.Flag == "Doing")
            {
                doing = true;
            }
        }
        #endregion

        #region leave
        protected override void OnLeaveJob(KStateQUnit unit)
        {
            Worker.PropertyMgr.Practice.SetBehavourKind(g_emPracticeBehaviourKind.None);
            // Leaves any building the worker was in.
            Worker.JumpOutFromBuilding(false);
        }
        #endregion

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }
    }
}
