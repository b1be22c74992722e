/*
 * Keeps one NPC's social ties in three serialized stores. Favour records per other NPC's ID hold
 * labels whose value times stack sums to a clamped score. Relationship kinds map to lists of IDs.
 * A name cache keeps relations displayable after the other person is gone. Init must set the
 * owner's property manager before AddFavour or AddRelationShip, and Step expires timed labels.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 人际: 与他人的关系(NpcRelationDef)和好感(NpcFavourDef)
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class NpcRelation
    {
        /// <summary>
        /// 关系的名字记录,对方不在时仍可显示
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class NpcRelationCache
        {
            [JsonProperty] public int ID;           // 对方ID,不在时为0
            [JsonProperty] public string R;         // 关系名
            [JsonProperty] public string PName;
            [JsonProperty] public string SName;
            [JsonProperty] public g_emNpcSex Sex;
            [JsonProperty] public int Y;            // 对方年龄-自己年龄
        }

        /// <summary>
        /// 对某人的好感
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class NpcRelationData
        {
            [JsonObject(MemberSerialization.OptIn)]
            public class FavourLable
            {
                [JsonProperty] public string Name;
                [JsonProperty] public string ExTxt;
                [JsonProperty] public float Value;
                [JsonProperty] public float KeepTime;
                /// <summary>
                /// Counts repeats of the same label, starting at 1 and capped by the definition's
                /// MaxStack.
                /// </summary>
                [JsonProperty] public int Stack = 1;

                public NpcFavourDef def
                {
                    get { return NpcMgr.Instance.GetFavourDef(Name); }
                }

                public string GetName()
                {
                    string name = string.IsNullOrEmpty(def.DisplayName) ? Name : def.DisplayName;
                    // With ExTxt set, the display name is used as a format string that ExTxt
                    // fills, e.g. "Saved by {0}" becomes "Saved by" plus ExTxt.
                    return string.IsNullOrEmpty(ExTxt) ? name : string.Format(name, ExTxt);
                }
            }

            [JsonProperty] public int ID;
            [JsonProperty] public List<FavourLable> Lables = new List<FavourLable>();

            public float Value
            {
                get
                {
                    float v = 0f;
                    foreach (var l in Lables)
                        v += l.Value * l.Stack;
                    // Labels 30×2 and 50×1 sum to 110, which is reported as 100.
                    return Mathf.Clamp(v, -100f, 100f);
                }
            }
        }

        [JsonProperty] public Dictionary<int, NpcRelationData> m_mapRelationData = new Dictionary<int, NpcRelationData>();
        /// <summary>
        /// Maps relationship name to the IDs holding it; a kind whose list empties is removed
        /// rather than kept.
        /// </summary>
        [JsonProperty] public Dictionary<string, List<int>> m_mapRelationShips = new Dictionary<string, List<int>>();
        /// <summary>
        /// A list despite its name, with one entry per relationship added, including people outside
        /// the world, whose ID is 0.
        /// </summary>
        [JsonProperty] public List<NpcRelationCache> m_mapNameCache = new List<NpcRelationCache>();

        private NpcPropertyMgr Mgr;

        public void Init(NpcPropertyMgr mgr)
        {
            Mgr = mgr;
        }

        public NpcRelationData GetRelationData(Npc him)
        {
            NpcRelationData d = null;
            if (him != null)
                m_mapRelationData.TryGetValue(him.ID, out d);
            return d;
        }

        /// <summary>
        /// Returns the existing record or creates an empty one; him must not be null, since his ID
        /// is read directly.
        /// </summary>
        public NpcRelationData InitRelationData(Npc him)
        {
            NpcRelationData d = GetRelationData(him);
            if (d == null)
            {
                d = new NpcRelationData() { ID = him.ID };
                m_mapRelationData[him.ID] = d;
            }
            return d;
        }

        public NpcRelationData.FavourLable AddFavour(Npc him, string name, string extxt = null)
        {
            // Favour toward nobody, toward oneself, or with no name is refused and returns null.
            if (him == null || him == Mgr.me || string.IsNullOrEmpty(name))
                return null;
            NpcFavourDef def = NpcMgr.Instance.GetFavourDef(name);
            NpcRelationData d = InitRelationData(him);
            NpcRelationData.FavourLable lable = d.Lables.Find(l => l.Name == name);
            // Repeating a label restarts its timer, replaces its extra text and adds a stack up to
            // MaxStack; e.g. at MaxStack 3 a Stack of 3 stays 3, but the timer still resets.
            if (lable != null)
            {
                lable.KeepTime = 0f;
                lable.ExTxt = extxt;
                if (lable.Stack < def.MaxStack)
                    lable.Stack++;
            }
            else
            {
                lable = new NpcRelationData.FavourLable() { Name = name, ExTxt = extxt, Value = def.Value };
                d.Lables.Add(lable);
            }
            return lable;
        }

        public void RemoveFavour(Npc him, string name)
        {
            NpcRelationData d = GetRelationData(him);
            if (d != null)
            {
                d.Lables.RemoveAll(l => l.Name == name);
            }
        }

        public void RemoveAllFavour()
        {
            m_mapRelationData.Clear();
        }

        public void AddRelationShip(Npc him, string name)
        {
            if (him == null || string.IsNullOrEmpty(name))
                return;
            List<int> ids = null;
            if (!m_mapRelationShips.TryGetValue(name, out ids))
            {
                ids = new List<int>();
                m_mapRelationShips[name] = ids;
            }
            // A repeat of the same kind with the same person is ignored, so no second cache entry
            // appears. A new link also ensures an empty favour record exists.
            if (ids.Contains(him.ID))
                return;
            ids.Add(him.ID);
            InitRelationData(him);
            // Y is the rounded age gap taken now and never updated; e.g. other 32.6 and self 20
            // gives 13.
            m_mapNameCache.Add(new NpcRelationCache()
            {
                ID = him.ID,
                R = name,
                PName = him.PropertyMgr.PrefixName,
                SName = him.PropertyMgr.SuffixName,
                Sex = him.Sex,
                Y = Mathf.RoundToInt(him.Age - Mgr.me.Age),
            });
        }

        /// <summary>
        /// 与不在世的人的关系(轮回身的前缘),只留名字
        /// </summary>
        public void AddRelationShip(string name, string pname, string sname, g_emNpcSex sex, int y)
        {
            // The ID stays 0, so this entry never matches a living NPC, and nothing is added to
            // the relationship lists or favour records.
            m_mapNameCache.Add(new NpcRelationCache() { R = name, PName = pname, SName = sname, Sex = sex, Y = y });
        }

        public void RemoveRelationShip(Npc him, string name)
        {
            List<int> ids = null;
            if (m_mapRelationShips.TryGetValue(name, out ids))
            {
                // him must not be null; the cached name is removed even when that kind was never
                // registered.
                ids.Remove(him.ID);
                if (ids.Count == 0)
                    m_mapRelationShips.Remove(name);
            }
            m_mapNameCache.RemoveAll(c => c.ID == him.ID && c.R == name);
        }

        /// <summary>
        /// 和某人的所有关系名
        /// </summary>
        public List<string> GetRelationShip(Npc him)
        {
            List<string> rs = null;
            foreach (var kv in m_mapRelationShips)
            {
                if (kv.Value.Contains(him.ID))
                {
                    if (rs == null)
                        rs = new List<string>();
                    rs.Add(kv.Key);
                }
            }
            return rs;
        }

        /// <summary>
        /// 有某种关系的人
        /// </summary>
        public List<Npc> GetRelationShipNpcs(string name)
        {
            List<int> ids = null;
            // Unknown kinds give null. IDs no longer found as NPCs are skipped, so the result can
            // be shorter than the stored list.
            if (!m_mapRelationShips.TryGetValue(name, out ids))
                return null;
            List<Npc> rs = new List<Npc>();
            foreach (int id in ids)
            {
                Npc npc = ThingMgr.Instance.FindThingByID(id) as Npc;
                if (npc != null)
                    rs.Add(npc);
            }
            return rs;
        }

        /// <summary>
        /// 与某人最重的关系等级,没有定义的关系时由好感决定
        /// </summary>
        public g_emRelationLevel GetMaxRelationLevel(Npc him, out string rid)
        {
            rid = null;
            g_emRelationLevel level = g_emRelationLevel.None;
            List<string> rs = GetRelationShip(him);
            if (rs != null)
            {
                foreach (string r in rs)
                {
                    NpcRelationDef def = NpcMgr.Instance.GetRelationDef(r);
                    // The highest level among the relationship kinds wins and sets rid; on a tie
                    // the first kind met in dictionary order is kept.
                    if (def.Level > level)
                    {
                        level = def.Level;
                        rid = r;
                    }
                }
            }
            if (level == g_emRelationLevel.None)
            {
                NpcRelationData d = GetRelationData(him);
                if (d != null)
                {
                    // Favour decides only when no kind gave a level: 60 or more is Friend, -60 or
                    // less is Enemy, and anything between stays None.
                    if (d.Value >= 60f)
                        level = g_emRelationLevel.Friend;
                    else if (d.Value <= -60f)
                        level = g_emRelationLevel.Enemy;
                }
            }
            return level;
        }

        /// <summary>
        /// 对方离开世界: 好感不再保留,关系只留名字
        /// </summary>
        public void CleanNpcMask(Npc him)
        {
            m_mapRelationData.Remove(him.ID);
            // Emptied kinds are collected and removed after the loop, because a dictionary cannot
            // change while it is enumerated.
            List<string> empty = new List<string>();
            foreach (var kv in m_mapRelationShips)
            {
                kv.Value.Remove(him.ID);
                if (kv.Value.Count == 0)
                    empty.Add(kv.Key);
            }
            foreach (string k in empty)
                m_mapRelationShips.Remove(k);
            // Cached names stay but lose their ID, so they show like relations with someone
            // outside the world.
            foreach (var c in m_mapNameCache)
            {
                if (c.ID == him.ID)
                    c.ID = 0;
            }
        }

        public void Reborn()
        {
            m_mapRelationData.Clear();
            m_mapRelationShips.Clear();
            m_mapNameCache.Clear();
        }

        private List<NpcRelationData.FavourLable> lisRemove = new List<NpcRelationData.FavourLable>();

        /// <summary>
        /// 有时限的好感过期
        /// </summary>
        private float steptime;

        public void Step(float dt)
        {
            steptime += dt;
            // Expiry is checked at most once per accumulated second, and dt becomes the whole
            // accumulated span, so no time is lost.
            if (steptime < 1f)
                return;
            dt = steptime;
            steptime = 0f;
            foreach (var kv in m_mapRelationData)
            {
                foreach (var l in kv.Value.Lables)
                {
                    float duration = l.def.Duration;
                    // Labels whose definition has no positive Duration never expire.
                    if (duration <= 0f)
                        continue;
                    l.KeepTime += dt;
                    // Duration is scaled by 600; e.g. Duration 2 expires a label once KeepTime
                    // reaches 1200.
                    if (l.KeepTime >= duration * 600f)
                        lisRemove.Add(l);
                }
                foreach (var l in lisRemove)
                    kv.Value.Lables.Remove(l);
                lisRemove.Clear();
            }
        }
    }
}
