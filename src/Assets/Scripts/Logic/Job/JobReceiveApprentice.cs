/*
 * Has a worker accept an NPC as apprentice, whose ID is saved in TargetID. If an Apprentice
 * building lies within 50, the worker locks a workspace, walks there and jumps in, then the
 * face-idle with the target and a short idle follow. Otherwise it does the face-idle and walks to
 * the target. Both paths end with a 9999-length idle. OnLeaveJob links master and apprentice only
 * if the job completed and fewer than 8 apprentices exist.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobReceiveApprentice : JobBase
    {
        [JsonProperty]
        public int TargetID;
        public JobReceiveApprentice()
        {

        }

        protected override void OnInit(params object[] objs)
        {
            // Taken from the command once and saved, so GetToilList and OnLeaveJob work after a
            // load.
            TargetID = (CMD as CommandReceiveApprentice).NpcID;
            
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            Npc target = ThingMgr.Instance.FindThingByID(TargetID) as Npc;

            List<ToilBase> toils = new List<ToilBase>();

            // Searches a radius of 50, narrower than the 9999 used by other jobs.
            BuildingThing appBud = Worker.map.Things.FindBuilding(Worker, 50, "Apprentice", 0, true, false);

            if(null != appBud)
            {
                int ljIndex = appBud.CheckWorkSpace(false);

                toils.Add(new ToilLockWorkSpace(appBud, ljIndex, false));  //检查, 并且分配
                toils.Add(ToilGoto.GotoThing(appBud, g_emPathEndMode.Touch, ljIndex, false));

                toils.Add(new ToilJump2Building(appBud, ljIndex, false));
                toils.Add(new ToilFaceIdle(TargetID, Worker.ID, 10, TFMgr.Get("拜师"), false, "ketou", "Apprentice"));
                toils.Add(new ToilIdle(1, false, TFMgr.Get("拜祖师"), "ketou", false, 0));
            }
            else
            {
                // Without the building the face-idle comes first and the walk to the target comes
                // after.
                toils.Add(new ToilFaceIdle(TargetID, Worker.ID, 10, TFMgr.Get("拜师"), false, "ketou", "Apprentice"));
                toils.Add(ToilGoto.GotoThing(target, g_emPathEndMode.Touch).SetMinDis(1));
            }

            toils.Add(new ToilIdle(9999, false, TFMgr.Get("收徒"), "xiaqi2", false, 0));

            return toils;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // When the job did not complete or CMD is null, nothing happens here and the command
            // is not finished in this method.
            if(Did && CMD !=null)
            {
                // With 8 or more apprentices already, the command ends with no link made and no
                // achievement.
                if(Worker.PropertyMgr.Practice.ApprenticeList !=null && Worker.PropertyMgr.Practice.ApprenticeList.Count>= 8)
                {
                    CMD.FinishCommand();
                    return;
                }

                Npc n = (ThingMgr.Instance.FindThingByID(TargetID) as Npc);
                // Both sides are updated: the target records its master and the worker records the
                // new apprentice.
                n.PropertyMgr.Practice.Apprentice(Worker);
                Worker.PropertyMgr.Practice.ReceiveApprentice(n);
                CMD.FinishCommand();

                GameWatch.Instance.Achievement.UnLockAchievement(2011);
            }
            
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            
        }
    }
}
