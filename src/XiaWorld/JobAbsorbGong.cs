/*
 * Builds the step list for a worker absorbing from a target NPC named by a CommandAbsorbGong. The
 * target is copied from the command on init and again after load, rather than saved with the job.
 * The steps walk to the target, hold it in a facing pose whose animation depends on the command
 * def's Param, and then run ToilAbsorbGong. Leaving the job finishes the command.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobAbsorbGong : JobBase
    {

        Npc target = null;
        public JobAbsorbGong() { }

        protected override void OnInit(params object[] objs)
        {
            CommandAbsorbGong cmd = CMD as CommandAbsorbGong;
            target = cmd.target;
        }
        protected override void OnAfterLoad(SaveLoad.SL_Job data)
        {
            CommandAbsorbGong cmd = CMD as CommandAbsorbGong;
            target = cmd.target;
        }
        protected override void OnEnterJob(KStateQUnit unit)
        {
            // Releases every lock the command holds on the target before the steps begin.
            if (target != null) target.Lock.UnLockAllByOwner(CMD);

        }
        protected override bool OnCheckFaildCondition()
        {
            // A null target passes. Only a target that exists but is no longer valid returns
            // false.
            if (target != null )
            {
                if(!target.IsValid)
                    return false;
            }

            return true;
        }
        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            // With no target, or when the worker targets itself, only ToilAbsorbGong is added,
            // with no walk or pose.
            if(target != null&& target!=Worker)
            {
                list.Add(ToilGoto.GotoThing(target, g_emPathEndMode.Touch).SetMinDis(1));
                string ani = "dazuo";
                // Param 2 picks by sex and the opposite-sex flag: a female without
                // FLAG_OPPOSITESEXANI_F gets "ksShowme@F", a male without FLAG_OPPOSITESEXANI_M
                // gets "Bodybuilding", and either flag swaps the pair. Param 4 uses "kszdbeiji",
                // and any other Param keeps "dazuo".
                if (CMD.def.Param == 2)
                {
                    bool opposite = false;
                    if (target.Sex == g_emNpcSex.Female)
                    {
                        opposite = target.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_OPPOSITESEXANI_F);
                        ani = opposite ? "Bodybuilding" : "ksShowme@F";
                    }
                    else
                    {
                        opposite = target.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_OPPOSITESEXANI_M);
                        ani = !opposite ? "Bodybuilding" : "ksShowme@F";
                    }
                }
                if (CMD.def.Param == 4)
                {
                    ani = "kszdbeiji";
                }
                list.Add(new ToilFaceIdle(target.ID, Worker.ID, 99999,TFMgr.Get("被施法"), anim:ani));

            }
            list.Add(new ToilAbsorbGong(target));

            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            CMD.FinishCommand();
        }
        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }
        public override string GetDesc()
        {
            MagicDef def = PracticeMgr.Instance.GetMagicDef((string)CMD.WorkParam3);
            return def.DisplayName;

        }
    }
}
