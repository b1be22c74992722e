/*
 * Sends an animal to a random fertile ground cell near it, where it idles for a short while. If
 * the job completed, its food need is raised, and animals of the Natural race sometimes drop a
 * waste item on their cell.
 */
using XiaWorld.SaveLoad;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobAnimalEatFood : JobBase
	{
		public JobAnimalEatFood()
		{

		}
		protected override void OnInit(params object[] objs)
		{
			
		}


		protected override bool OnCheckFaildCondition()
		{
			return true;
		}

		protected override List<ToilBase> GetToilList()
		{
			var toils = new List<ToilBase>();

			// The filter keeps only terrain whose definition has Fertility above zero, and the
			// search starts from the worker's own grid key.
			int gk = Worker.map.Terrain.RandomTerrain(Worker.Key,
				(def, node) => def.Fertility > 0, true, 0, 3);

			toils.Add(ToilGoto.GotoGrid(gk));
			toils.Add(new ToilIdle(5, false, TFMgr.Get("进食")));
			return toils;
		}

		protected override void OnLeaveJob(KStateQUnit unit)
		{
			if (Did)
			{
				Worker.Needs.AddNeedValue(g_emNeedType.Food, 100);
				// Of completed meals, only Natural-race animals roll for the drop, with a 0.2
				// chance.
				if(Worker.Race.RaceType == g_emNpcRaceType.Natural && World.RandomRate(0.2f))
				{
					var  it = ThingMgr.Instance.AddItemThing(0, "Item_Shit", Worker.map);		
					// The drop is named with the worker's name put before the item's own name.
					it.SetName(Worker.GetName() + it.GetName());
					Worker.map.DropItem(it, Worker.Key);
				}
			}
		}

		protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
		{
		}
		
		
	}
}
