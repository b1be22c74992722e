/*
 * Hunting runs a nested "JobFight" job against the command's owner thing. When that fight succeeds
 * and the target's fight body no longer reports valid, OnToilFinish releases the command and
 * appends toils: walk up to the target, run the "_Kill" action if it is still alive, then
 * slaughter it. OnEnterJob adds or removes a worker message depending on whether the worker has a
 * weapon. _Kill is a static callback that a ToilDo reaches by its name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobHunting : JobBase
    {
        public JobHunting()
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
            // The only initial toil wraps a nested fight job on the command's owner thing. Its
            // "Fight" flag is how OnToilFinish recognizes when it ends.
            return new List<ToilBase>()
            {
                new ToilDoJob(JobMgr.Instance.CreateJob("JobFight", null, CMD.OwnerThing.ID, true)).SetFlag("Fight"),
            };
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            // An unarmed worker gets message 28 and an armed one has it removed. Both branches do
            // nothing while MessageMgr.UseOldMessage is set.
            if (Worker.Equip.NoWeapon())
            {
                if (!MessageMgr.UseOldMessage)
                    MessageMgr.Instance.AddMessage(28, new List<Thing>()
                    {
                        Worker,
                    });
            }
            else if (!MessageMgr.UseOldMessage)
            {
                MessageMgr.Instance.RemoveMessage(28, new List<Thing>()
                {
                    Worker,
                });
            }
            base.OnEnterJob(unit);
        }

        /// <summary>
        /// Reached through the ToilDo named "_Kill" added in OnToilFinish. The target is read from
        /// the command's owner thing and must be an Npc. It triggers the "Hunting" story, then
        /// kills the body with a cause text built from the worker's name.
        /// </summary>
        public static void _Kill(ToilDo data, bool did)
        {
            Npc npc = data.Job.CMD.OwnerThing as Npc;
            NpcMgr.Instance.TriggerNpcStory("Hunting", data.Job.Worker, npc, npc.GetName());
            npc.PropertyMgr.BodyData.Kill(string.Format(TFMgr.Get("被{0}屠宰"), data.Job.Worker.GetName()), false);
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && this.CMD != null)
            {
            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (toil.Flag == "Fight")
            {
                // The follow-up toils are added only after a successful fight whose target's
                // FB_IsVaild(null) returns false. Any other outcome adds nothing more.
                if (state == g_emJobToilState.Succeeded &&  CMD.OwnerThing.FightBody.FB_IsVaild(null) == false)
                {
                    // NeedCMD is cleared before the command is finished, and the rest of the hunt
                    // is appended as extra toils rather than ending the job here.
                    NeedCMD = false;
                    // 不能直接finish : 有可能在迎接 死亡动画!
                    CMD.FinishCommand(false, false);

                    ToilGoto toilGoto = ToilGoto.GotoThing(CMD.OwnerThing, g_emPathEndMode.Touch, 0, false, TFMgr.Get("前往"));
                    AddToil(toilGoto);
                    toilGoto.FogFind = false;

                    // If the target is already dead, the kill action is skipped and only the
                    // approach and the slaughter remain.
                    if (!CMD.OwnerThing.IsDeath)
                        AddToil(new ToilDo("_Kill", 2f, TFMgr.Get("击杀"), "kszdpugong4"));

                    AddToil(new ToilSlaughter(CMD.OwnerThing as Npc));
                }
            }
        }
    }
}
