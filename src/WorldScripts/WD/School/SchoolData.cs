/*
 * Loads school records and Tang mastery definitions when the module starts, and answers lookups by
 * school id or mastery name. Init publishes the instance, then LoadSchools reads the mod tables,
 * overlays localized text and adds player-founded schools. After that, InitTangDef fills the
 * mastery map from XML files, where a later definition with the same name replaces an earlier one.
 * School lookups treat id 0 as no school and id -1 as the player's own school once it has been
 * created. Each mastery definition is merged with its parent chain the first time it is requested.
 */
using System;
using UnityEngine;
using SevenZip;
using System.Collections.Generic;
using XLua;

namespace XiaWorld
{
    /// <summary>
    /// One school record, filled either from a table row or from a stored player school.
    /// </summary>
    public class SchoolData
    {
        public int ID;
        public string Name;
        public string Desc;//描述
        public g_emSchoolLevel Level;//门派级别
        public g_emPrestigeRank Rank;//声望级别
        public string Gong; //代表功法
        public string Miji;//秘籍
        public int GLevel;//祖师爷的等级
        public string GMaster;//祖师爷名字
    }

    [LuaCallCSharp(GenFlag.No)]
    public class SchoolGlobleMgr : IManagerModule
    {
        public static SchoolGlobleMgr Instance;
        /// <summary>
        /// Keys are table IDs plus player schools numbered upward from 100000.
        /// </summary>
        Dictionary<int, SchoolData> m_mapSchoools = new Dictionary<int, SchoolData>();

        //门派心法
        Dictionary<string, TangMasteryDef> m_mapTangMasteryDefs = new Dictionary<string, TangMasteryDef>();

        /// <summary>
        /// Instance is set before loading, so code that runs during the loads can already reach
        /// this manager.
        /// </summary>
        public override void Init()
        {
            Instance = this;
            LoadSchools();
            InitTangDef();
        }

