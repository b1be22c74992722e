/*
 * Behaviour that looks for a Hunting command, passing seachr and tryfind to
 * CommandMgr.FindCommand, and wraps a match in a JobHunting.
 */
namespace XiaWorld
{
	public class BehaviourHunting : BehaviourBase
	{
		public BehaviourHunting(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommand("Hunting", npc.Key, seachr, npc, null, null, false, false, true, tryfind);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobHunting", command, new object[0]);
		}
	}
}
