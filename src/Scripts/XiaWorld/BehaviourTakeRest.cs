/*
 * Makes an NPC rest: it looks up a TakeRest command placed on the NPC itself and wraps it in a
 * JobTakeRest job. With no such command, there is no job.
 */
namespace XiaWorld
{
	public class BehaviourTakeRest : BehaviourBase
	{
		public BehaviourTakeRest(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommandAtThing("TakeRest", npc, npc);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobTakeRest", command, new object[0]);
		}
	}
}
