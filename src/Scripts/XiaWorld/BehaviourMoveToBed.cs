/*
 * Behaviour that gives a JobMoveToBed only for the NPC's own MoveToBed command;
 * BehaviourCarryToBed handles those of others.
 */
namespace XiaWorld
{
	public class BehaviourMoveToBed : BehaviourBase
	{
		public BehaviourMoveToBed(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommandAtThing("MoveToBed", npc, npc);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobMoveToBed", command, new object[0]);
		}
	}
}
