/*
 * Runs one job step in which an NPC cuts a plant down. On entry the NPC faces the plant and, for a
 * standing high plant, either holds an axe or gets a mood and a message when it has none. Each
 * step adds elapsed time toward a work target and damages the plant. On leave, a live plant yields
 * its harvest and drops and is then removed or cut, while a dead one is only removed. The plant is
 * saved by ID and looked up again after load, and m_bDid decides whether the leave step applies
 * any results.
 */
using System.Collections.Generic;
using Helper;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilCutoff : ToilBase
    {
        /// <summary>
        /// Not serialized directly: OnGetSaveData stores its ID and OnAfterLoad looks it up again,
        /// so it can be null after load.
        /// </summary>
        private PlantThing plant;

        /// <summary>
        /// When true, a live plant is removed entirely after harvesting; otherwise CutRemove is
        /// called on it.
        /// </summary>
        [JsonProperty]
        private bool remove;

        public ToilCutoff()
        {
        }
        public ToilCutoff(PlantThing p, bool c = false)
        {
            plant = p;
            remove = c;
        }
        public override string ToilAnimation
        {
            get
            {
                // With an axe, a standing high plant plays "CutTree", a harvested-dead high plant
                // plays "cutoff" and any other plant plays "wakeng"; without an axe, high plants
                // play "kswork" and others play "gain".
                if (plant != null && npc.Equip.FindTool("Item_SysAxe") != null)
                {
                    if (plant.def.Plant.Kind == g_emPlantKind.HighPlant && (plant.PlantState != g_emPlantState.HarvestedDie))
                    {
                        return "CutTree";
                    }

                    if (plant.def.Plant.Kind == g_emPlantKind.HighPlant)
                    {
                        return "cutoff";
                    }

                    return "wakeng";
                }
                if(plant != null && plant.def.Plant.Kind == g_emPlantKind.HighPlant)
                {
                    return "kswork";
                }
                return "gain";
            }
        }

        protected override void OnGetSaveData(XiaWorld.SaveLoad.SL_Toil data)
        {
            if (plant != null)
            {
                data.nP1 = plant.ID;
            }
        }

        protected override void OnLoadSaveData(XiaWorld.SaveLoad.SL_Toil data)
        {
        }

        protected override void OnAfterLoad(XiaWorld.SaveLoad.SL_Toil data)
        {
            plant = ThingMgr.Instance.FindThingByID(data.nP1) as PlantThing;
            // A toil loaded while running puts the axe back in hand, matching what OnEnterToil
            // does for a standing high plant.
            if (State == g_emJobToilState.Runing && plant != null && plant.def.Plant.Kind == g_emPlantKind.HighPlant && plant.PlantState != g_emPlantState.HarvestedDie)
            {
                if (npc.Equip.FindTool("Item_SysAxe") != null)
                    npc.view.HandWeapon(true, g_emEquipType.None, "Item_SysAxe", npc.Equip.IsNormalWeapon(npc.Equip.GetEquipReal(g_emEquipType.Weapon)));
            }
        }
        protected override void OnEnterToil(KStateQUnit unit)
        {
            if (plant == null)
            {
                // m_bDid is false here, so OnLeaveToil only lowers the weapon and applies no
                // results.
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }

            npc.view.Face2Pos(plant.ViewPos);

            if (plant.def.Plant.Kind == g_emPlantKind.HighPlant && (plant.PlantState != g_emPlantState.HarvestedDie))
            {
                // A missing axe does not stop the toil; it only adds the mood and message, and
                // cutting runs at the same computed speed.
                if (npc.Equip.FindTool("Item_SysAxe") == null)
                {
                    npc.AddMood("NoTool", TFMgr.Get("伐木"));
                    if (!MessageMgr.UseOldMessage)
                        MessageMgr.Instance.AddMessage(29, new List<Thing>() { npc }, null, -1, 0, 0);
                }
                else
                {
                    npc.view.HandWeapon(true, g_emEquipType.None, "Item_SysAxe", npc.Equip.IsNormalWeapon(npc.Equip.GetEquipReal(g_emEquipType.Weapon)));
                    if (!MessageMgr.UseOldMessage)
                        MessageMgr.Instance.RemoveMessage(29, new List<Thing>() { npc });
                }
            }
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            if (plant == null)
            {
                unit.IsFinished = true;
                m_bDid = true;
                return;
            }

            // Example: DropWork 100 on a live plant at GrowProgress 50, with efficiency 1 and
            // CuttingSpeed 1, gives 50; the same plant dead gives 20; any result under 1 becomes
            // 1.
            float needwork = UnityEngine.Mathf.Max(1.0f, plant.def.Harvest.DropWork * (plant.IsAlive ? 1 * plant.GrowProgress / 100.0f : 0.2f) / (npc.GetWorkEfficiency(Job) * npc.GetProperty("CuttingSpeed")));

            SetProgress(unit.keeptime / needwork);

            // Each step removes dt/needwork of MaxHp plus 0.1·dt, so health usually hits zero no
            // later than keeptime reaches needwork.
            plant.AddHealth(-(dt / needwork) * plant.MaxHp - 0.1f * dt, g_emDamageSource.Work);


            // Ends on time reached or on the plant becoming invalid or dead, and in each case sets
            // m_bDid so the results are applied.
            if (unit.keeptime >= needwork || plant == null || !plant.IsValid || plant.Hp <= 0)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
            if (plant.View != null)
            {
                plant.View.BeginCut();
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            // The weapon is lowered on every exit, finished or not.
            npc.view.HandWeapon(false, g_emEquipType.Weapon, null, true);
            if (!m_bDid) return;

            if (plant != null && plant.IsValid)
            {
                if (plant.View != null && plant.def.Plant.Kind == g_emPlantKind.HighPlant && (plant.PlantState != g_emPlantState.HarvestedDie))
                {
                    plant.View.CutEnd();
                }
                // A dead plant is removed without yields; a live one gets harvest and drop at a
                // multiplier of 1 plus the current event driver's DropAddp.
                if (!plant.IsAlive)
                {
                    ThingMgr.Instance.RemoveThing(plant);
                }
                else
                {
                    plant.DoHarvest(npc,true, 1.0f + GameEventMgr.Instance.GetCurDriver().DropAddp);
                    plant.DoDrop(npc,true,1.0f+GameEventMgr.Instance.GetCurDriver().DropAddp);
                    if(remove)
                    {
                        ThingMgr.Instance.RemoveThing(plant);
                    }
                    else
                    {
                        plant.CutRemove();
                    }
                }
            }

            // Runs only when m_bDid is true, because of the early return above.
            Job.DoLoveJob();
        }

        public override string GetToilKey()
        {
            return "cutoff";
        }

        protected override void OnNpcStoryTrigger()
        {
            NpcMgr.Instance.TriggerNpcStory("CutOff", npc, null, plant.GetName(),false,false);
        }

        public override string GetDesc()
        {
            return string.Format(TFMgr.Get("移除:{0}"), plant.GetName());
        }
    }
}
