/*
 * Farm area that keeps one chosen crop on each of its cells and registers those cells with the map
 * as life areas while they belong to it. SpaceStep runs per cell: it removes a cell that a
 * building entered, otherwise it queues Plant when the crop is missing or failing, or Harvest when
 * the crop is ripe outside build mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AreaPlant : AreaBase
    {
        [JsonProperty]
        public bool IsDisciple = false;
        [JsonProperty]
        public string PlantName = string.Empty;
        /// <summary>
        /// Cells waiting for removal. The list is saved, so a pending removal survives a reload,
        /// and SpaceStep drains it one cell at a time.
        /// </summary>
        [JsonProperty]
        public List<int> m_lisRemoveList = new List<int>();
        public AreaPlant()
            : base("PlantSpace")
        {
        }
        protected override int TiledID
        {
            get
            {
                return -32;
            }
        }
        protected override void OnInit(AreaTypeDef def)
        {
            if (string.IsNullOrEmpty(Name))
            {
                Name = TFMgr.Get("农田");
            }
            HasHUD = true;
        }

        protected override void OnAfterLoad()
        {
            foreach (var v in m_lisGrids)
            {
                OnAddGird(v);
            }
        }
        protected override void OnBuildingEnter(int key, BuildingThing thing)
        {
            m_lisRemoveList.Add(key);
        }
        protected override void OnRemoveGird(int key)
        {
            map.RemoveLifeArea(key, false);
        }

        protected override void OnAddGird(int key)
        {
            map.AddLifeArea(key, false);
        }
        public override void SpaceStep(float dt, SpaceThing t)
        {
            if (m_lisRemoveList.Contains(t.Key))
            {
                m_lisRemoveList.Remove(t.Key);
                RemoveGrid(t.Key);
                return;
            }
            if (string.IsNullOrEmpty(PlantName))
            {
                return;
            }
            PlantThing tp = t.CurThing as PlantThing;
            // CurThing is tested for null before tp is used. A non-high plant is replaced once
            // Dying or later, while a high plant is replaced only when dead or of another kind.
            if (t.CurThing == null || t.CurThing.def.Name != PlantName || !tp.IsAlive || (tp.def.Plant.Kind != g_emPlantKind.HighPlant && tp.PlantState >= g_emPlantState.Dying))
            {
                TerrainDef td = map.Terrain.GetTerrain(t.Key);
                ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Plant, PlantName);
                // No command is issued if the cell's terrain does not accept the crop's sow place
                // kind.
                if (!td.CheckVaild(def.Plant.SowPlaceKind))
                {
                    return;
                }
                CommandPlant cp = t.AddCommandIfNotExist("Plant") as CommandPlant;
                cp.PlantName = def.Name;
            }
            else if (t.CurThing != null && tp.IsRiped && World.Instance.GameMode != g_emGameMode.Build)
            {
                //收获
                tp.AddCommandIfNotExist("Harvest");
            }
        }
    }
}
