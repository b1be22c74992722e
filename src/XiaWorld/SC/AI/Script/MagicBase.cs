/*
 * Binds a magic to a Lua object built from its definition's ClassName and forwards each step of
 * the magic's life to the Lua function of the same name. Init must run first: it looks up the
 * MagicDef, builds the Lua table through the MagicHelper mod, then calls the Lua Init.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using XLua;
using XLua.LuaDLL;

namespace XiaWorld.Magic
{
    public class MagicBase : GLuaTable
    {
        private MagicDef def;

        public void Init(string defname)
        {
            def = PracticeMgr.Instance.GetMagicDef(defname);

            // Escapes ClassName for a single-quoted Lua string. Backslashes are replaced first so
            // the ones added for quotes and line breaks are not doubled, which turns it's into
            // it\'s. A null ClassName becomes empty.
            string className = (def.ClassName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'").Replace("\n", "\\n").Replace("\r", "\\r");
            string script = string.Format("return GameMain:GetMod('MagicHelper'):NewMagicClass('{0}')", className);
            object[] rs = LuaMgr.Instance.Env.DoString(script);
            // With no result the error is logged, the table is never bound and the Lua Init is
            // skipped.
            if (rs == null || rs.Length == 0)
            {
                KLog.Err(defname + " Error");
                return;
            }

            Init((LuaTable)rs[0]);
            CallFunctionNoRs("Init");
        }

        public bool TargetCheck(int key, Thing t)
        {
            return CallFunction<int, Thing, bool>("TargetCheck", key, t);
        }

        public bool EnableCheck(Thing t)
        {
            return CallFunction<Thing, bool>("EnableCheck", t);
        }

        public void MagicEnter(List<int> ids, bool isthing)
        {
            CallFunctionNoRs("MagicEnter", ids, isthing);
        }

        public int MagicStep(float dt, float keep)
        {
            return CallFunction<float, float, int>("MagicStep", dt, keep);
        }

        public void MagicLeave(bool success = true)
        {
            CallFunctionNoRs("MagicLeave", success);
        }

        public string GetSaveData()
        {
            return CallFunction<string>("GetSaveData");
        }

        public float GetProgress()
        {
            return CallFunction<float>("GetProgress");
        }

        public void LoadData(string txt, List<int> ids, bool isthing)
        {
            CallFunctionNoRs("LoadData", txt, ids, isthing);
        }

        protected override void OnDestory()
        {
            base.OnDestory();
        }
    }

    public class MagicLing : MagicBase
    {
        public virtual void EnterMagic()
        {

        }

        /// <summary>
        /// Takes one argument, so it adds an overload instead of replacing the two-argument
        /// MagicStep that calls Lua.
        /// </summary>
        public virtual void MagicStep(float dt)
        {

        }

        public virtual void LeaveMagic(bool did)
        {

        }
    }
}
