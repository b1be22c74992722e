/*
 * Keeps a running tally of the world's goods and buildings. Step calls Recount every 2 seconds,
 * which rebuilds per-name counts, per-label totals and food nutrition from valid items on the
 * ground outside the dark; the query methods read these tallies. Building counts by name and tag
 * are not recounted; they change only through AddNewBuilding and RemoveBuilding.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 世界的家底：地上可用的物品（按名字、品类统计，定时清点）与已建成的建筑数
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WorldWarehouse
    {
        /// <summary>
        /// One item kind in a label query: its name, its ground total, and the needed amount passed
        /// in by the caller.
        /// </summary>
        public class LableCountData
        {
            public string name;
            public int count;
            public int need;
        }

        public World World;

        //名字 -> [在仓库里的数量, 地上的总数]
        public Dictionary<string, int[]> m_mapItemsAtGround = new Dictionary<string, int[]>();
        private Dictionary<g_emItemLable, int> m_mapLableCount = new Dictionary<g_emItemLable, int>();
        private Dictionary<string, int> m_mapBuildings = new Dictionary<string, int>();
        private Dictionary<string, int> m_mapBuildingTags = new Dictionary<string, int>();
        /// <summary>
        /// Starts high so the first Step recounts at once.
        /// </summary>
        private float m_fCountTime = 999;

        public float FoodCount { get; private set; }

        public WorldWarehouse()
        {
        }

        public WorldWarehouse(World w)
        {
            World = w;
        }

        public void Step(float dt)
        {
            m_fCountTime += dt;
            if (m_fCountTime < 2)
            {
                return;
            }
            m_fCountTime = 0;
            Recount();
        }

        /// <summary>
        /// 清点地上（不在迷雾中）的物品
        /// </summary>
        public void Recount()
        {
            // Everything is cleared first, so with no world or map the tallies stay empty.
            m_mapItemsAtGround.Clear();
            m_mapLableCount.Clear();
            FoodCount = 0;
            if (World == null || World.map == null || World.map.Things == null)
            {
                return;
            }
            foreach (ItemThing it in World.map.Things.GetItems())
            {
                if (!it.IsValid || !it.AtG || World.map.IsInDark(it.Key))
                {
                    continue;
                }
                int[] c;
                if (!m_mapItemsAtGround.TryGetValue(it.def.Name, out c))
                {
                    c = new int[2];
                    m_mapItemsAtGround[it.def.Name] = c;
                }
                // Items with a SpaceThing count as stored in slot 0; all items count toward the
                // total in slot 1.
                if (it.SpaceThing != null)
                {
                    c[0] += it.Count;
                }
                c[1] += it.Count;
                int lc;
                // TryGetValue leaves lc at 0 for a new label, so the first item sets the count.
                m_mapLableCount.TryGetValue(it.def.Item.Lable, out lc);
                m_mapLableCount[it.def.Item.Lable] = lc + it.Count;
                if (it.def.Item.Food != null && it.def.Item.Food.Nutrition > 0)
                {
                    // Food is counted as nutrition: 3 items of nutrition 10 add 30.
                    FoodCount += it.Count * it.def.Item.Food.Nutrition;
                }
            }
        }

        public int GetItemCount(string name)
        {
            int[] c;
            if (name != null && m_mapItemsAtGround.TryGetValue(name, out c))
            {
                // Returns the ground total, not the stored amount.
                return c[1];
            }
            // Null or unknown names give 0.
            return 0;
        }

        public int GetItemCount(ThingDef def)
        {
            // A null definition counts as 0.
            return def != null ? GetItemCount(def.Name) : 0;
        }

        public int GetItemLableCount(g_emItemLable lable)
        {
            int c;
            m_mapLableCount.TryGetValue(lable, out c);
            return c;
        }

        /// <summary>
        /// 这些品类里每种物品有多少（只列出有的）
        /// </summary>
        public List<LableCountData> GetLableCount(List<g_emItemLable> lables, int need)
        {
            List<LableCountData> rs = new List<LableCountData>();
            if (lables == null)
            {
                return rs;
            }
            // Entries come from the last Recount, so items missing from that tally are left out
            // rather than listed with 0.
            foreach (var v in m_mapItemsAtGround)
            {
                // Each name is looked up as an item definition to read its label.
                ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, v.Key);
                if (def == null || !lables.Contains(def.Item.Lable))
                {
                    continue;
                }
                rs.Add(new LableCountData() { name = v.Key, count = v.Value[1], need = need });
            }
            return rs;
        }

        public bool CheckLableCount(List<g_emItemLable> lables, int need)
        {
            // True only if one single item kind reaches need: 3 wood and 4 stone under the same
            // labels fail a need of 5.
            foreach (var v in GetLableCount(lables, need))
            {
                if (v.count >= need)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 现有物品中可作这个建筑（或物品）材料的；checkcount 时要数量够用
        /// </summary>
        public List<ThingDef> FindMadeItemDefByThingDef(ThingDef def, bool checkcount = true)
        {
            // Only building definitions with material categories are handled; anything else gives
            // null.
            ThingBeMadeData made = def.Building != null ? def.Building.BeMade : null;
            if (made == null || made.StuffCategories == null || made.StuffCategories.Count == 0)
            {
                return null;
            }
            List<ThingDef> rs = new List<ThingDef>();
            foreach (var v in m_mapItemsAtGround)
            {
                ThingDef sd = ThingMgr.Instance.GetDef(g_emThingType.Item, v.Key);
                if (sd == null || sd.Item == null || sd.Item.BeMaterial == null)
                {
                    continue;
                }
                if (!made.StuffCategories.Exists(s => s.name == sd.Item.Lable))
                {
                    continue;
                }
                // With checkcount, the ground total must cover the material's cost for the
                // building's CostStuffCount.
                if (checkcount && v.Value[1] < sd.Item.BeMaterial.GetCostCount(made.CostStuffCount))
                {
                    continue;
                }
                rs.Add(sd);
            }
            // An empty search gives null, not an empty list.
            return rs.Count > 0 ? rs : null;
        }

        public void AddNewBuilding(ThingDef def)
        {
            // Each tag of the definition is counted too, so GetBuildingCountByTag sums all
            // buildings sharing that tag.
            Change(m_mapBuildings, def.Name, 1);
            if (def.Tags != null)
            {
                foreach (var t in def.Tags)
                {
                    Change(m_mapBuildingTags, t.Name, 1);
                }
            }
        }

        public void RemoveBuilding(ThingDef def)
        {
            Change(m_mapBuildings, def.Name, -1);
            if (def.Tags != null)
            {
                foreach (var t in def.Tags)
                {
                    Change(m_mapBuildingTags, t.Name, -1);
                }
            }
        }

        private static void Change(Dictionary<string, int> map, string key, int v)
        {
            if (key == null)
            {
                return;
            }
            int c;
            map.TryGetValue(key, out c);
            // Counts never go below 0, and a key at 0 is removed, so removing an unrecorded
            // building leaves nothing behind.
            c = Mathf.Max(0, c + v);
            if (c == 0)
            {
                map.Remove(key);
            }
            else
            {
                map[key] = c;
            }
        }

        public int GetBuildingCount(string name)
        {
            int c;
            m_mapBuildings.TryGetValue(name, out c);
            return c;
        }

        public int GetBuildingCountByTag(string tag)
        {
            int c;
            m_mapBuildingTags.TryGetValue(tag, out c);
            return c;
        }

        public string GetGroundDEBUG()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var v in m_mapItemsAtGround)
            {
                // Each line reads name:stored/total.
                sb.AppendFormat("{0}:{1}/{2}\n", v.Key, v.Value[0], v.Value[1]);
            }
            return sb.ToString();
        }
    }
}
