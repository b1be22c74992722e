/*
 * Offers a JobBuildBody job when a BuildBody command exists on the npc itself, passing that
 * command to the job, and returns null otherwise.
 */
using UnityEngine;

namespace XiaWorld
{
	public class BehaviourBuildBody : BehaviourBase
	{
		public BehaviourBuildBody(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase job = null;
			// The npc is passed as both the thing searched and the seeker, so only a command
			// issued on this npc counts.
			Command command = CommandMgr.Instance.FindCommandAtThing("BuildBody", npc, npc);
			if (command == null)
			{
				return job;
			}
			job = JobMgr.Instance.CreateJob("JobBuildBody", command, new object[0]);
			return job;
		}
    }
}
