/*
 * Puts out fire at GridKey and becomes removable once the fire spread power there is 0 or less.
 * Once the npc has a path, CouldBeFind always accepts and sets WorkParam2 by source: 4 for
 * disciples, 3 with the OutFireCount flag, 1 for a water building within 5 (a WaterTank needs
 * Item_Water; the building goes in WorkParam1), 2 for non-dark water terrain within 5 (its grid
 * goes in WorkParam1), and 0 otherwise.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CommandOutFire : Command
	{
		protected override bool CheckRemoveAble()
		{
			return World.Instance.map.Spread.GetSpreadPower(GridKey, g_emSpreadKind.Fire) <= 0;
		}

		protected override bool CouldBeFind(Npc npc)
		{
			var flag = base.CouldBeFind(npc);
			if (!flag) return false;
			var num = npc.world.map.CheckPath(npc, OwnerThing.Key);
			if (num == 0) return false;
			var num2 = 0;
			WorkParam1 = null;
			if (num2 == 0 && npc.Rank == g_emNpcRank.Disciple) num2 = 4;

			if (num2 == 0 && npc.CheckSpecialFlag(g_emNpcSpecailFlag.OutFireCount) > 0) num2 = 3;
			if (num2 == 0)
			{
				var buildingThing = npc.map.Things.FindBuilding(npc, 5, "Water", GridKey, true, true, 0, 9999,
					delegate(BuildingThing bd)
					{
						if (bd.def.Name == "WaterTank")
						{
							var itemCount = bd.Bag.GetItemCount("Item_Water");
							if (itemCount == 0) return false;
						}

						return true;
					}, null, true);
				if (buildingThing != null)
				{
					num2 = 1;
					WorkParam1 = buildingThing;
				}
			}

			if (num2 == 0)
			{
				var num3 = npc.map.Terrain.FindTerrain(npc.Key, (TerrainDef t, int node) => t.IsWater &&
					!World.Instance.map.IsInDark(node), g_emPathEndMode.OnPos, 0, 5, 0);
				if (num3 > 0)
				{
					num2 = 2;
					WorkParam1 = num3;
				}
			}

			WorkParam2 = num2;
			return true;
		}

		protected override void OnInit(params object[] objs)
		{
		}
	}
}
