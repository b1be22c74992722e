/*
 * Behaviour that builds a JobCutoff from a Cutoff command, or failing that from a Log command.
 */
namespace XiaWorld
{
	public class BehaviourCutoff : BehaviourBase
	{
		public BehaviourCutoff(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommand("Cutoff", npc.Key, seachr, npc, null, null, false, false, true, tryfind);
			//砍伐(Log)与移除(Cutoff)同是一个工作，只差砍后是否连根清除
			if (command == null)
			{
				// Log is searched only when no Cutoff command is found, so Cutoff always wins when
				// both exist.
				command = CommandMgr.Instance.FindCommand("Log", npc.Key, seachr, npc, null, null, false, false, true, tryfind);
			}
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobCutoff", command, new object[0]);
		}
	}
}
