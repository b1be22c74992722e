/*
 * Turns a TeachHim command found on the npc itself into a JobTeachHim job that carries the
 * command. Without such a command, it yields null.
 */
namespace XiaWorld
{
	public class BehaviourTeachHim : BehaviourBase
	{
		public BehaviourTeachHim(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase job = null;
			Command command = CommandMgr.Instance.FindCommandAtThing("TeachHim", npc, npc);
			if (command == null)
			{
				return job;
			}
			job = JobMgr.Instance.CreateJob("JobTeachHim", command, new object[0]);
			return job;
		}
    }
}
