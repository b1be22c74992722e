/*
 * Keeps an NPC's pastimes, each created at most once per name from FunDefine, numbered from a
 * per-instance counter that starts at 1, and held in both a list and an ID map. Step ages all of
 * them. Saving stores only each pastime's Boring under its name, and AfterLoad copies those values
 * back.
 */
using System.Collections.Generic;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Npc可以做的娱乐(FunDef),按ID找到
    /// </summary>
    public class NpcFun
    {
        public Npc me { get; private set; }
        public List<FunBase> FunList = new List<FunBase>();
        private Dictionary<int, FunBase> m_mapFuns = new Dictionary<int, FunBase>();
        private int MID = 1;

        public NpcFun(Npc npc)
        {
            me = npc;
        }

        public FunBase AddFun(string name)
        {
            // Asking for a name that already exists returns that pastime, so repeated calls never
            // duplicate; an unknown name yields null.
            FunBase fun = FunList.Find(f => f.Name == name);
            if (fun != null)
                return fun;
            FunDef def = FunDefine.Instance.GetDef(name);
            if (def == null)
                return null;
            fun = new FunBase() { ID = MID++, def = def, Owner = this };
            FunList.Add(fun);
            m_mapFuns[fun.ID] = fun;
            return fun;
        }

        public FunBase GetFunBase(int id)
        {
            FunBase fun = null;
            m_mapFuns.TryGetValue(id, out fun);
            return fun;
        }

        public void Step(float dt)
        {
            foreach (var fun in FunList)
                fun.Step(dt);
        }

        public void GetSaveData(SL_Npc data)
        {
            data.Funs = new Dictionary<string, float>();
            foreach (var fun in FunList)
                data.Funs[fun.Name] = fun.Boring;
        }

        public void AfterLoad(SL_Npc data)
        {
            if (data.Funs == null)
                return;
            // Only pastimes already added are restored, and saved names without a match are
            // ignored, so AddFun calls must come before AfterLoad.
            foreach (var fun in FunList)
            {
                float v = 0f;
                if (data.Funs.TryGetValue(fun.Name, out v))
                    fun.Boring = v;
            }
        }
    }
}
