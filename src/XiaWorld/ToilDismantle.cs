/*
 * Removes a building once the NPC has worked on it long enough. The needed time comes from the
 * building's WorkToMake divided by the NPC's removal rate and is capped at 30, and progress is
 * keeptime over that time. The building is dismantled on leave only when the time was reached.
 * Like the build toil, it saves the building by ID and resolves it after load.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilDismantle : ToilBase
    {
        private BuildingThing m_cBuilding;

        public ToilDismantle()
        {
        }
        public ToilDismantle(BuildingThing building)
        {
            m_cBuilding = building;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            npc.view.Face2Pos(m_cBuilding.ViewPos,true);
        }


        protected override void OnGetSaveData(XiaWorld.SaveLoad.SL_Toil data)
        {
            // Only the building ID is saved, in nP1.
            data.nP1 = m_cBuilding.ID;
        }

        int loadtempID = 0;
        protected override void OnLoadSaveData(XiaWorld.SaveLoad.SL_Toil data)
        {
            loadtempID = data.nP1;
        }
        protected override void OnAfterLoad(XiaWorld.SaveLoad.SL_Toil data)
        {
            m_cBuilding = ThingMgr.Instance.FindThingByID(loadtempID) as BuildingThing;
        }
        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // Recomputed on every step, so changes in efficiency or speed show up at once.
            float needwork = m_cBuilding.def.Building.BeMade.WorkToMake 
                             / (npc.GetWorkEfficiency(Job) * npc.GetProperty("BuildingRemoveSpeed"));
            // Example: WorkToMake 100 at efficiency 1 and BuildingRemoveSpeed 2 gives 50, capped
            // to 30, so progress is keeptime / 30.
            needwork = UnityEngine.Mathf.Min(needwork, 30.0f);
            SetProgress(unit.keeptime / needwork);

            if (unit.keeptime >= needwork)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            if (m_bDid)
            {
                // An interrupted toil leaves the building standing.
                m_cBuilding.DoDismantle();
            }
        }

        public override string GetDesc()
        {
            return string.Format(TFMgr.Get("拆除:{0}"), m_cBuilding.GetName());
        }

        public override string GetToilKey()
        {
            return "dismantle";
        }
        public override string ToilAnimation
        {
            get { return "CutStone"; }
        }

    }
}
