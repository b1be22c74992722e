/*
 * Behaviour that finds a MoveToBed command owned by another thing and gives the NPC a
 * JobCarryToBed for it.
 */
namespace XiaWorld
{
	public class BehaviourCarryToBed : BehaviourBase
	{
		public BehaviourCarryToBed(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			// The filter excludes the NPC's own MoveToBed; BehaviourMoveToBed turns that one into
			// a JobMoveToBed instead.
			Command command = CommandMgr.Instance.FindCommand("MoveToBed", npc.Key, seachr, npc, (Command c) => c.OwnerThing != npc, null, false, false, true, tryfind);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobCarryToBed", command, new object[0]);
		}
	}
}
