namespace XiaWorld
{
	public class BehaviourDrinkWater : BehaviourBase
	{
		public BehaviourDrinkWater(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommandAtThing("DrinkWater", npc, npc);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobDrinkWater", command, new object[0]);
		}
	}
}
