/*
 * Slaughters a target NPC. A timer of 24 divided by the actor's work efficiency times ButcherSpeed
 * runs, and only when it completes does leaving call DoSlaughter on the target. The target is
 * saved by its ID.
 */
using KEngine;
using Newtonsoft.Json;
using XiaWorld.Modifier;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class ToilSlaughter : ToilBase
	{
		private Npc target;
		public ToilSlaughter()
		{

		}
		public ToilSlaughter(Npc npc)
		{
			target = npc;
		}

        public override string ToilAnimation
        {
            get
            {
				return "slaughter";
            }
        }

        protected override void OnGetSaveData(SL_Toil data)
        {
			// The target must be set when saving, since its ID is read without a null check.
			data.nP1 = target.ID;
        }

		protected override void OnAfterLoad(SL_Toil data)
		{
			target = ThingMgr.Instance.FindThingByID(data.nP1) as Npc;
		}

		protected override void OnEnterToil(KStateQUnit unit)
		{
			return;
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			// For example, efficiency 1.2 and ButcherSpeed 2 give 10 seconds.
			float num = 24f / (npc.GetWorkEfficiency(Job) * npc.GetProperty("ButcherSpeed"));
			SetProgress(unit.keeptime / num);
			if (unit.keeptime >= num)
			{
				unit.IsFinished = true;
				m_bDid = true;
			}
			return;
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{
			if (m_bDid)
			{
				target.DoSlaughter(npc);
			}
		}

		public override string GetDesc()
		{
			return string.Format(TFMgr.Get("屠宰"));
		}

		public override string GetToilKey()
		{
			return "slaughter";
		}
	}
}
