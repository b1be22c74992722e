/*
 * Moves a building or item to the target thing whose ID sits in MoveToID, taken from the first
 * Init argument and saved as Json. An npc can take it only when a building owner has no workers or
 * lock and has a touch grid, an item owner is reachable, and the target is valid with a touch
 * grid. The command is removable once the target is gone, and finishing deletes the target thing.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CommandMoveBuilding : Command
	{
		[JsonProperty] public int MoveToID;

		protected override bool CouldBeFind(Npc npc)
		{
			if (OwnerThing.ThingType == g_emThingType.Building)
			{
				var buildingThing = OwnerThing as BuildingThing;
				if (buildingThing.WorkerCount > 0 || buildingThing.Lock.IsLocked) return false;
				if (buildingThing.GetWalkAbleTouchGrid(npc.Key) == 0) return false;
			}

			if (OwnerThing.ThingType == g_emThingType.Item && npc.map.CheckPath(npc, OwnerThing.Key) <= 0) return false;
			var buildingThing2 = ThingMgr.Instance.FindThingByID(MoveToID) as BuildingThing;
			if (buildingThing2 == null || !buildingThing2.IsValid
			                           || buildingThing2.GetWalkAbleTouchGrid(npc.Key) == 0) return false;
			return base.CouldBeFind(npc);
		}

		protected override void OnInit(params object[] objs)
		{
			MoveToID = (int)objs[0];
			base.OnInit(objs);
		}

		protected override bool CheckRemoveAble()
		{
			var thing = ThingMgr.Instance.FindThingByID(MoveToID);
			if (thing == null || !thing.IsValid) return true;
			return false;
		}

		protected override void OnFinished(bool did)
		{
			var thing = ThingMgr.Instance.FindThingByID(MoveToID);
			if (thing != null)
			{
				ThingMgr.Instance.RemoveThing(thing);
				// The building owner is also told to stop waiting for the move.
				if (OwnerThing.ThingType == g_emThingType.Building) (OwnerThing as BuildingThing).QuitWaitMove();
			}
		}
	}
}
