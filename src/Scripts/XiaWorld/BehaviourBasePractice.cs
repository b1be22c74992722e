namespace XiaWorld
{
	public class BehaviourBasePractice : BehaviourBase
	{
		public BehaviourBasePractice(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			if (npc.Rank != g_emNpcRank.Disciple && BehaviourWorkKind != g_emBehaviourWorkKind.Xiulian)
			{
				return null;
			}
			//饥渴困乏时先顾身体
			if (npc.Needs.GetNeedLevel(g_emNeedType.Food) >= 2 || npc.Needs.GetNeedLevel(g_emNeedType.Water) >= 2 || npc.Needs.GetNeedLevel(g_emNeedType.Rest) >= 2)
			{
				return null;
			}
			//只在作息为空闲或修炼时；作为工作的修炼（外门）会被更要紧的工作打断
			g_emTimePlanning p = SchoolMgr.Instance.GetTimePlanning();
			if (p != g_emTimePlanning.Free && p != g_emTimePlanning.Practice)
			{
				return null;
			}
			bool freepractice = BehaviourWorkKind == g_emBehaviourWorkKind.Xiulian;
			return JobMgr.Instance.CreateJob("JobBasePractice", null, freepractice);
		}
	}
}
