namespace XiaWorld
{
	public class BehaviourCarryWater : BehaviourBase
	{
		public BehaviourCarryWater(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			//阵法要的搬运（运水入阵等）
			Command command = CommandMgr.Instance.FindCommand("ZhenCarry", npc.Key, seachr, npc, null, null, false, false, true, tryfind);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobCarry", command, new object[0]);
		}
	}
}
