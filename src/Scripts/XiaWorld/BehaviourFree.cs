/*
 * Fallback behaviour that yields a JobFree with no command. During a tryfind probe it yields
 * nothing, so a probe never settles on idling.
 */
namespace XiaWorld
{
	public class BehaviourFree : BehaviourBase
	{
		public BehaviourFree(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			//无事可做时闲逛，试探新工作时不打断
			if (tryfind)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobFree", null, new object[0]);
		}
	}
}
