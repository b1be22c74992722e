namespace XiaWorld
{
	public class BehaviourAbsorbGong : BehaviourBase
	{
		public BehaviourAbsorbGong(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommandAtThing("AbsorbGong", npc, npc);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobAbsorbGong", command, new object[0]);
		}
	}
}
