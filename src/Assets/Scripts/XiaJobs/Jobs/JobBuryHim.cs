/*
 * Carries a corpse to the grave building named in the command, sets it down there and bows in
 * front of it for 5 seconds. The job stops if the building becomes invalid. Only after a
 * successful finish does it complete the command and remove the corpse from the world.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //把遗体抱到指定的墓地安葬
    [JsonObject(MemberSerialization.OptIn)]
    public class JobBuryHim : JobBase
    {
        /// <summary>
        /// The corpse is the thing that owns the bury command.
        /// </summary>
        private Npc Corpse
        {
            get { return CMD.OwnerThing as Npc; }
        }

        protected override void OnInit(params object[] objs)
        {
        }

        protected override bool OnCheckFaildCondition()
        {
            BuildingThing building = (CMD as CommandBuryMe).Building;
            return building != null && building.IsValid;
        }

        protected override List<ToilBase> GetToilList()
        {
            BuildingThing building = (CMD as CommandBuryMe).Building;
            return new List<ToilBase>()
            {
                ToilGoto.GotoThing(Corpse, g_emPathEndMode.Touch, 0, false, TFMgr.Get("前往")),
                new ToilPickUpNpc(Corpse),
                ToilGoto.GotoThing(building, g_emPathEndMode.Touch),
                new ToilPickUpNpc(null, true),
                new ToilIdle(5f, false, TFMgr.Get("安葬"), "ketou"),
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // An interrupted burial leaves the command and the corpse alone, so the job can be
            // taken again.
            if (!Did || CMD == null)
                return;
            // The corpse is read before the command is finished, and removed afterwards if it is
            // still valid.
            Npc corpse = Corpse;
            CMD.FinishCommand(false, false);
            if (corpse != null && corpse.IsValid)
            {
                ThingMgr.Instance.RemoveThing(corpse, true);
            }
        }

        public override string GetDesc()
        {
            Npc corpse = Corpse;
            return corpse != null ? string.Format(TFMgr.Get("安葬:{0}"), corpse.GetName()) : TFMgr.Get("安葬");
        }
    }
}
