/*
 * Runs the worker's side of helping a waiting NPC, the command's owner, picked by the command
 * def's Param: taking it in, giving help, expelling it, or persuading a visitor to stay. The
 * worker walks to the NPC, both face and talk for a Param-dependent time, and the results are
 * applied on leaving only if the job completed. helptype caches the NPC's HelperType flag on
 * entry, as set by JobWaitHelp, and chooses how a taken-in NPC is treated.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.Modifier;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobWalkerHelp : JobBase
    {

        [JsonProperty]
        int helptype=0;
        public JobWalkerHelp()
        { }
        protected override void OnInit(params object[] objs)
        {

        }
        protected override bool OnCheckFaildCondition()
        {
            return true;
        }
        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            list.Add(ToilGoto.GotoThing(CMD.OwnerThing, g_emPathEndMode.Touch).SetMoveLock(true).SetMinDis(1));
            string ani = "ksXL";
            // Step time and animation by Param: 1 uses "kskd" for 5 seconds, 2 "ksXL" for 10, 3
            // "ksjujue" for 5, 4 "ksXL" for 20, and any other "ksXL" for 5.
            float t = 5;
            switch (CMD.def.Param)
            {

                case 1:
                    ani = "kskd";
                    break;
                case 2:
                    ani = "ksXL";
                    t = 10;
                    break;
                case 3:
                    ani = "ksjujue";
                    break;
                case 4:
                    t = 20;
                    ani = "ksXL";
                    break;
            }
            // The NPC holds a facing pose with "ksYH" while the worker plays the chosen animation,
            // both for t seconds. The worker's idle is flagged "Doing" for OnToilBegin.
            list.Add(new ToilFaceIdle(CMD.OwnerThing.ID, Worker.ID, t,TFMgr.Get("交流"),true, "ksYH"));
            list.Add(new ToilIdle(t, false, null, ani).SetFlag("Doing"));

            return list;
        }
        protected override void OnEnterJob(KStateQUnit unit)
        {
            helptype = (CMD.OwnerThing as Npc).CheckSpecialFlag(g_emNpcSpecailFlag.HelperType);
        }
        protected override void OnLeaveJob(KStateQUnit unit)
        {

            // Results apply only when the job completed, and the command is finished before the
            // Param branch runs.
            if (Did&&CMD != null)
            {
                Npc target = CMD.OwnerThing as Npc;
                CMD.FinishCommand(false, false);
                switch (CMD.def.Param)
                {

                    case 1:
                        // Taking in an NPC whose HelperType was 3 gives it SysVistorModifier for
                        // 300 to 3000 seconds and a worker rank in the player camp, and adds 2 to
                        // GoodScore. Any other helper type drops its visitor flag, gains the
                        // JoinSchool mood and adds 1.
                        if (helptype == 3)
                        {
                            ModifierBase m = (target).AddModifier("SysVistorModifier");
                            if (m != null)
                            {
                                m.Duration = World.RandomRange(0.5f, 5) * 600f;
                            }
                            target.SetCamp(Fight.g_emFightCamp.Player);
                            target.ChangeRank(g_emNpcRank.Worker, true, true, true);
                            target.AddSpecialFlag(g_emNpcSpecailFlag.WaitHelping);
                            target.view.fogunit.enabled = true;
                            SchoolMgr.Instance.GoodScore += 2;
                        }
                        else
                        {
                            target.SetCamp(Fight.g_emFightCamp.Player);
                            target.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_ISVISTOR);
                            target.ChangeRank(g_emNpcRank.Worker, true, false, true);
                            target.AddMood("JoinSchool");
                            SchoolMgr.Instance.GoodScore += 1;
                            target.view.fogunit.enabled = true;
                        }

                        EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, target);
                        break;
                    case 2:
                        // Helping ends the walker's current job with "NotNeed", adds 1 to
                        // GoodScore and counts one help in the school data.
                        target.JobEngine.InterruptJob("NotNeed");
                        SchoolMgr.Instance.GoodScore += 1;
                        target.AddMood("WalkerBeHelp");
                        SchoolMgr.Instance.AddSchoolData(g_emSchoolData.Help, 1);
                        break;
                    case 3:
                        // A non-visitor is sent off by interrupting its job. A visitor becomes a
                        // Joiner in the friend camp with its fog unit turned off.
                        if (!target.IsVistor)
                        {
                            target.JobEngine.InterruptJob("NotNeed");
                            target.AddMood("WalkerBeKick");
                        }
                        else
                        {
                            target.ChangeRank(g_emNpcRank.Joiner, true, false, true);
                            target.SetCamp(Fight.g_emFightCamp.Friend);
                            if (target.view != null)
                                target.view.fogunit.enabled = false;
                            target.AddMood("WalkerBeKick");
                        }
                        break;
                    case 4:
                        // Persuasion succeeds with chance p = base social success × real mood ÷
                        // (stage² × 25). For example, stage 2 gives a divisor of 100, so a base of
                        // 1 and a mood of 50 give 0.5. Stage 0 would make the divisor zero, so it
                        // is replaced by 1.
                        float joinProbability = target.PropertyMgr.Practice.LogicStage * target.PropertyMgr.Practice.LogicStage * 25;
                        if (joinProbability == 0) joinProbability = 1;
                        float p = Worker.GetProperty("SocialContactBaseSuccess") * target.PropertyMgr.MoodData.RealMoodValue / joinProbability;
                        if(World.RandomRate(p))
                        {
                            target.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_ISVISTOR);
                            var mod = target.PropertyMgr.FindModifier("SysVistorModifier") as Modifier_Vistor;
                            if(mod != null)
                            {
                                mod.Join = true;
                            }
                            target.RemoveModifier("SysVistorModifier");
                            // A disciple keeps the disciple rank and unlocks its gong for the
                            // school; others become workers.
                            if (target.IsDisciple)
                            {
                                target.ChangeRank(g_emNpcRank.Disciple, true, false, false);
                                SchoolMgr.Instance.UnLockGong(target.PropertyMgr.Practice.Gong.Name);

                            }
                            else
                                target.ChangeRank(g_emNpcRank.Worker, true, false, false);

                            target.view.fogunit.enabled = true;
                            if(MessageMgr.UseOldMessage)
                                MsgMgr.Instance.AddMsg(49, target, null, 0, true, false);
                            else
                                MessageMgr.Instance.AddMessage((int)g_emGameMessage.JoinSchool, new() { target }, null, 0, 0, 0);
                            target.SetCamp(Fight.g_emFightCamp.Player);
                            SchoolMgr.Instance.UpdateCount();
                            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, target);
                            //成就
                            GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Persuade_Count, 1);
                            EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool);

                        }
                        else
                        {
                            // On failure a non-visitor's job is interrupted, and the join message
                            // is posted with 1 where success used 0.
                            if (!target.IsVistor) target.JobEngine.InterruptJob("NotNeed");
                            if (MessageMgr.UseOldMessage)
                                MsgMgr.Instance.AddMsg(50, target, null, 0, true, false);
                            else
                                MessageMgr.Instance.AddMessage((int)g_emGameMessage.JoinSchool, new() { target },null,1, 0, 0);
                        }
                        break;

                }
                // Whatever the Param, a completed job ends by clearing WaitHelping from the NPC.
                target.SubSpecialFlag(g_emNpcSpecailFlag.WaitHelping);
            }
        }
        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }
        protected override void OnToilBegin(ToilBase toil)
        {
            // Talk bubbles start on both views when the timed animation step begins.
            if (toil.Flag == "Doing")
            {
                if (Worker.view != null) Worker.view.AddTalk(false);
                var target = CMD.OwnerThing as Npc;
                if (target != null && target.view != null) target.view.AddTalk(false);


            }
        }
        public override string GetDesc()
        {
            // Each known Param has its own label; other values fall back to the base description.
            switch (CMD.def.Param)
            {

                case 1:
                    return TFMgr.Get("收留");

                case 2:
                    return TFMgr.Get("提供帮助");

                case 3:
                    return TFMgr.Get("驱逐");
                case 4:
                    return TFMgr.Get("劝说留下");
            }
            return base.GetDesc();
        }
    }
}
