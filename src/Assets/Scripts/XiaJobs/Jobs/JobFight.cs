/*
 * Moves the worker during combat while the fight body does the attacking. Entering the job passes
 * the given target and the auto-next flag to the fight body and marks it as fighting. On each
 * step, once the first toil is done, the toil list is rebuilt toward the fight body's current
 * target. The job finishes when the fight body stops fighting or its target is gone. Leaving
 * before the job is done interrupts the fight, unless the fight body says it cannot stop.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.Fight;

namespace XiaWorld
{
    //战斗：战斗体负责出手，这里负责追上目标；没有目标或战斗结束时完成
    [JsonObject(MemberSerialization.OptIn)]
    public class JobFight : JobBase
    {
        [JsonProperty]
        private int TargetID;

        [JsonProperty]
        private bool AutoNext;

        protected override void OnInit(params object[] objs)
        {
            // A target ID of 0 means no explicit target, so the fight body's current target is
            // used instead.
            TargetID = objs.Length > 0 && objs[0] is int ? (int)objs[0] : 0;
            AutoNext = objs.Length > 1 && objs[1] is bool && (bool)objs[1];
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            FightBody body = Worker.FightBody;
            Thing target = TargetID > 0 ? ThingMgr.Instance.FindThingByID(TargetID) : null;
            if (target != null)
                body.SetTarget(target);
            if (AutoNext)
                body.AutoNext = true;
            body.IsFighting = true;
        }

        //第一步：开始时就排好,目标是给定的那个
        protected override List<ToilBase> GetToilList()
        {
            return NextToils(TargetID > 0 ? ThingMgr.Instance.FindThingByID(TargetID) : Worker.FightBody.Target);
        }

        //远了就追，近了就站着打(后面垫一步等待,免得这一步做完工作就结束)
        private List<ToilBase> NextToils(Thing target)
        {
            List<ToilBase> toils = new List<ToilBase>();
            // The worker chases only beyond melee range and only while RunAway is zero or below;
            // otherwise the first toil is a half-second idle.
            if (target != null && Vector3.Distance(Worker.ViewPos, target.ViewPos) > FightBody.MELEE_RANGE && Worker.FightBody.RunAway <= 0f)
                toils.Add(ToilGoto.GotoThing(target, g_emPathEndMode.Touch));
            else
                toils.Add(new ToilIdle(0.5f, false, TFMgr.Get("战斗中")));
            toils.Add(new ToilIdle(0.5f, false, TFMgr.Get("战斗中")));
            return toils;
        }

        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            FightBody body = Worker.FightBody;
            Thing target = body.Target;
            if (!body.IsFighting || target == null || !target.IsValid)
            {
                FinishJob(true);
                return;
            }
            // While the first toil is still running nothing changes; once the index moves past 0,
            // the list is cleared and rebuilt toward the current target.
            if (GetCurToil() != null && curTolisIndex == 0)
                return;

            //上一步做完了：排下一步
            m_lisToils.Clear();
            curTolisIndex = 0;
            NextToils(target).ForEach(AddToil);
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (!Did && Worker.FightBody != null && !Worker.FightBody.CantStop)
                Worker.FightBody.InterruptFight();
        }

        public override string GetDesc()
        {
            return TFMgr.Get("战斗中");
        }
    }
}
