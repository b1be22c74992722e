/*
 * Coordinates the manager modules of a game session. The constructor registers them in a fixed
 * order. Init, PreRun, Step, Save, Load, AfterLoad and AfterLoad2 walk that list front to back,
 * and Destroy walks it in reverse. Step drives per-frame updates and the autosave timer. Pause and
 * Play switch Runing and Time.timeScale, using a counter for system pauses layered over a single
 * player-pause flag. Save gathers every module's state into an SL_GAME snapshot, serializes it to
 * JSON and hands it to SaveMgr; Load reads a snapshot back and passes it through each module's
 * Load and both after-load passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.Fight;
using XiaWorld.SaveLoad;
using XLua;
using Debug = UnityEngine.Debug;

namespace XiaWorld
{
    [LuaCallCSharp(GenFlag.No)]
    public class MainManager
    {
        private bool Inited;
        /// <summary>
        /// Registration order is the order of every lifecycle pass, so earlier modules receive each
        /// phase call before later ones.
        /// </summary>
        private List<IManagerModule> m_lisManagers = new List<IManagerModule>();
        /// <summary>
        /// Keyed by the runtime type's full name from GetType().ToString(). GetManagerByType looks
        /// up typeof(T).ToString(), so asking for a base class or interface finds nothing.
        /// </summary>
        private Dictionary<string, IManagerModule> m_mapManager = new Dictionary<string, IManagerModule>();
        /// <summary>
        /// Number of outstanding system pauses from Pause(true). Play(..., true) decrements it and
        /// resumes only when it reaches zero and no player pause is set.
        /// </summary>
        public int syspause;
        /// <summary>
        /// Set by a player Pause() and cleared by a player Play(). It keeps the game paused after
        /// the last system pause is released.
        /// </summary>
        private bool playerpause;
        public static MainManager Instance { get; private set; }

        public bool Runing { get; private set; }

        /// <summary>
        /// Speed written into Time.timeScale on each resume. ChangeSpeed stores it here while
        /// paused, so the new speed takes effect on the next Play.
        /// </summary>
        private float gamespeed = 1.0f;
        /// <summary>
        /// Set by Load when a HardCore save fails GlobleDataMgr.CheckSaveVaild. While it is set,
        /// Step adds random point strikes.
        /// </summary>
        private bool hack;
        /// <summary>
        /// Real seconds accumulated while running, compared with the autosave interval, which is
        /// given in minutes.
        /// </summary>
        private float savetime = 0f;
        private bool friststep;

        public MainManager()
        {
            // Only one instance may exist. Destroy resets Instance to null so a new MainManager
            // can be constructed.
            GException.G_Assert(Instance == null);
            Instance = this;
            // Registering two modules of the same type fails in AddManager, because the type-name
            // dictionary rejects a duplicate key.
            AddManager(new EventMgr());
            AddManager(new LuaMgr());
            AddManager(new ReplayMgr());
            AddManager(new UiSetting());
            AddManager(new MapStoryMgr());
            AddManager(new SchoolGlobleMgr());
            AddManager(new SchoolMgr());
            AddManager(new PropertyMgr());
            AddManager(new ModifierMgr());
            AddManager(new BiomenMgr());
            AddManager(new PlacesMgr());
            AddManager(new PracticeMgr());
            AddManager(new TerrainMgr());
            AddManager(new ThingMgr());
            AddManager(new AreaMgr());
            AddManager(new CommandMgr());
            AddManager(new NpcMgr());
            AddManager(new EsotericaMgr());
            AddManager(new WorldMgr());
            AddManager(new FightMgr());
            AddManager(new JobMgr());
            AddManager(new GameEventMgr());
            AddManager(new UILogicMgr());
            AddManager(new MessageMgr());
            AddManager(new TeachExMgr());
            AddManager(new TeachMgr());
            AddManager(new SaveMgr());
            AddManager(new MsgMgr());
            AddManager(new TestManager());
            AddManager(new RepairMgr());
        }

        public void PreRun()
        {
            for (int i = 0; i < m_lisManagers.Count; i++)
            {
                m_lisManagers[i].PreRun();
            }
        }

        /// <summary>
        /// Runs once; later calls return at the Inited check. Once Inited is set, Step switches
        /// from UI-only updates to full module stepping. Play() here is a player-style resume, so
        /// if a system pause is still outstanding the game stays paused.
        /// </summary>
        public void Run()
        {
            if (this.Inited)
                return;
            this.Inited = true;
            LuaMgr.Instance.InitGloble();
            GameEventMgr.Instance.Start();
            Play();
            UIMgr.OpenDynmicWnd("worldlayer");
        }

        /// <summary>
        /// Requires a live Instance, that is, between construction and Destroy.
        /// </summary>
        public static T GetManager<T>()
        {
            return Instance.GetManagerByType<T>();
        }


        /// <summary>
        /// Contains only catches the same object added twice. A second object of an already
        /// registered type makes Dictionary.Add throw.
        /// </summary>
        private void AddManager(IManagerModule manager)
        {
            GException.G_Assert(!m_lisManagers.Contains(manager));
            m_lisManagers.Add(manager);
            string typeName = manager.GetType().ToString();
            m_mapManager.Add(typeName, manager);
        }

        /// <summary>
        /// Each module's Init runs inside a WaitUntil predicate that returns true straight away, so
        /// modules initialize one after another across coroutine steps while the tip shows the
        /// module index.
        /// </summary>
        public IEnumerator Init()
        {
            GameWatch.Instance.TipTitle = TFMgr.Get("载入配置");
            for (int i = 0; i < m_lisManagers.Count; i++)
            {
                GameWatch.Instance.CoroutineTip = TFMgr.Get("读取配置文件:") + i;
                {
                    yield return new WaitUntil(delegate () { m_lisManagers[i].Init(); return true; });
                    }
                }
        }
        /// <summary>
        /// Before Run, only the UI logic module is stepped, so menus keep working. After Run, every
        /// module steps while running, and modules whose PauseUpdate is true keep stepping while
        /// paused.
        /// </summary>
        public void Step(float dt)
        {
            if (Inited == false)
            {
                UILogicMgr ui = GetManager<UILogicMgr>();
                if (ui != null)
                    ui.Step(dt);
                return;
            }

            for (int i = 0; i < m_lisManagers.Count; i++)
            {
                if (Runing || m_lisManagers[i].PauseUpdate)
                    m_lisManagers[i].Step(dt);
            }



            if (Runing)
            {
                // dt is scaled by Time.timeScale, so dividing by it gives real seconds. At speed
                // 3, a dt of 0.3 adds 0.1.
                savetime += dt / Time.timeScale;
                // A non-positive interval or GameMain's CloseAutoSave flag disables autosave.
                // NeedSave's large savetime makes this test pass on the next running step.
                if (GameWatch.Instance.GetAutoSaveTime() > 0f && savetime >= GameWatch.Instance.GetAutoSaveTime() * 60.0f && !GameMain.Instance.CloseAutoSave)
                {
                    if (!GameWatch.Instance.Saving)
                    {
                        DoAutoSave();
                    }
                    else
                    {
                        // If a save is already being written, the timer restarts instead of
                        // queuing a second save.
                        savetime = 0f;
                    }

                }
                // When hack is set, a World.RandomRate(0.1f) roll on each running step triggers
                // strikes of strength 100 and 0.3 at random walkable life-area cells. The loop
                // bound World.RandomRange(1, 4) is drawn again on every iteration.
                if (hack && World.RandomRate(0.1f))
                {
                    for (int i = 0; i < World.RandomRange(1, 4); i++)
                    {
                        int key = World.Instance.map.GetRandomWalkAbleKeyinLifeArea();
                        World.Instance.map.StrikePoint(key, 100, 0.3f);
                    }
                }
            }
        }

        /// <summary>
        /// Forces an autosave on the next running Step by pushing the timer past any interval.
        /// </summary>
        public void NeedSave()
        {
            this.savetime = 999999f;
        }

        /// <summary>
        /// q chooses what follows the save: 0 resumes, 1 returns to the menu, 2 quits. must skips
        /// the busy check. The system pause taken here is released by Play(0, true) in the DoSave
        /// coroutine, and only when q is 0.
        /// </summary>
        public void DoAutoSave(int q = 0, bool must = false)
        {
            if (!must && GameWatch.Instance.Saving)
            {
                Wnd_Message.Show("上个存档正在写入，目前还不能再次存档。", 1);
                return;
            }
            this.savetime = 0f;
            this.Pause(true);
            GameWatch.Instance.StartMonoCoroutine(DoSave(q));
        }

        /// <summary>
        /// Saves manually under name. Unlike DoAutoSave, it has no option to override a write that
        /// is still in progress.
        /// </summary>
        public void DoSave(string name)
        {
            if (GameWatch.Instance.Saving)
            {
                Wnd_Message.Show("上个存档正在写入，目前还不能再次存档。", 1);
                return;
            }
            this.savetime = 0f;
            this.Pause(true);
            GameWatch.Instance.StartMonoCoroutine(DoSave(0, name));
        }


        /// <summary>
        /// Shows a progress window and waits half a real second; WaitForSecondsRealtime ignores
        /// timeScale. Then it runs Save to completion. Only quit 0 releases the caller's system
        /// pause; quit 1 and 2 leave the session paused while it returns to the menu or quits.
        /// </summary>
        IEnumerator DoSave(int quit = 0, string name = null)
        {
            var ww = Wnd_Message.Show(string.IsNullOrEmpty(name) ? TFMgr.Get("自动存档..") : TFMgr.Get("存档中..."), 0, null, true, TFMgr.Get("存档"));
            yield return new WaitForSecondsRealtime(0.5f);
            // Save receives auto = true even for a named save, so Save's branch for manual test
            // saves is never taken from here.
            yield return Save(true, name, false, false, quit);
            ww.Close();
            if (quit == 0)
            {
                this.Play(0f, true);
                if (!string.IsNullOrEmpty(name))
                {
                    Wnd_Message.Show(TFMgr.Get("存档完毕！"), 1);
                }
            }
            else if (quit == 1)
            {
                GameWatch.Instance.Back2Menu();
            }
            else if (quit == 2)
            {
                GameWatch.Instance.TrueQuit = true;
                UnityEngine.Application.Quit();
            }
        }

        /// <summary>
        /// Guards against reentry: a Save started while another is running ends immediately without
        /// saving.
        /// </summary>
        bool doing = false;
        /// <summary>
        /// Works in phases separated by fixed-update waits so progress tips can appear. It first
        /// collects every module's state into SL_GAME and serializes it, then writes through
        /// SaveMgr, then does bookkeeping. An exception in either of the first two phases is logged
        /// and sets ok to false, which skips the later phases. Its own system pause is always
        /// matched by the Play(0, true) after the phases.
        /// </summary>
        public IEnumerator Save(bool auto = false, string filename = null, bool bug = false, bool txt = false, int quit = 0)
        {
            if (doing)
                yield break;
            Instance.Pause(true);
            doing = true;
            int cost = Environment.TickCount;

            var data = new SL_GAME();

            data.MapSize = World.Instance.map.Size;
            data.Seed = GameWatch.Instance.Seed;
            data.Version = Application.version;
            data.Mods = new SL_Mods().SetMods(ModsMgr.Instance.GetModNames(), false);

            string js = null;
            bool ok = true;
            GameWatch.Instance.TipTitle = TFMgr.Get("记录世界");
            GameWatch.Instance.CoroutineTip = TFMgr.Get("准备数据");
            yield return new WaitForFixedUpdate();
            {
                yield return new WaitUntil(delegate ()
                {
                    try
                    {
                        for (int i = 0; i < m_lisManagers.Count; i++)
                        {
                            m_lisManagers[i].Save(data);
                        }
                        js = JsonConvert.SerializeObject(data, GameWatch.JsonSetting);
                    }
                    catch (Exception e)
                    {
                        KLog.Log(KLogLevel.Error, e.ToString());
                        ok = false;
                    }
                    return true;
                });
                }
            if (ok)
            {
                GameWatch.Instance.CoroutineTip = TFMgr.Get("写入数据");
                yield return new WaitForFixedUpdate();
                {
                    yield return new WaitUntil(delegate ()
                    {
                        try
                        {
                            // There are three targets. A session that did not begin normally,
                            // saved manually, goes to a fixed test slot in Normal mode. A HardCore
                            // autosave overwrites the file it was loaded from, naming it by the
                            // current time if there is none. Anything else goes to filename, with
                            // autosaves using GlobleDataMgr.GetAutoSaveIndex. The last argument is
                            // true only when quit is 0, bug is false and filename is empty.
                            if (!GameWatch.Instance.NormalBegin && !auto)
                                SaveMgr.Instance.Save(js, "TestSaveLoad", 0, g_emGameMode.Normal, txt, quit == 0 && !bug && string.IsNullOrEmpty(filename));
                            else if (auto && World.Instance.GameMode == g_emGameMode.HardCore)
                            {
                                if (string.IsNullOrEmpty(GameWatch.Instance.LoadFile))
                                    GameWatch.Instance.LoadFile = DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss");
                                SaveMgr.Instance.Save(js, GameWatch.Instance.LoadFile, 0, World.Instance.GameMode, txt, quit == 0 && !bug && string.IsNullOrEmpty(filename));
                            }
                            else
                                SaveMgr.Instance.Save(js, filename, auto ? GlobleDataMgr.Instance.GetAutoSaveIndex() : 0, World.Instance.GameMode, txt, quit == 0 && !bug && string.IsNullOrEmpty(filename));
                        }
                        catch (Exception e)
                        {
                            KLog.Log(KLogLevel.Error, e.ToString());
                            ok = false;
                        }
                        return true;
                    });
                }
                if (ok)
                {
                    GameWatch.Instance.CoroutineTip = TFMgr.Get("即将完成");
                    yield return new WaitForFixedUpdate();
                    // HardCore saves record SaveID and TolSecond in the global data, which
                    // SaveData writes next.
                    if (!bug && World.Instance.GameMode == g_emGameMode.HardCore)
                        GlobleDataMgr.Instance.SetSaveTime(World.Instance.SaveID, World.Instance.TolSecond);
                    GlobleDataMgr.SaveData();
                    KLog.Dbg("SaveGameCost:{0}", Environment.TickCount - cost);
                    // Frees assets and managed memory left over from building and serializing the
                    // snapshot.
                    Resources.UnloadUnusedAssets();
                    GC.Collect();
                    GameWatch.Instance.CoroutineTip = null;
                }
            }
            Instance.Play(0, true);

            // Both outcomes clear doing. On failure the tip is also cleared and an error dialog is
            // shown, and no global data is written because the success block was skipped.
            if (!ok)
            {
                doing = false;
                GameWatch.Instance.CoroutineTip = null;
                Wnd_Message.Show(TFMgr.Get("非常抱歉！存档失败。\n愤怒的您可能会责怪开发团队，您的确有理由这样做，这本不应该发生。\n我们非常抱歉！请尝试读取旧的存档。\n如果需要支持或者报告问题，请发送邮件至:support@studio.example。"), 1, null, false);
                yield break;
            }
            doing = false;
        }

        /// <summary>
        /// Reads the file named by GameWatch.LoadFile; a special marker loads the built-in tutorial
        /// asset, and null falls back to a test file. Each module's Load is then yielded in order,
        /// so it may span frames. A module that sets GameWatch.Error stops the load. AfterLoad and
        /// AfterLoad2 run only after every module has loaded, and they read the snapshot through
        /// the loaddata field.
        /// </summary>
        public IEnumerator Load()
        {
            GameWatch.Instance.TipTitle = TFMgr.Get("读取存档");
            GameWatch.Instance.CoroutineTip = TFMgr.Get("载入存档文件");
            // While this is set, EffectMapData does not overwrite the creattime values of effect
            // cells.
            WorldMgr.Instance.IsLoading = true;
            GameWatch.Instance.TempMods = null;
            try
            {
                if (GameWatch.Instance.LoadFile == ".Teach.")
                    loaddata = SaveMgr.Instance.LoadFromTxt<SL_GAME>(Resources.Load<TextAsset>("TeachSave").text);
                else
                    loaddata = SaveMgr.Instance.Load<SL_GAME>(GameWatch.Instance.LoadFile ?? "TestSave");
            }
            catch (Exception e)
            {
                KLog.Err(e.ToString());
                loaddata = null;
            }

            // An unreadable or missing file ends the load with LoadFail, and no module is touched.
            if (loaddata == null)
            {
                GameWatch.Instance.Error = g_emGameError.LoadFail;
                yield break;
            }
            // CheckMods returns text describing problem mods, which is shown once module loading
            // finishes.
            if (loaddata.Mods != null)
                GameWatch.Instance.TempMods = ModsMgr.Instance.CheckMods(loaddata.Mods.Mods);
            for (int i = 0; i < m_lisManagers.Count; i++)
            {
                GameWatch.Instance.CoroutineTip = TFMgr.Get("读取存档:") + i;
                {
                    yield return m_lisManagers[i].Load(loaddata);
                    }
                if (GameWatch.Instance.Error != g_emGameError.None)
                    yield break;
            }
            if (loaddata.Mods != null)
            {
                var s = GameWatch.Instance.TempMods;
	            if (!string.IsNullOrEmpty(s))
                    Wnd_Message.Show(TFMgr.Get("以下模组出现问题：\n") + s, 1);
            }
            // A HardCore session whose global save record fails validation is flagged here.
            if (World.Instance.GameMode == g_emGameMode.HardCore && !GlobleDataMgr.Instance.CheckSaveVaild())
                hack = true;
            AfterLoad();
            AfterLoad2();
            loaddata = null;
            // A flagged session is demoted to Normal in both GameWatch and World and an event is
            // recorded. The lightning-storm weather starts only after the player closes the
            // message.
            if (hack)
            {
                GameWatch.Instance.Mode = g_emGameMode.Normal;
                World.Instance.GameMode = g_emGameMode.Normal;
                GameWatch.Instance.BuryingPoint(XiaWorld.BuryingPointType.GodHit, 1);
                Wnd_Message.Show(TFMgr.Get("逆转因果，有干天和。已无法在真仙模式下使用。\n(你已经离开真仙模式)"), 1, rs =>
                {
                    World.Instance.Weather.BeginWeather("LightningStorm_Hack", true, 0, false);
                });
            }
        }

        /// <summary>
        /// Holds the loaded snapshot from Load until AfterLoad2 finishes, so both after-load passes
        /// can read it.
        /// </summary>
        SL_GAME loaddata;

        /// <summary>
        /// Runs only after every module's Load has finished, so each module sees all the others
        /// already loaded. Exceptions are rethrown to the caller, and AfterLoad2 follows as a
        /// further pass.
        /// </summary>
        public void AfterLoad()
        {
            try
            {
                for (int i = 0; i < m_lisManagers.Count; i++)
                {
                    m_lisManagers[i].AfterLoad(loaddata);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void AfterLoad2()
        {
            try
            {
                for (int i = 0; i < m_lisManagers.Count; i++)
                {
                    m_lisManagers[i].AfterLoad2(loaddata);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            loaddata = null;
        }

        /// <summary>
        /// Lua renders even while paused; things, world and messages render only while running.
        /// </summary>
        public void Render(float dt)
        {
            if (LuaMgr.Instance != null) LuaMgr.Instance.Render(dt);
            if (Runing == false)
            {
                return;
            }
            ThingMgr.Instance.Render(dt);
            WorldMgr.Instance.Render(dt);
            MsgMgr.Instance.Render(dt);
        }



        /// <summary>
        /// System pauses nest: only the first one does the work, and later ones just count. A
        /// player pause sets a flag. Either way timeScale is set to 1, not 0; what stops the game
        /// is Runing becoming false, which gates Step. Animations of visible NPCs on the ground are
        /// paused. Example: calling Pause(true) twice and then Play(0, true) once leaves syspause
        /// at 1 and the game paused.
        /// </summary>
        public void Pause(bool sys = false)
        {
            if (sys)
            {
                syspause++;

                if (syspause > 1)
                    return;
            }
            else
                playerpause = true;
            Time.timeScale = 1.0f;
            EventMgr.Instance.EventTrigger(g_emEvent.GameSpeedChange, null, -1f);
            if (Runing)
            {
                var npcs = ThingMgr.Instance.GetThingList(g_emThingType.Npc);
                if (npcs != null)
                {
                    foreach (Npc item in npcs)
                    {
                        if (item.view == null || !item.AtG || item.IsHide)
                            continue;
                        item.view.PauseAni();
                    }
                }
            }
            Runing = false;
        }
        /// <summary>
        /// A player resume is refused while any system pause is outstanding. A system resume
        /// decrements the count and continues only at zero with no player pause. A speed of 0 keeps
        /// the previous gamespeed. Example: after Pause() and Pause(true), Play(0, true) brings
        /// syspause to 0 but the game stays paused because of playerpause, until the next Play().
        /// </summary>
        public void Play(float speed = 0, bool sys = false)
        {
            if (syspause > 0&&!sys)
                return;
            if (sys)
            {
                syspause--;
                if (syspause > 0)
                    return;
                if (playerpause)
                    return;
            }
            else
                playerpause = false;
            if (speed > 0 && this.gamespeed != speed)
            {
                this.gamespeed = speed;
            }
            EventMgr.Instance.EventTrigger(g_emEvent.GameSpeedChange, null, gamespeed);
            Time.timeScale = this.gamespeed;

            Runing = true;
            var npcs = ThingMgr.Instance.GetThingList(g_emThingType.Npc);
            if (npcs != null)
            {
                foreach (Npc item in npcs)
                {
                    if (item.view == null || !item.AtG || item.IsHide)
                        continue;
                    item.view.ContinueAni();
                }
            }
        }
        /// <summary>
        /// While running, the speed applies at once through a player Play; while paused, it is only
        /// stored for the next resume.
        /// </summary>
        public void ChangeSpeed(float speed)
        {
            if (Runing)
                Play(speed);
            else
                gamespeed = speed;
        }
        /// <summary>
        /// Destroys modules in reverse registration order, logging and continuing past any module
        /// that throws. It then clears Instance so a new MainManager can be constructed.
        /// </summary>
        public void Destroy()
        {
            Runing = false;
            UIMgr.CloseUI("worldlayer");
            for (int i = m_lisManagers.Count - 1; i >= 0; i--)
            {
                try
                {
                    m_lisManagers[i].Destroy();
                    KLog.Dbg("{0} Destory!", m_lisManagers[i].GetType().Name);
                }
                catch (Exception e)
                {
                    KLog.Err(e.ToString());
                }

            }
            m_lisManagers.Clear();

            Instance = null;
        }

        /// <summary>
        /// Returns default(T), which is null for reference types, when no module with exactly that
        /// type name is registered.
        /// </summary>
        public T GetManagerByType<T>()
        {
            IManagerModule manager;
            if (m_mapManager.TryGetValue(typeof(T).ToString(), out manager)) return (T)(object)manager;
            return default(T);
        }
    }
}
