/*
 * Holds three tables: system esoterica definitions and random templates, both read from mod XML in
 * Init, and per-game esoterica data keyed by ID. Data for a system entry is made on first request
 * and cached, while random entries are built from a template with an ID counter. EsotericaFinish
 * looks the data up, finds its template or system definition through TID, and applies that to an
 * NPC. Save copies the data table into the save, and Load restores it along with the counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    //秘籍管理：系统秘籍定义、随机秘籍模板、所有秘籍数据(随机生成的与各人参悟进度随存档保存)，以及领悟秘籍的效果
    public class EsotericaMgr : IManagerModule
    {
        /// <summary>
        /// Random entry IDs are this prefix plus a counter, which Load parses back.
        /// </summary>
        private const string RandomPrefix = "RandomEsoterica_";

        public static EsotericaMgr Instance { get; private set; }

        /// <summary>
        /// The same instance as Instance, under a second name.
        /// </summary>
        public static EsotericaMgr Inst
        {
            get { return Instance; }
        }

        private Dictionary<string, EsoteriacDef> m_mapDefs = new Dictionary<string, EsoteriacDef>();
        private Dictionary<string, EsotericaTemplateData> m_mapTemplates = new Dictionary<string, EsotericaTemplateData>();
        private Dictionary<string, EsotericaData> m_mapDatas = new Dictionary<string, EsotericaData>();
        /// <summary>
        /// Last number used for random entry IDs; RandomEsoterica adds one before use.
        /// </summary>
        private int m_nMID;

        public override void Init()
        {
            Instance = this;
            ModsMgr.Instance.LoadXmlDefs<EsoteriacDefs>("Settings/Esoterica", (defs, flag) =>
            {
                foreach (EsoteriacDef def in defs.datas)
                {
                    m_mapDefs[def.Name] = def;
                }
            });
            ModsMgr.Instance.DoXmlDefsLanguage("Settings/Esoterica", m_mapDefs);

            //模板与系统秘籍同样的格式，列表项读成EsotericaTemplateData
            XmlAttributes attrs = new XmlAttributes();
            // These overrides read the "List" array of "Esoteriac" items in EsoteriacDefs.datas as
            // EsotericaTemplateData, so each item read can be cast below.
            attrs.XmlArray = new XmlArrayAttribute("List");
            attrs.XmlArrayItems.Add(new XmlArrayItemAttribute("Esoteriac", typeof(EsotericaTemplateData)));
            XmlAttributeOverrides overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(EsoteriacDefs), "datas", attrs);
            XmlSerializer xs = new XmlSerializer(typeof(EsoteriacDefs), overrides);
            ModsMgr.Instance.GetFiles("Settings/EsotericaTemplate", (path, mod) =>
            {
                // Each file is parsed on its own; a bad file is logged and the rest still load.
                try
                {
                    string xml = GFileUtil.ReadTXT(path.Replace("\\", "/"), true);
                    if (string.IsNullOrEmpty(xml))
                    {
                        return;
                    }
                    EsoteriacDefs defs = (EsoteriacDefs)xs.Deserialize(new StringReader(xml));
                    foreach (EsoteriacDef def in defs.datas)
                    {
                        // Templates inherit only from the shared base, not from a Parent, and are
                        // marked initialized at once.
                        GameUlt.InheritClass(def, EsoteriacDef._Base);
                        def._Init = true;
                        // A later template with the same Name replaces the earlier one.
                        m_mapTemplates[def.Name] = (EsotericaTemplateData)def;
                    }
                }
                catch (Exception e)
                {
                    KLog.Err("Load Def Error:" + path + "\n" + e.ToString());
                }
            }, "*.xml");
            KLog.Log(KLogLevel.Load, "Load Esoterica Count:" + m_mapDefs.Count + " Template:" + m_mapTemplates.Count);
        }

        private EsoteriacDef GetSysDef(string name)
        {
            EsoteriacDef def;
            if (string.IsNullOrEmpty(name) || !m_mapDefs.TryGetValue(name, out def))
            {
                return null;
            }
            // Parent chains are resolved on first request, recursively. An empty or unknown Parent
            // falls back to the shared base.
            if (!def._Init)
            {
                EsoteriacDef parent = string.IsNullOrEmpty(def.Parent) ? null : GetSysDef(def.Parent);
                def = GameUlt.InheritClass(def, parent ?? EsoteriacDef._Base);
                def._Init = true;
            }
            return def;
        }

        //秘籍数据的定义：随机秘籍的模板或系统秘籍
        public EsoteriacDef GetEsotericaTemplate(string tid)
        {
            EsotericaTemplateData template;
            // A template wins over a system definition of the same name.
            if (!string.IsNullOrEmpty(tid) && m_mapTemplates.TryGetValue(tid, out template))
            {
                return template;
            }
            return GetSysDef(tid);
        }

        public EsotericaData GetSysEsoterica(string name)
        {
            EsotericaData data;
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (m_mapDatas.TryGetValue(name, out data))
            {
                return data;
            }
            EsoteriacDef def = GetSysDef(name);
            if (def == null)
            {
                return null;
            }
            // The first request for a system entry creates its data from the definition, with TID
            // equal to its name, and caches it, so later requests and saves share one object.
            data = new EsotericaData();
            data.Name = def.Name;
            data.DisplayName = def.DisplayName;
            data.GLevel = def.GLevel;
            data.Type = def.Type;
            data.Difficulty = def.Difficulty;
            data.Element = def.Element;
            data.Exp = def.Exp;
            data.TID = def.Name;
            data.IsSys = true;
            m_mapDatas.Add(data.Name, data);
            return data;
        }

        public EsotericaData GetEsoterica(string id)
        {
            EsotericaData data;
            if (!string.IsNullOrEmpty(id) && m_mapDatas.TryGetValue(id, out data))
            {
                return data;
            }
            // IDs not in the table are tried as system definition names.
            return GetSysEsoterica(id);
        }

        //按品级(1-12)从模板生成一本随机秘籍
        public EsotericaData RandomEsoterica(int glevel)
        {
            // With no templates, it logs an error and returns null.
            if (m_mapTemplates.Count == 0)
            {
                KLog.Err("No esoterica template");
                return null;
            }
            List<EsotericaTemplateData> list = new List<EsotericaTemplateData>(m_mapTemplates.Values);
            EsotericaTemplateData template = list[World.RandomRange(0, list.Count)];
            // Tier comes from grade: 1-3 give 0, 4-6 give 1, 7-9 give 2 and 10-12 give 3, clamped
            // outside that range. Grade 7 gives tier 2, so Difficulty rises by 2 and Exp is
            // tripled.
            int level = Mathf.Clamp((glevel - 1) / 3, 0, 3);
            EsotericaData data = new EsotericaData();
            // Pre-increment, so the first ID ends in 1.
            data.Name = RandomPrefix + (++m_nMID);
            data.TID = template.Name;
            data.LvL = level;
            data.Value = template.GetValue(level);
            data.SValue = template.PName;
            // For pill, spell and fight-skill templates, PName is a comma-separated list and one
            // name is picked; other kinds keep the whole PName.
            if (!string.IsNullOrEmpty(template.PName) && (template.Kind == g_emEsotericaUnitKind.Dan || template.Kind == g_emEsotericaUnitKind.Spell || template.Kind == g_emEsotericaUnitKind.FightSkill))
            {
                string[] names = template.PName.Split(',');
                data.SValue = names[World.RandomRange(0, names.Length)];
            }
            // An optional random middle name is put before the template's display name.
            string mid = template.MidNames != null && template.MidNames.Length > 0 ? template.MidNames[World.RandomRange(0, template.MidNames.Length)] : string.Empty;
            data.DisplayName = mid + template.DisplayName;
            data.GLevel = template.GLevel;
            data.Type = template.Type;
            data.Element = template.Element;
            data.Difficulty = template.Difficulty + level;
            data.Exp = template.Exp * (level + 1);
            // Add throws on an existing key, which is why Load recovers the counter from saved
            // IDs.
            m_mapDatas.Add(data.Name, data);
            return data;
        }

        //领悟秘籍：对此人生效；first时还解锁门派的建筑、地点、秘闻并记为已领悟
        public void EsotericaFinish(Npc npc, string id, bool msg, bool first)
        {
            EsotericaData data = GetEsoterica(id);
            if (data == null)
            {
                KLog.Err("cant find esoterica:" + id);
                return;
            }
            EsoteriacDef def = GetEsotericaTemplate(data.TID);
            // Data from a random template applies only its single effect; otherwise the system
            // definition is applied.
            EsotericaTemplateData template = def as EsotericaTemplateData;
            if (template != null)
            {
                ApplyTemplate(npc, template, data);
            }
            else if (def != null)
            {
                ApplySys(npc, def, msg, first);
            }
            if (first)
            {
                data.Learned = true;
            }
            // The memory line is added only for the player's NPCs.
            if (msg && npc.IsPlayerThing)
            {
                npc.AddMemery(string.Format(TFMgr.Get("领悟了《{0}》"), data.DisplayName));
            }
        }

        private void ApplySys(Npc npc, EsoteriacDef def, bool msg, bool first)
        {
            NpcPractice practice = npc.PropertyMgr.Practice;
            if (def.Magics != null)
            {
                foreach (string name in def.Magics)
                {
                    practice.AddMagic(name);
                }
            }
            if (def.Spells != null)
            {
                foreach (string name in def.Spells)
                {
                    practice.LearnSpell(name);
                }
            }
            if (def.Dans != null)
            {
                foreach (string name in def.Dans)
                {
                    practice.LearnDanFormulas(name);
                }
            }
            if (def.Flags != null)
            {
                foreach (g_emNpcSpecailFlag flag in def.Flags)
                {
                    npc.SetSpecialFlag(flag, 1);
                }
            }
            if (def.Skills != null)
            {
                foreach (string name in def.Skills)
                {
                    npc.FightBody.AddSkill(name, false);
                }
            }
            if (!string.IsNullOrEmpty(def.Modifier))
            {
                npc.AddModifier(def.Modifier);
            }
            // The effects above apply on every call; unlocking school buildings, places and
            // secrets happens only on the first.
            if (!first)
            {
                return;
            }
            if (def.Buildings != null)
            {
                foreach (string name in def.Buildings)
                {
                    SchoolMgr.Instance.UnLockBuilding(name);
                }
            }
            if (def.Places != null)
            {
                foreach (string name in def.Places)
                {
                    PlacesMgr.Instance.UnLockPlace(name, 0, msg);
                }
            }
            if (def.Secrets != null)
            {
                foreach (int secret in def.Secrets)
                {
                    MapStoryMgr.Instance.AddSecret(secret, msg);
                }
            }
        }

        private void ApplyTemplate(Npc npc, EsotericaTemplateData template, EsotericaData data)
        {
            switch (template.Kind)
            {
                case g_emEsotericaUnitKind.Property:
                    // With IsAddv, Value is passed as the first amount; otherwise it is passed as
                    // the second.
                    if (template.IsAddv)
                    {
                        npc.PropertyMgr.ModifierProperty(template.PName, data.Value, 0f, 0f, 0f);
                    }
                    else
                    {
                        npc.PropertyMgr.ModifierProperty(template.PName, 0f, data.Value, 0f, 0f);
                    }
                    break;
                case g_emEsotericaUnitKind.SkillExp:
                    // Enum.Parse throws if PName is not a member name of the enum.
                    npc.PropertyMgr.SkillData.AddSkillExp((g_emNpcSkillType)Enum.Parse(typeof(g_emNpcSkillType), template.PName), data.Value);
                    break;
                case g_emEsotericaUnitKind.Flag:
                    npc.SetSpecialFlag((g_emNpcSpecailFlag)Enum.Parse(typeof(g_emNpcSpecailFlag), template.PName), 1);
                    break;
                case g_emEsotericaUnitKind.Dan:
                    npc.PropertyMgr.Practice.LearnDanFormulas(data.SValue);
                    break;
                case g_emEsotericaUnitKind.Spell:
                    npc.PropertyMgr.Practice.LearnSpell(data.SValue);
                    break;
                case g_emEsotericaUnitKind.FiveBase:
                    // Base attribute bonuses are whole numbers, so Value is rounded: 3.6 becomes
                    // 4.
                    npc.PropertyMgr.BaseData.AddAddion((g_emNpcBasePropertyType)Enum.Parse(typeof(g_emNpcBasePropertyType), template.PName), Mathf.RoundToInt(data.Value));
                    break;
                case g_emEsotericaUnitKind.FightSkill:
                    npc.FightBody.AddSkill(data.SValue, false);
                    break;
            }
        }

        public override void Save(SL_GAME data)
        {
            // A new dictionary is saved, holding the same data objects.
            data.Esoterica = new Dictionary<string, EsotericaData>(m_mapDatas);
        }

        public override IEnumerator Load(SL_GAME data)
        {
            m_mapDatas.Clear();
            if (data.Esoterica != null)
            {
                foreach (KeyValuePair<string, EsotericaData> kv in data.Esoterica)
                {
                    m_mapDatas[kv.Key] = kv.Value;
                    int id;
                    // Keeps the highest number found in saved random IDs, so new random entries do
                    // not reuse a saved key.
                    if (kv.Key.StartsWith(RandomPrefix) && int.TryParse(kv.Key.Substring(RandomPrefix.Length), out id))
                    {
                        m_nMID = Math.Max(m_nMID, id);
                    }
                }
            }
            yield break;
        }

        public override void Destroy()
        {
            // Clears the game data and the static reference; definitions and templates stay.
            m_mapDatas.Clear();
            Instance = null;
        }
    }
}
