/*
 * Picks a carrying job for an NPC: a ZhenCarry command is preferred and a BagCarryItem command is
 * the fallback, and either one becomes a JobCarry. With neither, the result is null.
 */
namespace XiaWorld
{
	public class BehaviourZhenAction : BehaviourBase
	{
		public BehaviourZhenAction(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			//阵法：把物品（法宝等）送入阵中
			Command command = CommandMgr.Instance.FindCommand("ZhenCarry", npc.Key, seachr, npc, null, null, false, false, true, tryfind);
			if (command == null)
			{
				// Searched only when no ZhenCarry command is found within the given range.
				command = CommandMgr.Instance.FindCommand("BagCarryItem", npc.Key, seachr, npc, null, null, false, false, true, tryfind);
			}
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobCarry", command, new object[0]);
		}
	}
}
