/*
 * Behaviour tied to one ThingsBag.emBegType, fixed at construction. It looks for a BagBegItem
 * command of that beg type, passing seachr and tryfind to CommandMgr.FindCommand, and turns a
 * match into a JobBagBeg.
 */
namespace XiaWorld
{
	public class BehaviourBagBeg : BehaviourBase
	{
		public ThingsBag.emBegType BegType { get; private set; }

		public BehaviourBagBeg(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority, ThingsBag.emBegType type) : base(kind, workkind, MPriority)
		{
			BegType = type;
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			//给建筑背包送去它求取的物品（建造材料、生产原料、燃料……）
			Command command = CommandMgr.Instance.FindCommand("BagBegItem", npc.Key, seachr, npc,
				(Command c) => c is CommandBagBegItem && (c as CommandBagBegItem).BegType == BegType, null, false, false, true, tryfind);
			// No matching command means no job this check.
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobBagBeg", command, new object[0]);
		}
	}
}
