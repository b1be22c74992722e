/*
 * Carries an NPC. The worker goes to the command's owner NPC, picks it up, walks to the command's
 * Target grid and runs ToilPickUpNpc(null, true) there. The command is finished whenever the job
 * is left.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMoveNpc : JobBase
    {
        public JobMoveNpc()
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
            return new List<ToilBase>()
            {
                ToilGoto.GotoThing(CMD.OwnerThing, g_emPathEndMode.Touch, 0, false, TFMgr.Get("前往")),
                new ToilPickUpNpc(CMD.OwnerThing as Npc),
                ToilGoto.GotoGrid((CMD as CommandMoveNpc).Target, g_emPathEndMode.OnPos),
                new ToilPickUpNpc(null, true),
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // FinishCommand runs regardless of Did, so an interrupted carry also finishes the
            // command.
            CMD.FinishCommand(false, false);
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            
        }
    }
}
