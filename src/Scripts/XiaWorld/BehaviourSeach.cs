/*
 * Behaviour that looks for a Seach command and wraps a match in a JobSeachNpc; the job name
 * differs from the command name.
 */
namespace XiaWorld
{
	public class BehaviourSeach : BehaviourBase
	{
		public BehaviourSeach(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommand("Seach", npc.Key, seachr, npc, null, null, false, false, true, tryfind);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobSeachNpc", command, new object[0]);
		}
	}
}
