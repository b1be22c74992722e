/*
 * Behaviour that starts JobBasePractice when the NPC's rank, its needs and the school's current
 * time plan all allow it. The Xiulian flag is passed on to the job.
 */
namespace XiaWorld
{
	public class BehaviourBasePractice : BehaviourBase
	{
		public BehaviourBasePractice(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			// Disciples always pass this gate. Other ranks pass only when this behaviour's work
			// kind is Xiulian.
			if (npc.Rank != g_emNpcRank.Disciple && BehaviourWorkKind != g_emBehaviourWorkKind.Xiulian)
			{
				return null;
			}
			//饥渴困乏时先顾身体
			if (npc.Needs.GetNeedLevel(g_emNeedType.Food) >= 2 || npc.Needs.GetNeedLevel(g_emNeedType.Water) >= 2 || npc.Needs.GetNeedLevel(g_emNeedType.Rest) >= 2)
			{
				return null;
			}
			//内门在作息为空闲或修炼时修炼；外门（作为工作的修炼）只在练功时，空闲时做活
			bool freepractice = BehaviourWorkKind == g_emBehaviourWorkKind.Xiulian;
			g_emTimePlanning p = SchoolMgr.Instance.GetTimePlanning();
			// With the Xiulian work kind, only Practice time passes. With any other work kind,
			// Practice or Free time passes. Example: a non-Xiulian behaviour at Free time
			// continues; a Xiulian one at Free time returns null.
			if (p != g_emTimePlanning.Practice && (freepractice || p != g_emTimePlanning.Free))
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobBasePractice", null, freepractice);
		}
	}
}
