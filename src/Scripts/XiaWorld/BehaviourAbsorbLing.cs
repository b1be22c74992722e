namespace XiaWorld
{
	public class BehaviourAbsorbLing : BehaviourBase
	{
		private static readonly string[] Commands = { "AbsorbLing", "AbsorbLing_Thing", "AbsorbLing_Live", "AbsorbLing_Item", "AbsorbLing_Body" };

		public BehaviourAbsorbLing(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			for (int i = 0; i < Commands.Length; i++)
			{
				Command command = CommandMgr.Instance.FindCommandAtThing(Commands[i], npc, npc);
				if (command != null)
				{
					return JobMgr.Instance.CreateJob("JobAbsorbLing", command, new object[0]);
				}
			}
			return null;
		}
	}
}
