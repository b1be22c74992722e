/*
 * Lets a master help an apprentice through a bottleneck. It searches for BrokenNeck commands whose
 * owner is an npc in this npc's ApprenticeList and is stuck on a Chance-type bottleneck. The
 * command it finds is handed to a JobMasterHelp job.
 */
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
	public class BehaviourMasterHelp : BehaviourBase
	{
		public BehaviourMasterHelp(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			// An npc with a nonzero GodCount never takes this job.
			if (npc.PropertyMgr.Practice.GodCount > 0)
			{
				return null;
			}
			JobBase job = null;
			List<int> alist = npc.PropertyMgr.Practice.ApprenticeList;
			if (alist == null || alist.Count == 0)
			{
				return null;
			}
			// The search radius here is fixed at 50 and does not use seachr. The filter rejects
			// owners that are not Npcs or have no current bottleneck.
			Command command = CommandMgr.Instance.FindCommand("BrokenNeck", npc.Key, 50, npc, delegate(Command c)
			{
				Npc npc2 = c.OwnerThing as Npc;
				if (npc2 == null)
				{
					return false;
				}
				if (npc2.PropertyMgr.Practice.CurNeck == null)
				{
					return false;
				}
				g_emGongBottleNeckType kind = npc2.PropertyMgr.Practice.CurNeck.Kind;
				if (kind != g_emGongBottleNeckType.Chance)
				{
					return false;
				}
				else
				{
                    return alist.Contains(c.m_nOwnerID);
                }
			}, null, true, true, true, false);
			if (command == null)
			{
				return job;
			}
			// The command is passed in the job's extra arguments, and the job's own command is
			// left null.
			job = JobMgr.Instance.CreateJob("JobMasterHelp", null, new object[]
			{
				command
			});
			return job;
		}
	}
}
