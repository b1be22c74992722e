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
			//作为工作的修炼随时可做；闲时修炼只在作息为空闲或修炼时
			bool freepractice = BehaviourWorkKind == g_emBehaviourWorkKind.Xiulian;
			if (!freepractice)
			{
				g_emTimePlanning p = SchoolMgr.Instance.GetTimePlanning();
				if (p != g_emTimePlanning.Free && p != g_emTimePlanning.Practice)
				{
					return null;
				}
			}
			return JobMgr.Instance.CreateJob("JobBasePractice", null, freepractice);
		}
	}
}
