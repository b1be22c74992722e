/*
 * Behaviour for hunger. From need level 2 upward it requires the NPC's own EatFood command. It
 * searches the NPC's bag first and then the map within seachr for food, and starts JobEatFood.
 */
namespace XiaWorld
{
	public class BehaviourEatFood : BehaviourBase
	{
		public BehaviourEatFood(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			//饿了才吃
			int level = npc.Needs.GetNeedLevel(g_emNeedType.Food);
			if (level < 2)
			{
				return null;
			}
			Command command = CommandMgr.Instance.FindCommandAtThing("EatFood", npc, npc);
			if (command == null)
			{
				return null;
			}
			//先吃背包里的，再找地上的；实在没有，饿极了才吃土
			System.Func<ItemThing, bool> isfood = (ItemThing it) => it.def.Item != null && it.def.Item.Food != null && it.def.Item.Food.Nutrition > 0 && it.FreeCount > 0;
			// An item qualifies only if its definition has Food data with Nutrition above 0 and
			// its FreeCount is above 0.
			ItemThing food = npc.Bag.FindItemByTag(null, true, 0, 9999, isfood);
			if (food == null)
			{
				food = npc.map.Things.FindItem(npc, seachr, null, 0, true, null, 0, 9999, isfood);
			}
			if (food == null && level < 4)
			{
				return null;
			}
			// food is null here only at level 4 or above. Example: at level 3 with no food the
			// method returned null above.
			return JobMgr.Instance.CreateJob("JobEatFood", command, food);
		}
	}
}
