/*
 * Behaviour for thirst. From need level 2 upward it requires the NPC's own DrinkWater command. It
 * then targets a Water building, or else a water tile outside darkness, each searched with range
 * 100, and gives the choice to JobDrinkWater.
 */
namespace XiaWorld
{
	public class BehaviourDrinkWater : BehaviourBase
	{
		public BehaviourDrinkWater(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			//渴了才喝
			int level = npc.Needs.GetNeedLevel(g_emNeedType.Water);
			if (level < 2)
			{
				return null;
			}
			Command command = CommandMgr.Instance.FindCommandAtThing("DrinkWater", npc, npc);
			if (command == null)
			{
				return null;
			}
			//先找井，再找水边
			BuildingThing well = npc.map.Things.FindBuilding(npc, 100, "Water", 0, false, true);
			if (well != null)
			{
				return JobMgr.Instance.CreateJob("JobDrinkWater", command, well, 0);
			}
			// Cells in darkness are rejected, so water only in the dark counts as none.
			int key = npc.map.Terrain.FindTerrain(npc.Key, (TerrainDef t, int node) => t.IsWater && !npc.map.IsInDark(node),
				g_emPathEndMode.Touch, 0, 100, 0);
			//附近没有水，渴极了只能就地喝些脏水
			if (key <= 0 && level < 4)
			{
				return null;
			}
			// Reached with key > 0, or at level 4 or above with no tile found. Example: at level 3
			// with no water the method returns null above; at level 4 the job gets no building and
			// the non-positive key.
			return JobMgr.Instance.CreateJob("JobDrinkWater", command, null, key);
		}
	}
}
