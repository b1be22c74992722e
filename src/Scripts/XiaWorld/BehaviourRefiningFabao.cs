/*
 * Works only for a healthy npc. It first looks for a RefiningFabao command on the npc itself and,
 * failing that, a PaintCharm command, so refining wins when both exist. Returns null when neither
 * is found.
 */
using UnityEngine;

namespace XiaWorld
{
	public class BehaviourRefiningFabao : BehaviourBase
	{
		public BehaviourRefiningFabao(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			if (npc.HealthState != g_emNpcHealthState.Health)
			{
				return null;
			}
			JobBase job = null;
			Command command = CommandMgr.Instance.FindCommandAtThing("RefiningFabao", npc, npc);
            if (command != null)
			{
				return JobMgr.Instance.CreateJob("JobRefiningFabao", command, new object[0]);
			}

			// Reached only when no RefiningFabao command was found.
			command = CommandMgr.Instance.FindCommandAtThing("PaintCharm", npc, npc);
			if (command != null)
			{
				return JobMgr.Instance.CreateJob("JobPaintCharm", command, new object[0]);
			}
			return null;
		}
    }
}
