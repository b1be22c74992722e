/*
 * Plants PlantName on the owner space thing.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CommandPlant : Command
	{
		[JsonProperty] public string PlantName;

		/// <summary>
		/// Refused while the space already holds this plant at a state up to Curing, or when the
		/// grid cannot be reached. The path check ends on the grid itself.
		/// </summary>
		protected override bool CouldBeFind(Npc npc)
		{
			var thingDef = ThingMgr.Instance.GetDef(g_emThingType.Plant, PlantName);
			var spaceThing = OwnerThing as SpaceThing;
			if (spaceThing.CurThing != null && spaceThing.CurThing.def == thingDef &&
			    (spaceThing.CurThing as PlantThing).PlantState <= g_emPlantState.Curing) return false;
			var num = npc.world.map.CheckPath(npc, OwnerThing.Key, g_emPathEndMode.OnPos, false, true);
			if (num == 0) return false;
			var flag = base.CouldBeFind(npc);
			if (!flag) return false;
			return true;
		}

		protected override void OnInit(params object[] objs)
		{
		}
	}
}
