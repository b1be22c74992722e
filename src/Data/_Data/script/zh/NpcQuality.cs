/*
 * Tracks an NPC's per-skill progress and indexes the skill-tree routes. NpcSkillData keeps one
 * NpcSkillUnit per skill type, created on first add, and serialises only marked fields. Init must
 * supply the owning property manager before AddSkillExp or GetSkillEvaluate, which read properties
 * through it. A unit's effective level is BaseLevel plus the buff Addv clamped to 0..20, and level
 * changes rescale Exp so the fraction toward the next level is kept. NpcSkillTree loads route
 * definitions from mod XML, resolves parent inheritance lazily and groups route names by their
 * Gong.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    #region Npc技能
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class NpcSkillData
    {
        /// <summary>
        /// Owning manager set by Init and not serialised; used for property lookups and to reach
        /// the owning NPC through me.
        /// </summary>
        private NpcPropertyMgr Mgr;

        /// <summary>
        /// 基础等级(BaseLevel),熟练度(Love),经验(Exp)
        /// </summary>
        [JsonProperty] private Dictionary<g_emNpcSkillType, NpcSkillUnit> m_mapSkills = new Dictionary<g_emNpcSkillType, NpcSkillUnit>();

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(NpcPropertyMgr mgr)
        {
            Mgr = mgr;
        }

        /// <summary>
        /// Clamps BaseLevel to 0..20 and Love to 0..2 on every stored skill. The progress fraction
        /// is taken before clamping and reapplied against the resulting MaxExp, so the share of the
        /// next level is kept.
        /// </summary>
        public void FixSkillData()
        {
            foreach (var kv in m_mapSkills)
            {
                var rate = (kv.Value.Exp / kv.Value.MaxExp);
                kv.Value.BaseLevel = Mathf.Clamp(kv.Value.BaseLevel, 0, 20);
                kv.Value.Love = Mathf.Clamp(kv.Value.Love, 0, 2);
                kv.Value.Exp = rate * kv.Value.MaxExp;
            }
        }

        /// <summary>
        /// Returns null for a skill that has never been added.
        /// </summary>
        public NpcSkillUnit GetSkill(g_emNpcSkillType type)
        {
            NpcSkillUnit v;
            if (!m_mapSkills.TryGetValue(type, out v))
                return null;
            return v;
        }

        /// <summary>
        /// 得到技能的等级
        /// </summary>
        public int GetSkillLevel(g_emNpcSkillType type)
        {
            NpcSkillUnit v;
            if (!m_mapSkills.TryGetValue(type, out v))
            {
                return 0;
            }

            // A banned skill reports level 0, and love 0 below, while its stored values stay
            // intact, so lifting the ban restores them.
            if (v.Ban)
                return 0;
            var re = v.Level;
            return re;
        }

        public int GetSkillLove(g_emNpcSkillType type)
        {
            NpcSkillUnit v;
            if (!m_mapSkills.TryGetValue(type, out v))
            {
                return 0;
            }

            if (v.Ban)
                return 0;
            return v.Love;
        }

        /// <summary>
        /// Creates the unit on first use. Love is clamped to 0..2 except when oncreate is set, so
        /// creation can store values outside that range until FixSkillData clamps them.
        /// </summary>
        public void AddSkillLove(g_emNpcSkillType type, int v, bool oncreate = false)
        {
            NpcSkillUnit vv;
            if (!m_mapSkills.TryGetValue(type, out vv))
            {
                vv = new NpcSkillUnit();
                vv.Type = type;
                m_mapSkills[type] = vv;
            }

            vv.Love = vv.Love + v;
            if (!oncreate)
                vv.Love = Mathf.Clamp(vv.Love, 0, 2);
        }

        /// <summary>
        /// With oncreate, the change goes straight into BaseLevel clamped to 0..20, and Exp is left
        /// unchanged; otherwise AddBase applies it and rescales Exp.
        /// </summary>
        public void AddSkillBaseLevel(g_emNpcSkillType type, int v, bool oncreate = false)
        {
            NpcSkillUnit vv;
            if (!m_mapSkills.TryGetValue(type, out vv))
            {
                vv = new NpcSkillUnit();
                vv.Type = type;
                m_mapSkills[type] = vv;
            }

            if (oncreate)
            {
                vv.BaseLevel = vv.BaseLevel + v;
                vv.BaseLevel = Mathf.Clamp(vv.BaseLevel, 0, 20);
            }
            else
            {
                //v需要转换成基础等级的量
                int addv = 0;
                //使减少基础等级,不会使最终等级增加
                if (vv.BaseLevel + vv.Addv < 0)
                {
                    //这种情况下,addv是负数
                    vv.Addv += -(vv.BaseLevel + vv.Addv);
                }

                // Before this, a negative BaseLevel+Addv sum is lifted to exactly zero by raising
                // Addv. For example, BaseLevel 2 with Addv -5 moves Addv to -2, so v is applied
                // from an effective level of 0.
                vv.AddBase(v + addv);
            }
        }

        public void AddSkillLevelAddion(g_emNpcSkillType type, int v)
        {
            NpcSkillUnit vv;
            if (!m_mapSkills.TryGetValue(type, out vv))
            {
                vv = new NpcSkillUnit();
                vv.Type = type;
                m_mapSkills[type] = vv;
            }

            // Changes only the buff part Addv, never BaseLevel; Addion rescales Exp to the new
            // level's MaxExp.
            vv.Addion(v);
        }

        public void BanSkill(g_emNpcSkillType type, bool b = true)
        {
            NpcSkillUnit vv;
            if (!m_mapSkills.TryGetValue(type, out vv))
            {
                return;
            }

            // Does nothing for a skill that was never added.
            vv.Ban = b;
        }

        /// <summary>
        /// Missing or banned skills and zero amounts gain nothing. The amount is scaled by Love (0
        /// gives 1x, 1 gives 1.4x, 2 gives 3x) and then by IntelligenceSkillEXPConstant. For
        /// example, 10 experience at Love 2 with a constant of 1 adds 30.
        /// </summary>
        public void AddSkillExp(g_emNpcSkillType type, float v)
        {
            NpcSkillUnit vv;
            if (!m_mapSkills.TryGetValue(type, out vv) || vv.Ban || v == 0)
            {
                return;
            }

            float rate = 1f;
            if (vv.Love == 1) rate = 1.4f;
            if (vv.Love == 2) rate = 3f;
            rate *= Mgr.GetProperty(g_emNpcProperty.IntelligenceSkillEXPConstant);
            // Level-up messages and the achievement check happen only for player NPCs.
            // MessageMgr.UseOldMessage picks the message path, and Disciple rank picks the skill's
            // display name.
            if (vv.AddExp(v * rate) && Mgr.me.IsPlayerThing) //升级
            {
                if (MessageMgr.UseOldMessage) MsgMgr.Instance.AddMsg(40, Mgr.me, GameDefine.GetSkillName(type, Mgr.me.Rank == g_emNpcRank.Disciple));
                else
                {
                    MessageMgr.Instance.AddMessage(32, new List<Thing>() { Mgr.me }, GameDefine.GetSkillName(type, Mgr.me.Rank == g_emNpcRank.Disciple));
                }

                if (Mgr.me.IsDisciple && Mgr.me.IsPlayerThing && !Mgr.me.IsVistor)
                    GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.DSkillLevel, GetSkillLevel(type), type.ToString());
            }
        }

        /// <summary>
        /// Returns the SkillAbility_ property as x and the MaxSkillAbility_ property as y, with
        /// both names built from the enum value's name. Missing or banned skills give (0,0).
        /// </summary>
        public Vector2 GetSkillEvaluate(g_emNpcSkillType type)
        {
            NpcSkillUnit vv;
            if (!m_mapSkills.TryGetValue(type, out vv) || vv.Ban)
            {
                return Vector2.zero;
            }

            string maxname = string.Format("MaxSkillAbility_{0}", type);
            string name = string.Format("SkillAbility_{0}", type);
            float max = Mgr.GetProperty(maxname);
            float value = Mgr.GetProperty(name);
            return new Vector2(value, max);
        }

        [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
        public class NpcSkillUnit
        {
            /// <summary>
            /// 技能类型
            /// </summary>
            [JsonProperty] public g_emNpcSkillType Type;

            /// <summary>
            /// 基础等级: 因防止对等级研究过多,当对等级研究到达一定程度的时候,熟练度继续增长,而等级不再增加
            /// </summary>
            [JsonProperty] public int BaseLevel;

            /// <summary>
            /// 等级熟练度.0, 1,2
            /// </summary>
            [JsonProperty] public int Love;

            /// <summary>
            /// 经验值.
            /// </summary>
            [JsonProperty]
            public float Exp;

            /// <summary>
            /// 禁用技能
            /// </summary>
            [JsonProperty]
            public bool Ban = false;

            /// <summary>
            /// 等级的buff加成
            /// </summary>
            [JsonProperty]
            public int Addv = 0;

            public NpcSkillUnit()
            {

            }

            /// <summary>
            /// 等级. 0-20
            /// </summary>
            public int Level
            {
                get
                {
                    // Addv can move the sum either way, but the result stays in 0..20; e.g.
                    // BaseLevel 19 with Addv 3 reads as 20.
                    return Mathf.Clamp(BaseLevel + Addv, 0, 20);
                }
            }

            /// <summary>
            /// 升到下一等级需要的经验值
            /// </summary>
            public float MaxExp
            {
                get
                {
                    return GetMaxExp(Level);
                }
            }

            /// <summary>
            /// Needs (l+1)*1000, doubled when l+1 is a multiple of 5. Level 0 needs 1000, level 3
            /// needs 4000, level 4 needs 10000 and level 9 needs 20000.
            /// </summary>
            public static float GetMaxExp(int l)
            {
                var max = (l + 1) * 1000; //等级1 ,需要1000经验,
                if ((l + 1) % 5 == 0)
                {
                    //5或者10，15需要的经验翻倍
                    max *= 2;
                }

                return max;
            }

            /// <summary>
            /// Keeps the fraction of progress across the level change: at level 0 with 500 of 1000,
            /// adding 1 gives 1000 of 2000.
            /// </summary>
            public void AddBase(int v)
            {
                var rate = Exp / MaxExp;
                BaseLevel += v;
                BaseLevel = Mathf.Clamp(BaseLevel, 0, 20);
                Exp = rate * MaxExp;
            }

            /// <summary>
            /// Addv itself is not clamped; only Level clamps the sum.
            /// </summary>
            public void Addion(int v)
            {
                var rate = Exp / MaxExp;
                Addv += v;
                Exp = rate * MaxExp;
            }

            /// <summary>
            /// Gains at most one level per call and carries the surplus over. At level 0 with 900,
            /// adding 300 leaves 200 and raises BaseLevel to 1. Once Level reaches 20, nothing is
            /// added.
            /// </summary>
            public bool AddExp(float v)
            {
                if (Level >= 20)
                    return false; //不能超过20

                Exp += v;
                if (Exp >= MaxExp)
                {
                    Exp -= MaxExp;
                    BaseLevel++;
                    return true;
                }

                return false;
            }
        }
    }
    #endregion
    #region Npc技能树
    public class NpcSkillTree
    {
        public Dictionary<string, NpcSkillTreeDef> m_mapNpcSkillTreeDefs = new Dictionary<string, NpcSkillTreeDef>();        //路线
        public Dictionary<string, List<string>> m_mapGong2Tree = new Dictionary<string, List<string>>();                   //那个功法有那几些路线.subgong/tree

        public NpcSkillTree()
        {
            Init();
        }

        /// <summary>
        /// Returns null when no route is listed for that gong.
        /// </summary>
        public List<string> GetGongTree(string name)
        {
            List<string> v = null;
            m_mapGong2Tree.TryGetValue(name, out v);
            return v;
        }
        /// <summary>
        /// A definition whose name is already loaded replaces the earlier entry. The Gong index is
        /// built after language data is applied and reads each def through GetDef, so inheritance
        /// is resolved before its Gong is used.
        /// </summary>
        public void Init()         //加载mods中的文件,生成一个tree的map
        {
            m_mapNpcSkillTreeDefs.Clear();
            m_mapGong2Tree.Clear();
            ModsMgr.Instance.LoadXmlDefs<NpcSkillTreeDefs>("Settings/Practice/Tree"
                , (races, flag) =>
                {
                    foreach (var def in races.Defs)
                    {
                        if (!m_mapNpcSkillTreeDefs.ContainsKey(def.Name))
                            m_mapNpcSkillTreeDefs.Add(def.Name, def);
                        else
                        {
                            m_mapNpcSkillTreeDefs[def.Name] = def;
                        }
                    }
                }, "*.xml");

            ModsMgr.Instance.DoXmlDefsLanguage("Settings/Practice/Tree", m_mapNpcSkillTreeDefs);
            //把找到的路线添加到gong2tree的map中,
            foreach (var kv in m_mapNpcSkillTreeDefs)
            {
                NpcSkillTreeDef v = GetDef(kv.Key);
                List<string> list = null;
                if (!m_mapGong2Tree.TryGetValue(v.Gong, out list))
                {
                    list = new List<string>();
                    m_mapGong2Tree[v.Gong] = list;
                }

                list.Add(v.Name);
            }
        }

        //得到一个路线
        public NpcSkillTreeDef GetDef(string name)
        {
            // Unknown names log an error and return null. On first access, a def is merged with
            // its parent, resolved recursively, or with _Base when it has no Parent. It is then
            // marked _Init so later calls skip the merge.
            if (!m_mapNpcSkillTreeDefs.ContainsKey(name))
            {
                KLog.Err("cant find treedef:" + name);
                return null;
            }

            NpcSkillTreeDef v = m_mapNpcSkillTreeDefs[name];
            if (!v._Init)
            {
                NpcSkillTreeDef vv = NpcSkillTreeDef._Base;
                if (!string.IsNullOrEmpty(v.Parent))
                {
                    //获取一个基类
                    vv = GetDef(v.Parent);
                }

                v = GameUlt.InheritClass(v, vv);
                v._Init = true;
            }

            return v;
        }
    }
    #endregion
}
