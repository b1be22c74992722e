/*
 * Advances construction of a building by the NPC's work rate on each tick, reading its progress
 * from the building's own percentage. After a warm-up it checks every few seconds whether a better
 * job is waiting and, if so, stops early. On leave it rolls for injury, turns the accumulated
 * Workload into Building skill experience and sets an unfinished building back to WaitBuild. The
 * building is saved as an ID and looked up again after loading.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]

    public class ToilBuild : ToilBase
    {
        /// <summary>
        /// Not serialized; its ID goes to nP1 in OnGetSaveData and is looked up again in
        /// OnAfterLoad.
        /// </summary>
        private BuildingThing building;
        [JsonProperty]
        private float Workload;
        /// <summary>
        /// World time of the last new-job check; it is not saved, so after loading it starts at
        /// zero.
        /// </summary>
        private float newjobT = 0;
        public ToilBuild()
        {
        }
        public ToilBuild(BuildingThing _building)
        {
            building = _building;
        }
        public override string ToilAnimation
        {
            get
            {
                // The choice is drawn again on each read: buildings with a FillTarrain value
                // always use "wakeng", others pick either animation with even odds.
                if (World.RandomRate(0.5f) && string.IsNullOrEmpty(building.def.Building.FillTarrain))
                    return "CutStone";
                else
                    return "wakeng";
            }
        }
        
        protected override void OnGetSaveData(XiaWorld.SaveLoad.SL_Toil data)
        {
            if (building!=null)
            {
                data.nP1 = building.ID;
            }
        }

        int loadtempID = 0;
        protected override void OnLoadSaveData(XiaWorld.SaveLoad.SL_Toil data)
        {
            loadtempID = data.nP1;
        }
        protected override void OnAfterLoad(XiaWorld.SaveLoad.SL_Toil data)
        {
            // Yields null if the ID no longer names a BuildingThing.
            building = ThingMgr.Instance.FindThingByID(loadtempID) as BuildingThing;
        }
        protected override void OnEnterToil(KStateQUnit unit)
        {
            building.ChangeState( g_emBuildingState.Building);
            npc.view.Face2Pos(building.ViewPos);
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            
            // The job check starts only after keeptime passes 48 and then runs at most once per 5
            // seconds of World.TolSecond.
            if (unit.keeptime>3*16)
            {
                if (World.Instance.TolSecond - newjobT >= 5)
                {
                    newjobT = World.Instance.TolSecond;
                    var newjob = npc.JobEngine.TryFindJob();
                    // A found job with a lower BehavioursSort than the current job ends the unit
                    // without setting m_bDid, so the toil leaves as Interrupt unless m_bDid was
                    // already true.
                    if (newjob != null && newjob.BehavioursSort < Job.BehavioursSort)
                    {
                        unit.IsFinished = true;
                        return;
                    }
                    if (World.RandomRate(0.5f) && string.IsNullOrEmpty(building.def.Building.FillTarrain))
                        npc.PlayAnimation("CutStone");
                    else
                        npc.PlayAnimation("wakeng");
                }
            }
            // Example: efficiency 1.0 and ConstructionSpeed 1.5 at dt 0.1 give deltaW 1.5 and add
            // 0.15 to Workload.
            float deltaW = npc.GetWorkEfficiency(Job) * npc.GetProperty("ConstructionSpeed");
            Workload += (deltaW) *dt;
            // Progress reads the percentage before this tick's Build call, so it trails by one
            // tick.
            SetProgress(building.BuildPercentage);

            // Build returns true when the building is complete, which is the only path here that
            // marks success.
            if (building.Build(deltaW, dt,1.0f))
            {
                unit.IsFinished = true;
                m_bDid = true;

                // The success chance gates a second injury roll, at five times the normal rate, on
                // completion only.
                if (World.RandomRate(npc.GetProperty("ConstructSuccessChance")))
                {
                    
                    if (World.RandomRate(npc.GetProperty("ConstructInjuredChance") * 5f))
                    {
                        Job.RandomDamage();
                    }
                    
                }
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            // This injury roll happens on every leave, whether the build succeeded or not.
            if (World.RandomRate(npc.GetProperty("ConstructInjuredChance")))
            {
                Job.RandomDamage();
            }

            float work = 1.0f;
            work = npc.GetProperty("WorkKindEXPContent_Build");

            // Example: WorkKindEXPContent_Build 0.5 and Workload 20 give 10 Building experience.
            npc.PropertyMgr.SkillData.AddSkillExp(g_emNpcSkillType.Building, work * Workload);
            

            // Only a building still marked Building is reset, so completed buildings keep their
            // new state.
            if (building.BuildingState == g_emBuildingState.Building)
                building.ChangeState(g_emBuildingState.WaitBuild);

            Job.DoLoveJob();
        }

        public override string GetToilKey()
        {
            return "build";
        }
        public override string GetDesc()
        {
            return string.Format(TFMgr.Get("建造:{0}"), building.GetName());
        }

        protected override void OnNpcStoryTrigger()
        {
            NpcMgr.Instance.TriggerNpcStory("Build", npc, null, building.GetName(),false,false);
        }
    }
}
