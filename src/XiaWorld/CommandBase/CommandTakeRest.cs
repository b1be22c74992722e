/*
 * Decides whether an Npc may take a rest command from the rest need level, the owner's race type
 * and rank, and the school's time plan.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandTakeRest : Command
    {
        public CommandTakeRest() : base()
        {
        }

        protected override bool CouldBeFind(Npc npc)
        {
            var level = npc.Needs.GetNeedLevel(g_emNeedType.Rest);

            var owner = OwnerThing as Npc;
            if (owner.Race.RaceType == g_emNpcRaceType.Wisdom)
            {
                if (owner.FightBody.IsFighting) { return false; }
                // For a Wisdom owner that is not fighting, levels below 2 qualify only for a
                // Worker owner, during the Sleep plan, with a rest value of 75 or less. Levels 2
                // and 3 need the Sleep or Free plan. Level 4 and above go straight to the base
                // check.
                if(level < 2)
                {
                    if (owner.Rank == g_emNpcRank.Worker)
                    {
                        if (SchoolMgr.Instance.GetTimePlanning() != g_emTimePlanning.Sleep) { return false; }
                        if (npc.Needs.GetNeedValue(g_emNeedType.Rest) > 75) { return false; }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if(level < 4)
                {
                var plan = SchoolMgr.Instance.GetTimePlanning();
                    if (plan != g_emTimePlanning.Sleep && plan != g_emTimePlanning.Free) { return false; }
                }
            }
            else
            {
                // Owners of other race types skip the base check. They pass at level 2 or above,
                // or with rest below 70 from hour 20 through hour 4; for example, rest 60 at hour
                // 22 passes.
                float rest = owner.Needs.GetNeedValue(g_emNeedType.Rest);
                return level >= 2 || (rest < 70 && (owner.world.DayHour >= 20 || owner.world.DayHour <= 4));
            }
            

            bool find = base.CouldBeFind(npc);
            if (!find)
            {
                return false;
            }
            return true;
        }


    }
}
