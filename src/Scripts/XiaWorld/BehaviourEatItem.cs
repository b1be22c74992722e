/*
 * Behaviour that gives a JobEatItem whenever the NPC has an EatItem command on itself. Unlike
 * BehaviourEatFood, it checks no need level.
 */
namespace XiaWorld
{
	public class BehaviourEatItem : BehaviourBase
	{
		public BehaviourEatItem(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommandAtThing("EatItem", npc, npc);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobEatItem", command, new object[0]);
		}
	}
}
