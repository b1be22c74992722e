/*
 * Plants the command's plant type on the command owner's grid. Any plant already there is locked,
 * reached and cut off before ToilPlant places the new one named by CommandPlant.PlantName. The
 * command finishes once the job did its work.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobPlant : JobBase
	{
		protected override void OnInit(params object[] objs)
		{
		}

		protected override bool OnCheckFaildCondition()
		{
			return true;
		}

		protected override List<ToilBase> GetToilList()
		{
			List<ToilBase> list = new List<ToilBase>();
			// The plant is looked up once when the list is built, so every plant step below hangs
			// on this single check.
			Thing thingAtGrid = this.CMD.OwnerThing.map.Things.GetThingAtGrid(this.CMD.OwnerThing.Key, g_emThingType.Plant);
			if (thingAtGrid != null)
			{
				list.Add(new ToilLockThing(thingAtGrid, 1, false, null));
			}
			ToilBase item = ToilGoto.GotoGrid(this.CMD.OwnerThing.Key, g_emPathEndMode.OnPos, null).SetMoveLock(true);
			list.Add(item);
			if (thingAtGrid != null)
			{
				ToilBase item2 = new ToilLockThing(thingAtGrid, 1, true, null);
				list.Add(item2);
			}
			if (thingAtGrid != null)
			{
				list.Add(new ToilCutoff((PlantThing)thingAtGrid, true));
			}
			// The command is expected to be a CommandPlant, since its PlantName picks the def.
			CommandPlant commandPlant = this.CMD as CommandPlant;
			ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Plant, commandPlant.PlantName);
			ToilPlant item3 = new ToilPlant((SpaceThing)this.CMD.OwnerThing, def);
			list.Add(item3);
			return list;
		}

		protected override void OnLeaveJob(KStateQUnit unit)
		{
			if (this.Did && this.CMD != null)
			{
				this.CMD.FinishCommand(false, false);
			}
		}

		protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
		{
		}

		public JobPlant()
		{
		}
	}
}
