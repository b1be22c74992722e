/*
 * Repairs the building that owns the command: the worker walks to it and, after a timed action,
 * restores the building to full health. The building reference is not saved, so it is read from
 * the command again both at init and after loading.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    //修复受损的建筑：修得越多，用时越长
    [JsonObject(MemberSerialization.OptIn)]
    public class JobFixBuilding : JobBase
    {
        private BuildingThing Building;

        protected override void OnInit(params object[] objs)
        {
            Building = CMD.OwnerThing as BuildingThing;
            GException.G_Assert(Building != null, null);
        }

        protected override void OnAfterLoad(XiaWorld.SaveLoad.SL_Job data)
        {
            Building = CMD.OwnerThing as BuildingThing;
        }

        protected override List<ToilBase> GetToilList()
        {
            float lost = Mathf.Max(0f, Building.MaxHp - Building.Hp);
            // The time scales the lost fraction of health to 30 seconds and is clamped to 2..30.
            // For example, MaxHp 200 at Hp 150 gives 50/200*30 = 7.5 s, while Hp 199 gives 0.15 s,
            // which is raised to 2 s.
            float time = Mathf.Clamp(lost / Mathf.Max(1f, Building.MaxHp) * 30f, 2f, 30f);
            return new List<ToilBase>()
            {
                ToilGoto.GotoThing(Building, g_emPathEndMode.Touch),
                new ToilDo("_OnFix", time, TFMgr.Get("修复"), "kswork"),
            };
        }

        private static void _OnFix(ToilDo data, bool did)
        {
            JobFixBuilding job = data.Job as JobFixBuilding;
            if (did && job.Building != null && job.Building.IsValid)
            {
                job.Building.AddHealth(job.Building.MaxHp - job.Building.Hp);
                job.DoLoveJob();
            }
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
                CMD.FinishCommand(false, false);
        }
    }
}
