/*
 * Puts a worker into a timed demon state in which it wanders and idles until a world-time deadline
 * passes. OnEnterJob picks the duration, adds the Demon health state and the Sys_Demon modifier,
 * and posts a notice. After each idle, OnToilFinish appends another short wander and idle, and
 * OnStepJob ends the job once the deadline is reached. OnLeaveJob undoes the state and the
 * modifier, adds a cooldown modifier, and removes the notice.
 */
using XiaWorld.SaveLoad;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobDemonBlank : JobBase
    {
        /// <summary>
        /// This is an absolute value of Worker.world.TolSecond, not a remaining time, and it is
        /// serialized so the deadline survives saving and loading.
        /// </summary>
        [JsonProperty]
        private float overtime;
        public JobDemonBlank()
        {

        }
        protected override void OnInit(params object[] objs)
        {
            // The job is marked as one that cannot be interrupted, so it runs until the deadline
            // finishes it.
            CantInterruptJob = true;
            overtime = 0;
        }


        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            // For example, a time of 700 entered at TolSecond 1000 gives overtime 1700, and the
            // modifier gets a Duration of 700 to match.
            float time = World.RandomRange(600,1500);
            overtime = Worker.world.TolSecond + time;
            Worker.AddHealthState(g_emNpcHealthState.Demon);
            var mod = Worker.AddModifier("Sys_Demon", 1, false);
            mod.Name = TFMgr.Get("魔(茫然)");
            mod.Duration =  time;
            if(MessageMgr.UseOldMessage)
                MsgMgr.Instance.AddMsg(ThingMsgType.NpcDesiease, Worker, TFMgr.Get("茫然"));
            else
                MessageMgr.Instance.AddMessage(NoticeType.Demon,new List<Thing> {Worker},TFMgr.Get("茫然"));
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>()
            {
                new ToilIdle(5, false, TFMgr.Get("茫然"),"fadai2",false)
                
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
                CMD.FinishCommand();
            // These cleanup steps run whether or not the job completed, while FinishCommand is
            // called only when Did is set and a command exists.
            Worker.RemoveHealthState(g_emNpcHealthState.Demon);
            Worker.RemoveModifier("Sys_Demon");
            Worker.AddModifier("SysDemonColdDown");
            
            if(MessageMgr.UseOldMessage)
                MsgMgr.Instance.RemoveMsg(ThingMsgType.NpcDesiease,Worker);
            else
                MessageMgr.Instance.RemoveMessage(NoticeType.Demon);
            
        }

        /// <summary>
        /// Keeps the job going by adding toils after each one finishes. It picks a random grid with
        /// PathCost of at most 4 and skips the goto when the search returns 0, but always adds
        /// another 5-second idle.
        /// </summary>
        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            int g = Worker.map.Terrain.RandomTerrain(Worker.Key,(def, i) =>
            {
                if (def.PathCost > 4)
                    return false;
                return true;
            },true,2,10);
            if (g != 0)
            {
                AddToil(ToilGoto.GotoGrid(g));
            }

            AddToil(new ToilIdle(5, false, TFMgr.Get("茫然")));
        }

        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            // This is the only place shown that ends the job.
            if (Worker.world.TolSecond >= overtime)
            {
                FinishJob();
            }
        }
        
        
    }
}
