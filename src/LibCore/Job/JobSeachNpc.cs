/*
 * Has a worker walk to another Npc, the command owner, and search it for 5 seconds. Once done, the
 * job strips all of the target's equipment before finishing the command. The target is saved by ID
 * in nP1 and found again after load.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobSeachNpc : JobBase
	{
		protected override void OnInit(params object[] objs)
		{
			this.Target = (this.CMD.OwnerThing as Npc);
			GException.G_Assert(!(this.Target == null), null);
		}

		protected override void OnGetSaveData(SL_Job data)
		{
			data.nP1 = this.Target.ID;
		}

		protected override void OnAfterLoad(SL_Job data)
		{
			this.Target = (ThingMgr.Instance.FindThingByID(data.nP1) as Npc);
		}

		protected override bool OnCheckFaildCondition()
		{
			return true;
		}

		protected override List<ToilBase> GetToilList()
		{
			// The destination is the target's grid at the time the list is built.
			List<ToilBase> result = new List<ToilBase>
			{
				ToilGoto.GotoGrid(this.Target.Key, g_emPathEndMode.Touch, null),
				new ToilIdle(5f, false, TFMgr.Get("搜索"), "gain", false, 0f)
			};
			return result;
		}

		protected override void OnLeaveJob(KStateQUnit unit)
		{
			if (this.Did && this.CMD != null)
			{
				this.Target.Equip.UnEquipAll(true);
				this.CMD.FinishCommand(false, false);
			}
		}

		protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
		{
		}

		public JobSeachNpc()
		{
		}

		private Npc Target;
	}
}
