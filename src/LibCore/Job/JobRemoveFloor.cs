/*
 * Walks a worker to touch the command owner's space grid, runs ToilRemoveFloor there and finishes
 * the command once done.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobRemoveFloor : JobBase
	{
		protected override void OnInit(params object[] objs)
		{
			// The owner must be a SpaceThing; the assert stops the job before GetToilList would
			// use a null space.
			this.space = (this.CMD.OwnerThing as SpaceThing);
			GException.G_Assert(this.space != null, null);
		}

		protected override bool OnCheckFaildCondition()
		{
			return true;
		}

		protected override List<ToilBase> GetToilList()
		{
			List<ToilBase> list = new List<ToilBase>();
			ToilBase item = ToilGoto.GotoGrid(this.space.Key, g_emPathEndMode.Touch, null);
			list.Add(item);
			ToilBase item2 = new ToilRemoveFloor(this.space.Key);
			list.Add(item2);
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

		public JobRemoveFloor()
		{
		}

		private SpaceThing space;
	}
}
