/*
 * Finds work for an NPC among commands about wanderers, and turns the first one found into a
 * JobWalkerHelp job.
 */
namespace XiaWorld
{
	public class BehaviourWalkHelp : BehaviourBase
	{
		private static readonly string[] Commands = { "WalkerAccept", "WalkerHelp", "WalkerExpel", "WalkerPersuade" };

		public BehaviourWalkHelp(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			//收留,帮助,驱逐,劝说: 同一个JobWalkerHelp按命令的Param处理
			foreach (string name in Commands)
			{
				// Names are tried in array order, so an accept command within range wins over
				// help, expel or persuade. The result is null when none of the four is found.
				Command command = CommandMgr.Instance.FindCommand(name, npc.Key, seachr, npc, null, null, false, false, true, tryfind);
				if (command != null)
				{
					return JobMgr.Instance.CreateJob("JobWalkerHelp", command, new object[0]);
				}
			}
			return null;
		}
	}
}
