/*
 * Base of the NPC behaviours. Each subclass's Check inspects an NPC and either builds a job
 * through JobMgr or returns null. An instance carries its kind, work kind, enable and ban flags,
 * and a two-level priority.
 */
namespace XiaWorld
{
	//行为：检查角色，找到要做的命令或物体，生成工作
	public abstract class BehaviourBase
	{
		public g_emBehaviourKind BehaviourKind { get; private set; }

		public g_emBehaviourWorkKind BehaviourWorkKind { get; private set; }

		public int MainPriority { get; private set; }

		public int ChildPriority { get; private set; }

		public bool IsEnable { get; set; }

		public bool IsBan { get; set; }

		//越小越先检查
		public int Priority
		{
			// Example: MainPriority 3 and ChildPriority 12 give 3012. MainPriority dominates only
			// while ChildPriority stays below 1000; main 2 with child 1000 ties with main 3 with
			// child 0 at 3000.
			get { return MainPriority * 1000 + ChildPriority; }
		}

		public BehaviourBase(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
		{
			BehaviourKind = kind;
			BehaviourWorkKind = workkind;
			MainPriority = MPriority;
			// IsEnable starts true; IsBan and ChildPriority start at false and 0.
			IsEnable = true;
		}

		public void ChangeMainPriority(int v)
		{
			MainPriority = v;
		}

		public void ChangeChildPriority(int v)
		{
			ChildPriority = v;
		}

		/// <summary>
		/// Returns a new job, or null when this behaviour has nothing for the NPC.
		/// </summary>
		public abstract JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false);
	}
}
