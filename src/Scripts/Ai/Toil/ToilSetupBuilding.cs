/*
 * Runs the timed installation of a building: it plays build animations, accumulates workload, and
 * may yield to a higher-priority job. On leaving, it may injure the actor, grants building skill
 * experience and tears down the animation. The building itself is not serialized. Its ID is saved
 * in nP1 and looked up again after load, restarting the animation if the toil was running.
 */
using KEngine;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ToilSetupBuilding : ToilBase
    {
		/// <summary>
		/// Restored through OnGetSaveData and OnAfterLoad instead of JSON.
		/// </summary>
		private BuildingThing building;

		[JsonProperty]
		private float Workload;

		/// <summary>
		/// World.TolSecond at the last job-priority check, which throttles those checks to one
		/// every 5 seconds.
		/// </summary>
		private float newjobT;

		public ToilSetupBuilding()
        {
			
		}

		public ToilSetupBuilding(int _buildingid)
		{
			building = (ThingMgr.Instance.FindThingByID(_buildingid) as BuildingThing);
		}

        public override string ToilAnimation
        {
            get
			{
				if (World.RandomRate(0.5f))
				{
					return "CutStone";
				}
				return "wakeng";
			}
        }

        protected override void OnGetSaveData(SL_Toil data)
        {
			if (building != null)
			{
				data.nP1 = building.ID;
			}
        }

        protected override void OnLoadSaveData(SL_Toil data)
        {
        }

		protected override void OnAfterLoad(SL_Toil data)
		{
			building = ThingMgr.Instance.FindThingByID(data.nP1) as BuildingThing;
			if (State == g_emJobToilState.Runing && building != null)
			{
				building.View.CreateBuildAni();
			}
		}

		protected override void OnEnterToil(KStateQUnit unit)
		{
			// Expects the building to be resolved. Its disappearance later is handled in
			// OnStepToil.
			building.View.CreateBuildAni();
			npc.view.Face2Pos(building.ViewPos, false);
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			// Finishing with m_bDid false still passes through OnLeaveToil, which grants
			// experience from the workload already done.
			if (building == null || !building.IsValid)
			{
				m_bDid = false;
				unit.IsFinished = true;
				return;
			}
			//5秒检查一次任务优先级
			if(unit.keeptime > 48 && World.Instance.TolSecond - newjobT >= 5)
            {
				newjobT = World.Instance.TolSecond;
				var newjob = npc.JobEngine.TryFindJob();
				if (newjob != null && newjob.BehavioursSort < Job.BehavioursSort)
                {
					unit.IsFinished = true;
					return;
				}

				//5秒播放一次动画
				if (World.RandomRate(0.5f))
				{
					npc.PlayAnimation("CutStone", true);
				}
				else
				{
					npc.PlayAnimation("wakeng", true);
				}
				
			}
			
			// Workload accumulates efficiency × dt and later scales the skill experience.
			float efficiency = npc.GetWorkEfficiency(Job) * npc.GetProperty("ConstructionSpeed");
            Workload += efficiency * dt;
			float num = 5f;

			// The duration is 5 / efficiency. For example, an efficiency of 0.5 gives 10 seconds,
			// and a keeptime of 5 shows progress 0.5.
			SetProgress((unit.keeptime / (num / efficiency)));
			building.View.UpdateBuildAnis((unit.keeptime / (num / efficiency)));
			if (unit.keeptime >= (num / efficiency))
			{
				unit.IsFinished = true;
				m_bDid = true;
				return;
			}
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{
			// Runs whether or not the installation completed.
			if (World.RandomRate(npc.GetProperty("ConstructInjuredChance")))
			{
				Job.RandomDamage();
			}
			float num = 1f;
			num = npc.GetProperty("WorkKindEXPContent_Build");
			npc.PropertyMgr.SkillData.AddSkillExp(g_emNpcSkillType.Building, num * Workload);
			Job.DoLoveJob();
			if (building != null && building.View != null)
			{
				building.View.DestoruAni(0.5f);
			}
		}

		public override string GetDesc()
		{
			return string.Format(TFMgr.Get("安装建筑:{0}"), building.GetName());
		}

		public override string GetToilKey()
		{
			return "setupbuilding";
		}
	}
}
