/*
 * Sends a worker to cultivate. GetToilList picks a practice building in this order: the worker's
 * own when it has a free workspace and a walkable touch grid, then one in the worker's room, then
 * any on the map. It locks a workspace, walks there and jumps in. With no building it may walk to
 * a random nearby grid. Either way it ends with ToilPractice. OnCheckFaildCondition checks for a
 * winning job at most every 5 seconds and checks the practice mode on every call unless isRest.
 * OnEnterJob clears FLAG_CANNOT_UNEQUPT.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobPractice : JobBase
    {
        [JsonProperty]
        private bool isRest;

        /// <summary>
        /// Not saved, so after a load it is 0 and the next call runs the throttled check at once.
        /// </summary>
        private float newjobT;
        public JobPractice()
        {

        }

        #region Init
        protected override void OnInit(params object[] objs)
        {
            isRest = false;
            newjobT = 0f; ;
            if (objs.Length>0)
            {
                // The optional first argument must be a bool.
                isRest = (bool)objs[0];
            }
        }
        #endregion

        #region Condition
        protected override bool OnCheckFaildCondition()
        {
            if( World.Instance.TolSecond - newjobT >= 5)
            {
                newjobT = World.Instance.TolSecond;
                JobBase job = Worker.JobEngine.TryFindJob();

                // A found job with a smaller BehavioursSort than this one wins.
                if (null != job && job.BehavioursSort < BehavioursSort)
                    return false;
            }
            

            // Outside the throttle, so it runs on every call. Rest practice skips it; otherwise
            // only Practice or None mode keeps the job.
            if(!isRest && Worker.PropertyMgr.Practice.PracticeMode != g_emPracticeBehaviourKind.Practice && Worker.PropertyMgr.Practice.PracticeMode != g_emPracticeBehaviourKind.None)
            {
                return false;
            }
            
           

            return true;
        }
        #endregion


        #region ToilList

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> toils = new List<ToilBase>();
            bool hasJiePan = false;

            BuildingThing jiePan = null;


            if (null != Worker.MyPractice)
            {
                // The worker's own building is used only when CheckWorkSpace(true) is positive and
                // a walkable touch grid exists from the worker's position.
                if (Worker.MyPractice.CheckWorkSpace(true)>0 && Worker.MyPractice.GetWalkAbleTouchGrid(Worker.Key, false, true) > 0)
                {
                    jiePan = Worker.MyPractice;
                }
            }

            if (jiePan == null && Worker.MyRoom !=null)
            {
                jiePan= Worker.MyRoom.FindBuilding(Worker, 9999, "Practice", 0, true, true, 0);
            }

            if(null == jiePan)
            {
                jiePan = Worker.map.Things.FindBuilding(Worker, 9999, "Practice");
            }
            

            if (null != jiePan)
            {
                hasJiePan = true;

                // The lock, walk and jump use this index whatever value it has.
                int ljbIndex = jiePan.CheckWorkSpace(false);

                toils.Add(new ToilLockWorkSpace(jiePan, ljbIndex, false));  //检查, 并且分配
                toils.Add(ToilGoto.GotoThing(jiePan, g_emPathEndMode.Touch, ljbIndex, false).SetFogFind(true));

                toils.Add(new ToilJump2Building(jiePan, ljbIndex, false));
            }



            if (false == hasJiePan)
            {
                int key = 0;
                var grids = Worker.map.GetActivityScope();
                key = grids[World.RandomRange(0, grids.Count)];

                //先从windowmap取可走的位置
                if (GridMgr.Inst.sqrDistance(key, Worker.Key) <= 400 && Worker.map.CheckPath(Worker, key, g_emPathEndMode.OnPos, true) != 0)
                {
                    toils.Add(ToilGoto.GotoGrid(key));
                }
            }

            toils.Add(new ToilPractice());


            return toils;
        }



        protected override void OnLeaveJob(KStateQUnit unit)
        {   //兜底方案
            Worker.JumpOutFromBuilding(false);
        }
        #endregion

        protected override void OnEnterJob(KStateQUnit unit)
        {
            // Cleared before the base entry logic runs.
            Worker.RemoveSpecialFlag(g_emNpcSpecailFlag.FLAG_CANNOT_UNEQUPT);
            base.OnEnterJob(unit);
        }



        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }
    }
}
