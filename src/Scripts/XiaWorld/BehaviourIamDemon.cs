/*
 * Behaviour that, when the NPC has an IamDemon command on itself, starts one of the four job names
 * in DemonJobs, picked with World.RandomRange.
 */
namespace XiaWorld
{
	public class BehaviourIamDemon : BehaviourBase
	{
		private static readonly string[] DemonJobs = { "JobDemonBlank", "JobDemonClaustrophobia", "JobDemonLoseSoul", "JobDemonWail" };

		public BehaviourIamDemon(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommandAtThing("IamDemon", npc, npc);
			if (command == null)
			{
				return null;
			}
			//魔性发作：随机一种
			return JobMgr.Instance.CreateJob(DemonJobs[World.RandomRange(0, DemonJobs.Length)], command, new object[0]);
		}
	}
}
