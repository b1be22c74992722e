/*
 * Sends a worker off the map to explore and brings them back. The worker first flies to a
 * reachable node near a random map edge ("Leave") and then idles ("Back"). Finishing "Leave"
 * starts exploration, registers the worker with PlacesMgr for the command's place, and releases
 * the command. While "Back" runs, OnStepJob keeps calling LeaveMapExplore; when "Back" finishes,
 * the worker loses Ling and gets a "Backing" toil to a drop-off building or a random spot. The
 * serialized backing and point flags let OnStepJob end the job after a random return, and
 * OnLeaveJob clears the flags set on entry.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobLeave2Explore: JobBase
    {
        /// <summary>
        /// backing becomes true when a "Backing" toil begins. point becomes true when the return
        /// targets a drop-off building, and that stops OnStepJob from ending the job early.
        /// </summary>
        [JsonProperty]
        bool backing;
        [JsonProperty]
        bool point;

        public JobLeave2Explore()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            // Both flags start false, so a fresh job always goes through "Leave" and "Back" before
            // any return logic applies.
            this.CantInterruptJob = true;
            backing = false;
            point = false;
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override void OnAfterLoad(SL_Job data)
        {
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> toils = new List<ToilBase>();

            int goto_grid = 0;
            // x is the offset along an edge, drawn between 30% and 60% of the grid size. For
            // example, Size 200 passes the bounds 60 and 120.
            int x = World.RandomRange((int)(GridMgr.Inst.Size * 0.3f), (int)(GridMgr.Inst.Size * 0.6f));
            int side = World.RandomRange(0, 4);

            // Each pass maps side + i onto an edge case, with 4, 5 and 6 becoming 1, 2 and 3; side
            // 2 gives cases 2, 3, 1 and 2. Cases 0 and 1 fix the first coordinate at 0 or Size -
            // 1, and cases 2 and 3 fix the second.
            for (int i = 0; i < 4; i++)
            {
                int iside = side + i;
                if (iside >= 4)
                    iside -= 3;

                int key = 0;
                switch (iside)
                {
                    case 0:
                        key = GridMgr.Inst.P2Key(0, x + i, false);
                        break;
                    case 1:
                        key = GridMgr.Inst.P2Key(GridMgr.Inst.Size - 1, x + i, false);
                        break;
                    case 2:
                        key = GridMgr.Inst.P2Key(x + i, 0, false);
                        break;
                    case 3:
                        key = GridMgr.Inst.P2Key(x + i, GridMgr.Inst.Size - 1, false);
                        break;
                }
                // goto_grid is overwritten on every pass, so after the loop it holds the key from
                // the last pass, which uses offset x + 3.
                goto_grid = key;
            }

            // A key of 0 adds no "Leave" toil, leaving only the "Back" idle.
            if (goto_grid > 0)
            {
                // DoAroundKey walks nodes around the edge key with 25 as its range argument. The
                // callback returns false at the first node CheckPath reports reachable, after
                // storing it. If no node qualifies, goto_grid keeps the edge key.
                GridMgr.Inst.DoAroundKey(goto_grid, 25, (int index, int node) =>
                {
                    if (Worker.map.CheckPath(Worker, node, g_emPathEndMode.OnPos) > 0)
                    {
                        goto_grid = node;
                        return false;
                    }
                    return true;
                });

                var gotoToil = ToilGoto.GotoGrid(goto_grid, g_emPathEndMode.OnPos);
                gotoToil.justfly = true;
                gotoToil.SetFlag("Leave");
                toils.Add(gotoToil);
                gotoToil.FogFind = false;
            }

            // The command must be a CommandGoMapExplore. Its istary chooses between the two idle
            // description texts.
            CommandGoMapExplore c = CMD as CommandGoMapExplore;

            // The idle is created with -1 as its duration and flagged "Back"; OnStepJob and
            // OnToilFinish both key on that flag.
            var idleToil = new ToilIdle(-1, false, c.istary?TFMgr.Get("驻扎"): TFMgr.Get("历练中"));
            idleToil.SetFlag("Back");
            toils.Add(idleToil);

            return toils;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // Undoes OnEnterJob: MapExploring was set with SetSpecialFlag, and FLAG_CANNOT_UNEQUPT
            // was added with AddSpecialFlag.
            Worker.RemoveSpecialFlag(g_emNpcSpecailFlag.MapExploring);
            Worker.RemoveSpecialFlag(g_emNpcSpecailFlag.FLAG_CANNOT_UNEQUPT);
            //松口掉落
            if (Worker.DropAllAwardItem())
            {
                // The drop message is posted only when DropAllAwardItem returned true, through
                // MsgMgr or MessageMgr depending on UseOldMessage.
                if (MessageMgr.UseOldMessage)
                    MsgMgr.Instance.AddMsg(48, Worker, null, Worker.Key);
                else
                    MessageMgr.Instance.AddMessage(42, new List<Thing>() { Worker }, null, -1, Worker.Key);
            }
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            Worker.SetSpecialFlag(g_emNpcSpecailFlag.MapExploring, 1);
            Worker.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_CANNOT_UNEQUPT, 1);
        }

        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            // A random return ends the job once its "Backing" toil has begun and the worker's key
            // is inside the activity scope. CheckWaitDie runs after FinishJob, and the early
            // return skips the "Back" check below.
            if (!point && backing && Worker.map.IsInActivityScope(Worker.Key))
            {
                FinishJob();
                Worker.PropertyMgr.BodyData.CheckWaitDie();
                return;
            }
            ToilBase toil = GetCurToil();
            // LeaveMapExplore is called on every step while the current toil is the "Back" idle
            // and the worker is not hidden.
            if (toil != null && toil.Flag == "Back" && !Worker.IsHide)
            {
                Worker.LeaveMapExplore();
            }
        }
        protected override void OnToilBegin(ToilBase toil)
        {
            if ( toil.Flag == "Backing" )
            {
                backing = true;
            }
        }
        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

            // Failed or interrupted toils add no follow-up.
            if (state != g_emJobToilState.Succeeded)
                return;

            if (toil.Flag == "Leave")
            {
                // As in other jobs, NeedCMD is cleared before the command is finished, so the job
                // carries on into "Back" without its command.
                Worker.EnterMapExplore();
                CommandGoMapExplore cmd = CMD as CommandGoMapExplore;
                PlacesMgr.Instance.AddNpcMapExplore(Worker, cmd.place, cmd.istary);
                NeedCMD = false;
                cmd.FinishCommand(false);
            }
            else if (toil.Flag == "Back")
            {
                // Finishing "Back" costs a random 10% to 30% of MaxLing; for example, MaxLing 1000
                // and a roll of 0.2 removes 200. goto_rand stays true unless a drop-off building
                // is found.
                bool goto_rand = true;
                // 扣掉奇遇体力
                Worker.AddLing(-Worker.MaxLing * World.RandomRange(0.1f, 0.3f));
                // A worker holding award items looks for a building with the "ExploreBackPlace"
                // search. If one is found, point is set, so this toil, not the activity-scope
                // check, ends the trip.
                if (Worker.AwardItems != null && Worker.AwardItems.Count > 0)
                {
                    // 找一下返回位置buiding
                    BuildingThing tf = Worker.map.Things.FindBuilding(Worker, 9999, null, 0, false, true, 0, 9999, null, "ExploreBackPlace", true);
                    if (tf != null)
                    {
                        goto_rand = false;

                        // 带回物品
                        var gotoToil = ToilGoto.GotoGrid(tf.Key, g_emPathEndMode.Touch, TFMgr.Get("放下收获"));
                        gotoToil.SetFlag("Backing");
                        this.AddToil(gotoToil);
                        point = true;
                        gotoToil.FogFind = false;
                    }
                }
                // Without items, or without such a building, the worker flies to a random walkable
                // key in the life area. If that key fails CheckGridWalkAble, a walkable neighbour
                // is used instead.
                if (goto_rand)
                {
                    int returnKey = Worker.map.GetRandomWalkAbleKeyinLifeArea();
                    if (!Worker.map.CheckGridWalkAble(returnKey, false))
                        returnKey = Worker.map.GetWalkableAround(returnKey);
                    var gotoToil = ToilGoto.GotoGrid(returnKey, g_emPathEndMode.Immediately);
                    gotoToil.justfly = true;
                    gotoToil.SetFlag("Backing");
                    this.AddToil(gotoToil);
                    gotoToil.FogFind = false;
                }
            }
        }
    }
}
