/*
 * Loads skill definitions from XML under Settings/Fight/Skill through ModsMgr into a name-keyed
 * map, then applies language data to it. Parents are resolved lazily: GetDef merges a definition
 * with its parent, resolved recursively through the same method, using GameUlt.InheritClass, and
 * marks the result as initialised. Definitions without a usable parent inherit from
 * FightSkillDef._Base. Save, Load and AfterLoad do nothing, because definitions come only from
 * data files.
 */
using System.Collections;
using System.Collections.Generic;
using XiaWorld.SaveLoad;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 战斗技能模板：读取Settings/Fight/Skill下的技能定义,按名字给出(已合并父定义)
    /// </summary>
    public class FightSkilTemplate
    {
        private Dictionary<string, FightSkillDef> m_mapDefs = new Dictionary<string, FightSkillDef>();

        public void Init()
        {
            m_mapDefs.Clear();
            ModsMgr.Instance.LoadXmlDefs<FightSkillDefs>("Settings/Fight/Skill", (defs, flag) =>
            {
                if (defs.Defs == null)
                {
                    return;
                }
                foreach (FightSkillDef def in defs.Defs)
                {
                    if (!string.IsNullOrEmpty(def.Name))
                    {
                        // A later definition with the same name replaces an earlier one; unnamed
                        // entries are skipped.
                        m_mapDefs[def.Name] = def;
                    }
                }
            });
            ModsMgr.Instance.DoXmlDefsLanguage("Settings/Fight/Skill", m_mapDefs);
            KLog.Log(KLogLevel.Load, "Load FightSkillDef Count:" + m_mapDefs.Count);
        }

        //模板(随机技能的父定义)
        public FightSkillDef GetBaseDef(string name)
        {
            FightSkillDef def = GetDef(name);
            if (def == null || def.IsTemplate <= 0)
            {
                // Only logs an error; the definition, or null, is still returned.
                KLog.Err("Not a fight skill template:" + name);
            }
            return def;
        }

        public FightSkillDef GetDef(string name)
        {
            FightSkillDef def;
            if (string.IsNullOrEmpty(name) || !m_mapDefs.TryGetValue(name, out def))
            {
                return null;
            }
            if (!def._Init)
            {
                // A missing parent name or a self-reference falls back to _Base. An unknown parent
                // name makes GetDef return null, which the next line also turns into _Base.
                FightSkillDef parent = string.IsNullOrEmpty(def.Parent) || def.Parent == def.Name ? FightSkillDef._Base : GetDef(def.Parent);
                def = GameUlt.InheritClass(def, parent ?? FightSkillDef._Base);
                def._Init = true;
            }
            return def;
        }

        //技能定义全部来自数据文件,存档中只有各战斗体已学会的技能名(在FightBody中)
        public void Save(SL_GAME data)
        {
        }

        public IEnumerator Load(SL_GAME data)
        {
            yield break;
        }

        public void AfterLoad(SL_GAME data)
        {
        }

        public void Destroy()
        {
            m_mapDefs.Clear();
        }
    }
}
