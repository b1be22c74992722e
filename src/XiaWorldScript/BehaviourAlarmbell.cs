/*
 * Decides whether an NPC answers an alarm bell. Visitors never do; otherwise an Alarmbell command
 * found within range 9999 of the NPC's grid becomes a JobAlarmbell job, or null is returned.
 */
namespace XiaWorld
{
	public class BehaviourAlarmbell : BehaviourBase
	{
		public BehaviourAlarmbell(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base( kind,  workkind,  MPriority)
		{
		}

		public override JobBase Check(Npc npc,int seachr = 50,bool tryfind = false)
		{
            if (npc.IsVistor)
            {
                return null;
            }

            JobBase job = null;
			var item =CommandMgr.Instance.FindCommand("Alarmbell",npc.Key,9999,npc,null,null,false,false,false,false);
			if(item == null)
			{
				return job;
			}
			job =JobMgr.Instance.CreateJob("JobAlarmbell",item);
			return job;
		}
	}
}
