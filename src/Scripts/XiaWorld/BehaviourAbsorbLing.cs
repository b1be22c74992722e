/*
 * Behaviour that turns the first usable CommandAbsorbLing among the NPC's own commands into a
 * JobAbsorbLing, whatever the command's name.
 */
using System.Collections.Generic;

namespace XiaWorld
{
	public class BehaviourAbsorbLing : BehaviourBase
	{
		public BehaviourAbsorbLing(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			//吸灵命令有多种（AbsorbLing、AbsorbLing_Item……），按命令类找
			Dictionary<string, List<Command>> cmds = CommandMgr.Instance.GetCommandsAtThing(npc);
			if (cmds == null || !npc.Actable)
			{
				return null;
			}
			foreach (var kv in cmds)
			{
				foreach (Command c in kv.Value)
				{
					// Same gate as the gong variant: the command must be findable by this NPC and
					// not ActDisable. Enumeration order decides between several matches.
					if (c is CommandAbsorbLing && c.CheckCouldBeFind(npc) && !c.ActDisable)
					{
						return JobMgr.Instance.CreateJob("JobAbsorbLing", c, new object[0]);
					}
				}
			}
			return null;
		}
	}
}
