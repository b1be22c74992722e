/*
 * Indexes a map's things in two ways: by type in flat lists (buildings, items, NPCs), and by cell
 * key in dictionaries. NPCs sit on one cell, and other things sit on every cell their collider
 * covers. AddThing registers a thing once, guarded by its IsThingsDataAdd flag, and places it on
 * the grid if it is already on the ground. UpdateThingKey moves it between cells, and RemoveThing
 * undoes both. Every grid entry and exit is reported to AreaMgr.Instance, so area contents follow
 * these calls. The Find methods scan the flat lists and filter by tag, name, radius and optionally
 * a path check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 地图上的物体：按格子存放（角色另存），并按种类查找
    /// </summary>
    public class ThingsData
    {
        private Map map;
        /// <summary>
        /// Non-NPC things per cell. A list is removed when its last thing leaves.
        /// </summary>
        private Dictionary<int, List<Thing>> m_mapGridThings = new Dictionary<int, List<Thing>>();
        /// <summary>
        /// NPCs per cell, kept apart from other things and registered on their own key only.
        /// </summary>
        private Dictionary<int, List<Npc>> m_mapGridNpcs = new Dictionary<int, List<Npc>>();
        /// <summary>
        /// The subset of per-cell buildings flagged as virtual, so they can be fetched without
        /// scanning everything on the cell.
        /// </summary>
        private Dictionary<int, List<BuildingThing>> m_mapVirtualBuildings = new Dictionary<int, List<BuildingThing>>();
        //每个物体登记在哪些格子上
        private Dictionary<Thing, List<int>> m_mapThingKeys = new Dictionary<Thing, List<int>>();
        private List<BuildingThing> m_lisBuildings = new List<BuildingThing>();
        private List<ItemThing> m_lisItems = new List<ItemThing>();
        public List<Npc> m_lisNpcs = new List<Npc>();

        public ThingsData(Map m)
        {
            map = m;
        }

        public void AddThing(Thing t)
        {
            // The flag makes repeat calls harmless; only RemoveThing clears it, so a thing can be
            // added again after removal.
            if (t.IsThingsDataAdd)
            {
                return;
            }
            t.IsThingsDataAdd = true;
            switch (t.ThingType)
            {
                case g_emThingType.Npc:
                    if (!m_lisNpcs.Contains((Npc)t))
                    {
                        m_lisNpcs.Add((Npc)t);
                    }
                    break;
                case g_emThingType.Building:
                    // Unlike the NPC list, this list has no duplicate check; the flag above is
                    // what keeps entries unique.
                    m_lisBuildings.Add((BuildingThing)t);
                    break;
                case g_emThingType.Item:
                    m_lisItems.Add((ItemThing)t);
                    break;
            }
            //已在地上的物体（如建成后重新登记的建筑）放回所在的格子
            if (t.AtG && t.Key > 0)
            {
                // Passing 0 as the old key skips the removal step, since nothing is on the grid
                // yet.
                UpdateThingKey(t, 0);
            }
        }

        public void RemoveThing(Thing t)
        {
            // For non-NPCs, RemoveFromGrid uses the cells recorded at placement, so the key
            // argument only matters for NPCs.
            RemoveFromGrid(t, t.Key);
            if (t.ThingType == g_emThingType.Npc && t.Key > 0 && t.IsThingsDataAdd)
            {
                // The area is told about an NPC leaving only if it was registered. Non-NPC leaves
                // are reported inside RemoveFromGrid.
                AreaMgr.Instance.UpdateNpcKey((Npc)t, t.Key, 0);
            }
            t.IsThingsDataAdd = false;
            switch (t.ThingType)
            {
                case g_emThingType.Npc:
                    m_lisNpcs.Remove((Npc)t);
                    break;
                case g_emThingType.Building:
                    m_lisBuildings.Remove((BuildingThing)t);
                    break;
                case g_emThingType.Item:
                    m_lisItems.Remove((ItemThing)t);
                    break;
            }
        }

        public void RemoveNpc(Npc npc)
        {
            RemoveThing(npc);
        }

        /// <summary>
        /// 物体的格子变了：从旧格移到新格，并通知所在区域
        /// </summary>
        public void UpdateThingKey(Thing t, int old)
        {
            // The old position is cleared even when the new one is invalid, so a thing leaving the
            // ground drops out of every cell.
            if (old > 0)
            {
                RemoveFromGrid(t, old);
            }
            // Only registered things with a real key are placed. Otherwise the call just removes
            // the thing from the grid.
            if (t.Key <= 0 || !t.IsThingsDataAdd)
            {
                return;
            }
            if (t.ThingType == g_emThingType.Npc)
            {
                Npc npc = (Npc)t;
                List<Npc> l;
                if (!m_mapGridNpcs.TryGetValue(t.Key, out l))
                {
                    l = new List<Npc>();
                    m_mapGridNpcs[t.Key] = l;
                }
                if (!l.Contains(npc))
                {
                    l.Add(npc);
                }
                // Areas get the old and new keys in one call. When old is 0, that marks the NPC's
                // first placement.
                AreaMgr.Instance.UpdateNpcKey(npc, old, t.Key);
                return;
            }
            // The covered cells are recomputed at the new key and remembered, so that removal
            // later uses the same set.
            List<int> keys = GetThingKeys(t);
            m_mapThingKeys[t] = keys;
            foreach (int key in keys)
            {
                List<Thing> l;
                if (!m_mapGridThings.TryGetValue(key, out l))
                {
                    l = new List<Thing>();
                    m_mapGridThings[key] = l;
                }
                if (!l.Contains(t))
                {
                    l.Add(t);
                }
                BuildingThing bt = t as BuildingThing;
                if (bt != null && bt.IsVirtualBuilding)
                {
                    List<BuildingThing> vl;
                    if (!m_mapVirtualBuildings.TryGetValue(key, out vl))
                    {
                        vl = new List<BuildingThing>();
                        m_mapVirtualBuildings[key] = vl;
                    }
                    if (!vl.Contains(bt))
                    {
                        vl.Add(bt);
                    }
                }
                AreaMgr.Instance.ThingEnter(key, t);
            }
        }

        /// <summary>
        /// Buildings with collider data cover their obstacle cells around the key. Everything else
        /// covers its own key only. The own key is always included. For example, obstacle cells
        /// {k1, k2} without t.Key become {k1, k2, t.Key}.
        /// </summary>
        private List<int> GetThingKeys(Thing t)
        {
            List<int> keys = null;
            if (t.ColliderData != null && t.ThingType == g_emThingType.Building)
            {
                keys = t.ColliderData.GetObstacle(t.Key);
            }
            if (keys == null || keys.Count == 0)
            {
                keys = new List<int>() { t.Key };
            }
            else if (!keys.Contains(t.Key))
            {
                keys.Add(t.Key);
            }
            return keys;
        }

        private void RemoveFromGrid(Thing t, int key)
        {
            if (t.ThingType == g_emThingType.Npc)
            {
                List<Npc> nl;
                if (m_mapGridNpcs.TryGetValue(key, out nl))
                {
                    nl.Remove((Npc)t);
                    if (nl.Count == 0)
                    {
                        m_mapGridNpcs.Remove(key);
                    }
                }
                return;
            }
            List<int> keys;
            // A non-NPC that was never placed has nothing recorded, so there is nothing to undo.
            if (!m_mapThingKeys.TryGetValue(t, out keys))
            {
                return;
            }
            m_mapThingKeys.Remove(t);
            foreach (int k in keys)
            {
                List<Thing> l;
                if (!m_mapGridThings.TryGetValue(k, out l))
                {
                    continue;
                }
                l.Remove(t);
                if (l.Count == 0)
                {
                    m_mapGridThings.Remove(k);
                }
                List<BuildingThing> vl;
                if (m_mapVirtualBuildings.TryGetValue(k, out vl))
                {
                    // A non-building removes nothing here, because the cast yields null and no
                    // list holds null.
                    vl.Remove(t as BuildingThing);
                    if (vl.Count == 0)
                    {
                        m_mapVirtualBuildings.Remove(k);
                    }
                }
                AreaMgr.Instance.ThingLeave(k, t);
            }
        }

        /// <summary>
        /// Returns the stored list itself, or null rather than an empty list.
        /// </summary>
        public List<Thing> GetThingsAtGrid(int key)
        {
            List<Thing> l;
            if (m_mapGridThings.TryGetValue(key, out l) && l.Count > 0)
            {
                return l;
            }
            return null;
        }

        /// <summary>
        /// 格子上第一个该类物体（建筑不含虚建筑：地板、屋顶之类）
        /// </summary>
        public Thing GetThingAtGrid(int key, g_emThingType type)
        {
            if (type == g_emThingType.Npc)
            {
                List<Npc> nl = GetNpcByKey(key);
                // The first NPC registered on the cell, or null.
                return nl != null ? nl[0] : null;
            }
            List<Thing> l;
            if (!m_mapGridThings.TryGetValue(key, out l))
            {
                return null;
            }
            for (int i = 0; i < l.Count; i++)
            {
                Thing t = l[i];
                // Invalid things are skipped, so an invalid first entry does not hide a valid one
                // behind it.
                if (t.ThingType != type || !t.IsValid)
                {
                    continue;
                }
                if (type == g_emThingType.Building && ((BuildingThing)t).IsVirtualBuilding)
                {
                    continue;
                }
                return t;
            }
            return null;
        }

        public List<BuildingThing> GetVirtualBuildings(int key)
        {
            List<BuildingThing> l;
            if (m_mapVirtualBuildings.TryGetValue(key, out l) && l.Count > 0)
            {
                return l;
            }
            return null;
        }

        public List<Npc> GetNpcByKey(int key)
        {
            List<Npc> l;
            if (m_mapGridNpcs.TryGetValue(key, out l) && l.Count > 0)
            {
                return l;
            }
            return null;
        }

        /// <summary>
        /// Each call builds a new filtered list. The same holds for GetPlayerActiveNpcs, which also
        /// drops non-player NPCs and visitors.
        /// </summary>
        public List<Npc> GetActiveNpcs()
        {
            return m_lisNpcs.FindAll(n => n.IsValid && n.AtG && !n.IsDeath);
        }

        public List<Npc> GetPlayerActiveNpcs()
        {
            return m_lisNpcs.FindAll(n => n.IsValid && n.AtG && !n.IsDeath && n.IsPlayerThing && !n.IsVistor);
        }

        public BuildingThing FindBuilding(Npc npc, int r, string tag, int okey = 0, bool needworkspace = false, bool issort = false, int tagmin = 0, int tagmax = 9999, Func<BuildingThing, bool> con = null, string thingname = null, bool checkpath = true)
        {
            // Searches every registered building, copied into a new list of Thing on each call.
            return FindBuilding(new List<Thing>(m_lisBuildings.ConvertAll(b => (Thing)b)), npc, r, tag, okey, needworkspace, issort, tagmin, tagmax, con, thingname, checkpath);
        }

        /// <summary>
        /// 在给定物体中找一座可用的建筑：标签或名字相符、建好可用、（需要时）有空工位、能走到；issort 时取最近的
        /// </summary>
        public BuildingThing FindBuilding(List<Thing> things, Npc npc, int r, string tag, int okey = 0, bool needworkspace = false, bool issort = false, int tagmin = 0, int tagmax = 9999, Func<BuildingThing, bool> con = null, string thingname = null, bool checkpath = true)
        {
            // With no explicit centre, the NPC's cell is used. With neither, distances are all 0
            // and r is ignored.
            if (okey == 0 && npc != null)
            {
                okey = npc.Key;
            }
            BuildingThing rs = null;
            int best = int.MaxValue;
            for (int i = 0; i < things.Count; i++)
            {
                BuildingThing b = things[i] as BuildingThing;
                if (b == null || !b.IsValid || !b.AtG || b.IsVirtualBuilding)
                {
                    continue;
                }
                if (b.BuildingState != g_emBuildingState.Working)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(tag) && b.TagData.CheckTag(tag, tagmin, tagmax) <= 0)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(thingname) && b.def.Name != thingname)
                {
                    continue;
                }
                if (needworkspace && b.IsWorkBuilding() && b.CheckWorkSpace() <= 0)
                {
                    continue;
                }
                // r is in cells and compared squared, so r = 10 accepts a squared distance up to
                // 100. r of 0 or less means no limit.
                if (okey > 0 && r > 0 && GridMgr.Inst.sqrDistance(okey, b.Key) > r * r)
                {
                    continue;
                }
                if (con != null && !con(b))
                {
                    continue;
                }
                int d = okey > 0 ? GridMgr.Inst.sqrDistance(okey, b.Key) : 0;
                // When sorting, a candidate no nearer than the best so far is dropped before the
                // path check. Ties keep the earlier building. With no centre every distance is 0,
                // so sorting returns the first match.
                if (issort && d >= best)
                {
                    continue;
                }
                // The path check runs last, so it is reached only by candidates that pass every
                // other filter.
                if (checkpath && npc != null && map.CheckPath(npc, b.Key, g_emPathEndMode.Touch) <= 0)
                {
                    continue;
                }
                rs = b;
                best = d;
                if (!issort)
                {
                    // Without sorting, the first match in list order is returned, not the nearest.
                    break;
                }
            }
            return rs;
        }

        /// <summary>
        /// Unlike FindBuilding, this also returns virtual buildings and those not in the Working
        /// state. It returns null rather than an empty list when nothing matches. r = 0 matches
        /// only buildings on the key itself.
        /// </summary>
        public List<BuildingThing> FindBuildingsNearly(int r, int key, Func<BuildingThing, bool> con = null, string thingname = null)
        {
            List<BuildingThing> rs = new List<BuildingThing>();
            foreach (var b in m_lisBuildings)
            {
                if (!b.IsValid || !b.AtG)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(thingname) && b.def.Name != thingname)
                {
                    continue;
                }
                if (GridMgr.Inst.sqrDistance(key, b.Key) > r * r)
                {
                    continue;
                }
                if (con != null && !con(b))
                {
                    continue;
                }
                rs.Add(b);
            }
            return rs.Count > 0 ? rs : null;
        }

        private bool CheckItem(ItemThing it, string name, string tag, int tagmin, int tagmax, Func<ItemThing, bool> con)
        {
            // Only items on the ground that have free units, are not hidden and are not in
            // darkness qualify.
            if (it == null || !it.IsValid || !it.AtG || it.FreeCount <= 0 || it.IsHide)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(name) && it.def.Name != name)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(tag) && it.TagData.CheckTag(tag, tagmin, tagmax) <= 0)
            {
                return false;
            }
            if (map.IsInDark(it.Key))
            {
                return false;
            }
            if (con != null && !con(it))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 地上合乎条件、在半径内的物品，由近到远（okey为0时以npc所在处为中心）
        /// </summary>
        private List<ItemThing> NearItems(Npc npc, int r, string name, int okey, string tag, int tagmin, int tagmax, Func<ItemThing, bool> con)
        {
            if (okey == 0 && npc != null)
            {
                okey = npc.Key;
            }
            List<ItemThing> cands = new List<ItemThing>();
            foreach (var it in m_lisItems)
            {
                if (!CheckItem(it, name, tag, tagmin, tagmax, con))
                {
                    continue;
                }
                if (okey > 0 && r > 0 && GridMgr.Inst.sqrDistance(okey, it.Key) > r * r)
                {
                    continue;
                }
                cands.Add(it);
            }
            // Nearest first when there is a centre. With neither okey nor npc, there is no radius
            // filter and the list keeps registration order.
            if (okey > 0)
            {
                cands.Sort((a, b) => GridMgr.Inst.sqrDistance(okey, a.Key).CompareTo(GridMgr.Inst.sqrDistance(okey, b.Key)));
            }
            return cands;
        }

        /// <summary>
        /// 找最近的一件地上的空闲物品（能走到）
        /// </summary>
        public ItemThing FindItem(Npc npc, int r, string name, int okey = 0, bool checkpath = true, string tag = null, int tagmin = 0, int tagmax = 9999, Func<ItemThing, bool> con = null)
        {
            List<ItemThing> cands = NearItems(npc, r, name, okey, tag, tagmin, tagmax, con);
            foreach (var it in cands)
            {
                // The first item in nearest-first order that passes the path check wins.
                if (checkpath && npc != null && map.CheckPath(npc, it.Key, g_emPathEndMode.Touch) <= 0)
                {
                    continue;
                }
                return it;
            }
            return null;
        }

        /// <summary>
        /// 凑够 count 个物品（由近到远），凑不够返回 null
        /// </summary>
        public List<ItemThing> FindItems(Npc npc, int r, int count, string name, int okey = 0, string tag = null, int tagmin = 0, int tagmax = 9999, Func<ItemThing, bool> con = null, bool checkpath = true, bool mustenough = true)
        {
            List<ItemThing> cands = NearItems(npc, r, name, okey, tag, tagmin, tagmax, con);
            List<ItemThing> rs = new List<ItemThing>();
            int got = 0;
            foreach (var it in cands)
            {
                if (got >= count)
                {
                    break;
                }
                if (checkpath && npc != null && map.CheckPath(npc, it.Key, g_emPathEndMode.Touch) <= 0)
                {
                    continue;
                }
                rs.Add(it);
                // Whole stacks are taken, so the total can overshoot. For example, with count 10
                // and nearby stacks of 6 and 7, both are returned for 13 units.
                got += it.FreeCount;
            }
            // With mustenough false, a partial set is returned as long as it holds at least one
            // item.
            if (rs.Count == 0 || (mustenough && got < count))
            {
                return null;
            }
            return rs;
        }

        public List<ItemThing> GetItems()
        {
            // Returns the internal list itself. AddThing and RemoveThing change it, so callers
            // should not add or remove things while looping over it. The same holds for
            // GetBuildings.
            return m_lisItems;
        }

        public List<BuildingThing> GetBuildings()
        {
            return m_lisBuildings;
        }
    }
}
