/*
 * Sows one plant on a given space. Entry faces the space and raises or clears a message for the
 * NPC depending on whether a sickle tool is equipped. Stepping waits for the plant's sow work
 * divided by the NPC's speed. Leaving after completion creates the plant, grants Farming
 * experience and calls the job's DoLoveJob. The space is saved by ID, while the plant definition
 * is serialized directly.
 */
using KEngine;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class ToilPlant : ToilBase
	{
		private SpaceThing space;

		[JsonProperty]
		private ThingDef plantdef;

		public ToilPlant()
		{
			
		}

		public ToilPlant(SpaceThing st, ThingDef plant)
		{
			space = st;
			plantdef = plant;
		}

		protected override void OnGetSaveData(SL_Toil data)
        {
			if (space != null)
				data.nP1 = space.ID;
		}

		protected override void OnAfterLoad(SL_Toil data)
		{
			space = ThingMgr.Instance.FindThingByID(TempLoadData.nP1) as SpaceThing;
		}

		protected override void OnEnterToil(KStateQUnit unit)
        {
			npc.view.Face2Pos(space.ViewPos, false);

			// Message 31 is raised while the NPC has no sickle and cleared once it has one;
			// nothing happens while the old message system is in use.
			if (npc.Equip.FindTool("Item_SysSickle") == null)
			{
				if (MessageMgr.UseOldMessage == false)
				{
					MessageMgr.Instance.AddMessage(31,
					new System.Collections.Generic.List<Thing>() { npc }
					);
				}
			}
			else
			{
				if (MessageMgr.UseOldMessage == false)
				{
					MessageMgr.Instance.RemoveMessage(31, new System.Collections.Generic.List<Thing>() { npc });
				}
			}
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			// Duration is SowWork over efficiency times PlantWorkSpeed, e.g. SowWork 30 with
			// efficiency 1.5 and speed 2 takes 10 seconds; it is recomputed each step, so speed
			// changes apply mid-work.
			float num = (float)plantdef.Plant.SowWork / (npc.GetWorkEfficiency(Job) * npc.GetProperty("PlantWorkSpeed"));
			SetProgress(unit.keeptime / num);
			if (unit.keeptime >= num)
			{
				unit.IsFinished = true;
				m_bDid = true;
			}
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{
			// Only a completed sow places the plant; an interrupted one leaves the space empty and
			// grants no experience.
			if (m_bDid)
			{
				ThingMgr.Instance.AddPlantThing(space.Key, plantdef.Name, WorldMgr.Instance.curWorld.map);
				int plantWork = plantdef.Plant.SowWork;
				float num = 1f;
				num = npc.GetProperty("WorkKindEXPContent_Sow");
				// Experience is SowWork times WorkKindEXPContent_Sow, since the initial 1 is
				// overwritten.
				npc.PropertyMgr.SkillData.AddSkillExp(g_emNpcSkillType.Farming,num * plantWork);
				Job.DoLoveJob();
			}
		}

		public override string GetDesc()
		{
			return string.Format(TFMgr.Get("种植:{0}"), plantdef.ThingName);
		}

		public override string GetToilKey()
		{
			return "plant";
		}

		protected override void OnNpcStoryTrigger()
		{
			NpcMgr.Instance.TriggerNpcStory("Plant", npc, null, plantdef.ThingName);
		}

		public override string ToilAnimation
        {
            get
            {
				// The sickle also chooses the animation, matching the check made on entry.
				if (npc.Equip.FindTool("Item_SysSickle") != null)
				{
					return "wakeng";
				}
				return "gain";
			}
        }

    }
}
