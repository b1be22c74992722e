/*
 * Puts a worker to rest, optionally in the building passed as the command's WorkParam0. If the
 * worker is not already in that building, the job locks a work space, walks there and jumps in.
 * ToilTakeRest then runs, followed by ToilJump2Building(null, 0, true). The job cannot be
 * interrupted, fails when the worker cannot act, and on entry releases the worker's locks on a
 * pending "EatFood" command.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMoveToBed : JobBase
    {
        public JobMoveToBed()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            this.CantInterruptJob = true;
        }

        protected override bool OnCheckFaildCondition()
        {
            if (!this.Worker.CanDoAction)
            {
                return false;
            }
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();

            if (CMD != null)
            {
                BuildingThing tf = CMD.WorkParam0 as BuildingThing;
                // No building, or a worker already inside it, skips the lock, walk and jump, and
                // rest starts in place.
                if (tf != null && Worker.InBuilding != tf)
                {
                    int workSpace = tf.CheckWorkSpace();

                    list.Add(new ToilLockWorkSpace(tf, workSpace, false));
                    list.Add(ToilGoto.GotoThing(tf, g_emPathEndMode.Touch, workSpace));
                    list.Add(new ToilJump2Building(tf, workSpace));
                }
            }

            list.Add(new ToilTakeRest(true));
            // This jump toil with a null building runs after the rest toil ends.
            list.Add(new ToilJump2Building(null, 0, true));

            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
            {
 
            }
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            //停止吃饭
            var eat = Worker.CheckCommandSingle("EatFood");
            // Only the worker's own locks on the EatFood command are released; base OnEnterJob
            // runs afterwards.
            if (eat != null)
            {
                eat.UnLockAllByOwner(Worker);
            }
            base.OnEnterJob(unit);
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            
        }
    }
}
