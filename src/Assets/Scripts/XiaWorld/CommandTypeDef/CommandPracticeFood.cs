/*
 * Feeds practice food to an owner npc that is alive, able to act and at Practice need level 2 or
 * more. The item is taken from the finder's bag (WorkParam2 1), or failing that from the map
 * (WorkParam2 0), and is stored in WorkParam1.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CommandPracticeFood : Command
	{
		protected override bool CouldBeFind(Npc npc)
		{
			var npc2 = OwnerThing as Npc;
			if (npc2.IsCorpse || npc2.IsDeath || !npc2.CanDoAction) return false;
			var needLevel = npc2.Needs.GetNeedLevel(g_emNeedType.Practice);
			if (needLevel < 2) return false;
			var flag = base.CouldBeFind(npc);
			if (!flag) return false;
			var num = 1;
			var itemThing = npc.Bag.FindItemByTag("PracticeFood");
			if (itemThing == null)
			{
				itemThing = npc.map.Things.FindItem(npc, 9999, null, 0, true, "PracticeFood");
				num = 0;
			}

			if (itemThing == null) return false;
			if (num != 2) WorkParam1 = itemThing;
			WorkParam2 = num;
			return true;
		}
	}
}
