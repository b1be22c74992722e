/*
 * Has a worker guard another NPC's breakthrough. OnInit takes the CommandBrokenNeck from the first
 * argument and saves its ID and its owner's ID. OnAfterLoad finds the command again by that ID.
 * The worker walks to the command's target grid and holds a -1 length idle flagged Help for as
 * long as the command stays valid. Help gives the owner the Sys_MasterHelp modifier and a favour
 * gain, and leaving removes the modifier.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMasterHelp : JobBase
    {
        [JsonProperty]
        private int cmdid;

        [JsonProperty]
        private int npcid;

        /// <summary>
        /// Not saved; OnAfterLoad restores it from cmdid.
        /// </summary>
        private CommandBrokenNeck tcmd;

        public JobMasterHelp()
        {

        }

        protected override void OnInit(params object[] objs)
        {
            tcmd = objs[0] as CommandBrokenNeck;
            cmdid = tcmd.ID;
            npcid = tcmd.OwnerThing.ID;

        }

        protected override void OnAfterLoad(SaveLoad.SL_Job data)
        {
            tcmd = CommandMgr.Instance.FindCommandByID(cmdid) as CommandBrokenNeck;
        }

        protected override bool OnCheckFaildCondition()
        {
            // The job continues only while the guarded command is valid.
            return tcmd.IsValid();
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>()
            {
                ToilGoto.GotoGrid(tcmd.targetkey, g_emPathEndMode.TouchOnly),
                new ToilIdle(-1, false, TFMgr.Get("护法"), "chuangong1", false, 0).SetFlag("Help"),
            };

        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {

            // Uses the saved npcid rather than tcmd, so the lookup works the same after a load.
            Npc n = ThingMgr.Instance.FindThingByID(npcid) as Npc;
            n.RemoveModifier("Sys_MasterHelp");
        }

        protected override void OnToilBegin(ToilBase toil)
        {
            // Runs when the guard idle starts: the modifier goes on the owner and the owner gains
            // ThankHufa favour toward the worker.
            if (toil.Flag == "Help")
            {
                (tcmd.OwnerThing as Npc).AddModifier("Sys_MasterHelp", 1);
                (tcmd.OwnerThing as Npc).PropertyMgr.RelationData.AddFavour(Worker, "ThankHufa");
            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }
    }
}
