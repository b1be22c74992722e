/*
 * Gives an animal an eating job only in normal health, and only when an EatFood command targets
 * the animal itself; that command becomes a JobAnimalEatFood job, otherwise the result is null.
 */
namespace XiaWorld
{
	public class BehaviourAnimalEatFood : BehaviourBase
	{
		public BehaviourAnimalEatFood(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base( kind,  workkind,  MPriority)
		{
		}

		public override JobBase Check(Npc npc,int seachr = 10000,bool tryfind = false)
		{
			if(npc.HealthState != g_emNpcHealthState.Normal)
			{
				return null;
			}
			JobBase job = null;
			var item =CommandMgr.Instance.FindCommandAtThing("EatFood",npc,npc);
			if(item == null)
			{
				return job;
			}
			job =JobMgr.Instance.CreateJob("JobAnimalEatFood",item);
			return job;
		}
	}
}
