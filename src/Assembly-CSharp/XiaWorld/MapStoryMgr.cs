/*
 * Loads exploration story definitions from XML and timed secret definitions from tab tables, then
 * runs both during play. Story choices are scripted in Lua. TriggerStorySelection builds the
 * prompt and its choice list, and the chosen index comes back through DidStorySelect, which tests
 * that choice's condition, runs its success or failure script and returns the text those scripts
 * produced. StoryLuaHelper is published as the Lua global "story" while display conditions run,
 * giving scripts the place, school, item caches and active secret. Secrets are started by
 * AddSecret, auto-started and expired in Step, and kept across saves through Save and Load
 * together with the last-trigger time of each ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using XLua;
namespace XiaWorld
{
    [LuaCallCSharp(GenFlag.No)]
    public class MapStoryDef
    {
        /// <summary>
        /// Marks a definition that GetStoryDef has already merged with its parent; XmlIgnore keeps
        /// it out of the XML data, so it starts false.
        /// </summary>
        [XmlIgnore] public bool _Init;

        /// <summary>
        /// Key in the manager's story table; a later definition with the same Name replaces the
        /// earlier one.
        /// </summary>
        [XmlAttribute] public string Name;

        /// <summary>
        /// Name of another story whose values GetStoryDef merges in; an empty Parent falls back to
        /// _Base.
        /// </summary>
        [XmlAttribute] public string Parent;
        public g_emExploreKind Kind;

        public string DisplayName;
        public string Desc;
        /// <summary>
        /// Lua run on success when the chosen selection has no OKResult of its own, or when the
        /// story has no selections at all.
        /// </summary>
        public string GlobleOKResult;
        /// <summary>
        /// Lua run on failure when the chosen selection has no NOResult of its own.
        /// </summary>
        public string GlobleNOResult;

        [XmlArrayItem("li")] public List<MapStorySelection> Selections;
        /// <summary>
        /// The damage and item caches are handed as they are to StoryLuaHelper, so story scripts
        /// can reach them through the "story" global.
        /// </summary>
        [XmlArrayItem("li")] public List<NpcDamagePackUnit> DamageCache;
        [XmlArrayItem("li")] public List<DropItemData> ItemCache;
        [XmlArrayItem("li")] public List<DropItemData> ItemCache2;
        [XmlArrayItem("li")] public List<DropItemData> ItemCache3;
        [XmlArrayItem("li")] public List<DropItemData> ItemCache4;
        [XmlArrayItem("li")] public List<DropItemData> ItemCache5;

        /// <summary>
        /// Root of the inheritance chain: stories without a Parent are merged against this empty
        /// instance.
        /// </summary>
        public static MapStoryDef _Base = new MapStoryDef();

        public class MapStorySelection
        {
            /// <summary>
            /// Choice text; outside real mode the Tip is appended after it in a coloured font.
            /// </summary>
            public string Display;
            public string Tip;
            public string Condition;
            /// <summary>
            /// Lua expression that must return a bool; when it is false the choice is hidden but
            /// keeps its slot as a null entry, so indices still match Selections.
            /// </summary>
            public string DisplayCondition;
            /// <summary>
            /// Lua run when Condition is empty or returns true; it takes precedence over the
            /// story's GlobleOKResult.
            /// </summary>
            public string OKResult;
            public string NOResult;
        }
    }
    [XmlRoot("Stories")]
    public class MapStoryDefs
    {
        /// <summary>
        /// Deserialized from a &lt;Stories&gt; root holding a &lt;List&gt; of &lt;Story&gt;
        /// elements.
        /// </summary>
        [XmlArray("List"), XmlArrayItem("Story")] public List<MapStoryDef> Stories = new List<MapStoryDef>();
    }
    [LuaCallCSharp(GenFlag.No)]
    public class StoryLuaHelper
    {
        /// <summary>
        /// School ID of the explored place, or 0 when the place has none; GetPlaceSchoolRank
        /// resolves it.
        /// </summary>
        public int School;
        public string Place;

        public List<NpcDamagePackUnit> DamageCache;
        public List<DropItemData> ItemCache;
        public List<DropItemData> ItemCache2;
        public List<DropItemData> ItemCache3;
        public List<DropItemData> ItemCache4;
        public List<DropItemData> ItemCache5;

        /// <summary>
        /// Copied from the place definition by TriggerStorySelection; left null when no place name
        /// was given.
        /// </summary>
        public List<DropItemData> PlaceProduce;
        public List<DropItemData> PlaceHighProduce;
        public List<int> PlaceSecrets;
        public List<string> PlaceChildren;

        /// <summary>
        /// Secret the story was started for, or null; FinishSecret and the Bind helpers all read
        /// it.
        /// </summary>
        public SecretData Secret;

        /// <summary>
        /// Removes the active secret from the manager, which also raises SecretUpdate, then clears
        /// the reference so a second call does nothing.
        /// </summary>
        public void FinishSecret()
        {
            if (Secret != null)
            {
                MapStoryMgr.Instance.RemoveSecret(Secret);
                if (World.Instance.NewBee && Secret.ID == 39) TeachMgr.Instance.FinishTask(16);
                Secret = null;
            }
        }

        /// <summary>
        /// Returns the school's rank as an int, or 0 when no school is set or its data cannot be
        /// found.
        /// </summary>
        public int GetPlaceSchoolRank()
        {
            if (School > 0)
            {
                var s = SchoolGlobleMgr.Instance.GetSchoolData(School);
                if (s != null) return (int)s.Rank;
            }
            return 0;
        }

        /// <summary>
        /// Deletes the thing bound to the active secret; does nothing without a secret, with Bind
        /// at 0 or below, or when the thing no longer exists.
        /// </summary>
        public void RemoveBindItem()
        {
            if (Secret != null)
            {
                if (Secret.Bind > 0)
                {
                    var t = ThingMgr.Instance.FindThingByID(Secret.Bind);
                    if (t != null) ThingMgr.Instance.RemoveThing(t);
                }
            }
        }

        /// <summary>
        /// Returns the Lua helper of the bound NPC, or null when nothing is bound or the bound
        /// thing is not an Npc.
        /// </summary>
        public NpcLuaHelper GetBindNpc()
        {
            if (Secret != null)
            {
                if (Secret.Bind > 0)
                {
                    var t = ThingMgr.Instance.FindThingByID(Secret.Bind) as Npc;
                    if (t != null) return t.LuaHelper;
                }
            }
            return null;
        }
        /// <summary>
        /// Same lookup as GetBindNpc but returns the thing whatever its type; null when there is no
        /// secret or Bind is not positive.
        /// </summary>
        public Thing GetBindThing()
        {
            if (Secret != null)
            {
                if (Secret.Bind > 0)
                {
                    var t = ThingMgr.Instance.FindThingByID(Secret.Bind);
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetBindNpc, but through DoBind instead of Bind.
        /// </summary>
        public NpcLuaHelper GetDoingNpc()
        {
            if (Secret != null)
            {
                if (Secret.DoBind > 0)
                {
                    var t = ThingMgr.Instance.FindThingByID(Secret.DoBind) as Npc;
                    if (t != null) return t.LuaHelper;
                }
            }
            return null;
        }
    }
    /// <summary>
    /// One row of the Settings/Secrets table, filled by LoadSecrets and keyed by ID.
    /// </summary>
    public class SecretDef
    {
        public int ID;
        public string Name;
        public string Story;
        /// <summary>
        /// Candidate places separated by '|'; AddSecret picks one of them. When empty, no
        /// SecretData is created and only the message is shown.
        /// </summary>
        public string Place;

        /// <summary>
        /// When set, Step starts the secret on its own once the Begin day and the hour rule allow
        /// it.
        /// </summary>
        public bool Auto;
        /// <summary>
        /// Stored as the table value minus one and compared against World.DayCount.
        /// </summary>
        public float Begin;
        /// <summary>
        /// Multiplied by 600 and added to TolSecond to give End; 0 or less means the secret never
        /// expires.
        /// </summary>
        public float Duration;
        /// <summary>
        /// Cooldown multiplied by 600 and compared with the TolSecond gap since the last trigger;
        /// at 0 no trigger time is recorded.
        /// </summary>
        public float Interval;

        public string Desc;
        public string EndDesc;
        /// <summary>
        /// After triggering, the last-trigger time is set to -1, which blocks every later AddSecret
        /// for this ID.
        /// </summary>
        public bool Once;
        /// <summary>
        /// Hidden secrets are added without the dialog, the SecretUpdate event or the mini help.
        /// </summary>
        public bool Hide;
    }
    /// <summary>
    /// A running secret; lisSecrets holds these and they are written into the save.
    /// </summary>
    public class SecretData
    {
        public string Place;
        public int ID;
        /// <summary>
        /// TolSecond at which Step expires the secret; 0 means it never expires.
        /// </summary>
        public float End;
        public int Bind;   // 绑定物品或人 thingID
        public int DoBind; // 绑定物品或人 thingID
    }
    /// <summary>
    /// 探索结局系统
    /// </summary>
    [LuaCallCSharp(GenFlag.No)]
    public class MapStoryMgr : IManagerModule
    {
        /// <summary>
        /// Set by Init and cleared by Destroy; StoryLuaHelper reaches the manager through it.
        /// </summary>
        public static MapStoryMgr Instance;

        /// <summary>
        /// Story name to definition; entries are the raw XML objects until GetStoryDef merges in
        /// their parent.
        /// </summary>
        private Dictionary<string, MapStoryDef>                   m_mapStories    = new Dictionary<string, MapStoryDef>();
        /// <summary>
        /// Story names grouped by Kind, used by RandomStory to pick one.
        /// </summary>
        private Dictionary<g_emExploreKind, List<string>>         m_mapKind2Stories = new Dictionary<g_emExploreKind, List<string>>();
        private Dictionary<int, SecretDef>                        m_mapSecrets      = new Dictionary<int, SecretDef>();
        /// <summary>
        /// Running secrets; Load replaces this list with the saved one.
        /// </summary>
        public  List<SecretData>                                  lisSecrets        = new List<SecretData>();
        /// <summary>
        /// Maps each secret ID to the TolSecond of its last trigger, or to -1 for a once-only
        /// secret that has already fired.
        /// </summary>
        private Dictionary<int, float>                            m_mapSecretsLastTrigger = new Dictionary<int, float>();

        /// <summary>
        /// Scratch list filled during Step's expiry pass, so lisSecrets is not changed while it is
        /// being enumerated.
        /// </summary>
        private List<SecretData>                                  lisRemove      = new List<SecretData>();

        public MapStoryMgr() { }

        //类初始化操作
        public override void Init()
        {
            // Only the definitions are loaded here; saved running secrets and trigger times are
            // applied later by Load.
            Instance = this;
            LoadStories();
            LoadSecrets();
        }

        //存储方法
        public override void Save(SaveLoad.SL_GAME data)
        {
            // The save receives references to the live list and dictionary, not copies.
            data.Story = new SaveLoad.SL_STORY();
            data.Story.Secrets = lisSecrets;
            data.Story.LastTrigger = m_mapSecretsLastTrigger;
        }

        // 随机现有密事
        public SecretDef GetRandomSecretExist()
        {
            // Returns null when no secret is running; otherwise one running secret is chosen by a
            // random index and its definition is returned.
            if (lisSecrets.Count == 0) return null;
            
            return GetSecretDef(lisSecrets[World.RandomRange(0,lisSecrets.Count)].ID);
        }

        //加载方法
        public override IEnumerator Load(SaveLoad.SL_GAME data)
        {
            // With no story section in the save, the current list and dictionary are kept.
            if (data.Story == null) yield break;

            // Replaces the collections outright, so any secrets added before Load are dropped.
            lisSecrets              = data.Story.Secrets;
            m_mapSecretsLastTrigger = data.Story.LastTrigger;
        }

        private void LoadSecrets()
        {
            // Cleared first so a reload rebuilds the table; each mod table then adds or overwrites
            // IDs.
            m_mapSecrets.Clear();
            ModsMgr.Instance.LoadTable("Settings/Secrets", delegate (KTabObject tab, int flag, string filepath)
            {
                // Data rows are read from row 3 through tab.Row inclusive.
                for (int row = 3; row <= tab.Row; row++)
                {
                    // Each row is wrapped on its own, so a bad row is logged with its file and row
                    // while the remaining rows still load.
                    try
                    {
                        var s = new SecretDef();

                        s.ID = tab.GetValue<int>(row, "ID");
                        // Rows whose ID reads as 0 are skipped.
                        if (s.ID == 0) continue;
                        s.Place = tab.GetValue<string>(row, "Place");
                        s.Name = tab.GetValue<string>(row, "Name");
                        s.Desc = tab.GetValue<string>(row, "Desc");
                        s.EndDesc = tab.GetValue<string>(row, "EndDesc");
                        s.Story = tab.GetValue<string>(row, "Story");
                        s.Auto = tab.GetValue<int>(row, "Auto") > 0;
                        s.Once = tab.GetValue<int>(row, "Once") > 0;
                        s.Hide = tab.GetValue<int>(row, "Hide") > 0;
                        // Example: a table Begin of 3 is stored as 2, so Step's test Begin >
                        // DayCount lets the secret fire from DayCount 2 onward.
                        s.Begin = tab.GetValue<float>(row, "Begin") - 1;
                        s.Duration = tab.GetValue<float>(row, "Duration");
                        s.Interval = tab.GetValue<float>(row, "Interval");

                        // A secret that names a Place must also name a Story; a secret with no
                        // Place may leave Story empty.
                        GException.G_Assert(string.IsNullOrEmpty(s.Place) || !string.IsNullOrEmpty(s.Story), s.ID.ToString());

                        // Indexing instead of Add lets a later table override an earlier row with
                        // the same ID.
                        m_mapSecrets[s.ID] = s;
                    }
                    catch (Exception e)
                    {
                        KLog.Err($"{filepath}\nROW:{row}\n{e}");
                    }
                }
            }, "*.txt");
            // The language pass runs after the data pass and only overwrites Name, Desc and
            // EndDesc for IDs already loaded; IDs missing from the table are ignored.
            ModsMgr.Instance.LoadTableLanguage("Settings/Secrets", delegate (KTabObject tab, int index, string file)
            {
                for (int i = 3; i <= tab.Row; i++)
                {
                    int id = tab.GetValue<int>(i, "ID", 0);
                    if (id == 0) continue;

                    SecretDef p = null;
                    if (m_mapSecrets.TryGetValue(id, out p))
                    {
                        p.Name = tab.GetValue<string>(i, "Name");
                        p.Desc = tab.GetValue<string>(i, "Desc");
                        p.EndDesc = tab.GetValue<string>(i, "EndDesc");
                    }
                }
            }, "*.txt");
        }

        /// <summary>
        /// 得到密事根据地点
        /// </summary>
        /// <param name="place"></param>
        /// <returns></returns>
        public SecretData GetSecretByPlace(string place)
        {
            // Returns the first running secret at this place, or null.
            var store = lisSecrets.Find(data => data.Place == place);
            return store;
        }

        /// <summary>
        /// Returns every running secret at this place in list order; the list is empty when there
        /// are none.
        /// </summary>
        public List<SecretData> GetSecretsByPlace(string place)
        {
            var store = lisSecrets.FindAll(data => data.Place == place);
            return store;
        }

        /// <summary>
        /// 移除数据
        /// </summary>
        /// <param name="data"></param>
        public void RemoveSecret(SecretData data)
        {
            // Removes by reference; the event fires even when the entry was not in the list.
            lisSecrets.Remove(data);
            EventMgr.Instance.EventTrigger(g_emEvent.SecretUpdate);
        }

        /// <summary>
        /// 判断密事存在
        /// </summary>
        public bool HasSecret(int id)
        {
            return lisSecrets.Exists(secret => secret.ID == id);
        }

        /// <summary>
        /// Picks at random among the unlocked places, and falls back to a random pick from the
        /// whole array when every place is locked. Example: "A|B|C" with B locked yields A or C.
        /// </summary>
        string GetRandomUnLockPlace(string[] places)
        {
            var lis = new List<string>();

            foreach (var p in places)
            {
                if (PlacesMgr.Instance.IsLocked(p)) continue;

                lis.Add(p);
            }
            if (lis.Count == 0)
            {
                return places[World.RandomRange(0, places.Length)];
            }
            return lis[World.RandomRange(0, lis.Count)];
        }

        /// <summary>
        /// Starts a secret by ID: it honours the cooldown and once-only record, places the secret
        /// at a random unlocked place and announces it unless Hide is set. failmsg decides whether
        /// a blocked attempt shows the sys_getnothing story.
        /// </summary>
        public void AddSecret(int id, bool failmsg = true)
        {
            var def = GetSecretDef(id);
            float last = 0;
            if (m_mapSecretsLastTrigger.TryGetValue(id, out last))
            {
                // Example: Interval 2 gives a window of 1200; after a trigger at TolSecond 5000
                // the secret stays blocked until TolSecond 6200. A stored -1 blocks it for good.
                if (last == -1 || World.Instance.TolSecond - last < def.Interval * 600)
                {
                    if (failmsg)
                        TriggerStorySelection("sys_getnothing", null);
                    return;
                }
            }

            string placeName = string.Empty;
            if (!string.IsNullOrEmpty(def.Place))
            {
                var data = new SecretData();
                data.ID = id;
                // Example: Duration 1 at TolSecond 5000 gives End 5600; Duration 0 leaves End at
                // 0, which Step treats as never expiring.
                data.End = def.Duration > 0 ? World.Instance.TolSecond + def.Duration * 600 : 0;
                var places = def.Place.Split('|');
                data.Place = GetRandomUnLockPlace(places);
                // For secrets without a Place, placeName stays empty and is passed into the
                // description as it is.
                placeName = PlacesMgr.Instance.GetPlaceDef(data.Place).DisplayName;
                lisSecrets.Add(data);
            }

            if (def.Interval > 0)
                m_mapSecretsLastTrigger[id] = World.Instance.TolSecond;
            // Runs after the Interval record, so a once-only secret ends at -1 whatever its
            // cooldown.
            if (def.Once)
                m_mapSecretsLastTrigger[id] = -1;

            if (!def.Hide)
            {
                Wnd_StorySelect.Select(def.Name, GameDefine.GetFixedStory(null, def.Desc, null, placeName),null);
                EventMgr.Instance.EventTrigger(g_emEvent.SecretUpdate);
                UILogicMgr.Instance.ShowMiniHelp(36, true);
            }
        }

        //刷新方法
        public override void Step(float dt)
        {
            // No secrets are started or expired in TeachMode or while NoEvent is set.
            if (GameMain.Instance.TeachMode || GameMain.Instance.NoEvent) return;

            foreach (var secret in m_mapSecrets.Values)
            {
                // Auto secrets start only once DayCount has reached Begin and DayHour is 6 or
                // later.
                if (!secret.Auto || secret.Begin > World.Instance.DayCount || World.Instance.DayHour < 6) continue;

                float last = 0;

                // Repeats AddSecret's cooldown test so a blocked secret is skipped here without
                // AddSecret showing its failure story each Step.
                if (m_mapSecretsLastTrigger.TryGetValue(secret.ID, out last))
                {
                    if (last == -1 || World.Instance.TolSecond - last < secret.Interval * 600)
                        continue;
                }
                AddSecret(secret.ID);
            }

            foreach (var secret in lisSecrets)
            {
                if (secret.End > 0 && World.Instance.TolSecond >= secret.End)
                {
                    // Indexes directly, so every saved secret ID must still exist in the loaded
                    // table; a missing ID throws a KeyNotFoundException.
                    var def = m_mapSecrets[secret.ID];

                    // The end dialog appears only when EndDesc is set; the secret is removed in
                    // either case.
                    if (!string.IsNullOrEmpty(def.EndDesc))
                    {
                        string placeName = PlacesMgr.Instance.GetPlaceDef(secret.Place).DisplayName;
                        Wnd_StorySelect.Select(def.Name, GameDefine.GetFixedStory(null, def.EndDesc,null, placeName), null);
                    }

                    lisRemove.Add(secret);
                }
            }

            foreach (var secret in lisRemove)
            {
                RemoveSecret(secret);
            }

            // Cleared so the next Step starts with an empty scratch list.
            lisRemove.Clear();
        }

        private void LoadStories()
        {
            KLog.Log(KLogLevel.Config, "Load LoadMapStories");
            // Stories from each XML file are added in load order; a repeated Name replaces the
            // earlier definition.
            m_mapStories.Clear();

            ModsMgr.Instance.LoadXmlDefs<MapStoryDefs>("Settings/MapStories", delegate (MapStoryDefs stories, int flag)
            {
                foreach (var s in stories.Stories)
                {
                    if (!m_mapStories.ContainsKey(s.Name))
                    {
                        m_mapStories.Add(s.Name, s);
                    }

                    else
                    {
                        // For a repeated name, the earlier entry's name is taken out of this
                        // Kind's list before the name is added again below, so the list does not
                        // hold it twice.
                        var pre = m_mapStories[s.Name];
                        if (pre != null)
                        {
                            List<string> lisPre = null;
                            if (m_mapKind2Stories.TryGetValue(s.Kind, out lisPre))
                            {
                                lisPre.Remove(pre.Name);
                            }
                        }
                        m_mapStories[s.Name] = s;
                    }

                    List<string> lis = null;
                    if (!m_mapKind2Stories.TryGetValue(s.Kind, out lis))
                    {
                        lis = new List<string>();
                        m_mapKind2Stories[s.Kind] = lis;
                    }

                    lis.Add(s.Name);
                }
            }, "*.xml");

            // Translations are applied to the finished name table after all XML files are read.
            ModsMgr.Instance.DoXmlDefsLanguage("Settings/MapStories", m_mapStories);

            KLog.Log(KLogLevel.Config, "Load MapSotries Count:" + m_mapStories.Count);
        }

        /// <summary>
        ///通过ID 得到Secret定义
        /// </summary>
        public SecretDef GetSecretDef(int id)
        {
            // Asserts that the ID exists before indexing, so an unknown ID is reported with its
            // number.
            GException.G_Assert(m_mapSecrets.ContainsKey(id), id.ToString());
            return m_mapSecrets[id];
        }

        /// <summary>
        /// 通过Name 得到Story定义
        /// </summary>
        public MapStoryDef GetStoryDef(string name)
        {
            // Resolves a story on first use: its Parent chain is resolved recursively up to _Base,
            // then GameUlt.InheritClass merges the definition with that parent and the result is
            // marked _Init.
            GException.G_Assert(m_mapStories.ContainsKey(name), name);

            var def = m_mapStories[name];
            if (!def._Init)
            {
                var baseClass = MapStoryDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))
                {
                    baseClass = GetStoryDef(def.Parent);
                }

                def = GameUlt.InheritClass(def, baseClass);
                def._Init = true;
            }

            return def;
        }

        /// <summary>
        /// 随机取得一个story
        /// </summary>
        public string RandomStory(g_emExploreKind kind)
        {
            List<string> lis = null;
            // Returns null when no story has this Kind; otherwise returns a random name from that
            // Kind's list.
            if (!m_mapKind2Stories.TryGetValue(kind, out lis)) return null;
            return lis[World.RandomRange(0, lis.Count)];
        }

        /// <summary>
        ///探索 触发关键游玩功能
        /// </summary>
        public void TriggerStorySelection(string name, Npc npc = null, string placename = null, SecretData secret = null, Action<bool> CB = null)
        {
            // Opens the story dialog; any error is logged with the story and place names, and the
            // "story" global is cleared.
            try
            {
                // Defaults for the [SCHOOL] and [PLACE] tokens, used when no place is given or the
                // place has no school.
                string schoolName = TFMgr.Get("门派");
                string placeDisplayName = TFMgr.Get("此地");
                var   lua = new StoryLuaHelper();

                // Published before the DisplayCondition scripts below run, so they can read the
                // helper through "story".
                LuaMgr.Instance.SetGlobal("story", lua);

                lua.Secret = secret;

                if (!string.IsNullOrEmpty(placename))
                {
                    lua.Place = placename;
                    PlacesMgr.PlaceData placeData = PlacesMgr.Instance.GetPlaceData(placename);
                    var placedef = PlacesMgr.Instance.GetPlaceDef(placename);

                    // Place data may be null and the school is set only when the place has one,
                    // while the place definition is used without a check.
                    if (placeData != null)
                    {
                        if (placeData.School > 0)
                        {
                            lua.School = placeData.School;
                            schoolName = SchoolGlobleMgr.Instance.GetSchoolData(lua.School).Name;
                        }
                    }
                    lua.PlaceProduce = placedef.Produce;
                    lua.PlaceHighProduce = placedef.HighProduce;
                    lua.PlaceSecrets = placedef.Secrets;
                    lua.PlaceChildren = placedef.Children;
                    placeDisplayName = placedef.DisplayName;
                }

                var def = GetStoryDef(name);
                GException.G_Assert(def != null, name);

                lua.DamageCache = def.DamageCache;
                lua.ItemCache = def.ItemCache;
                lua.ItemCache2 = def.ItemCache2;
                lua.ItemCache3 = def.ItemCache3;
                lua.ItemCache4 = def.ItemCache4;
                lua.ItemCache5 = def.ItemCache5;

                List<string> lisTip = new List<string>();
                // lisTip gets one entry per selection, null for a hidden one, so the index the
                // window reports back matches def.Selections in DidStorySelect.
                if (def.Selections != null)
                {
                    foreach (var select in def.Selections)
                    {
                        if (!string.IsNullOrEmpty(select.DisplayCondition))
                        {
                            if (!(bool)LuaMgr.Instance.NpcDoLuaWithResult(npc, select.DisplayCondition))
                            {
                                lisTip.Add(null);
                                continue;
                            }
                        }

                        string str = select.Display;
                        // Tips are shown only outside real mode.
                        if (!string.IsNullOrEmpty(select.Tip) && !World.Instance.IsRealMode)
                            str += string.Format("     <font color=#D06508>({0})</font>", select.Tip);

                        lisTip.Add(str);
                    }
                }

                // Cleared before the window opens; the helper is passed to Wnd_StorySelect
                // directly instead.
                LuaMgr.Instance.SetGlobal("story", null);

                Wnd_StorySelect.Select(def.DisplayName,
                                                           GameDefine.GetFixedStory(
                                                               npc,
                                                               def.Desc,
                                                               null, null, new Dictionary<string, string>()
                                                                                                     {
                                                                                                         { "[SCHOOL]", schoolName },
                                                                                                         { "[PLACE]", placeDisplayName }
                                                                                                     }),
                                                           (index) =>
                                                           {
                                                               // Runs when the player picks a choice: the text made
                                                               // by the result scripts becomes the window's reply,
                                                               // and CB learns whether the scripts asked for a
                                                               // jump.
                                                               bool jump = false;
                                                               string desc = DidStorySelect(name, npc, index, schoolName, placeDisplayName, out jump, false, secret, placename);
                                                               if (CB != null) CB(jump);
                                                               return desc;
                                                           },
                                                           lisTip,
                                                           lua
                                                           , npc
                                                           );
            }
            catch (Exception e)
            {
                LuaMgr.Instance.SetGlobal("story", null);
                KLog.Err(e.ToString() + string.Format("\n{0} {1}", name, placename));
            }
        }

        /// <summary>
        /// Runs TestStory on every loaded story with the same NPC and place.
        /// </summary>
        public void TestAllStory(Npc npc, string placename)
        {
            foreach (var kv in m_mapStories)
            {
                TestStory(kv.Key, npc, placename);
            }
        }
        /// <summary>
        /// Runs every visible selection of one story in test mode, so both its success and failure
        /// scripts execute whatever the condition returns, and logs start and pass messages.
        /// </summary>
        public void TestStory(string name, Npc npc, string placename)
        {
            var def = GetStoryDef(name);
            KLog.Dbg(TFMgr.Get("开始测试 {0}！"), name);
            GException.G_Assert(def != null, name);

            string     schoolName       = TFMgr.Get("门派");
            string     placeDisplayName = TFMgr.Get("此地");
            var   lua              = new StoryLuaHelper();
            LuaMgr.Instance.SetGlobal("story", lua);
            if (!string.IsNullOrEmpty(placename))
            {
                PlacesMgr.PlaceData placeData = PlacesMgr.Instance.GetPlaceData(placename);

                lua.Place = placename;
                var placedef = PlacesMgr.Instance.GetPlaceDef(placename);

                if (placeData != null)
                {
                    if (placeData.School > 0)
                    {
                        lua.School = placeData.School;
                        schoolName = SchoolGlobleMgr.Instance.GetSchoolData(lua.School).Name;
                    }
                }
                lua.PlaceProduce = placedef.Produce;
                lua.PlaceHighProduce = placedef.HighProduce;
                lua.PlaceSecrets = placedef.Secrets;
                lua.PlaceChildren = placedef.Children;
                placeDisplayName = placedef.DisplayName;
            }
            lua.DamageCache = def.DamageCache;
            lua.ItemCache = def.ItemCache;

            if (def.Selections != null && def.Selections.Count > 0)
            {
                int index = 0;
                foreach (var select in def.Selections)
                {
                    // index counts from 1 for the log message and is passed to DidStorySelect as
                    // index - 1.
                    ++index;
                    try
                    {
                        if (!string.IsNullOrEmpty(select.DisplayCondition))
                        {
                            if (!(bool)LuaMgr.Instance.NpcDoLuaWithResult(npc, select.DisplayCondition))
                            {
                                continue;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing DisplayCondition is logged, but the selection is still tested.
                        KLog.Err(TFMgr.Get("{0} 选项{1}显示条件报错！\n") + e, name, index);
                    }

                    bool jump = false;
                    DidStorySelect(name, npc, index - 1, schoolName, placeDisplayName, out jump, true);
                }
            }
            else
            {
                bool jump = false;
                // A story without selections is tested once through index 0, which DidStorySelect
                // treats as an unconditional success.
                DidStorySelect(name, npc, 0, schoolName, placeDisplayName, out jump, true);
            }

            LuaMgr.Instance.SetGlobal("story", null);

            KLog.Dbg(TFMgr.Get("{0}测试通过！"), name);
        }

        /// <summary>
        /// 挑选事件回掉
        /// </summary>
        private string DidStorySelect(string name, Npc npc, int index, string schoolname, string placename, out bool jump, bool test = false, SecretData secret = null, string place = null)
        {
            // Evaluates one choice and runs its scripts, returning whatever text they appended to
            // GameDefine.TempDesc, or null on error. The NPC's LuaHelper carries test, secret and
            // place into the scripts and is reset afterwards, and jump is read back from it.
            jump = false;
            int step = 0;
            try
            {
                if (npc != null)
                {
                    npc.LuaHelper.test = test;
                    npc.LuaHelper.secret = secret;
                    npc.LuaHelper.place = place;
                }

                // The temp text and token table are cleared first, so output from an earlier
                // selection does not leak into this one.
                GameDefine.ClearTempDesc();
                GameDefine.AddFixedStoryTempDic("[SCHOOL]", schoolname);
                GameDefine.AddFixedStoryTempDic("[PLACE]", placename);

                var def = GetStoryDef(name);

                bool isTrue = false;
                MapStoryDef.MapStorySelection select = null;

                step = 0;

                // A story with no selections counts as success and runs only its global results.
                if (def.Selections == null || def.Selections.Count == 0)
                {
                    isTrue = true;
                }
                else
                {
                    // index must lie within Selections; the null tip entries in
                    // TriggerStorySelection keep it aligned.
                    select = def.Selections[index];
                    if (string.IsNullOrEmpty(select.Condition))
                    {
                        isTrue = true;
                    }
                    else
                    {
                        isTrue = (bool)LuaMgr.Instance.NpcDoLuaWithResult(npc, select.Condition);
                    }
                }

                // step records the phase for the error message: 0 for the condition, 1 for the
                // success script, 2 for the failure script.
                step = 1;

                // In test mode both this branch and the failure branch run.
                if (isTrue || test)
                {
                    if (select != null && !string.IsNullOrEmpty(select.OKResult))
                    {
                        LuaMgr.Instance.NpcDoLua(npc, select.OKResult);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(def.GlobleOKResult))
                        {
                            LuaMgr.Instance.NpcDoLua(npc, def.GlobleOKResult);
                        }
                    }
                }

                step = 2;

                if (!isTrue || test)
                {
                    if (select != null && !string.IsNullOrEmpty(select.NOResult))
                    {
                        LuaMgr.Instance.NpcDoLua(npc, select.NOResult);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(def.GlobleNOResult))
                        {
                            LuaMgr.Instance.NpcDoLua(npc, def.GlobleNOResult);
                        }
                    }
                }

                // The accumulated text is captured before clearing, so the next selection starts
                // empty.
                string desc = GameDefine.TempDesc;
                GameDefine.ClearTempDesc();
                GameDefine.ClearFixedStoryTempDic();

                if (npc != null)
                {
                    // jump is reset on the helper after it is read, so a later call starts from
                    // false.
                    jump = npc.LuaHelper.jump;
                    npc.LuaHelper.test   = false;
                    npc.LuaHelper.secret = null;
                    npc.LuaHelper.place  = null;
                    npc.LuaHelper.jump   = false;
                }

                return desc;
            }
            catch (Exception e)
            {
                // Picks a label naming the phase that failed, using step as set above.
                string des = TFMgr.Get("成功条件");
                if (step == 1) des = TFMgr.Get("成功结果");
                if (step == 2) des = TFMgr.Get("失败结果");

                if (npc != null)
                {
                    jump = npc.LuaHelper.jump;
                    npc.LuaHelper.test = false;
                    npc.LuaHelper.secret = null;
                    npc.LuaHelper.place = null;
                }
                KLog.Err(string.Format(TFMgr.Get("{0}执行 选项{1} 的 {2} 结果时报错\n") + e, name, index, des));
                GameDefine.ClearTempDesc();
                GameDefine.ClearFixedStoryTempDic();
                return null;
            }
        }

        /// <summary>
        /// 销毁方法
        /// </summary>
        public override void Destroy()
        {
            // Only the static reference is cleared; the loaded tables stay on the instance.
            Instance = null;
        }
    }

    [LuaCallCSharp(GenFlag.No)]
    public class PlaceDef
    {
        /// <summary>
        /// XmlIgnore keeps this out of the XML data, so it starts false.
        /// </summary>
        [XmlIgnore]
        public bool _Init = false;

        [XmlAttribute]
        public string Parent;
        
        [XmlAttribute]
        public string Name;
        public string DisplayName;
        /// <summary>
        /// 描述
        /// </summary>
        public string Desc;
        /// <summary>
        /// 坐标
        /// </summary>
        public PlaceLocation Location;
        /// <summary>
        /// 小图标图
        /// </summary>
        public string Icon;
        /// <summary>
        /// 子地点
        /// </summary>
        [XmlArrayItem("li")]
        public List<string> Children;
        /// <summary>
        /// Secret IDs tied to this place; TriggerStorySelection hands them to story scripts as
        /// PlaceSecrets.
        /// </summary>
        [XmlArrayItem("li")]
        public List<int> Secrets;
        [XmlArrayItem("li")]
        public List<PlaceEventTag> Events;
        /// <summary>
        /// 地点出产 
        /// </summary>
        [XmlArrayItem("li")]
        public List<DropItemData> Produce;
        /// <summary>
        /// 地点高产出
        /// </summary>
        [XmlArrayItem("li")]
        public List<DropItemData> HighProduce;
        /// <summary>
        /// 链接
        /// </summary>
        [XmlArrayItem("li")]
        public List<string> Links;

        /// <summary>
        /// Each numeric field starts at its type's minimum, while _Base holds 0 for all of them and
        /// 1 for Scale; a value left at the minimum marks a field not given in the XML.
        /// </summary>
        public int Bang = Int32.MinValue;
        public int School = Int32.MinValue;
        public int UnLocked = Int32.MinValue;
        public int Flipping = Int32.MinValue;
        public int Level = Int32.MinValue;
        public float Scale = Single.MinValue;
        public int ExploreNum = Int32.MinValue;

        public static PlaceDef _Base = new PlaceDef() { Bang = 0, Flipping = 0, Level = 0, Scale = 1, School = 0, UnLocked = 0, ExploreNum = 0};

        public class PlaceLocation
        {
            [XmlAttribute]
            public int X;
            [XmlAttribute]
            public int Y;
        }

        public class PlaceEventTag
        {
            [XmlAttribute]
            public g_emExploreKind Name;
            [XmlAttribute]
            public float Rate;
        }
    }


    /// <summary>
    /// Deserialized from a &lt;Places&gt; root holding a &lt;List&gt; of &lt;Place&gt; elements.
    /// </summary>
    [XmlRoot("Places")]
    public class PlaceDefs
    {
        [XmlArray("List"), XmlArrayItem("Place")]
        public List<PlaceDef> Places = new List<PlaceDef>();
    }
}
