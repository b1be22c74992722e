/*
 * Behaviour that turns the first usable CommandAbsorbGong among the NPC's own commands into a
 * JobAbsorbGong.
 */
using System.Collections.Generic;

namespace XiaWorld
{
	public class BehaviourAbsorbGong : BehaviourBase
	{
		public BehaviourAbsorbGong(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			//法术命令的名字来自法术配置，按命令类找
			Dictionary<string, List<Command>> cmds = CommandMgr.Instance.GetCommandsAtThing(npc);
			// No command table, or an NPC that is not Actable, yields no job.
			if (cmds == null || !npc.Actable)
			{
				return null;
			}
			foreach (var kv in cmds)
			{
				foreach (Command c in kv.Value)
				{
					// The first match in dictionary enumeration order wins. A command must pass
					// CheckCouldBeFind for this NPC and must not be ActDisable.
					if (c is CommandAbsorbGong && c.CheckCouldBeFind(npc) && !c.ActDisable)
					{
						return JobMgr.Instance.CreateJob("JobAbsorbGong", c, new object[0]);
					}
				}
			}
			return null;
		}
	}
}
