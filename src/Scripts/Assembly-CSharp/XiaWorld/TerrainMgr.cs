/*
 * Loads terrain definitions from Settings/TerrainDef through ModsMgr into a map keyed by name,
 * applies language data, and caches the "Sand" entry in a static field. GetTerraniDef resolves a
 * definition on first request by merging it with its parent chain, so Init must run before any
 * lookup.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using XLua;
using THEDARK;

namespace   XiaWorld

{


    [LuaCallCSharp(GenFlag.No)]
    public class TerrainMgr : IManagerModule
    {
        public static TerrainDef Sand;
        public static TerrainMgr Instance;

        private Dictionary<string, TerrainDef> m_mapTerrainDefs = new Dictionary<string, TerrainDef>();
        public TerrainMgr()
        {
        }

        public override void Init()
        {
            
            KLog.Log(KLogLevel.Default,"Load TerrainDef");
            m_mapTerrainDefs.Clear();
            Instance = this;

            
            
            ModsMgr.Instance.LoadXmlDefs<TerrainDefs>("Settings/TerrainDef", delegate(TerrainDefs defs, int flag)

            {
                foreach (TerrainDef def in defs.Terrains)

                {
                    // A later definition with the same Name replaces the earlier one.
                    m_mapTerrainDefs[def.Name] = def;

                }

            });
            ModsMgr.Instance.DoXmlDefsLanguage("Settings/TerrainDef", m_mapTerrainDefs);
            KLog.Log(KLogLevel.Default,"Load TerrainDef Count:" + m_mapTerrainDefs.Count);
            Sand = GetTerraniDef("Sand");
        }
        
            

            
        public TerrainDef GetTerraniDef(string name)

        {
            // An unknown name fails this assert, and that includes a missing "Sand" during Init.
            GException.G_Assert(m_mapTerrainDefs.ContainsKey(name));
            TerrainDef def = m_mapTerrainDefs[name];
            if (!def._Init)

            {
                // Parents resolve recursively before the child. A def whose Parent is B is merged
                // onto B's fully resolved def, and a def without a Parent is merged onto
                // TerrainDef._Base.
                TerrainDef parent = TerrainDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))

                {
                    parent = GetTerraniDef(def.Parent);

                }

                def = GameUlt.InheritClass(def, parent);
                // Tags are copied into a fresh TagData, one SetTag call per entry with its level.
                def.TagData = new TagData();
                if (def.Tags != null && def.Tags.Count > 0)

                {
                    foreach (TagDef tag in def.Tags)

                    {
                        def.TagData.SetTag(tag.Name, tag.Level);

                    }

                }

                def._Init = true;

            }

            return def;

        }

        public override void Destroy()

        {
            Sand = null;
            Instance = null;

        }

    }


}
