/*
 * Idles the worker for a set time with a set animation, reports a fixed status text, and finishes
 * its command when the job leaves with Did set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobIdle : JobBase
    {
        /// <summary>
        /// keep, ani and desc are JSON-serialized, so they survive save and load along with the
        /// job.
        /// </summary>
        [JsonProperty]
        public float keep;
        [JsonProperty]
        public string ani;
        [JsonProperty]
        public string desc;

        public JobIdle()
        {
        }

        /// <summary>
        /// objs must hold a float, a string and a string, in that order. A different type, or fewer
        /// than three values, makes the casts or indexing throw.
        /// </summary>
        protected override void OnInit(params object[] objs)
        {
            this.keep = (float)objs[0];
            this.ani = (string)objs[1];
            this.desc = (string)objs[2];
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            // The toil gets a null description; the text the player sees comes from GetDesc
            // returning desc.
            ToilIdle toilIdle = new ToilIdle(this.keep, false, null, this.ani);
            return new List<ToilBase>() { toilIdle };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
            {
                CMD.FinishCommand(false, false);
            }
        }

        public override string GetDesc()
        {
            return this.desc;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }
    }
}