        public override void Destroy()
        {
            Instance = null;
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching the map.
        /// </summary>
        public List<string> GetTangMasteryName()
        {
            List<string> lis = new List<string>();
            lis.AddRange(m_mapTangMasteryDefs.Keys);
            return lis;
        }

        public int RandomSchool()
        {
            Dictionary<int, SchoolData>.Enumerator em = m_mapSchoools.GetEnumerator();
            // The loop below advances the enumerator ss times, so ss has to lie between 1 and
            // Count. For example, with three schools an ss of 2 lands on the second key in
            // enumeration order. The pick can include player schools.
            int ss = World.RandomRange(1, m_mapSchoools.Count + 1) ;

            for (int i = 0; i < ss; i++)
            {
                em.MoveNext();
            }

            return em.Current.Key;
        }

        /// <summary>
        /// 得到门派名,用于NPC选择门派
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetSchoolName(int id)
        {
            // Id 0 means no school. Id -1 gives the player's school only after it is created;
            // otherwise -1 falls through to the ordinary table lookup.
            if (id == 0)
            {
                return null;
            }
            else if (id == -1 && SchoolMgr.Instance.Created)
            {
                return SchoolMgr.Instance.Name;
            }

            SchoolData data = GetSchoolData(id);
            if (data != null)
            {
                return data.Name;
            }
            
            return null;
        }

        public g_emPrestigeRank GetSchoolPrestigeRank(int id)
        {
            // Uses the same id rules as GetSchoolName and returns None when nothing matches.
            if (id == 0)
            {
                return g_emPrestigeRank.None;
            }
            else if (id == -1 && SchoolMgr.Instance.Created)
            {
                return SchoolMgr.Instance.PrestigeRank;
            }

            SchoolData data = GetSchoolData(id);
            if (data != null)
            {
                return data.Rank;
            }
            return g_emPrestigeRank.None;
        }

        private void InitTangDef()
        {
            // Clearing first keeps a reload from keeping definitions that no longer exist.
            m_mapTangMasteryDefs.Clear();

            ModsMgr.Instance.LoadXmlDefs<TangMasteryDefs>("Settings/Tang", delegate (TangMasteryDefs defs, int a)
            {
                foreach (TangMasteryDef def in defs.Defs)
                {
                    // When a later mod file defines the same name, it replaces the earlier
                    // definition.
                    if (m_mapTangMasteryDefs.ContainsKey(def.Name))//重载模组
                    {
                        m_mapTangMasteryDefs[def.Name] = def;
                    }
                    else
                    {
                        m_mapTangMasteryDefs.Add(def.Name, def);
                    }
                }
            }, "*.xml");

            // Localized text is applied only after every mod file has been merged.
            ModsMgr.Instance.DoXmlDefsLanguage<TangMasteryDef>("Settings/Tang", m_mapTangMasteryDefs);

            KLog.Log(KLogLevel.None, "Load Tangdef Count:" + m_mapTangMasteryDefs.Count);
        }

        public TangMasteryDef GetTangMasteryDef(string name)
        {
            // Asserts that the name exists before the indexer below is used.
            GException.G_Assert(m_mapTangMasteryDefs.ContainsKey(name),name);

            TangMasteryDef def = m_mapTangMasteryDefs[name];

            // A named parent is resolved recursively before the merge, so a chain of parents is
            // merged from the root down. Without a parent, the definition merges with _Base.
            if (!def._Init)
            {
                TangMasteryDef parent = TangMasteryDef._Base;
                if(!string.IsNullOrEmpty(def.Parent))
                {
                    parent = GetTangMasteryDef(def.Parent);
                }

                def = GameUlt.InheritClass<TangMasteryDef>(def, parent);
                def._Init = true;
            }

            return def;
        }

        private void LoadSchools()
        {
            m_mapSchoools.Clear();

            ModsMgr.Instance.LoadTable("Settings/World/Schools/", (KTabObject tab,int index,string filepath) =>
            {
                // Data rows start at row 3, and Row is inclusive.
                for (int i = 3; i <= tab.Row; i++)
                {
                    try
                    {
                        SchoolData sd = new SchoolData();

                        sd.ID = tab.GetValue<int>(i, "ID", 0);
                        // Rows with a missing or zero ID are skipped.
                        if (sd.ID == 0)
                            continue;
                        sd.Level = tab.GetValue<g_emSchoolLevel>(i, "Level", g_emSchoolLevel.None);
                        sd.Name = tab.GetValue<string>(i, "Name");
                        sd.Desc = tab.GetValue<string>(i, "Desc");
                        sd.Rank = tab.GetValue<g_emPrestigeRank>(i, "Rank", g_emPrestigeRank.None);
                        sd.GLevel = tab.GetValue<int>(i, "GLevel", 0);
                        sd.Gong = tab.GetValue<string>(i, "Gong");
                        sd.Miji = tab.GetValue<string>(i, "Miji");
                        sd.GMaster = tab.GetValue<string>(i, "GrandMaster");
                        // Uses the indexer, so a later file with the same ID replaces the earlier
                        // row.
                        m_mapSchoools[sd.ID] = sd;
                    }
                    catch(Exception e)
                    {
                        // A bad row is logged with its file and row number, and the remaining rows
                        // still load.
                        KLog.Err(filepath + "\nROW:" + i + "\n"+ e.ToString());
                    }
                }
            }, "*.txt");

            KTabObject tabLang = ModsMgr.Instance.OpenTableLanguage("Settings/World/Schools.txt");
            if (tabLang != null)
            {
                for (int i = 3; i <= tabLang.Row; i++)
                {
                    try
                    {
                        int ID = tabLang.GetValue<int>(i, "ID", 0);
                        if (ID == 0)
                            continue;

                        SchoolData sd = null;
                        if (m_mapSchoools.TryGetValue(ID, out sd))
                        {
                            // Only Name, Desc, Gong and GMaster can be localized. Empty cells keep
                            // the current value, and ids missing from the map are ignored.
                            sd.Name = tabLang.GetValue<string>(i, "Name", sd.Name);
                            sd.Desc = tabLang.GetValue<string>(i, "Desc", sd.Desc);
                            sd.Gong = tabLang.GetValue<string>(i, "Gong", sd.Gong);
                            sd.GMaster = tabLang.GetValue<string>(i, "GrandMaster", sd.GMaster);
                        }
                    }
                    catch (Exception e)
                    {
                        KLog.Err("Settings/World/Schools.txt" +"\nROW:" + i + "\n"+ e.ToString());
                    }
                }
            }

            if(GlobleDataMgr.Instance.PlayerSchools != null)
            {
                // Player schools get consecutive keys, so two of them become 100000 and 100001.
                // Their Desc is rebuilt from GMaster on every load.
                int key = 100000;
                foreach (var schoolItem in GlobleDataMgr.Instance.PlayerSchools)
                {
                    schoolItem.Value.Desc = string.Format(TFMgr.Get("由{0}建立的新兴修仙门派，势力强劲且还在成长。"),schoolItem.Value.GMaster);
                    m_mapSchoools[key++] = schoolItem.Value;
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public SchoolData GetSchoolData(int id)
        {
            SchoolData sd = null;
            m_mapSchoools.TryGetValue(id, out sd);
            return sd;
        }
    }
}
