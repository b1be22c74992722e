/*
 * Behaviour that gives a JobMagicNormal when the NPC has a MagicNormal command on itself, and null
 * otherwise.
 */
namespace XiaWorld
{
	public class BehaviourMagicNormal : BehaviourBase
	{
		public BehaviourMagicNormal(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommandAtThing("MagicNormal", npc, npc);
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobMagicNormal", command, new object[0]);
		}
	}
}
