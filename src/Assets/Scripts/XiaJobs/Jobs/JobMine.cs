/*
 * Mines the plant thing that owns the command. The worker walks until touching its grid, then runs
 * ToilMine on it. The command is finished when the job leaves with Did set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMine : JobBase
    {
        private PlantThing Mine;

        public JobMine()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            // The owner thing must be a PlantThing, and G_Assert checks this.
            this.Mine = this.CMD.OwnerThing as PlantThing;
            GException.G_Assert(this.Mine != null, null);
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();

            // The goto targets the mine's grid key with Touch end mode.
            list.Add(ToilGoto.GotoGrid(this.Mine.Key, g_emPathEndMode.Touch));

            list.Add(new ToilMine(this.Mine));

            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
            {
                CMD.FinishCommand(false, false);
            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            
        }
    }
}
