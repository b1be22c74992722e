/*
 * Always returns a new JobFreeFollow job with no command, whatever the search radius or the
 * tryfind flag.
 */
namespace XiaWorld
{
	public class BehaviourNY_Jingguai : BehaviourBase
	{
		public BehaviourNY_Jingguai(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase job = null;
			job = JobMgr.Instance.CreateJob("JobFreeFollow", null, new object[0]);
			return job;
		}
    }
}
