/*
 * Behaviour for disciples only: a PracticeFood command on the NPC itself becomes a JobEatPractice.
 * Other ranks, and NPCs without the command, get no job.
 */
namespace XiaWorld
{
	public class BehaviourEatPractice : BehaviourBase
	{
		public BehaviourEatPractice(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			//弟子才服食修炼之物
			if (npc.Rank != g_emNpcRank.Disciple)
			{
				return null;
			}
			Command command = CommandMgr.Instance.FindCommandAtThing("PracticeFood", npc, npc);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobEatPractice", command, new object[0]);
		}
	}
}
