/*
 * A harvesting step: the npc faces the plant on entry, and each step compares elapsed time with
 * the plant's harvest work time. On leave, if the work completed, the plant yields items and the
 * npc gains Farming experience. The plant is saved only by ID and is looked up again by that ID
 * after a load.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ToilHarvest: ToilBase
	{
		PlantThing plant;

		public ToilHarvest() {}

		public ToilHarvest(PlantThing p)
		{
			plant = p;
		}

		public override string ToilAnimation
		{
			get
			{
				return "gain";
			}
		}

		protected override void OnGetSaveData(SaveLoad.SL_Toil data)
		{
			if ( plant != null )
			{
				data.nP1 = plant.ID;
			}
		}

		protected override void OnAfterLoad(SaveLoad.SL_Toil data)
		{
			plant = ThingMgr.Instance.FindThingByID(TempLoadData.nP1) as PlantThing;
		}

		protected override void OnEnterToil(KStateQUnit unit)
		{
			npc.view.Face2Pos(plant.ViewPos);
		}

		protected override void OnStepToil(float dt,KStateQUnit unit)
		{
			// Work time is harvest work divided by efficiency times harvest speed. For example,
			// HarvestWork 30 with efficiency 1.5 and speed 2 gives 10, so progress at keeptime 5
			// is 0.5.
			float workt = plant.def.Harvest.HarvestWork / (npc.GetWorkEfficiency(Job) * npc.GetProperty("PlantHarvestSpeed"));
			SetProgress(unit.keeptime / workt);
			if (unit.keeptime >= workt || plant == null || !plant.IsValid)
			{
				unit.IsFinished = true;
				m_bDid = true;
			}
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{
			if (m_bDid)
			{
				if ( plant != null && plant.IsValid )
				{
					// The yield multiplier is the npc's harvest yield efficiency scaled by one
					// plus the current event driver's drop bonus.
					var lis = plant.DoHarvest(npc, true,npc.GetProperty("PlantHarvestYieldEfficiency")*(1.0f+GameEventMgr.Instance.GetCurDriver().DropAddp) );
				}
				int harvestwork = plant.def.Harvest.HarvestWork;
				float content = 1.0f;
				content = npc.GetProperty("WorkKindEXPContent_Harvest");
				npc.PropertyMgr.SkillData.AddSkillExp(g_emNpcSkillType.Farming, content * harvestwork);
				Job.DoLoveJob();
			}
		}

		public override string GetDesc()
		{
			return string.Format(TFMgr.Get("收获:{0}"), plant.GetName());
		}

		public override string GetToilKey()
		{
			return "harvest";
		}
		
	}
}
