/*
 * Behaviour tied to one g_emProduceKind, fixed at construction. It accepts only CommandMakeItem
 * commands of that kind and turns a match into a JobMakeItem. Several instances can therefore
 * split production by kind.
 */
namespace XiaWorld
{
	public class BehaviourMakeItem : BehaviourBase
	{
		public g_emProduceKind ProduceKind { get; private set; }

		public BehaviourMakeItem(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority, g_emProduceKind produce) : base(kind, workkind, MPriority)
		{
			ProduceKind = produce;
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			//只找本行为对应的生产类型
			Command command = CommandMgr.Instance.FindCommand("MakeItem", npc.Key, seachr, npc,
				(Command c) => c is CommandMakeItem && (c as CommandMakeItem).ProduceKind == ProduceKind, null, false, false, true, tryfind);
			// No command of this produce kind was found.
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobMakeItem", command, new object[0]);
		}
	}
}
