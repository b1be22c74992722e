/*
 * Makes a worker go to the building behind the command and idle there for a while. It waits either
 * at a random walkable grid of the building's room or on a walkable grid touching the building.
 * The save, load, enter, leave, toil-finish, LockCommand and UnLockCommand overrides all have
 * empty bodies, so any base-class behaviour in them is not run.
 */
using XiaWorld.SaveLoad;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobAlarmbell : JobBase
    {
        public JobAlarmbell()
        {

        }
        protected override void OnInit(params object[] objs)
        {

        }


        protected override void OnGetSaveData(SL_Job data)
        {

        }


        protected override void OnAfterLoad(SL_Job data)
        {

        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        /// <summary>
        /// Asks the map for a walkable grid next to okey, starting from the worker's grid. When the
        /// result is zero or negative, it falls back to okey itself, so the goto aims at the
        /// building's own grid.
        /// </summary>
        public int GetWalkAbleTouchGrid(int okey)
        {
            var gk = Worker.map.GetWalkAbleTouchGrid(Worker.Key,okey);
            if (gk <= 0)
                gk = okey;
            return gk;
        }

        protected override List<ToilBase> GetToilList()
        {
            var toil = new List<ToilBase>();
            var b = CMD.OwnerThing as BuildingThing;
            int gkey = 0;
            // The room route is tried only when the building's room exists and is connected, and
            // then only 60% of the time.
            if (b.AtRoom != null && b.AtRoom.IsConnected && World.RandomRate(0.6f))
            {
                gkey = b.AtRoom.RandomGridWableAble(Worker);
                if (gkey > 0)
                {
                    toil.Add(ToilGoto.GotoGrid(gkey));
                }
            }
            // This runs when the room branch was skipped, or when it found no grid because
            // RandomGridWableAble returned zero or less.
            if (gkey <= 0)
            {
                gkey = GetWalkAbleTouchGrid(CMD.OwnerThing.Key);
                // The move lock plus a random minimum distance between 0 and 0.5 lets the worker
                // stop just short of the touching grid.
                toil.Add(ToilGoto.GotoGrid(gkey).SetMoveLock().SetMinDis(World.RandomRange(0,0.5f)));
            }
            // Whichever route was taken, the job ends with an idle lasting between 8 and 12.
            toil.Add(new ToilIdle(World.RandomRange(8,12), false, TFMgr.Get("不安")));
            return toil;
        }

        protected override void LockCommand()
        {
            
        }

        protected override void UnLockCommand()
        {
            
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {

        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did)
            {

            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            
        }
    }
}
