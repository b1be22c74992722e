/*
 * Either picks up another NPC or puts the carried one down, depending on the down flag, then waits
 * 0.2 seconds. When picking up, a handler on the job's finish event puts the NPC down again unless
 * the job succeeded, so a failed or interrupted carry does not leave anyone held. After loading,
 * that handler is attached again if the toil had already started. The carried NPC is saved by its
 * ID.
 */
using KEngine;
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class ToilPickUpNpc : ToilBase
	{
		private Npc him;

		[JsonProperty]
		private bool down;

		public ToilPickUpNpc()
		{
			
		}

		public ToilPickUpNpc(Npc h,bool putdown = false)
		{
			him = h;
			down = putdown;
		}

		public override bool AlwaysSave => true;

        public override string ToilAnimation
        {
            get
            {
                return "gain";
            }
        }

        protected override void OnGetSaveData(SaveLoad.SL_Toil data)
		{
			if (him != null)
			{
				data.nP1 = him.ID;
			}
		}

		protected override void OnAfterLoad(SaveLoad.SL_Toil data)
		{
			him = ThingMgr.Instance.FindThingByID(TempLoadData.nP1) as Npc;
			// Only a toil that had started or succeeded had attached the finish handler before
			// saving, so only such a toil gets it back.
			if (State == g_emJobToilState.Runing || State == g_emJobToilState.Succeeded)
			{
				if (!down)
				{
					Job.EventJobFinish += delegate (JobBase job, g_emJobToilState state)
					{
						if (state != g_emJobToilState.Succeeded)
						{
							npc.PutDownNpc();
						}
					};
				}
			}

		}

		protected override void OnEnterToil(KStateQUnit unit)
		{
			if (down)
			{
				npc.PutDownNpc();
			}
			else
			{
				npc.PickNpc(him);
				Job.EventJobFinish += delegate (JobBase job,g_emJobToilState state)
				{
					if (state != g_emJobToilState.Succeeded)
					{
						npc.PutDownNpc();
					}
				};
			}
			return;
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			// Progress runs from 0 to 1 over 0.2 seconds of keeptime.
			SetProgress(unit.keeptime / 0.2f);
			if (unit.keeptime >= 0.2f)
			{
				unit.IsFinished = true;
				m_bDid = true;
				return;
			}
			return;
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{
			return;
		}

		public override string GetDesc()
		{
            // Returns null when the NPC reference is missing, e.g. when it was not found after
            // loading.
            if (him != null)
            {
				if (down)
					return string.Format(TFMgr.Get("放下:{0}"), him.GetName());
				return string.Format(TFMgr.Get("抱起:{0}"), him.GetName());
			}
			return null;
		}

	}
}
