/*
 * Takes a worker into a building for a leisure activity: it reserves a work space, walks there
 * within 0.5, jumps in, runs ToilGetFun and jumps out. The building is saved by ID in nP1 and
 * looked up again after load. The job fails once the building is null or invalid.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobPlayWithBuilding : JobBase
	{
		protected override void OnInit(params object[] objs)
		{
			this.FunID = 0;
			this.build = (objs[0] as BuildingThing);
		}

		protected override bool OnCheckFaildCondition()
		{
			return this.build != null && this.build.IsValid;
		}

		protected override void OnGetSaveData(SL_Job data)
		{
			if (this.build != null)
			{
				data.nP1 = this.build.ID;
			}
		}

		protected override void OnAfterLoad(SL_Job data)
		{
			this.build = (ThingMgr.Instance.FindThingByID(data.nP1) as BuildingThing);
		}

		protected override List<ToilBase> GetToilList()
		{
			// FunID is used when positive; otherwise the command's WorkParam1 names the activity.
			FunBase funBase = base.Worker.Fun.GetFunBase((this.FunID > 0) ? this.FunID : ((int)this.CMD.WorkParam1));
			List<ToilBase> list = new List<ToilBase>();
			int num = this.build.CheckWorkSpace(false);
			list.Add(new ToilLockWorkSpace(this.build, num, false));
			list.Add(ToilGoto.GotoThing(this.build, g_emPathEndMode.Touch, num, false, null).SetMinDis(0.5f));
			list.Add(new ToilJump2Building(this.build, num, false));
			list.Add(new ToilGetFun(funBase, g_emFunLookSkyType.None));
			list.Add(new ToilJump2Building(null, 0, true));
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

		public JobPlayWithBuilding()
		{
		}

		private BuildingThing build;

		public int FunID;
	}
}
