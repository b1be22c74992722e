/*
 * Crafts at the building that owns the command. The worker locks a work space, walks to it, jumps
 * into the building and runs ToilMakeItem for the command's ProduceKind. The command is finished
 * when the job leaves with Did set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMakeItem : JobBase
    {
        /// <summary>
        /// Set in OnInit from the command's owner thing. It is not serialized.
        /// </summary>
        private BuildingThing Building;

        public JobMakeItem()
        {
        }

        /// <summary>
        /// The owner thing must be a BuildingThing, and G_Assert checks this.
        /// </summary>
        protected override void OnInit(params object[] objs)
        {
            this.Building = this.CMD.OwnerThing as BuildingThing;
            GException.G_Assert(this.Building != null, null);
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            // The command must be a CommandMakeItem for ProduceKind to be read.
            CommandMakeItem c = this.CMD as CommandMakeItem;

            List<ToilBase> list = new List<ToilBase>();

            // The slot index from CheckWorkSpace(false) is passed to the lock, goto and jump
            // toils, so all three refer to the same work space.
            int workSpace = this.Building.CheckWorkSpace(false);

            list.Add(new ToilLockWorkSpace(Building, workSpace, false));

            list.Add(ToilGoto.GotoThing(this.Building, g_emPathEndMode.Touch, workSpace, false));

            list.Add(new ToilJump2Building(this.Building, workSpace, false));

            list.Add(new ToilMakeItem(this.Building, c.ProduceKind));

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
