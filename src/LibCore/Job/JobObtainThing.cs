/*
 * Builds the toil sequence for a worker to obtain something from one of three sources chosen in
 * OnInit: a loose item to pick up, a building to draw from, or a terrain grid. Item jobs end with
 * ToilPickUp. Building and terrain jobs end with a ToilDo whose callback, _OnToilDo, puts water
 * into the worker's bag, either split from locked stacks inside a "WaterTank" building or newly
 * added. OnLeaveJob finishes the command only when the caller asked for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobObtainThing : JobBase
	{
		/// <summary>
		/// Expects objs as [removecmd bool, type int, target, count int]. The target is an
		/// ItemThing for type 0, a BuildingThing for type 1 and an int grid key for type 2. All
		/// fields are cleared first so no target from another type lingers.
		/// </summary>
		protected override void OnInit(params object[] objs)
		{
			this.type = 0;
			this.item = null;
			this.building = null;
			this.terrain = 0;
			this.count = 0;
			this.removecmd = (bool)objs[0];
			this.type = (int)objs[1];
			if (this.type == 0)
			{
				this.item = (ItemThing)objs[2];
			}
			else if (this.type == 1)
			{
				this.building = (BuildingThing)objs[2];
			}
			else if (this.type == 2)
			{
				this.terrain = (int)objs[2];
			}
			this.count = (int)objs[3];
		}

		protected override bool OnCheckFaildCondition()
		{
			return true;
		}

		protected override List<ToilBase> GetToilList()
		{
			int num = this.count;
			List<ToilBase> list = new List<ToilBase>();
			if (this.type == 0)
			{
				// Caps the amount at what the item still has free; for example, count 10 on a
				// stack with FreeCount 6 locks and picks up 6.
				num = Mathf.Min(this.count, this.item.FreeCount);
				ToilLockThing item = new ToilLockThing(this.item, num, false, null);
				list.Add(item);
				ToilGoto toilGoto = ToilGoto.GotoThing(this.item, g_emPathEndMode.Touch, 0, false, null);
				list.Add(toilGoto);
				toilGoto.SetFogFind(true);
				ToilLockThing item2 = new ToilLockThing(this.item, num, true, null);
				list.Add(item2);
				ToilPickUp item3 = new ToilPickUp(this.item, num, 0, true, false);
				list.Add(item3);
			}
			else
			{
				int num2 = 0;
				float delayTime = 10f;
				List<ItemThing> list2 = null;
				if (this.type == 1)
				{
					num2 = this.building.CheckWorkSpace(false);
					// CheckWorkSpace must return a slot above 0, and that slot is reused by the
					// lock, goto and jump toils below.
					GException.G_Assert(num2 > 0, null);
					if (this.building.def.Name == "WaterTank")
					{
						delayTime = 2f;
						int num3 = 0;
						// A positive out count from FindItem is subtracted from the request first,
						// and the rest is locked across the found stacks. For example, with 10
						// requested, an out count of 3 and stacks with 4 and 5 free, 4 and then 3
						// are locked. The reduced amount also becomes the ToilDo's P2.
						list2 = this.building.Bag.FindItem("Item_Water", num, out num3, true, null, 0, 9999, 0);
						GException.G_Assert(list2 != null, null);
						int num4 = num;
						if (num3 > 0)
						{
							num4 -= num3;
						}
						num = num4;
						for (int i = 0; i < list2.Count; i++)
						{
							int num5 = Mathf.Min(list2[i].FreeCount, num4);
							ToilLockThing item4 = new ToilLockThing(list2[i], num5, false, null);
							list.Add(item4);
							num4 -= num5;
							if (num4 <= 0)
							{
								break;
							}
						}
					}
					ToilLockWorkSpace item5 = new ToilLockWorkSpace(this.building, num2, false);
					list.Add(item5);
				}
				if (this.type == 2)
				{
					ToilGoto toilGoto2 = ToilGoto.GotoGrid(this.terrain, g_emPathEndMode.Touch, null);
					list.Add(toilGoto2);
					toilGoto2.SetFogFind(true);
				}
				if (this.type == 1)
				{
					ToilGoto toilGoto3 = ToilGoto.GotoThing(this.building, g_emPathEndMode.Touch, num2, false, null);
					list.Add(toilGoto3);
					toilGoto3.SetFogFind(true);
					ToilJump2Building item6 = new ToilJump2Building(this.building, num2, false);
					list.Add(item6);
				}
				// P1 carries the IDs of every found stack, even past the one where locking
				// stopped; it stays null for other sources.
				List<int> obj = null;
				if (list2 != null)
				{
					obj = new List<int>();
					foreach (ItemThing itemThing in list2)
					{
						obj.Add(itemThing.ID);
					}
				}
				ToilDo item7 = new ToilDo("_OnToilDo", delayTime, TFMgr.Get("打水"), "gain")
				{
					P1 = ExParam.Create(obj),
					P2 = ExParam.Create(num)
				};
				list.Add(item7);
			}
			return list;
		}

		/// <summary>
		/// For a WaterTank source, each stack in P1 is found by ID and the worker's locks on it are
		/// released. The released amount is split off, picked up and moved to the bag until P2's
		/// amount is used up. Otherwise P2 units of Item_Water are added to the bag directly.
		/// </summary>
		public static void _OnToilDo(ToilDo data, bool did)
		{
			Npc npc = data.npc;
			JobObtainThing jobObtainThing = data.Job as JobObtainThing;
			if (jobObtainThing.type == 1 && jobObtainThing.building.def.Name == "WaterTank")
			{
				List<int> otherValue = data.P1.GetOtherValue<List<int>>();
				int num = data.P2.Get<int>();
				for (int i = 0; i < otherValue.Count; i++)
				{
					Thing thing = ThingMgr.Instance.FindThingByID(otherValue[i]);
					int num2 = thing.Lock.UnLockAllByOwner(data.npc);
					ItemThing itemThing = (thing as ItemThing).Split(num2, true);
					npc.PickItem(itemThing, false);
					npc.MoveItemInHand2Bag();
					num -= num2;
					if (num <= 0)
					{
						break;
					}
				}
			}
			else
			{
				ItemThing itemThing2 = npc.Bag.AddItem("Item_Water", data.P2.Get<int>());
				npc.PickItem(itemThing2, false);
				npc.MoveItemInHand2Bag();
			}
		}

		protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
		{
		}

		protected override void OnLeaveJob(KStateQUnit unit)
		{
			if (this.Did && this.CMD != null && this.removecmd)
			{
				this.CMD.FinishCommand(false, false);
			}
		}

		public JobObtainThing()
		{
		}

		/// <summary>
		/// None of these fields has [JsonProperty], so under MemberSerialization.OptIn Json.NET
		/// does not serialize them.
		/// </summary>
		private int type;

		private ItemThing item;

		private BuildingThing building;

		private int terrain;

		private int count;

		private bool removecmd;
	}
}
