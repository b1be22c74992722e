/*
 * Hosts the game's Lua scripting through one XLua environment. Init registers a file loader and
 * calls LoadAll, which runs Scripts/main.lua, binds the GameMain table's hook functions to
 * delegates and then runs each mod's Lua files. The game's lifecycle methods (Step, Render, Save,
 * Load, AfterLoad, Destroy) forward to those hooks, so the env must stay alive until Destroy. NPC
 * helpers expose an NPC as the global "me" while running a snippet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XLua;

namespace XiaWorld
{
    public class LuaMgr : IManagerModule
    {
        private float lastGCTime;

        private LuaEnv luaEnv = new LuaEnv();

        private const float GCInterval = 1f;

        private Action luaStart;

        private Action<float> luaUpdate;

        private Action<float> luaRender;

        private Action luaOnDestroy;

        private Func<string> luaSave;

        private Action<string> luaLoad;

        private Action luaAfterload;
        public XLua.LuaEnv Env
        {
            get
            {
                return luaEnv;
            }
        }

        /// <summary>
        /// Set by Init and cleared by Destroy, so it is null before Init and after Destroy.
        /// </summary>
        public static LuaMgr Instance
        {
            get;
            private set;
        }

        private byte[] Loader(ref string path)
        {
            return null;
        }

        public override void Init()
        {
            Instance = this;
            // require resolves module paths through GFileUtil.ReadBytes.
            luaEnv.AddLoader((ref string filepath) => GFileUtil.ReadBytes(filepath, false));
            LoadAll();
        }

        public void LoadAll()
        {
            // Clears the hooks first so that a repeated LoadAll rebinds from the freshly required
            // GameMain.
            luaOnDestroy = null;
            luaUpdate = null;
            luaRender = null;
            luaStart = null;
            luaSave = null;
            luaLoad = null;
            luaAfterload = null;
            luaEnv.DoString("require('Scripts/main.lua')", "chunk", null);

            // Only Render is null-checked before it is called, so every other hook bound below
            // must exist in GameMain.
            XLua.LuaTable luaTable = luaEnv.Global.Get<XLua.LuaTable>("GameMain");
            luaTable.Get<string, Action<float>>("Render", out luaRender);
            luaTable.Get<string, Action<float>>("Step", out luaUpdate);
            luaTable.Get<string, Action>("Init", out luaStart);
            luaTable.Get<string, Action>("Destroy", out luaOnDestroy);
            luaTable.Get<string, Func<string>>("Save", out luaSave);
            luaTable.Get<string, Action<string>>("Load", out luaLoad);
            luaTable.Get<string, Action>("AfterLoad", out luaAfterload);
            // The delegates stay usable after the table reference is released.
            luaTable.Dispose();
            luaTable = null;

            // Mod scripts run after GameMain is bound, each under its mod name as chunk name. A
            // failing file is logged with its path and the remaining files still run.
            ModsMgr.Instance.GetFiles("Scripts", delegate (string path, string mod)
            {
                try
                {
                    luaEnv.DoString(GFileUtil.ReadTXT(path, true), mod, null);
                }
                catch (Exception ex)
                {
                    KLog.Err(ex.ToString() + "\n" + path);
                }
            }, "*.lua");
        }

        public void DoString(string name)
        {
            luaEnv.DoString(name, "chunk", null);
        }

        /// <summary>
        /// Sets "world" before calling GameMain.Init so that Init can already read it.
        /// </summary>
        public void InitGloble()
        {
            WorldLuaHelper obj = new WorldLuaHelper();
            SetGlobal("world", obj);
            luaStart();
        }

        public override void Destroy()
        {
            // The Lua Destroy hook runs first, while the env is still alive.
            luaOnDestroy();
            luaOnDestroy = null;
            luaUpdate = null;
            luaStart = null;
            luaRender = null;
            luaSave = null;
            luaLoad = null;
            luaAfterload = null;
            luaEnv.Dispose();
            luaEnv = null;
            Instance = null;
        }

        public override void Step(float dt)
        {
            luaUpdate(dt);
            // Ticks the env at most about once per second, using the shared
            // LuaBehaviour.lastGCTime as the timestamp.
            if (Time.time - LuaBehaviour.lastGCTime > 1f)
            {
                luaEnv.Tick();
                LuaBehaviour.lastGCTime = Time.time;
            }
        }

        public void Render(float dt)
        {
            if (luaRender != null)
            {
                luaRender(dt);
            }
        }

        public override void Save(SaveLoad.SL_GAME data)
        {
            // Lua serializes its state to one string that is stored in ModSave and handed back to
            // Load.
            data.ModSave = luaSave();
            base.Save(data);
        }

        public override IEnumerator Load(SaveLoad.SL_GAME data)
        {
            luaLoad(data.ModSave);
            return base.Load(data);
        }

        public override void AfterLoad(SaveLoad.SL_GAME data)
        {
            luaAfterload();
            base.AfterLoad(data);
        }

        public void SetGlobal(string name, object obj)
        {
            luaEnv.Global.Set(name, obj);
        }

        public object NpcDoLuaWithResult(Npc npc, string txt, Dictionary<string, object> Gs = null)
        {
            // npc is not null-checked here, unlike in NpcDoLua.
            luaEnv.Global.Set("me", npc.LuaHelper);
            if (Gs != null)
            {
                foreach (KeyValuePair<string, object> G in Gs)
                {
                    luaEnv.Global.Set(G.Key, G.Value);
                }
            }
            // Wrapping the text in a table constructor keeps only its first value: "1+2" becomes
            // "return {1+2}", whose table {3} yields 3. Empty text yields an empty table, and its
            // element 1 is nil.
            object[] arg = luaEnv.DoString("return {" + txt + "}", "chunk", null);
            object result = null;
            if (arg[0] is XLua.LuaTable)
            {
                result = (arg[0] as XLua.LuaTable).Get<int, object>(1);
            }
            else
            {
                result = arg[0];
            }
            // Sets "me" and every key in Gs to nil, including globals of those names that existed
            // before the call.
            luaEnv.Global.Set<string, object>("me", null);
            if (Gs != null)
            {
                foreach (KeyValuePair<string, object> G2 in Gs)
                {
                    luaEnv.Global.Set(G2.Key, (object)null);
                }
            }
            return result;
        }

        public void NpcDoLua(Npc npc, string txt, Dictionary<string, object> Gs = null)
        {
            if (npc != null)
            {
                luaEnv.Global.Set("me", npc.LuaHelper);
            }
            if (Gs != null)
            {
                foreach (KeyValuePair<string, object> G in Gs)
                {
                    luaEnv.Global.Set(G.Key, G.Value);
                }
            }
            // Return values of the chunk are discarded.
            luaEnv.DoString(txt, "chunk", null);
            luaEnv.Global.Set<string, object>("me", null);
            if (Gs != null)
            {
                foreach (KeyValuePair<string, object> G2 in Gs)
                {
                    luaEnv.Global.Set(G2.Key, null as object);
                }
            }
        }
    }
}
