/*
 * Turns a TakeRest command placed on the NPC itself into a JobTakeRest job and returns null when
 * there is none; no health check applies here.
 */
namespace XiaWorld
{
	public class BehaviourAnimalTakeRest : BehaviourBase
	{
		public BehaviourAnimalTakeRest(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base( kind,  workkind,  MPriority)
		{
		}

		public override JobBase Check(Npc npc,int seachr = 10000,bool tryfind = false)
		{
			JobBase job = null;

			var item =CommandMgr.Instance.FindCommandAtThing("TakeRest",npc,npc);
			if(item == null)
			{
				return job;
			}
			job =JobMgr.Instance.CreateJob("JobTakeRest",item);

            return job;
		}
	}
}
