/*
 * Behaviour that builds a JobCarry from a PutCarry command if one is found, and otherwise from a
 * Carry command. The job type is the same either way.
 */
namespace XiaWorld
{
	public class BehaviourCarry : BehaviourBase
	{
		public BehaviourCarry(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			//先送指定的搬运，再把地上的东西搬进仓库
			Command command = CommandMgr.Instance.FindCommand("PutCarry", npc.Key, seachr, npc, null, null, false, false, true, tryfind);
			if (command == null)
			{
				// The second search runs only when the first finds nothing, so PutCarry always
				// takes precedence.
				command = CommandMgr.Instance.FindCommand("Carry", npc.Key, seachr, npc, null, null, false, false, true, tryfind);
			}
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobCarry", command, new object[0]);
		}
	}
}
