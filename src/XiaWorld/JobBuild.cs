/*
 * Builds a building. OnInit takes the building from the command's owner thing, the toils walk to
 * it and then build it, and leaving finishes the command if the job did its work.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobBuild : JobBase
    {
        /// <summary>
        /// Not marked JsonProperty, so under OptIn it is never serialized. OnInit must recover it
        /// from CMD.
        /// </summary>
        BuildingThing Building;
        public JobBuild()
        {
            
        }
        protected override void OnInit(params object[] objs)
        {
            // The `as` cast yields null for a non-building owner, which the assert then catches.
            Building = CMD.OwnerThing as BuildingThing;
            GException.G_Assert(Building != null);
            
        }


        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>()
            {
                ToilGoto.GotoThing(Building),
                new ToilBuild(Building),
            };
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
           
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
                CMD.FinishCommand();
        }
        
    }
}
