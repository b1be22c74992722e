/*
 * Behaviour for leaving the map. Player NPCs of any rank but Joiner stay. Everyone else gets a
 * JobLeaveMap with no command.
 */
using XiaWorld.Fight;

namespace XiaWorld
{
	public class BehaviourLeaveMap : BehaviourBase
	{
		public BehaviourLeaveMap(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			//门派自己的人不离开；来客、敌人闲下来就离开
			if (npc.IsPlayerThing && npc.Rank != g_emNpcRank.Joiner)
			{
				return null;
			}
			// rob is true only for Enemy-camp NPCs of Wisdom race; other leavers go without it.
			bool rob = npc.Camp == g_emFightCamp.Enemy && npc.Race.RaceType == g_emNpcRaceType.Wisdom;
			return JobMgr.Instance.CreateJob("JobLeaveMap", null, rob);
		}
	}
}
