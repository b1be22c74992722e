/*
 * Behaviour that reuses BagBegItem commands, keeping only those whose Data is named Item_Water.
 * Commands with null Data are skipped. A match goes to the same JobBagBeg that BehaviourBagBeg
 * uses.
 */
namespace XiaWorld
{
	public class BehaviourCarryWater : BehaviourBase
	{
		public BehaviourCarryWater(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			//给求水的建筑（水缸等）送水
			Command command = CommandMgr.Instance.FindCommand("BagBegItem", npc.Key, seachr, npc,
				(Command c) => c is CommandBagBegItem && (c as CommandBagBegItem).Data != null && (c as CommandBagBegItem).Data.name == "Item_Water",
				null, false, false, true, tryfind);
			// Nothing is asking for water.
			if (command == null)
			{
				return null;
			}
			return JobMgr.Instance.CreateJob("JobBagBeg", command, new object[0]);
		}
	}
}
