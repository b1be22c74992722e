/*
 * Walks the teacher to the student named by the command, runs a face-idle toil pairing the student
 * with the teacher, and then teaches for 20 seconds. Only when the job completes does the student
 * learn the command's esoterica, with 0.5 passed as the amount, and only then is the command
 * finished.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //师父走到徒弟身边传授秘籍
    [JsonObject(MemberSerialization.OptIn)]
    public class JobTeachHim : JobBase
    {
        private const float TeachTime = 20f;

        private Npc Him
        {
            get { return ThingMgr.Instance.FindThingByID((CMD as CommandTeachHim).NpcID) as Npc; }
        }

        protected override void OnInit(params object[] objs)
        {
        }

        protected override bool OnCheckFaildCondition()
        {
            Npc him = Him;
            return him != null && him.IsValid && !him.IsDeath;
        }

        protected override List<ToilBase> GetToilList()
        {
            Npc him = Him;
            return new List<ToilBase>()
            {
                ToilGoto.GotoThing(him, g_emPathEndMode.Touch, 0, false, TFMgr.Get("前往")).SetMinDis(1),
                new ToilFaceIdle(him.ID, Worker.ID, 99999, TFMgr.Get("受教"), false, "dazuo"),
                new ToilIdle(TeachTime, false, TFMgr.Get("传道"), "chuangong1"),
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // Leaving before completion does nothing, so the command is not finished in that case.
            if (!Did || CMD == null)
                return;
            Npc him = Him;
            if (him != null && him.IsValid)
                him.PropertyMgr.Practice.LearnEsotericaEx((CMD as CommandTeachHim).EId, 0.5f);
            CMD.FinishCommand(false, false);
        }
    }
}
