/*
 * Loads modifier defs by name, then translates them. On first request, each def is merged with its
 * parent, or with the shared base def, before it is handed out.
 */
using System.Collections.Generic;

namespace XiaWorld
{
    //Modifier定义管理：读取定义，按名字给出(已合并父定义)
    public class ModifierMgr : IManagerModule
    {
        public static ModifierMgr Instance { get; private set; }

        private Dictionary<string, ModifierDef> m_mapDefs = new Dictionary<string, ModifierDef>();

        public override void Init()
        {
            Instance = this;
            ModsMgr.Instance.LoadXmlDefs<ModifierDefs>("Settings/Modifier", (defs, flag) =>
            {
                if (defs.Defs == null)
                {
                    return;
                }
                foreach (ModifierDef def in defs.Defs)
                {
                    // A later def with the same name replaces an earlier one.
                    m_mapDefs[def.Name] = def;
                }
            });
            ModsMgr.Instance.DoXmlDefsLanguage("Settings/Modifier", m_mapDefs);
            KLog.Log(KLogLevel.Load, "Load ModifierDef Count:" + m_mapDefs.Count);
        }

        public bool HasDef(string name)
        {
            return !string.IsNullOrEmpty(name) && m_mapDefs.ContainsKey(name);
        }

        //没有这个定义时返回null
        public ModifierDef GetDef(string name)
        {
            if (!HasDef(name))
            {
                return null;
            }
            ModifierDef def = m_mapDefs[name];
            if (!def._Init)
            {
                // The parent goes through GetDef too, so a whole chain of parents is merged before
                // the child.
                ModifierDef parent = string.IsNullOrEmpty(def.Parent) ? null : GetDef(def.Parent);
                def = GameUlt.InheritClass(def, parent ?? ModifierDef._Base);
                // Marked as merged, so later calls skip the merge.
                def._Init = true;
            }
            return def;
        }

        public override void Destroy()
        {
            m_mapDefs.Clear();
            // Calls to Instance after this get null, and callers that read it must cope with that.
            Instance = null;
        }
    }
}
