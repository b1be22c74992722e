/*
 * Binds a game object to a Lua table and forwards the object's lifecycle to Lua functions on that
 * table: init, step, put down, pick up, after load, save and load data, and destroy. The table is
 * built by a Lua helper, using the class name from the object's definition. Init must succeed
 * before anything else runs. Until it does, m_bInited stays false, every forwarder does nothing,
 * and GetSaveData returns null.
 */
using XLua;

namespace XiaWorld
{
    /// <summary>
    /// 物体定义里 ClassName 指定的 Lua 类：物体的放下、拿起、每帧与存读档都交给它
    /// </summary>
    public class ThingClassBase : GLuaTable
    {
        public Thing thing { get; private set; }
        private bool m_bInited;

        public void Init(Thing t)
        {
            thing = t;
            // Backslashes are escaped first, then quotes and line breaks, so the name cannot end
            // the single-quoted Lua string literal early. A null ClassName becomes an empty
            // string.
            string className = (t.def.ClassName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'").Replace("\n", "\\n").Replace("\r", "\\r");
            string script = string.Format("return GameMain:GetMod('ThingHelper'):NewThingClass('{0}')", className);
            object[] rs = LuaMgr.Instance.Env.DoString(script);
            // If the script returns nothing or a non-table, the error is logged and the instance
            // stays uninitialized, so later calls are skipped.
            if (rs == null || rs.Length == 0 || !(rs[0] is LuaTable))
            {
                KLog.Err(t.def.Name + " ThingClass Error:" + className);
                return;
            }
            Init((LuaTable)rs[0]);
            // "it" is set before OnInit so the Lua side can already reach the object during its
            // own init.
            Set("it", t);
            m_bInited = true;
            CallFunctionNoRs("OnInit");
        }

        public void Step(float dt)
        {
            if (m_bInited)
            {
                CallFunctionNoRs("OnStep", dt);
            }
        }

        public void PutDown()
        {
            if (m_bInited)
            {
                CallFunctionNoRs("OnPutDown");
            }
        }

        public void PickUp()
        {
            if (m_bInited)
            {
                CallFunctionNoRs("OnPickUp");
            }
        }

        public void AfterLoad()
        {
            if (m_bInited)
            {
                CallFunctionNoRs("OnAfterLoad");
            }
        }

        public string GetSaveData()
        {
            if (!m_bInited)
            {
                return null;
            }
            return CallFunction<string>("OnGetSaveData");
        }

        public void LoadData(string data)
        {
            if (m_bInited)
            {
                CallFunctionNoRs("OnLoadData", data);
            }
        }

        protected override void OnDestory()
        {
            if (m_bInited)
            {
                CallFunctionNoRs("OnDestroy");
                // Cleared after OnDestroy so a repeated destroy does not call the Lua side again.
                m_bInited = false;
            }
            base.OnDestory();
        }
    }
}
