/*
 * Offers a JobMelting job built from a Melting command found within seachr of the npc. Returns
 * null when the npc has a nonzero GodCount or no command is found.
 */
using UnityEngine;

namespace XiaWorld
{
	public class BehaviourMelting : BehaviourBase
	{
		public BehaviourMelting(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			if (npc.PropertyMgr.Practice.GodCount > 0)
			{
				return null;
			}
			JobBase job = null;
			// No filter delegate is given, so any Melting command within range is accepted.
			Command command = CommandMgr.Instance.FindCommand("Melting", npc.Key, seachr, npc, null, null, false, false, true, false);
			if (command == null)
			{
				return job;
			}
			job = JobMgr.Instance.CreateJob("JobMelting", command, new object[0]);
			return job;
		}
	}
}
