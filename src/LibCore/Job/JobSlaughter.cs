/*
 * Walks a worker to the Npc that owns the command and kills it with a 1.1-second ToilDo if it is
 * not already a corpse. The worker then runs ToilSlaughter on it, and the command finishes once
 * done.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobSlaughter : JobBase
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
			ToilBase item = ToilGoto.GotoThing(this.CMD.OwnerThing, g_emPathEndMode.Touch, 0, false, TFMgr.Get("前往"));
			list.Add(item);
			// The corpse check runs only when the list is built, so a target that dies on the way
			// still gets the kill step, whose _Kill calls ChangeToCorpse on the command owner.
			if (!(this.CMD.OwnerThing as Npc).IsCorpse)
			{
				ToilBase toilBase = new ToilDo("_Kill", 1.1f, TFMgr.Get("击杀"), "kszdpugong4");
				list.Add(toilBase);
			}
			ToilBase item2 = new ToilSlaughter(this.CMD.OwnerThing as Npc);
			list.Add(item2);
			return list;
		}

		public static void _Kill(ToilDo data, bool did)
		{
			Npc npc = data.Job.CMD.OwnerThing as Npc;
			npc.ChangeToCorpse(false);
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

		public JobSlaughter()
		{
		}
	}
}
