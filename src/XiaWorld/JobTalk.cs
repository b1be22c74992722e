/*
 * Makes a worker either chat with a target NPC in place, or walk up to it and play a fight
 * animation, each for 3 seconds. The target and a fight flag come from the init arguments. Only
 * the target's ID is saved, and the target is looked up by that ID after load.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobTalk : JobBase
    {
        /// <summary>
        /// Animation pools chosen at random. "ksXL" appears five times in the chat pools, so it is
        /// picked more often than any other single name. The female pool adds three female-only
        /// names.
        /// </summary>
        static List<string> anisM = new List<string>() { "kskd", "ksYH", "ksjujue", "ksLRDL", "ksXL", "ksXL", "ksXL", "ksXL", "ksXL" };
        static List<string> anisF = new List<string>() { "kskd", "ksYH", "ksjujue", "ksLRDL", "ksXL", "ksXL", "ksXL", "ksXL", "ksXL", "kssq@F", "kscry1@F", "kshx1@F" };
        static List<string> fightanis = new List<string>() { "kszdjidao1", "kszdpugong2", "kszdpugong3", "kszdpugong1", "kszdpugong4" };
        Npc target = null;
        /// <summary>
        /// Neither marked for JSON nor written in OnGetSaveData.
        /// </summary>
        bool fight;
        public JobTalk() { }

        protected override void OnInit(params object[] objs)
        {
            target = objs[0] as Npc;
            fight = (bool)objs[1];
            GException.G_Assert(target != null);
        }
        protected override void OnGetSaveData(SaveLoad.SL_Job data)
        {
            data.nP1 = target.ID;
        }
        protected override void OnAfterLoad(SaveLoad.SL_Job data)
        {
            target = ThingMgr.Instance.FindThingByID(data.nP1) as Npc;
        }
        protected override bool OnCheckFaildCondition()
        {
            // Fails once the target is invalid, dead or unable to act.
            if (!target.IsValid || target.IsDeath || !target.CanDoAction)
            {
                return false;
            }
            return true;
        }
        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            if (!fight)
            {
                if(Worker.Sex==g_emNpcSex.Female)
                {
                    list.Add(new ToilIdle(3.0f, false, TFMgr.Get("交流"), anisF[World.RandomRange(0, anisF.Count)]));
                }
                else
                {
                    list.Add(new ToilIdle(3.0f, false, TFMgr.Get("交流"), anisM[World.RandomRange(0, anisM.Count)]));
                }
            }
            else
            {
                // Only a fight walks to the target first; a chat plays where the worker stands.
                list.Add(ToilGoto.GotoThing(target, g_emPathEndMode.TouchOnly));
                list.Add(new ToilIdle(3.0f, false, TFMgr.Get("打架"), fightanis[World.RandomRange(0, fightanis.Count)]));
            }
            return list;
        }
        protected override void OnEnterJob(KStateQUnit unit)
        {
            Worker.view.Face2Pos(target.ViewPos);
        }
        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did)
            {
            }
        }
        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }
    }
}
