/*
 * Carries a helpless person, the command's owner, to the bed given in WorkParam0. The job stops if
 * either of them becomes invalid. After a successful drop-off, a free slot on the bed is locked
 * for him and he is placed in it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //把不能行动的人抱到床上
    [JsonObject(MemberSerialization.OptIn)]
    public class JobCarryToBed : JobBase
    {
        /// <summary>
        /// 0 when WorkParam0 held no building, in which case Bed reads as null and the check stops
        /// the job.
        /// </summary>
        [JsonProperty]
        private int BedID;

        private Npc Him
        {
            get { return CMD.OwnerThing as Npc; }
        }

        private BuildingThing Bed
        {
            get { return ThingMgr.Instance.FindThingByID(BedID) as BuildingThing; }
        }

        protected override void OnInit(params object[] objs)
        {
            BuildingThing bed = CMD.WorkParam0 as BuildingThing;
            BedID = bed != null ? bed.ID : 0;
        }

        protected override bool OnCheckFaildCondition()
        {
            Npc him = Him;
            BuildingThing bed = Bed;
            return him != null && him.IsValid && bed != null && bed.IsValid;
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>()
            {
                ToilGoto.GotoThing(Him, g_emPathEndMode.Touch, 0, false, TFMgr.Get("前往")),
                new ToilPickUpNpc(Him),
                ToilGoto.GotoThing(Bed, g_emPathEndMode.Touch),
                new ToilPickUpNpc(null, true),
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            Npc him = Him;
            BuildingThing bed = Bed;
            if (!Did || him == null || bed == null)
                return;
            // He is placed only when the bed reports a positive slot, which is locked for him
            // first.
            int space = bed.CheckWorkSpace();
            if (space > 0)
            {
                bed.LockWorkSpace(him, space);
                him.JumpInBuilding(bed, space);
            }
        }
    }
}
