namespace XiaWorld
{
	public class BehaviourEatFood : BehaviourBase
	{
		public BehaviourEatFood(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommandAtThing("EatFood", npc, npc);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobEatFood", command, new object[0]);
		}
	}
}
