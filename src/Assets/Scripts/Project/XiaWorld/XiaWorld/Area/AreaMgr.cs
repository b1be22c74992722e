/*
 * Loads area type definitions from XML, creates and tracks areas, and keeps a per-cell index of
 * which areas cover each map cell. Areas get _AreaAddGrid and _AreaRemoveGrid as callbacks, and
 * these keep the index up to date. PreRun must run before any area is created or loaded, because
 * it builds the grids those callbacks and all cell queries read. The index maps a cell key to area
 * type name and then to a list of areas. It answers whether a single-type area occupies a cell,
 * passes thing enter and leave events and NPC moves to the areas, and finds storage spaces and
 * random cells. A second grid records which areas use a thing as a wall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using XLua;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Module that owns every area instance; Instance is set in Init and cleared in Destroy.
    /// </summary>
    [LuaCallCSharp(XLua.GenFlag.No)]
    public class AreaMgr : IManagerModule
    {
        public static AreaMgr Instance
        {
            get;
            private set;
        }
        /// <summary>
        /// Type name currently drawn by ShowAllArea, or null when the overlay is hidden.
        /// </summary>
        public string Showing;
        /// <summary>
        /// Definitions keyed by Name. Entries are merged with their parents on first GetDef.
        /// </summary>
        private Dictionary<string, AreaTypeDef> m_mapAreaTypes = new Dictionary<string, AreaTypeDef>();
        private List<AreaBase> m_lisAreas = new List<AreaBase>();
        /// <summary>
        /// ID lookup kept in step with m_lisAreas: entries are added on create or load and removed
        /// when an area loses its last cell.
        /// </summary>
        private Dictionary<int, AreaBase> m_Id2Areas = new Dictionary<int, AreaBase>();
        /// <summary>
        /// Per-cell index: type Name to the areas of that type covering the cell. Null until
        /// PreRun.
        /// </summary>
        private GridManagerEx<Dictionary<string, List<AreaBase>>> m_cAreaGrids;
        /// <summary>
        /// Per-cell list of the areas that registered the thing on that cell as a wall through
        /// RegiestWall.
        /// </summary>
        private GridManager<List<AreaBase>> m_RoomWall;
        /// <summary>
        /// Next area ID, used then incremented in CreateArea, so the first new area gets 1000000.
        /// It is saved and restored so IDs keep rising across loads.
        /// </summary>
        private int MID = 1000000;
        public override void Init()
        {
            Instance = this;
            // Every .xml under the folder, subfolders included, is read. An empty file is skipped.
            string[] file = Directory.GetFiles(GFileUtil.LocateFile("Settings/AreaTypeDef"), "*.xml", SearchOption.AllDirectories);
            for (int i = 0; i < file.Length; i++)
            {
                string xml = GFileUtil.ReadTXT(file[i].Replace("\\", "/"), true);
                if (xml.Length == 0)
                {
                    continue;
                }
                XmlSerializer xs = new XmlSerializer(typeof(AreaTypeDefs));
                AreaTypeDefs temp = (AreaTypeDefs)xs.Deserialize(new StringReader(xml));
                foreach (AreaTypeDef type in temp.types)
                {
                    if (string.IsNullOrEmpty(type.AreaType))
                    {
                        // AreaType is the category CheckType compares. It falls back to the
                        // definition's own Name.
                        type.AreaType = type.Name;
                    }
                    // Add throws if two files define the same Name.
                    m_mapAreaTypes.Add(type.Name, type);
                }
            }
            KLog.Log(KLogLevel.Env, "Load AreaType Count:" + m_mapAreaTypes.Count);
        }

        /// <summary>
        /// Stops at the first area that satisfies the predicate.
        /// </summary>
        public bool CheckArea(Func<AreaBase, bool> Con)
        {
            foreach (var v in m_lisAreas)
            {
                if (Con(v))
                {
                    return true;
                }
            }
            return false;
        }
        public int GetAreaCount(Func<AreaBase, bool> Con)
        {
            int C = 0;
            foreach (var v in m_lisAreas)
            {
                if (Con(v))
                {
                    ++C;
                }
            }
            return C;
        }
        public override void PreRun()
        {
            m_cAreaGrids = new GridManagerEx<Dictionary<string, List<AreaBase>>>();
            m_RoomWall = new GridManager<List<AreaBase>>();
        }

        public SL_Areas GetSaveData()
        {
            SL_Areas data = new SL_Areas();
            foreach (var v in m_lisAreas)
            {
                // These two area types are left out of the save, so they are not restored by
                // LoadSaveData.
                if (v.def.Name == "Life" || v.def.Name == "BuildingWorkSpace")
                {
                    continue;
                }
                data.Areas.Add(v);
            }
            data.MID = MID;
            return data;
        }
        /// <summary>
        /// Appends to the current collections rather than replacing them. LoadInit wires the
        /// callbacks before the saved cells are written into the cell index.
        /// </summary>
        public void LoadSaveData(SL_Areas tdata)
        {
            MID = tdata.MID;
            foreach (var v in tdata.Areas)
            {
                m_lisAreas.Add(v);
                m_Id2Areas[v.ID] = v;
                v.LoadInit(_AreaAddGrid, _AreaRemoveGrid);
                foreach (int grid in v.m_lisGrids)
                {
                    _AreaAddGrid(v, grid);
                }
            }
        }
        public void AfterLoad()
        {
            // Iterates a snapshot, so an area's AfterLoad can add or remove areas without breaking
            // the enumeration of m_lisAreas.
            AreaBase[] Areas = new AreaBase[m_lisAreas.Count];
            m_lisAreas.CopyTo(Areas);
            foreach (var v in Areas)
            {
                v.AfterLoad();
            }
        }
        public void AfterLoad2()
        {
            foreach (var v in m_lisAreas)
            {
                v.AfterLoad2();
            }
        }

        /// <summary>
        /// Returns null when the key is invalid for the map, or when a single-type area of the same
        /// AreaType already covers the cell. The area's class is found by reflection as "XiaWorld."
        /// plus def.Class; the lookup ignores case and throws if the class is missing.
        /// </summary>
        public AreaBase CreateArea(string typename, int key, Map map)
        {
            if (!map.KeyVaild(key))
            {
                return null;
            }
            AreaTypeDef def = GetDef(typename);
            if (CheckType(key, def.AreaType))
            {
                return null;
            }
            
            Type t = Type.GetType("XiaWorld." + def.Class, true, true);
            AreaBase area = (AreaBase)System.Activator.CreateInstance(t);
            area.Init(def, MID++, _AreaAddGrid, _AreaRemoveGrid);
            m_lisAreas.Add(area);
            // AddGrid runs only after the area is in both the list and the ID map, with its
            // callbacks set.
            m_Id2Areas[area.ID] = area;
            area.AddGrid(key);
            return area;
        }

        /// <summary>
        /// Asserts the name exists. On first use it resolves the parent chain recursively, each
        /// parent through GetDef, with AreaTypeDef._Base as the root. It then merges the definition
        /// with its parent and marks it _Init.
        /// </summary>
        public AreaTypeDef GetDef(string name)
        {
            GException.G_Assert(m_mapAreaTypes.ContainsKey(name));
            AreaTypeDef old = m_mapAreaTypes[name];
            if (!old._Init)
            {
                AreaTypeDef parent = AreaTypeDef._Base;
                if (!string.IsNullOrEmpty(old.Parent))
                {
                    parent = GetDef(old.Parent);
                }
                old = GameUlt.InheritClass(old, parent);
                old._Init = true;
            }
            return old;
        }
        /// <summary>
        /// Reuses the first area of the same type Name already on this cell. It creates a new one
        /// only when there is none.
        /// </summary>
        public AreaBase CreateOrAddArea(string typename, int key, Map map)
        {
            if (!map.KeyVaild(key))
            {
                return null;
            }
            AreaBase area = CheckArea(key, typename);
            
            if (area == null)
            {
                area = CreateArea(typename, key, map);
                return area;
            }
            area.AddGrid(key);
            return area;
        }


        /// <summary>
        /// Matches on the AreaType category, not the Name. Two definitions with different Names but
        /// the same AreaType, where the one present has IsSingle &gt; 0, therefore block each other
        /// on a cell.
        /// </summary>
        public bool CheckType(int key, string type)
        {
            var gdata = m_cAreaGrids.GetGridData(key);
            if (gdata != null)
            {
                foreach (var v in gdata)
                {
                    if (v.Value != null && v.Value.Count > 0)
                    {
                        AreaTypeDef def = GetDef(v.Key);
                        if (def.IsSingle > 0 && def.AreaType == type)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Registered as the callback through which areas add cells. The cell's dictionary and the
        /// per-name list are created lazily.
        /// </summary>
        private void _AreaAddGrid(AreaBase area, int key)
        {
            var gdata = m_cAreaGrids.GetGridData(key);
            if (gdata == null)
            {
                gdata = new Dictionary<string, List<AreaBase>>();
                gdata[area.def.Name] = new List<AreaBase>();
                m_cAreaGrids.SetGridData(key, gdata);
            }
            if (gdata.ContainsKey(area.def.Name))
            {
                if (gdata[area.def.Name].Count != 0)//不允许相同区域重叠
                {
                    // A second area of a single type Name is silently not indexed on a cell that
                    // already has one. Non-single types stack in the list.
                    if (area.def.IsSingle > 0)
                    {
                        return;
                    }
                }
            }
            else
            {
                gdata[area.def.Name] = new List<AreaBase>();
            }

            gdata[area.def.Name].Add(area);
        }

        /// <summary>
        /// Registered as the callback through which areas remove cells. The asserts require that
        /// the area was indexed on this cell.
        /// </summary>
        private void _AreaRemoveGrid(AreaBase area, int key, bool empty)
        {
            var gdata = m_cAreaGrids.GetGridData(key);
            GException.G_Assert(gdata != null);
            GException.G_Assert(gdata.ContainsKey(area.def.Name));
            if (area.def.IsSingle > 0)
            {
                // A single type holds at most one area per cell, so the whole entry is dropped.
                gdata.Remove(area.def.Name);
            }
            else
            {
                gdata[area.def.Name].Remove(area);
            }
            // empty means the area has no cells left. It is then removed from both lookups and
            // notified with OnRemove.
            if (empty)
            {
                m_lisAreas.Remove(area);
                m_Id2Areas.Remove(area.ID);
                area.OnRemove();
            }
        }
        
        /// <summary>
        /// With remove set, clears each thing's roof tile and unregisters the area from it.
        /// Otherwise it gives the thing a roof type and registers the area. ShowRoof is called for
        /// every thing in both cases.
        /// </summary>
        public void RegiestWall(AreaBase area, List<Thing> things, bool remove = false)
        {
            for (int i = 0; i < things.Count; ++i)
            {
                Thing thing = things[i];
                var gdata = m_RoomWall.GetGridData(thing.Key);

                if (remove)
                {
                    MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingRoof, thing.Key, 0, 0, g_emThingDir.Down);
                    if (gdata != null)
                    {
                        gdata.Remove(area);
                    }
                }
                else
                {
                    // A building keeps its own roof type if it has one and gets GrassRoof
                    // otherwise. A plant is always set to CaveRoof.
                    if (thing.def.Type == g_emThingType.Building && string.IsNullOrEmpty(thing.RoofDef))
                    {
                        thing.RoofDef = "GrassRoof";
                    }
                    else if (thing.def.Type == g_emThingType.Plant)
                    {
                        thing.RoofDef = "CaveRoof";
                    }
                    if (gdata == null)
                    {
                        gdata = new List<AreaBase>();
                        m_RoomWall.SetGridData(thing.Key, gdata);
                    }
                    gdata.Add(area);
                }
                thing.ShowRoof();
            }
        }
        /// <summary>
        /// Scratch lists reused on every UpdateNpcKey call to avoid allocating. The method is
        /// therefore not reentrant.
        /// </summary>
        private List<int> Begin = new List<int>();
        private List<int> End = new List<int>();
        /// <summary>
        /// Compares the area IDs on the old and new cells; a key of 0 or less counts as no cell.
        /// For example, if area 5 is on both cells and area 7 only on the old one, area 5 gets no
        /// event and area 7 gets NpcLeaveArea with okey.
        /// </summary>
        public void UpdateNpcKey(Npc npc, int okey, int tkay)
        {
            Begin.Clear();
            End.Clear();
            if (okey > 0)
            {
                var bgridata = m_cAreaGrids.GetGridData(okey);
                if (bgridata != null)
                {
                    foreach (var v in bgridata)
                    {
                        foreach (AreaBase area in v.Value)
                        {
                            Begin.Add(area.ID);
                        }
                    }
                }
            }
            if (tkay > 0)
            {
                var egridata = m_cAreaGrids.GetGridData(tkay);
                if (egridata != null)
                {
                    foreach (var v in egridata)
                    {
                        foreach (AreaBase area in v.Value)
                        {
                            End.Add(area.ID);
                        }
                    }
                }
            }

            foreach (int area in Begin)
            {
                if (!End.Contains(area))
                {
                    var ar = FindAreaByID(area);
                    if (ar != null)
                    {
                        ar.NpcLeaveArea(npc, okey);
                    }
                }
            }

            foreach (int area in End)
            {
                if (!Begin.Contains(area))
                {
                    var ar = FindAreaByID(area);
                    if (ar != null)
                    {
                        ar.NpcEnterArea(npc, tkay);
                    }
                }
            }
        }
        /// <summary>
        /// The foreaching flag brackets each area's handler. DoForeachAdd then applies whatever the
        /// area deferred while the flag was set.
        /// </summary>
        public void ThingEnter(int key, Thing t)
        {
            var gdata = m_cAreaGrids.GetGridData(key);
            if (gdata != null)
            {
                foreach (var v in gdata)
                {
                    foreach (AreaBase area in v.Value)
                    {
                        area.foreaching = true;
                        area.ThingEnter(key, t);
                        area.foreaching = false;
                        area.DoForeachAdd();
                    }
                }
            }
        }
        public void ThingLeave(int key, Thing t)
        {
            var gdata = m_cAreaGrids.GetGridData(key);
            if (gdata != null)
            {
                foreach (var v in gdata)
                {
                    foreach (AreaBase area in v.Value)
                    {
                        area.foreaching = true;
                        area.ThingLeave(key, t);
                        area.foreaching = false;
                        area.DoForeachAdd();
                    }
                }
            }
            var roomData = m_RoomWall.GetGridData(key);
            if (roomData != null)
            {
                // Copies the list because OnWallLeave can change the registrations it iterates.
                // The cast assumes only AreaRoom instances are registered through RegiestWall.
                var rooms = new List<AreaBase>(roomData);
                for(int i = 0; i < rooms.Count; ++i)
                {
                    ((AreaRoom)rooms[i]).OnWallLeave(t);
                }
            }
        }
        

        /// <summary>
        /// Validates the key against GridMgr.Inst, not a map object, and returns the first area of
        /// exactly this Name on the cell.
        /// </summary>
        public AreaBase CheckArea(int key, string typename)
        {
            if (!GridMgr.Inst.KeyVaild(key))
            {
                return null;
            }
            var gdata = m_cAreaGrids.GetGridData(key);
            if (gdata == null)
            {
                return null;
            }
            List<AreaBase> area = null;
            if (!gdata.TryGetValue(typename, out area) || area.Count == 0)
            {
                return null;
            }
            return area[0];
        }
        /// <summary>
        /// Returns the index's own list, not a copy, so changes made through it change the index.
        /// Returns null rather than an empty list.
        /// </summary>
        public List<AreaBase> CheckAreas(int key, string typename)
        {
            if (!GridMgr.Inst.KeyVaild(key))
            {
                return null;
            }
            var gdata = m_cAreaGrids.GetGridData(key);
            if (gdata == null)
            {
                return null;
            }
            List<AreaBase> area = null;
            if (!gdata.TryGetValue(typename, out area) || area.Count == 0)
            {
                return null;
            }
            return area;
        }
        public void RandomKillSchool()
        {
            // Storage and plant areas are collected first, because RemoveAllGrid can remove areas
            // from m_lisAreas through the remove callback.
            List<AreaBase> removes = new List<AreaBase>();
            foreach (var v in m_lisAreas)
            {
                if (v.def.IsStorage > 0 || v.def.IsPlant > 0)
                {
                    removes.Add(v);
                }
            }
            foreach (var v in removes)
            {
                v.RemoveAllGrid();
            }
        }
        public void RemoveArea(int key, string typename)
        {
            var areas = CheckAreas(key, typename);
            if (areas == null)
            {
                return;
            }
            for (int i = 0; i < areas.Count; ++i)
            {
                areas[i].RemoveAllGrid();
            }
        }

        public AreaBase FindAreaByID(int id)
        {
            AreaBase ret = null;
            m_Id2Areas.TryGetValue(id, out ret);
            return ret;
        }

        /// <summary>
        /// Scans every area once, starting at a random index and wrapping around. With 5 areas and
        /// start 3, it visits 3, 4, 0, 1, 2. For each area of the given Name it tries one random
        /// cell. A result of 0 means no cell was found.
        /// </summary>
        public int RandomAreaSpace(string type, Npc npc, bool walkable = false)
        {
            if (m_lisAreas.Count == 0)
            {
                return 0;
            }
            int start = World.RandomRange(0, m_lisAreas.Count);
            for (int m = start; m < start + m_lisAreas.Count; m++)
            {
                int n = (int)Mathf.Repeat(m, m_lisAreas.Count);
                AreaBase area = m_lisAreas[n];
                if (area == null || area.def.Name != type)
                {
                    continue;
                }
                var space = area.m_lisGrids;
                int grid = space[World.RandomRange(0, space.Count)];
                if (!walkable)
                {
                    return grid;
                }
                // With walkable set, the random cell is accepted only if CheckPath reports a path
                // between it and the NPC. Otherwise the scan moves on to the next area.
                if (World.Instance.map.CheckPath(grid, npc.Key, g_emPathEndMode.OnPos, false, true) != 0)
                {
                    return grid;
                }
            }
            return 0;
        
        }
        /// <summary>
        /// Returns the lowest-cost free space in any "Storage" area that accepts the item. Cost is
        /// distance plus Index*1000 plus (2 - Priority)*1000000, so priority outweighs slot index,
        /// which outweighs distance. Distance 3, index 2 and priority 1 give 1002003.
        /// </summary>
        public SpaceThing FindStorageSpace(int okey, string type, Npc npc, int r, int count, ItemThing thing, bool needsort = true)
        {
            bool needcheck = true;
            // Items with LingPower or YouPower may only go to spaces not locked to any definition.
            if (thing.LingPower > 0 || thing.YouPower > 0)
            {
                needcheck = false;
            }
            float cost = float.MaxValue;
            SpaceThing ret = null;
            var def = thing.def;
            for (int i = 0; i < m_lisAreas.Count; ++i)
            {
                AreaStorage area = m_lisAreas[i] as AreaStorage;
                if (area == null || area.m_lisFreeSpace.Count == 0 || area.def.Name != "Storage")
                {
                    continue;
                }
                if (!area.CheckItemVaild(thing))
                {
                    continue;
                }
                var lisSpace = area.m_lisFreeSpace;
                for (int n = 0; n < lisSpace.Count; n++)
                {
                    SpaceThing st = lisSpace[n];
                    if (st == null || !st.IsValid || st.Lock.FreeCount == 0 || st.Key == okey )            //Can't store at the origin place
                    {
                        continue;
                    }
                    if (def != null && st.LockThingDef != null && st.LockThingDef != def)   //Can't store item of differern identify
                    {
                        continue;
                    }
                    if (!needcheck && st.LockThingDef != null)
                    {
                        continue;
                    }
                    if (st.CurThing != null && st.CurThing.ThingType == g_emThingType.Item &&
                        (((ItemThing)st.CurThing).YouPower > 0 || ((ItemThing)st.CurThing).LingPower > 0))
                    {
                        continue;
                    }
                    float temp = 0;
                    if (needsort)
                    {
                        temp = GridMgr.Inst.Distance(okey, st.Key);
                        // r is the maximum distance and applies only when sorting. A candidate
                        // whose cost equals the best so far replaces it.
                        if (temp > r)
                        {
                            continue;
                        }
                        temp += st.Index * 1000;
                        temp += (2 - area.Priority) * 1000000;
                        if (temp > cost)
                        {
                            continue;
                        }
                    }
                    // The path check runs after the cheaper filters. An unreachable space is
                    // skipped only when an NPC is given.
                    if (npc != null && area.map.CheckPath(npc, st.Key, g_emPathEndMode.OnPos, true, true) == 0)
                    {
                        continue;
                    }
                    // Without sorting, the first space that passes all checks is returned, with no
                    // range limit.
                    if (!needsort)
                    {
                        return st;
                    }
                    cost = temp;
                    ret = st;
                }
            }
            return ret;
        }
        /// <summary>
        /// Only areas flagged NeedUpdate are stepped.
        /// </summary>
        public override void Step(float dt)
        {
            for (int i = 0; i < m_lisAreas.Count; ++i)
            {
                AreaBase area = m_lisAreas[i];
                if (!area.NeedUpdate)
                {
                    continue;
                }
                area.Step(dt);
            }
        }
        public override void Destroy()
        {
            Instance = null;
        }
        /// <summary>
        /// Always clears the selection overlay first; a null or empty type just hides it. Each area
        /// gets a random color once, which it keeps for later calls.
        /// </summary>
        public void ShowAllArea(string type = null)
        {
            MapRender.Instance.CleanTileData(g_emTileMapType.SelectUI);
            if (string.IsNullOrEmpty(type))
            {
                Showing = null;
                return;
            }
            Showing = type;
            for (int i = 0; i < m_lisAreas.Count; ++i)
            {
                AreaBase area = m_lisAreas[i];
                if (area.def.Name != type)
                {
                    continue;
                }
                if (area.ShowColor == Color.clear)
                {
                    area.ShowColor = UnityEngine.Random.ColorHSV();
                }
                for (int n = 0; n < area.m_lisGrids.Count; ++n)
                {
                    MapRender.Instance.SetTileData(g_emTileMapType.SelectUI, area.m_lisGrids[n], 0, -1, g_emThingDir.Down);
                    MapRender.Instance.SetTileColor(g_emTileMapType.SelectUI, area.m_lisGrids[n], 0, area.ShowColor);
                }
            }
        }
    }
}
