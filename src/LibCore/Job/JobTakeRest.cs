/*
 * Sends a worker to rest: in a bed when one can be found and reached, otherwise on a random Room
 * grid for player Wisdom-race workers, or else in place. ToilTakeRest always comes last. Entering
 * the job releases the worker's locks on an EatFood command, and leaving always jumps the worker
 * out of any building.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobTakeRest : JobBase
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
			// Beds and rooms are sought only when WorkParam0 is below 3 and the worker's health is
			// Normal; otherwise the list holds just ToilTakeRest.
			if ((int)this.CMD.WorkParam0 < 3 && base.Worker.HealthState == g_emNpcHealthState.Normal)
			{
				Thing thing = null;
				if (base.Worker.MyBed != null && base.Worker.MyBed.IsValid)
				{
					thing = base.Worker.MyBed;
				}
				else if (base.Worker.IsPlayerThing && base.Worker.Race.RaceType == g_emNpcRaceType.Wisdom)
				{
					// The search for other beds is limited to player Wisdom-race workers and to
					// Sleep buildings with a free owner slot that CanShareThisBed accepts.
					thing = base.Worker.map.Things.FindBuilding(base.Worker, 1000, "Sleep", 0, true, true, 0, 9999, delegate(BuildingThing t)
					{
						if (!t.HaveFreeOwner())
						{
							return false;
						}
						return GameDefine.CanShareThisBed(t, base.Worker) > 0;
					}, null, false);
				}
				if (thing != null)
				{
					(thing as BuildingThing).FixBed();
				}
				// The bed needs a walkable touching grid from the worker and a positive
				// CheckWorkSpace(true). The later CheckWorkSpace(false) picks the slot, and a
				// result of -1 there trips the assert.
				if (thing != null && (thing as BuildingThing).GetWalkAbleTouchGrid(base.Worker.Key, false, true, true) > 0 && (thing as BuildingThing).CheckWorkSpace(true) > 0)
				{
					BuildingThing core_b = (BuildingThing)thing;
					int num2 = core_b.CheckWorkSpace(false);
					if (num2 != -1)
					{
						list.Add(new ToilLockWorkSpace(core_b, num2, false));
						list.Add(ToilGoto.GotoThing(thing, g_emPathEndMode.Touch, num2, false, null));
						list.Add(new ToilJump2Building(core_b, num2, false));
					}
					else
					{
						GException.G_Assert(false, "bed error");
					}
				}
				else if (base.Worker.IsPlayerThing && base.Worker.Race.RaceType == g_emNpcRaceType.Wisdom)
				{
					int num3 = AreaMgr.Instance.RandomAreaSpace("Room", base.Worker, true);
					if (num3 != 0 && base.Worker.CheckKeyStayOK(num3))
					{
						list.Add(ToilGoto.GotoGrid(num3, g_emPathEndMode.OnPos, null));
					}
				}
			}
			list.Add(new ToilTakeRest());
			return list;
		}

		protected override void OnEnterJob(KStateQUnit unit)
		{
			Command command = base.Worker.CheckCommandSingle("EatFood", false);
			if (command != null)
			{
				command.UnLockAllByOwner(base.Worker);
			}
		}

		protected override void OnLeaveJob(KStateQUnit unit)
		{
			base.Worker.JumpOutFromBuilding(false);
		}

		protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
		{
		}

		public JobTakeRest()
		{
		}
	}
}
