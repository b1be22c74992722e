/*
 * Behaviour that looks for an Explore command, passing seachr and tryfind to
 * CommandMgr.FindCommand, and wraps a match in a JobExplore.
 */
namespace XiaWorld
{
	public class BehaviourExplore : BehaviourBase
	{
		public BehaviourExplore(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommand("Explore", npc.Key, seachr, npc, null, null, false, false, true, tryfind);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobExplore", command, new object[0]);
		}
	}
}
