/*
 * Investigates a plant for up to 5 seconds. If the plant still exists afterwards, the toil removes
 * it from the world and has it drop its contents for the NPC. The plant is saved by its ID and
 * looked up again after loading.
 */
using KEngine;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ToilSeach : ToilBase
    {
		private PlantThing plant;

		public ToilSeach()
        {
			
		}
		public ToilSeach(PlantThing p)
		{
			plant = p;
		}

        protected override void OnGetSaveData(SL_Toil data)
        {
			if (plant != null)
				data.nP1 = plant.ID;
		}

        protected override void OnLoadSaveData(SL_Toil data)
        {
		}

		protected override void OnAfterLoad(SL_Toil data)
		{
			plant = ThingMgr.Instance.FindThingByID(data.nP1) as PlantThing;
		}

		protected override void OnEnterToil(KStateQUnit unit)
		{
			return;
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			float num = 5f;
			// Progress is linear over 5 seconds of keeptime.
			SetProgress(unit.keeptime / num);
			// A plant that is gone or invalid ends the toil early but still marks it done;
			// OnLeaveToil then skips the drop because the plant check fails there.
			if (unit.keeptime >= num || plant == null || !plant.IsValid)
			{
				unit.IsFinished = true;
				m_bDid = true;
			}
			return;
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{
			if (!m_bDid)
			{
				return;
			}
			
			if (plant != null && plant.IsValid)
			{
				int key = plant.Key;
				ThingMgr.Instance.RemoveThing(plant);
				RandomSeach(key);
			}
		}

		private void RandomSeach(int key)
		{
			plant.DoDrop(npc, true, 1f);
			ThingMgr.Instance.RemoveThing(plant);
		}

		public override string GetDesc()
		{
			return string.Format(TFMgr.Get("调查:{0}"), plant.GetName());
		}

		public override string GetToilKey()
		{
			return "seach";
		}

        public override string ToilAnimation
        {
            get
            {
				return "gain";
            }
        }
    }
}
