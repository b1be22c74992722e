/*
 * Behaviour that gives a JobEquipItem when the NPC has an EquipItem command on itself, and null
 * otherwise.
 */
namespace XiaWorld
{
	public class BehaviourEquipItem : BehaviourBase
	{
		public BehaviourEquipItem(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommandAtThing("EquipItem", npc, npc);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobEquipItem", command, new object[0]);
		}
	}
}
