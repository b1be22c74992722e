/*
 * Behaviour that looks for a Mine command, passing seachr and tryfind to CommandMgr.FindCommand,
 * and wraps a match in a JobMine.
 */
namespace XiaWorld
{
	public class BehaviourMine : BehaviourBase
	{
		public BehaviourMine(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommand("Mine", npc.Key, seachr, npc, null, null, false, false, true, tryfind);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobMine", command, new object[0]);
		}
	}
}
