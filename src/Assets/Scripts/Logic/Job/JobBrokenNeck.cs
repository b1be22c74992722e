/*
 * Drives a worker through a cultivation breakthrough. OnInit reads the target grid and an optional
 * building from the CommandBrokenNeck, plus an optional god flag. GetToilList builds the route: it
 * locks a workspace, fetches any required item missing from the bag, moves into the building or
 * onto the grid, and then either runs three flagged idles (god) or runs ToilBrokenNeck with a
 * short idle. OnToilBegin and OnToilFinish react to the God1 to God3 flags to start the watching
 * action, spawn an effect, hide the view and finally call BrokenNeck. OnEnterJob sets the
 * BrokenNeck special flag and OnLeaveJob clears it and finishes the command.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobBrokenNeck : JobBase
    {
        /// <summary>
        /// This field and key carry no JsonProperty, so under OptIn serialization they are not
        /// saved; only OnInit sets them.
        /// </summary>
        BuildingThing building;
        private int key;

        /// <summary>
        /// Saved, so the god or normal branch chosen in GetToilList and passed to BrokenNeck stays
        /// the same after a load.
        /// </summary>
        [JsonProperty]
        private bool god;
        public JobBrokenNeck()
        {

        }

        protected override void OnInit(params object[] objs)
        {
            var cmd = CMD as CommandBrokenNeck;
            key = cmd.targetkey;
            building = (BuildingThing)ThingMgr.Instance.FindThingByID(cmd.buildingID);
            god = false;
            // The optional first argument must be a bool; any other type makes the cast throw.
            // With no arguments, god stays false.
            if (objs.Length > 0)
            {
                god = (bool)objs[0];
            }


        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> toils = new List<ToilBase>();

            // Stays 0 when no workspace lock is needed. The same index is reused by the goto and
            // jump toils below.
            int jpIndex = 0;
            if (building != null && Worker.InBuilding != building)
            {
                jpIndex = building.CheckWorkSpace(false);
                toils.Add(new ToilLockWorkSpace(building, jpIndex, false));
            }

            GongStageNeck cur_neck_stage_data = Worker.PropertyMgr.Practice.CurNeck;

            // For each cost entry, a matching item in the bag is enough. Otherwise the map is
            // searched within 9999 and a JobObtainThing sub-job for one item is queued. A missing
            // map item trips the assert.
            if (cur_neck_stage_data.ItemCost != null)
            {
                //可选Item检查
                foreach (var item_cost in cur_neck_stage_data.ItemCost)
                {
                    // 先从背包中找任何可用物品
                    int number;
                    if (Worker.Bag.FindItem(item_cost.name, 1, out number, false, item_cost.tag, item_cost.minlevel, item_cost.maxlevel) != null)
                    {
                        continue;
                    }

                    var it = Worker.map.Things.FindItem(Worker, 9999, item_cost.name, 0, true, item_cost.tag, item_cost.minlevel, item_cost.maxlevel);

                    GException.G_Assert(it != null);
                    JobBase job = JobMgr.Instance.CreateJob("JobObtainThing", null, false, 0, it, 1);
                    toils.Add(new ToilDoJob(job));
                }
            }

            // Uses the same condition as the workspace lock above, so the lock, the walk to the
            // building and the jump always appear together. Otherwise the worker walks to the
            // target grid.
            if (building != null && Worker.InBuilding != building)
            {
                toils.Add(ToilGoto.GotoThing(building, g_emPathEndMode.Touch, jpIndex, false));
                toils.Add(new ToilJump2Building(building, jpIndex, false));
            }
            else
            {
                toils.Add(ToilGoto.GotoGrid(key));
            }

            //破境
            if (god)
            {
                // The idle lengths are 110, 3 and 5. Their flags are what OnToilBegin and
                // OnToilFinish match on.
                toils.Add(new ToilIdle(110, false, TFMgr.Get("感悟天地"), "dazuo", false, 0).SetFlag("God1"));
                toils.Add(new ToilIdle(3, false, TFMgr.Get("飞升"), "dazuo", false, 0).SetFlag("God2"));
                toils.Add(new ToilIdle(5, false, TFMgr.Get("飞升"), "dazuo", false, 0).SetFlag("God3"));
            }
            else
            {
                toils.Add(new ToilBrokenNeck());
                toils.Add(new ToilIdle(5, false, TFMgr.Get("感悟天地"), "dazuo", false, 0));
            }
          

            return toils;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            Worker.RemoveSpecialFlag(g_emNpcSpecailFlag.BrokenNeck);
            CMD.FinishCommand();
        }

        /// <summary>
        /// All three flag checks require Succeeded, so a failed or interrupted God toil triggers
        /// none of these effects.
        /// </summary>
        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (toil.Flag == "God2" && state == g_emJobToilState.Succeeded)
            {
                Worker.view.SetVisable(false);
            }
            if (toil.Flag == "God3" && state == g_emJobToilState.Succeeded)
            {
                // On the god path this is the step that applies the breakthrough. The normal path
                // leaves that to ToilBrokenNeck.
                Worker.PropertyMgr.Practice.BrokenNeck(god);
            }

            if (toil.Flag == "God1" && state == g_emJobToilState.Succeeded)
            {
                EffectPool.Instance.GetEffect(10004, Worker.Pos, 10f);
            }
        }


        protected override void OnToilBegin(ToilBase toil)
        {
            if (toil.Flag == "God1")
            {
                // Starts the watching action when the long God1 idle begins, tied to this command.
                Worker.AddSimpleActionCommand(120, "ketou", TFMgr.Get("观礼"), "God", 0, CMD);
            }
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            // Drops every lock on the building owned by this command.
            if (building != null)
                building.Lock.UnLockAllByOwner(CMD);

            Worker.AddSpecialFlag(g_emNpcSpecailFlag.BrokenNeck, 1);

            var cur_neck_stage_data = Worker.PropertyMgr.Practice.CurNeck;
            // Only Thunder and God bottleneck kinds make the job uninterruptible. Every other kind
            // leaves CantInterruptJob false.
            CantInterruptJob = (cur_neck_stage_data.Kind == g_emGongBottleNeckType.Thunder || cur_neck_stage_data.Kind == g_emGongBottleNeckType.God);
        }
    }
}
