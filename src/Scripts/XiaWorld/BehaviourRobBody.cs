/*
 * Builds a JobRobBody job from a command on the npc itself. It prefers RobBodyHigh and falls back
 * to RobBodyLow, and both lead to the same job type. Returns null when neither exists.
 */
namespace XiaWorld
{
	public class BehaviourRobBody : BehaviourBase
	{
		public BehaviourRobBody(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase job = null;
			Command command = CommandMgr.Instance.FindCommandAtThing("RobBodyHigh", npc, npc);
			if (command == null)
			{
				command = CommandMgr.Instance.FindCommandAtThing("RobBodyLow", npc, npc);
			}
			if (command == null)
			{
				return job;
			}
			job = JobMgr.Instance.CreateJob("JobRobBody", command, new object[0]);
			return job;
		}
    }
}
