/*
 * Runs a contemplation idle in one of two modes. The normal mode marks the worker as waiting to be
 * received: it sets the WaitReceive flag, adds a hot free point at the worker's grid and raises
 * the school count. It idles 20, and on leave undoes those and calls Up2Disciple. The god mode
 * makes the job uninterruptible, idles 120, posts a 120-length watching command, and on leave
 * calls BrokenNeck(false).
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobPracticeFeeling : JobBase
    {
        [JsonProperty]
        private bool isgod;
        public JobPracticeFeeling()
        {

        }

        protected override void OnInit(params object[] objs)
        {
            isgod = false;

            if(objs.Length>0)
            {
                isgod = (bool)objs[0];
            }
            // Set in OnInit here, unlike JobBrokenNeck, which sets it on entry.
            CantInterruptJob = isgod;
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }



        protected override List<ToilBase> GetToilList()
        {

            return new List<ToilBase>()
            {
                new ToilIdle(isgod?120:20, false, TFMgr.Get("感悟天地"), "dazuo", false, 0),
            };
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            if(!isgod)
            {
                Worker.SetSpecialFlag(g_emNpcSpecailFlag.WaitReceive, 1);
                Worker.map.AddHotFreePoint(Worker.Key);
                SchoolMgr.Instance.AddSchoolData(g_emSchoolData.WaitReceive, 1);
            }
            else
            {
                Worker.AddSimpleActionCommand(120, "ketou", TFMgr.Get("观礼"));
            }
            


            base.OnEnterJob(unit);
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (!isgod)
            {
                // Undoes each change from OnEnterJob, using the worker's current grid for the hot
                // point.
                Worker.SubSpecialFlag(g_emNpcSpecailFlag.WaitReceive, 1);
                Worker.map.RemoveHotFreePoint(Worker.Key);
                // Runs on every leave in normal mode, whether or not the idle completed.
                Worker.PropertyMgr.Practice.Up2Disciple();
                SchoolMgr.Instance.AddSchoolData(g_emSchoolData.WaitReceive, -1);
            }
            else
            {
                Worker.PropertyMgr.Practice.BrokenNeck(false);
            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }
    }
}
