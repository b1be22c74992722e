/*
 * Puts a worker into a timed claustrophobic demon state, lasting between 300 and 600 seconds of
 * world time. The worker moves into a room and idles there. Entry adds the Demon health state, the
 * Sys_Demon modifier and a notice, and stores an absolute deadline. OnStepJob finishes the job
 * once TolSecond reaches that deadline, and leaving removes the state, the modifier and the notice
 * and adds a cooldown modifier.
 */
using XiaWorld.SaveLoad;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobDemonClaustrophobia : JobBase
    {
        /// <summary>
        /// This is an absolute TolSecond deadline. It is serialized so it persists across saving
        /// and loading.
        /// </summary>
        [JsonProperty]
        private float overtime;
        public JobDemonClaustrophobia()
        {

        }
        protected override void OnInit(params object[] objs)
        {
            // The job cannot be interrupted, and overtime stays 0 until OnEnterJob sets it.
            CantInterruptJob = true;
            overtime = 0;
        }


        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            float time = World.RandomRange(300,600);
            Worker.AddHealthState(g_emNpcHealthState.Demon);
            var mod = Worker.AddModifier("Sys_Demon", 1, false);
            mod.Name = TFMgr.Get("魔(幽闭)");
            // For example, a time of 450 entered at TolSecond 2000 gives overtime 2450, matching
            // the modifier's Duration of 450.
            overtime = Worker.world.TolSecond + time;
            mod.Duration =  time;
            if(MessageMgr.UseOldMessage)
                MsgMgr.Instance.AddMsg(ThingMsgType.NpcDesiease, Worker, TFMgr.Get("幽闭"));
            else
                MessageMgr.Instance.AddMessage(NoticeType.Demon,new List<Thing> {Worker},TFMgr.Get("幽闭"));
        }

        protected override List<ToilBase> GetToilList()
        {
            var toil = new List<ToilBase>();
            if(Worker.MyRoom != null) {
                int gk = Worker.MyRoom.RandomGrid();
                // The goto is added only when a path to the chosen grid exists. Otherwise the
                // worker idles where it stands.
                if (Worker.map.CheckPath(Worker, gk, g_emPathEndMode.OnPos) !=0)
                {
                    toil.Add(ToilGoto.GotoGrid(gk));
                }
            }
            else
            {
                // Without a room of its own, the worker is sent to a random space of the Room
                // area, and no path check is made first.
                int gk = AreaMgr.Instance.RandomAreaSpace("Room",Worker);
                toil.Add(ToilGoto.GotoGrid(gk));
            }
            // The idle is given a length of -1, and there is no OnToilFinish override. The end of
            // the job therefore comes from the deadline in OnStepJob.
            toil.Add(new ToilIdle(-1, false, TFMgr.Get("幽闭"),"fadai3",false));
            return toil;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
                CMD.FinishCommand();
            // This cleanup runs even when the job did not complete.
            Worker.RemoveHealthState(g_emNpcHealthState.Demon);
            Worker.RemoveModifier("Sys_Demon");
            Worker.AddModifier("SysDemonColdDown");
            
            if(MessageMgr.UseOldMessage)
                MsgMgr.Instance.RemoveMsg(ThingMsgType.NpcDesiease,Worker);
            else
                MessageMgr.Instance.RemoveMessage(NoticeType.Demon);
            
        }

        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            if (Worker.world.TolSecond >= overtime)
            {
                FinishJob();
            }
        }
        
        
    }
}
