/*
 * Behaviour that looks for a SimpleAction command, passing seachr and tryfind to
 * CommandMgr.FindCommand, and wraps a match in a JobSimpleAction with no extra arguments.
 */
namespace XiaWorld
{
	public class BehaviourSimpleAction : BehaviourBase
	{
		public BehaviourSimpleAction(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommand("SimpleAction", npc.Key, seachr, npc, null, null, false, false, true, tryfind);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobSimpleAction", command, new object[0]);
		}
	}
}
