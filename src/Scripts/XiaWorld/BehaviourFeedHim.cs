/*
 * Behaviour that looks for another NPC's EatFood command and starts a JobFeedHim for the searching
 * NPC.
 */
namespace XiaWorld
{
	public class BehaviourFeedHim : BehaviourBase
	{
		public BehaviourFeedHim(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			//给不能行动的人喂饭
			Command command = CommandMgr.Instance.FindCommand("EatFood", npc.Key, seachr, npc,
				(Command c) => c.OwnerThing != npc && c.OwnerThing is Npc && !(c.OwnerThing as Npc).CanDoAction
					&& (c.OwnerThing as Npc).Race.RaceType == g_emNpcRaceType.Wisdom
					&& (c.OwnerThing as Npc).Needs.GetNeedLevel(g_emNeedType.Food) >= 2, null, true, false, true, tryfind);
			// The filter accepts only another Npc of Wisdom race that cannot act and has a food
			// need level of 2 or more, the same threshold BehaviourEatFood uses.
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobFeedHim", command, new object[0]);
		}
	}
}
