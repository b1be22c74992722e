/*
 * Loads fun definitions from every mod's Settings/Fun XML files on the first access to Instance,
 * then applies translations. It then resolves each definition's Parent chain once and stores the
 * merged result back, so later GetDef calls return ready definitions.
 */
using System.Collections.Generic;

namespace XiaWorld
{
    /// <summary>
    /// 娱乐定义 Settings/Fun, 第一次使用时读取
    /// </summary>
    public class FunDefine
    {
        private static FunDefine _Instance;

        public static FunDefine Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new FunDefine();
                    _Instance.Load();
                }
                return _Instance;
            }
        }

        public Dictionary<string, FunDef> FunDefs = new Dictionary<string, FunDef>();

        private void Load()
        {
            FunDefs.Clear();
            ModsMgr.Instance.LoadXmlDefs<FunDefs>("Settings/Fun", delegate (FunDefs defs, int flag)
            {
                foreach (FunDef def in defs.Funs)
                {
                    // A later file with the same Name replaces the earlier definition.
                    FunDefs[def.Name] = def;
                }
            }, "*.xml");
            ModsMgr.Instance.DoXmlDefsLanguage("Settings/Fun", FunDefs);
            // Iterates a copy of the keys so entries can be overwritten inside the loop.
            List<string> names = new List<string>(FunDefs.Keys);
            foreach (string name in names)
            {
                FunDefs[name] = GetDef(name);
            }
        }

        public FunDef GetDef(string name)
        {
            FunDef def = null;
            if (!FunDefs.TryGetValue(name, out def))
                return null;
            if (!def._Init)
            {
                // With no Parent, the definition inherits from the shared base; otherwise the
                // parent is resolved first, recursively.
                FunDef parent = FunDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))
                    parent = GetDef(def.Parent);
                def = GameUlt.InheritClass(def, parent);
                def._Init = true;
            }
            return def;
        }
    }
}
