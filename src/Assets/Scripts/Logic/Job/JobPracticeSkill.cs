/*
 * Has a worker practise a skill. OnEnterJob records the current practice mode in kind.
 * OnCheckFaildCondition, at most every 5 seconds, fails when the mode has moved to something other
 * than kind or None, except Practice while TouchNeck holds, or when a job with a smaller
 * BehavioursSort is found. GetToilList may walk to a random nearby grid, then adds
 * ToilPracticeSkill with a random argument. OnLeaveJob closes the shield view and jumps out of any
 * building.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobPracticeSkill : JobBase
    {
        [JsonProperty]
        private float newjobT;
        [JsonProperty]
        public g_emPracticeBehaviourKind kind;

        public JobPracticeSkill()
        {

        }

        #region Init
        protected override void OnInit(params object[] objs)
        {
            newjobT = 0f;
            kind = g_emPracticeBehaviourKind.None;
        }

       

        protected override void OnEnterJob(KStateQUnit unit)
        {
            base.OnEnterJob(unit);

            kind = Worker.PropertyMgr.Practice.PracticeMode;
        }
        #endregion

        #region Condition
        protected override bool OnCheckFaildCondition()
        {

            if (World.Instance.TolSecond - newjobT >= 5)
            {
                newjobT = World.Instance.TolSecond;


                // For example, with kind Skill, a move to Practice keeps the job only while
                // TouchNeck is true. A move to any other mode fails it.
                if (Worker.PropertyMgr.Practice.PracticeMode != kind && Worker.PropertyMgr.Practice.PracticeMode !=g_emPracticeBehaviourKind.None)
                {
                    if(Worker.PropertyMgr.Practice.PracticeMode!=g_emPracticeBehaviourKind.Practice || !Worker.PropertyMgr.Practice.TouchNeck)
                    {
                        return false;
                    }
                    
                }

                JobBase job = Worker.JobEngine.TryFindJob();

                if (null != job && job.BehavioursSort < BehavioursSort)
                    return false;
            }



            

            return true;
        }
        #endregion

        #region ToilList

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> toils = new List<ToilBase>();  int key = 0;

            var grids = Worker.map.GetActivityScope();
            key = grids[World.RandomRange(0, grids.Count)];

            //先从windowmap取可走的位置
            if (GridMgr.Inst.sqrDistance(key, Worker.Key) <= 400 && Worker.map.CheckPath(Worker, key, g_emPathEndMode.OnPos, true) != 0)
            {
                toils.Add(ToilGoto.GotoGrid(key));
            }

            // The argument comes from World.RandomRange(1, 4).
            toils.Add(new ToilPracticeSkill(World.RandomRange(1,4)));

            return toils;
        }

        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            Worker.view.CloseShield();
            Worker.JumpOutFromBuilding(false);
        }
        #endregion

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }
    }
}
