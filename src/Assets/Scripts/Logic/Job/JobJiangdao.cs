/*
 * Has a worker give a lecture. If the worker stands on a building tagged Practice, GetToilList
 * locks a workspace in it and jumps in, then runs a 1-length idle and the 600-length lecture idle.
 * OnEnterJob turns the view to 180 and posts a 600-length SimpleAction listening command aimed at
 * the Disciple rank. OnAfterLoad restores the facing, and OnLeaveJob removes that command and the
 * Sys_Jianglingjiangdao modifier.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobJiangdao : JobBase
    {
        public JobJiangdao()
        {

        }

        protected override void OnInit(params object[] objs)
        { 

        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> toils = new List<ToilBase>();
            // Only the building on the worker's own grid counts; no wider search is made.
            BuildingThing building = Worker.map.Things.GetThingAtGrid( Worker.Key, g_emThingType.Building) as BuildingThing;

            if(null != building && building.TagData.CheckTag("Practice")>0)
            {
                int ljbIndex = building.CheckWorkSpace(false);

                // An index of 0 skips the lock and the jump, but the walk is still added with
                // index 0.
                if (ljbIndex > 0)
                    toils.Add(new ToilLockWorkSpace(building, ljbIndex, false));

                toils.Add(ToilGoto.GotoThing(building, g_emPathEndMode.Touch, ljbIndex, false));

                if(ljbIndex>0)
                   toils.Add(new ToilJump2Building(building, ljbIndex, false));
            }

            toils.Add(new ToilIdle(1, false, TFMgr.Get("准备讲道"), "dazuo", false, 0));
            toils.Add(new ToilIdle(600, false, TFMgr.Get("讲道"), "dazuo", false, 0).SetFlag("Begin"));

            return toils;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // Removes by name the SimpleAction command posted in OnEnterJob.
            Worker.RemoveCommand("SimpleAction");
            Worker.RemoveModifier("Sys_Jianglingjiangdao");   //去掉紧张灵气加成
        }

        protected override void OnAfterLoad(SaveLoad.SL_Job data)
        {
            base.OnAfterLoad(data);

            if (null != Worker.view)
            {
                // Facing lives on the view and is not saved, so it is set again after a load, as
                // in OnEnterJob.
                Worker.view.Face2Pos(180);
            }
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            base.OnEnterJob(unit);

            if (null != Worker.view)
            {
                Worker.view.Face2Pos(180);
            }

           // A listening command lasting 600, with Rank set to Disciple and NotOnce set.
           var cmd = Worker.AddSimpleActionCommand(600, "dazuo", TFMgr.Get("听讲"), "TingJiang");
            cmd.Rank = g_emNpcRank.Disciple;
            cmd.NotOnce = true;
        }

        protected override void OnToilBegin(ToilBase toil)
        {
            
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            
        }
    }
}
