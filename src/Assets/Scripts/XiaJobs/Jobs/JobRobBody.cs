/*
 * Sends the worker to a target NPC and runs a face-idle toil pairing the two, then channels for 10
 * seconds. On completion, the worker takes over the target's body. RobBody performs the takeover
 * itself and is public, so it can also be called directly.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //夺舍：走到目标身边施法，占据其身体
    [JsonObject(MemberSerialization.OptIn)]
    public class JobRobBody : JobBase
    {
        private Npc Target
        {
            get { return ThingMgr.Instance.FindThingByID((CMD as CommandRobBody).NpcID) as Npc; }
        }

        protected override void OnInit(params object[] objs)
        {
            CantInterruptJob = false;
        }

        protected override bool OnCheckFaildCondition()
        {
            Npc target = Target;
            return target != null && target.IsValid && !target.IsDeath;
        }

        protected override List<ToilBase> GetToilList()
        {
            Npc target = Target;
            return new List<ToilBase>()
            {
                ToilGoto.GotoThing(target, g_emPathEndMode.Touch, 0, false, TFMgr.Get("前往")).SetMinDis(1),
                new ToilFaceIdle(target.ID, Worker.ID, 99999, TFMgr.Get("被施法"), false, "dazuo"),
                new ToilIdle(10f, false, TFMgr.Get("夺舍"), "dazuo"),
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (!Did || CMD == null)
                return;
            Npc target = Target;
            // The level is read before the command is finished: 1 for the RobBodyHigh command
            // type, 0 for any other.
            int level = CMD.CommandType == "RobBodyHigh" ? 1 : 0;
            CMD.FinishCommand(false, false);
            if (target != null && target.IsValid)
                RobBody(Worker, target, level);
        }

        //npc 的神魂占据 target 的身体，原来的身体成为遗体
        public static void RobBody(Npc npc, Npc target, int level)
        {
            if (npc == null || target == null)
                return;
            // The target's current job is interrupted and replaced by a 10-second face-idle toward
            // the worker. The target then receives the worker, and the worker's own body becomes a
            // corpse. The achievement count rises only when the target belongs to the player.
            JobBase job = JobMgr.Instance.CreateJob("JobFaceIdle", null, npc, 10f, TFMgr.Get("被夺舍"));
            target.JobEngine.InterruptJob("RobBody", false);
            target.JobEngine.BeginJob(job);
            target.BeRobBody(npc, level);
            npc.ChangeToCorpse(false);
            if (target.IsPlayerThing)
                GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.RobBody_Count, 1);
        }
    }
}
