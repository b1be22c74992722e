/*
 * Runs the worker's part of a body-forging session on another NPC. GetToilList has the target NPC
 * from the command do a face-idle toil with the worker, walks the worker to touch range (at least
 * 1 away), then idles for 30. OnLeaveJob applies BuildBody and a favour gain to the target only if
 * the job completed (Did). The command is finished either way.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobBuildBody : JobBase
    {
        public JobBuildBody()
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
            CommandBuildBody cmd = CMD as CommandBuildBody;
            Npc n = ThingMgr.Instance.FindThingByID(cmd.NpcID) as Npc;
            string itemName = cmd.PartName;


            return new List<ToilBase>()
            {
                new ToilFaceIdle(n.ID, Worker.ID, 9999, TFMgr.Get("接受铸体"), false, "dazuo"),
                ToilGoto.GotoThing(n, g_emPathEndMode.Touch).SetMinDis(1),
                new ToilIdle(30, false, TFMgr.Get("铸体"), "chuangong1", false, 0).SetFlag("Begin"),
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // Did separates a completed session from an interrupted one. Only a completed session
            // builds the body and adds the ThankTreat favour.
            if(Did)
            {
                CommandBuildBody cmd = CMD as CommandBuildBody;
                cmd.npc.PropertyMgr.BodyData.BuildBody();
                cmd.npc.AddFavour(Worker, "ThankTreat");
            }
            
            // Outside the Did check, so the command ends whether or not the session finished.
            CMD.FinishCommand();
        }

        protected override void OnToilBegin(ToilBase toil)
        {
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            
        }
    }
}
