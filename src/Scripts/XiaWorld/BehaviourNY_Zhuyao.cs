/*
 * Gives a JobFreePatrol job with no command, only to npcs that carry the FLAG_NYFOLLOW special
 * flag. Every other npc gets null.
 */
namespace XiaWorld
{
	public class BehaviourNY_Zhuyao : BehaviourBase
	{
		public BehaviourNY_Zhuyao(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase job = null;
			if (npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NYFOLLOW))
			{
                job = JobMgr.Instance.CreateJob("JobFreePatrol", null, new object[0]);
            }
            return job;
		}
    }
}
