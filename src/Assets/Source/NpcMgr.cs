/*
 * Loads the NPC definition tables and serves NPC lookups from them. Init fills dictionaries from
 * mod-aware XML and tab files: races, bodies, damages, moods, relations, favours, stories,
 * backstories and reincarnation entries. The Get*Def lookups merge each definition with its parent
 * the first time it is read. Random names, titles, moods, backstories and relations are built from
 * these tables and World's random helpers. A per-NPC hot score is saved, loaded and ranked at most
 * once per frame, and TriggerNpcStory uses that rank to gate some events. Rebirth, adding NPCs and
 * a work-coverage check act on live NPCs; the coverage check waits on a flag until the next Step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using XiaWorld.SaveLoad;
using XiaWorld.Fight;
using XLua;

namespace XiaWorld
{
    [LuaCallCSharp(XLua.GenFlag.No)]
    public class NpcMgr : IManagerModule
    {
        private ThingMgr thingmgr;
        private NpcEvent npcEvent;
        /// <summary>
        /// Race definitions keyed by name. A later file with the same name replaces the earlier
        /// entry. Entries stay unmerged until GetRaceDef combines them with their parent.
        /// </summary>
        private Dictionary<string, RaceDef> m_mapRaceDefs = new Dictionary<string, RaceDef>();
        private Dictionary<string, BodyDef> m_mapBodyDefs = new Dictionary<string, BodyDef>();
        /// <summary>
        /// CheckWorkFree sets this and Step clears it, so many requests between two steps trigger
        /// only one DoCheckWorkFree.
        /// </summary>
        bool NeedUpdateWorkFree = false;
        /// <summary>
        /// Running sum of every hot point added through AddNpcHotPoint. Save does not write it.
        /// </summary>
        float HotTol;
        /// <summary>
        /// Every backstory row keyed by ID, including rows with a negative BeginYear that are kept
        /// out of the random pools.
        /// </summary>
        Dictionary<int, NpcBackstoryData> m_mapID2Story = new Dictionary<int, NpcBackstoryData>();
        /// <summary>
        /// Backstories grouped by race, then by grade. Each list holds only rows whose BeginYear is
        /// zero or more, and GetRandomStory draws from these lists.
        /// </summary>
        Dictionary<string, Dictionary<g_emBackstoryGrades, List<NpcBackstoryData>>> m_mapBackstories = new Dictionary<string, Dictionary<g_emBackstoryGrades, List<NpcBackstoryData>>>();
        Dictionary<string, NpcDamageDef> m_mapDamageDefs = new Dictionary<string, NpcDamageDef>();
        public Dictionary<string, NpcRelationDef> m_mapRelationDefs = new Dictionary<string, NpcRelationDef>();
        public Dictionary<string, NpcFavourDef> m_mapFavourDefs = new Dictionary<string, NpcFavourDef>();
        public NpcAnimations AniData = new NpcAnimations();
        Dictionary<string, NpcMoodDef> m_mapMoodDefs = new Dictionary<string, NpcMoodDef>();
        /// <summary>
        /// Moods whose HappenChance is above zero, in load order. GetRandomMood rolls them in this
        /// order.
        /// </summary>
        List<NpcMoodDef> m_lisRandomMoods = new List<NpcMoodDef>();
        Dictionary<string, NpcStoryDef> m_mapNpcStoryDefs = new Dictionary<string, NpcStoryDef>();
        /// <summary>
        /// Name tables cached by key: '&lt;race&gt;_P' for prefix tables and
        /// '&lt;race&gt;&lt;sex&gt;_S' for suffix tables.
        /// </summary>
        Dictionary<string, KTabObject> m_mapNameNamePool = new Dictionary<string, KTabObject>();

        /// <summary>
        /// Reincarnation entries keyed by their ID column. A later row with the same ID replaces
        /// the earlier one.
        /// </summary>
        Dictionary<int, ReincarnateData> Reincarnates = new Dictionary<int, ReincarnateData>();
        /// <summary>
        /// Title tables cached by file name after the first open.
        /// </summary>
        Dictionary<string, KTabObject> m_mapNpcTitles = new Dictionary<string, KTabObject>();
        /// <summary>
        /// NPCs added through AddNpc or AddNpcTest.
        /// </summary>
        List<Npc> m_lisNpc = new List<Npc>();

        /// <summary>
        /// Assigned in Init and cleared in Destroy.
        /// </summary>
        public static NpcMgr Instance { get; private set; }
        public NpcMgr()
        {
        }
        public NpcFeatureMgr FeatureMgr { get; private set; }
        public NpcExperienceMgr ExperienceMgr { get; private set; }
        /// <summary>
        /// Instance and the ThingMgr reference are set before any table loads. Each Init* call
        /// fills its own dictionary from mod files and then applies language text. FeatureMgr and
        /// ExperienceMgr are created last, after every definition table has been filled.
        /// </summary>
        public override void Init()
        {
            Instance = this;
            this.thingmgr = MainManager.GetManager<ThingMgr>();
            this.npcEvent = new NpcEvent();

            AniData.Init();
            this.InitDamages();
            this.InitRaceDefs();
            this.InitBodyDefs();
            this.InitBackstories();
            this.InitMoodDefs();
            this.InitRelationDefs();
            this.InitFavourDefs();
            this.InitNpcStoryDefs();
            this.InitReincarnateData();

            this.FeatureMgr = new NpcFeatureMgr();
            this.ExperienceMgr = new NpcExperienceMgr();
        }
        /// <summary>
        /// Writes only each NPC's id and total contribution, as two-element arrays. The cached rank
        /// is left out because GetNpcHotRank rebuilds it.
        /// </summary>
        public override void Save(SL_GAME data)
        {
            data.HotNpc = new List<int[]>();
            foreach (var item in this.HotNpc)
            {
                data.HotNpc.Add(new int[] { item.Key, item.Value[0] });
            }
        }
        /// <summary>
        /// A missing list resets HotNpc to empty. Otherwise each saved pair is added to the current
        /// HotNpc with rank 999, a placeholder until the next rank rebuild.
        /// </summary>
        public override IEnumerator Load(SL_GAME data)
        {
            if (data.HotNpc == null)
                HotNpc = new Dictionary<int, int[]>();
            else
            {
                foreach (var item in data.HotNpc)
                {
                    HotNpc.Add(item[0], new int[] { item[1], 999 });
                }
            }
            yield break;
        }
        /// <summary>
        /// Opens Settings/Display/NpcTitle/&lt;name&gt;.txt through the mod language override on
        /// the first request. The result is cached, so later calls for the same name return the
        /// stored table without reopening the file.
        /// </summary>
        KTabObject GetTitleCache(string name)
        {
            KTabObject tab = null;
            if (m_mapNpcTitles.TryGetValue(name, out tab)) return tab;
            tab = ModsMgr.Instance.OpenTableLanguageOveride(string.Format("Settings/Display/NpcTitle/{0}.txt", name), Encoding.UTF8);
            m_mapNpcTitles.Add(name, tab);
            return tab;
        }
        /// <summary>
        /// Builds a title as prefix plus suffix. tp chooses where the suffix comes from: -1 lets
        /// the method choose, with a chance of a fabao suffix; 0 uses the highest skill; 1 the Gong
        /// stage; 2 sex and school prestige; any other value the normal suffix table.
        /// </summary>
        public string RandomTitle(Npc npc, int tp = -1)
        {
            string prix = string.Empty, sfix = string.Empty;
            // The prefix is generic, from row 1 of NormalPrefix, on a 40% roll or whenever the NPC
            // has no Gong. Otherwise it comes from the ElementPrefix row for the Gong's element,
            // so ElementKind 0 reads row 1.
            if (World.RandomRate(0.4f) || npc.PropertyMgr.Practice.Gong == null)
            {
                KTabObject pre = GetTitleCache("NormalPrefix");
                string[] _s_ = pre.GetValue<string>(1, 1).Split(',');
                // The random index starts at 1, so entry 0 of the split cell is not picked here.
                prix = _s_[World.RandomRange(1, _s_.Length)];
            }
            else
            {
                KTabObject pre = GetTitleCache("ElementPrefix");
                string[] _s_ = pre.GetValue<string>((int)npc.PropertyMgr.Practice.Gong.ElementKind + 1, 1).Split(',');
                prix = _s_[World.RandomRange(1, _s_.Length)];
            }

            // The fabao suffix applies only on a 30% roll, only when tp was not given, and only
            // when the NPC's attack fabao has an OitemDef. Its FabaoSuffix list is picked from
            // index 0, unlike the table cells.
            if (World.RandomRate(0.3f) && tp == -1 && npc.GetEquip(g_emEquipType.AtkFabao) != null && npc.GetEquip(g_emEquipType.AtkFabao).Fabao.OitemDef != null)
            {
                string[] _s_ = npc.GetEquip(g_emEquipType.AtkFabao).Fabao.OitemDef.Item.FabaoSuffix.Split(',');
                sfix = _s_[World.RandomRange(0, _s_.Length)];
            }
            else
            {
                // When no type was requested, one of the table-based suffix sources is chosen at
                // random.
                if (tp == -1)
                    tp = World.RandomRange(0, 5);
                string[] _s_ = null;
                switch (tp)
                {
                    case 0:
                        // Pairs of (SkillPrefix row, skill level) for five skills. After the
                        // descending sort, items[0] is the strongest skill. Example: Fabao 12 and
                        // FightSkill 30, with the others lower, leads to row 2.
                        List<int[]> items = new List<int[]>() { new int[] { 1, npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Fabao) },
                    new int[] { 2, npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.FightSkill) },
                    new int[] { 3, npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Barrier) },
                    new int[] { 4, npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Medicine) },
                    new int[] { 5, npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Manual) } };
                        items.Sort(delegate (int[] a, int[] b)
                        {
                            return b[1].CompareTo(a[1]);//value越大排名越靠前
                        });
                        // If even the best skill is below 10, the whole title is rebuilt with a
                        // type drawn from 1 upward. That call does not enter the skill branch or
                        // the fabao branch, and it rolls a fresh prefix too.
                        if (items[0][1] < 10) return RandomTitle(npc, World.RandomRange(1, 5));
                        KTabObject ss = GetTitleCache("SkillPrefix");
                        _s_ = ss.GetValue<string>(items[0][0], 1).Split(',');
                        break;
                    case 1:
                        KTabObject gs = GetTitleCache("GongStageSuffix");
                        // The row is the Gong stage level plus one, so stage 0 reads row 1.
                        _s_ = gs.GetValue<string>((int)npc.PropertyMgr.Practice.GongStateLevel + 1, 1).Split(',');
                        break;
                    case 2:
                        // Male NPCs use rows 1-4 and every other sex uses rows 5-8. If the 80%
                        // roll fails, the base row is used. If it passes, a prestige rank above 1
                        // adds 2, below -1 adds 3, and anything else adds 1. Example: a female NPC
                        // whose school rank is 3 reads row 7.
                        int index = npc.Sex == g_emNpcSex.Male ? 1 : 5;
                        if (World.RandomRate(0.8f))
                        {
                            var jj = (int)SchoolGlobleMgr.Instance.GetSchoolPrestigeRank(npc.GetSchoolID());
                            if (jj > 1)
                                index += 2;
                            else if (jj < -1)
                                index += 3;
                            else
                                index += 1;
                        }
                        KTabObject ssf = GetTitleCache("SexPrefix");
                        _s_ = ssf.GetValue<string>(index, 1).Split(',');
                        break;
                    default:
                        KTabObject sso = GetTitleCache("NormalSuffix");
                        _s_ = sso.GetValue<string>(1, 1).Split(',');
                        break;
                }

                // The suffix is set only when the cell splits into at least two entries, because
                // index 0 is skipped. Otherwise sfix stays empty and the title is the prefix
                // alone.
                if (_s_ != null && _s_.Length > 1)
                {
                    sfix = _s_[World.RandomRange(1, _s_.Length)];
                }
            }
            return prix + sfix;
        }

        /// <summary>
        /// value[1] holds the rank cached by GetNpcHotRank: 0 is the top contributor and 999 marks
        /// an entry that has not been ranked yet.
        /// </summary>
        Dictionary<int, int[]> HotNpc = new Dictionary<int, int[]>();//value[0]总贡献,用贡献用户优先刷出来
        /// <summary>
        /// Scratch list of (id, total) pairs, reused on every rank rebuild.
        /// </summary>
        List<int[]> ranktemp = new List<int[]>();
        /// <summary>
        /// Frame number of the last rank rebuild; GetNpcHotRank compares it with
        /// World.Instance.FrameCount.
        /// </summary>
        int lastrank = 0;//每帧刷新排名
        /// <summary>
        /// Adds v to the NPC's total, creating an entry with rank 999 if the id is new. The debug
        /// log calls GetNpcHotRank, which rebuilds the ranks if this frame has not done so already.
        /// </summary>
        public void AddNpcHotPoint(int id, int v)
        {
            if (this.HotNpc.ContainsKey(id))
                HotNpc[id][0] += v;
            else
                HotNpc.Add(id, new int[] { v, 999 });
            HotTol += v;
            KLog.Dbg("HotValue:{0}={1}", id, GetNpcHotRank(id));
        }
        /// <summary>
        /// Ranks are rebuilt at most once per frame: every total is copied, sorted in descending
        /// order, and each entry's value[1] is set to its position. Example: totals {7:50, 3:20,
        /// 9:80} give id 9 rank 0, id 7 rank 1 and id 3 rank 2. Points added later in the same
        /// frame do not move any rank until the next frame. An unknown id returns 999.
        /// </summary>
        public int GetNpcHotRank(int id)
        {
            if (lastrank != World.Instance.FrameCount)
            {
                ranktemp.Clear();
                foreach (var item in HotNpc)
                {
                    ranktemp.Add(new int[] { item.Key, item.Value[0] });
                }
                ranktemp.Sort(delegate (int[] i1, int[] i2)
                {
                    return i2[1].CompareTo(i1[1]);
                });
                for (int i = 0; i < ranktemp.Count; i++)
                {
                    HotNpc[ranktemp[i][0]][1] = i;
                }
                lastrank = World.Instance.FrameCount;
            }

            int[] s = null;
            if (!HotNpc.TryGetValue(id, out s)) return 999;
            return s[1];
        }
        /// <summary>
        /// Matches LastName followed directly by FristName, with no separator, plus the given sex
        /// and an IsHide below 2. Returns the first match in dictionary order, or null.
        /// </summary>
        public ReincarnateData GetReincarnateDataByName(string name, g_emNpcSex sex)
        {
            foreach (var item in Reincarnates)
            {
                if (item.Value.LastName + item.Value.FristName == name && item.Value.Sex == sex && item.Value.IsHide < 2)
                {
                    return item.Value;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns null when no entry has that ID.
        /// </summary>
        public ReincarnateData GetReincarnateDataByID(int id)
        {
            ReincarnateData d = null;
            Reincarnates.TryGetValue(id, out d);
            return d;
        }
        /// <summary>
        /// Starts at a random entry and scans every entry once, wrapping back to the start. Returns
        /// the first entry with IsHide 0 or less; when nosee is set, entries that World reports as
        /// seen are skipped too. Returns null when none qualifies. Example: with 5 entries and end
        /// = 3, the scan checks entries 3, 4, 5, 1, 2.
        /// </summary>
        public ReincarnateData RandomReincarnateData(bool nosee = false)
        {
            var it = Reincarnates.GetEnumerator();
            int end = World.RandomRange(1, Reincarnates.Count + 1);
            for (int i = 0; i < end; i++)
            {
                it.MoveNext();
            }

            for (int i = 0; i < Reincarnates.Count; i++)
            {
                var item = it.Current;
                if (!nosee || !World.Instance.CheckReincarnateSee(item.Key))
                {
                    if (item.Value.IsHide <= 0)
                    {
                        return item.Value;
                    }
                }
                // At the end of the dictionary the enumerator is restarted and moved onto the
                // first entry, so the scan wraps around.
                if (!it.MoveNext())
                {
                    it = Reincarnates.GetEnumerator();
                    it.MoveNext();
                }
            }
            return null;
        }
        /// <summary>
        /// Reads every *.txt table under Settings/Npc/Reincarnate, with language overrides. Data
        /// rows start at row 3 and rows with ID 0 are skipped. A row that throws while parsing is
        /// logged with its file and row number and left out.
        /// </summary>
        void InitReincarnateData()
        {
            Reincarnates.Clear();
            ModsMgr.Instance.LoadTableLanguageOveride("Settings/Npc/Reincarnate", delegate (KTabObject tab, int flag, string filepath)
            {
                for (int i = 3; i <= tab.Row; i++)
                {
                    try
                    {
                        ReincarnateData rc = new ReincarnateData();
                        rc.ID = tab.GetValue<int>(i, "ID");
                        if (rc.ID == 0)
                            continue;
                        rc.Age = tab.GetValue<int>(i, "Age");
                        rc.BackStory1 = tab.GetValue<int>(i, "BackStory1");
                        rc.BackStory2 = tab.GetValue<int>(i, "BackStory2");
                        rc.BackStory3 = tab.GetValue<int>(i, "BackStory3");
                        rc.ClothesStuff = tab.GetValue<string>(i, "ClothesStuff");
                        rc.Desc = tab.GetValue<string>(i, "Desc");
                        rc.BodyType = tab.GetValue<g_emNpcBodyType>(i, "BodyType", g_emNpcBodyType.None);
                        rc.FristName = tab.GetValue<string>(i, "FristName");
                        rc.Hair = tab.GetValue<int>(i, "Hair");
                        rc.Beard = tab.GetValue<int>(i, "Beard");
                        rc.IsHide = tab.GetValue<int>(i, "IsHide");
                        rc.BodyColor = tab.GetValue<int>(i, "BodyColor", -1);
                        rc.LastName = tab.GetValue<string>(i, "LastName");
                        rc.Sex = tab.GetValue<g_emNpcSex>(i, "Sex", g_emNpcSex.None);

                        int index = 1;
                        rc.Features = new List<string>();
                        // Feature1, Feature2 and so on are read until the next numbered column
                        // does not exist. Empty cells are skipped, so a gap does not end the list.
                        while (tab.GetColumnNumber("Feature" + index) > 0)
                        {
                            string feature = tab.GetValue<string>(i, "Feature" + index);
                            index++;
                            if (!string.IsNullOrEmpty(feature)) rc.Features.Add(feature);
                        }

                        index = 1;
                        rc.Experiences = new List<string>();
                        while (tab.GetColumnNumber("Experience" + index) > 0)
                        {
                            string experience = tab.GetValue<string>(i, "Experience" + index);
                            index++;
                            if (!string.IsNullOrEmpty(experience)) rc.Experiences.Add(experience);
                        }

                        index = 1;
                        rc.Relations = new Dictionary<int, string>();
                        while (tab.GetColumnNumber("Relation" + index) > 0)
                        {
                            string relation = tab.GetValue<string>(i, "Relation" + index);
                            index++;
                            if (!string.IsNullOrEmpty(relation))
                            {
                                // Relation cells have the form 'id|name'. int.Parse throws on a
                                // bad id, and a repeated id within one row makes Dictionary.Add
                                // throw. Either way the whole row is dropped through the catch.
                                var kk = relation.Split('|');
                                int tmpid = int.Parse(kk[0]);
                                rc.Relations.Add(tmpid, kk[1]);
                            }
                        }
                        // Indexer assignment lets a later file replace an entry with the same ID.
                        Reincarnates[rc.ID] = rc;
                    }
                    catch (Exception e)
                    {
                        KLog.Err(filepath + "\nROW:" + i + "\n" + e.ToString());
                    }
                }
            }
            , "*.txt");
            KLog.Dbg("Load Reincarnates Count:" + Reincarnates.Count);
        }
        /// <summary>
        /// Each race's BaseP name/value list is copied into BaseProperties, where a repeated name
        /// keeps its last value, and BaseP is then set to null. Language text is applied only after
        /// every XML file has been merged.
        /// </summary>
        void InitRaceDefs()
        {
            ModsMgr.Instance.LoadXmlDefs<RaceDefs>("Settings/Npc/Race", delegate (RaceDefs races, int flag)
            {
                foreach (RaceDef race in races.Defs)
                {
                    race.BaseProperties = new Dictionary<string, string>();
                    foreach (var prop in race.BaseP)
                    {
                        race.BaseProperties[prop.Name] = prop.Value;
                    }
                    race.BaseP = null;
                    this.m_mapRaceDefs[race.Name] = race;
                }
            }
            , "*.xml");
            ModsMgr.Instance.DoXmlDefsLanguage<RaceDef>("Settings/Npc/Race", m_mapRaceDefs);
        }

        void InitBodyDefs()
        {
            ModsMgr.Instance.LoadXmlDefs<BodyDefs>("Settings/Npc/Body", delegate (BodyDefs races, int flag)
            {
                foreach (BodyDef body in races.Defs)
                {
                    this.m_mapBodyDefs[body.Name] = body;
                }
            }
            , "*.xml");
            ModsMgr.Instance.DoXmlDefsLanguage<BodyDef>("Settings/Npc/Body", m_mapBodyDefs);
        }

        /// <summary>
        /// Both maps are cleared first. ReadBackstory loads the data columns, then
        /// ReadBackstoryWord lays localized Name and Desc over them. The second pass only touches
        /// IDs the first pass already loaded.
        /// </summary>
        void InitBackstories()
        {
            m_mapBackstories.Clear();
            m_mapID2Story.Clear();
            ModsMgr.Instance.LoadTable("Settings/Npc/Backstories", ReadBackstory);
            ModsMgr.Instance.LoadTableLanguage("Settings/Npc/Backstories", ReadBackstoryWord);
            KLog.Dbg("Load Backstoriy Count:" + m_mapID2Story.Count);
        }
        /// <summary>
        /// Base-property columns are named after enum values 0-4, and skill columns after skill
        /// types 1-15. A skill cell holds 'level' or 'level,love'; an empty cell or an empty level
        /// leaves the defaults in place. Features come from columns F1 to F6.
        /// </summary>
        void ReadBackstory(KTabObject tab, int flag, string filepath)
        {
            for (int i = 3; i <= tab.Row; i++)
            {
                try
                {
                    NpcBackstoryData da = new NpcBackstoryData();
                    da.ID = tab.GetValue<int>(i, "ID");
                    if (da.ID == 0) continue;
                    da.Race = tab.GetValue<string>(i, "Race");
                    da.Grades = tab.GetValue<g_emBackstoryGrades>(i, "Grades", g_emBackstoryGrades.Childhood);
                    da.Sex = tab.GetValue<g_emNpcSex>(i, "Sex", g_emNpcSex.None);
                    da.Name = tab.GetValue<string>(i, "Name");
                    da.Desc = tab.GetValue<string>(i, "Desc");
                    da.BeginYear = tab.GetValue<int>(i, "BeginYear");
                    da.NotJoinGameStart = tab.GetValue<int>(i, "NotJoinGameStart") > 0;
                    for (int j = 0; j < 5; j++)
                        da.BaseProperty[j] = tab.GetValue<int>(i, ((g_emNpcBasePropertyType)j).ToString());
                    for (int j = 1; j < 16; j++)
                    {
                        var s = tab.GetValue<string>(i, ((g_emNpcSkillType)j).ToString());
                        if (string.IsNullOrEmpty(s)) continue;
                        var k = s.Split(',');
                        if (string.IsNullOrEmpty(k[0])) continue;
                        da.SkillLevel[j] = int.Parse(k[0]);
                        if (k.Length > 1) da.SkillLove[j] = int.Parse(k[1]);
                    }
                    for (int j = 0; j < 6; j++)
                        da.Features[j] = tab.GetValue<string>(i, "F" + (j + 1));

                    // A race's grade dictionary and a grade's list are created the first time a
                    // row needs them.
                    Dictionary<g_emBackstoryGrades, List<NpcBackstoryData>> d;
                    if (!m_mapBackstories.TryGetValue(da.Race, out d))
                    {
                        d = new Dictionary<g_emBackstoryGrades, List<NpcBackstoryData>>();
                        m_mapBackstories[da.Race] = d;
                    }
                    List<NpcBackstoryData> list;
                    if (!d.TryGetValue(da.Grades, out list))
                    {
                        list = new List<NpcBackstoryData>();
                        d[da.Grades] = list;
                    }
                    // Rows with a negative BeginYear are still reachable by ID through GetStory,
                    // but GetRandomStory never returns them.
                    if (da.BeginYear >= 0)
                        list.Add(da);

                    m_mapID2Story[da.ID] = da;
                }
                catch (Exception e)
                {
                    KLog.Err(filepath + "\nROW:" + i + "\n" + e.ToString());
                }
            }
        }
        /// <summary>
        /// Rows whose ID is 0 or not yet loaded are ignored. Only Name and Desc are overwritten.
        /// </summary>
        void ReadBackstoryWord(KTabObject tab, int index, string file)
        {
            for (int i = 3; i <= tab.Row; i++)
            {
                int id = tab.GetValue<int>(i, "ID");
                if (id == 0) continue;
                NpcBackstoryData da;
                if (m_mapID2Story.TryGetValue(id, out da))
                {
                    da.Name = tab.GetValue<string>(i, "Name");
                    da.Desc = tab.GetValue<string>(i, "Desc");
                }
            }
        }
        /// <summary>
        /// A later definition with the same name replaces the earlier one. The count is logged
        /// after language text has been applied.
        /// </summary>
        void InitDamages()
        {
            m_mapDamageDefs.Clear();
            ModsMgr.Instance.LoadXmlDefs<NpcDamageDefs>("Settings/Npc/Damages", delegate (NpcDamageDefs damages, int flag)
               {
                   foreach (var damage in damages.Defs)
                   {
                       if (!m_mapDamageDefs.ContainsKey(damage.Name))
                           m_mapDamageDefs.Add(damage.Name, damage);
                       else
                           m_mapDamageDefs[damage.Name] = damage;
                   }
               }
               , "*.xml");
            ModsMgr.Instance.DoXmlDefsLanguage<NpcDamageDef>("Settings/Npc/Damages", m_mapDamageDefs);
            KLog.Dbg("Load Damage Count:" + m_mapDamageDefs.Count);
        }
        /// <summary>
        /// Moods are merged by name like the other tables. Any mood with a HappenChance above zero
        /// is also appended to m_lisRandomMoods, in load order.
        /// </summary>
        void InitMoodDefs()
        {
            ModsMgr.Instance.LoadXmlDefs<NpcMoodDefs>("Settings/Npc/Moods", delegate (NpcMoodDefs moods, int flag)
               {
                   foreach (var mood in moods.Defs)
                   {
                       if (!m_mapMoodDefs.ContainsKey(mood.Name))
                           m_mapMoodDefs.Add(mood.Name, mood);
                       else
                       {
                           m_mapMoodDefs[mood.Name] = mood;
                           m_lisRandomMoods.Remove(mood);
                       }
                       if (mood.HappenChance > 0)
                           m_lisRandomMoods.Add(mood);
                   }
               }
               , "*.xml");
            ModsMgr.Instance.DoXmlDefsLanguage<NpcMoodDef>("Settings/Npc/Moods", m_mapMoodDefs);
            KLog.Dbg("Load Mood Count:" + m_mapMoodDefs.Count);
        }
        void InitRelationDefs()
        {
            ModsMgr.Instance.LoadXmlDefs<NpcRelationDefs>("Settings/Npc/Relation", delegate (NpcRelationDefs defs, int flag)
            {
                foreach (var def in defs.Defs)
                {
                    this.m_mapRelationDefs[def.Name] = def;
                }
            }
            , "*.xml");
            ModsMgr.Instance.DoXmlDefsLanguage<NpcRelationDef>("Settings/Npc/Relation", m_mapRelationDefs);
        }

        void InitFavourDefs()
        {
            ModsMgr.Instance.LoadXmlDefs<NpcFavourDefs>("Settings/Npc/Favour", delegate (NpcFavourDefs defs, int flag)
            {
                foreach (var def in defs.Defs)
                {
                    this.m_mapFavourDefs[def.Name] = def;
                }
            }
            , "*.xml");
            ModsMgr.Instance.DoXmlDefsLanguage<NpcFavourDef>("Settings/Npc/Favour", m_mapFavourDefs);
        }
        /// <summary>
        /// Stops the NPC's job and unequips everything, then generates a template NPC from the same
        /// race and seed. A reincarnated NPC (Reaincarnate above 0) keeps its sex, prefix and
        /// suffix names and ComeNpc; any other NPC gets a random sex. npc.Reborn takes its new
        /// state from the template, which is then removed from ThingMgr. Finally the NPC becomes a
        /// Worker, school counts and messages are refreshed, and it starts a 5-second idle job.
        /// </summary>
        public void RebornNpc(Npc npc, bool memery = false)
        {
            npc.JobEngine.InterruptJob(string.Empty, false);
            npc.Equip.UnEquipAll(true);
            Npc newnpc = null;
            if (npc.Reaincarnate > 0)
            {
                newnpc = NpcRandomMechine.RandomNpc(npc.Race.Name, npc.Sex, npc.Seed, null, npc.PropertyMgr.PrefixName, npc.PropertyMgr.SuffixName, npc.ComeNpc, 0);
            }
            else
            {
                newnpc = NpcRandomMechine.RandomNpc(npc.Race.Name, g_emNpcSex.None, npc.Seed, null, null, null, false, 0);
            }
            // These flags are captured before Reborn, so the later steps use the NPC's state from
            // before rebirth. isvistor is true for player NPCs that are not visitors.
            bool isvistor = npc.IsPlayerThing && !npc.IsVistor;
            bool moneyvisitor = npc.IsVistor;
            bool isdisciple = npc.IsDisciple;
            npc.Reborn(newnpc, memery);
            ThingMgr.Instance.RemoveThing(newnpc, false, false);
            if (isvistor && npc.Race.RaceType == g_emNpcRaceType.Wisdom)
            {
                npc.ChangeRank(g_emNpcRank.Worker, true, false, true);
            }
            else
            {
                if (moneyvisitor)
                {
                    // NPCs that were visitors get SysVistorModifier with a Duration of 60 before
                    // the rank change.
                    npc.AddModifier("SysVistorModifier", 1).Duration = 60.0f;
                }
                npc.ChangeRank(g_emNpcRank.Worker, true, false, true);
            }
            if (npc.view != null)
            {
                npc.view.needUpdateMod = true;
            }
            // Only NPCs that were player disciples and not visitors are removed from the school
            // records. The school count is refreshed in every case.
            if (isdisciple && isvistor) SchoolMgr.Instance.UpdateNpcRemove(npc, true);
            SchoolMgr.Instance.UpdateCount();
            // Messages about this NPC are cleared through whichever message system is active.
            if (MessageMgr.UseOldMessage)
                MsgMgr.Instance.RemoveMsgByThing(npc);
            else npc.InvokeMessageRemoveEven();
            npc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobIdle", null, 5.0f, "dazuo", TFMgr.Get("重生")));
        }
        void InitNpcStoryDefs()
        {
            ModsMgr.Instance.LoadXmlDefs<NpcStoryDefs>("Settings/NpcStories", delegate (NpcStoryDefs defs, int flag)
            {
                foreach (var def in defs.Defs)
                {
                    this.m_mapNpcStoryDefs[def.Name] = def;
                }
            }
            , "*.xml");
            ModsMgr.Instance.DoXmlDefsLanguage<NpcStoryDef>("Settings/NpcStories", m_mapNpcStoryDefs);
        }

        /// <summary>
        /// Returns null when the race lacks the needed generator: the prefix table for prefixes, or
        /// the suffix table matching the sex. Sex None uses the male suffix table. GetRaceDef
        /// asserts that the race exists. All sexes share one prefix table under '&lt;race&gt;_P';
        /// suffix tables use '&lt;race&gt;&lt;sex&gt;_S', for example 'HumanFemale_S'. Each table
        /// is opened once and then served from m_mapNameNamePool.
        /// </summary>
        KTabObject GetNpcNameTabObject(string race, g_emNpcSex sex, bool prefix = true)
        {
            RaceDef def = this.GetRaceDef(race);
            if (sex == g_emNpcSex.Male || sex == g_emNpcSex.None)
            {
                if (!prefix && string.IsNullOrEmpty(def.NameGeneratorMaleSuffix))
                    return null;
            }
            if (sex == g_emNpcSex.Female && !prefix && string.IsNullOrEmpty(def.NameGeneratorFemaleSuffix))
                return null;
            if (prefix && string.IsNullOrEmpty(def.NameGeneratorPrefix))
                return null;

            string key = string.Empty;
            if (prefix)
                key = def.Name + "_P";
            else
                key = def.Name + sex.ToString() + "_S";

            KTabObject tab = null;
            if (!this.m_mapNameNamePool.TryGetValue(key, out tab))
            {
                string tabname = string.Empty;
                if (prefix) tabname = def.NameGeneratorPrefix;
                else
                    tabname = (sex == g_emNpcSex.Female) ? def.NameGeneratorFemaleSuffix : def.NameGeneratorMaleSuffix;
                tab = ModsMgr.Instance.OpenTableLanguageOveride(string.Format("Settings/Display/NpcName/{0}", tabname), Encoding.UTF8);
                this.m_mapNameNamePool[key] = tab;
            }
            return tab;
        }

        /// <summary>
        /// Reads column 1 of a random row from 1 up to Row. Returns an empty string when the race
        /// has no prefix table.
        /// </summary>
        public string GetRandomPrefixName(string race, g_emNpcSex sex)
        {
            KTabObject tab = GetNpcNameTabObject(race, sex);
            if (tab == null) return string.Empty;
            return tab.GetValue<string>(World.RandomRange(1, tab.Row + 1), 1);
        }

        public string GetRandomSuffixName(string race, g_emNpcSex sex)
        {
            KTabObject tab = GetNpcNameTabObject(race, sex, false);
            if (tab == null) return string.Empty;
            return tab.GetValue<string>(World.RandomRange(1, tab.Row + 1), 1);
        }

        /// <summary>
        /// Rolls each candidate in list order and returns the first whose roll is at or below its
        /// HappenChance, so earlier moods win more often. Example: two moods at 0.5 give 0.5 for
        /// the first, 0.25 for the second, and 0.25 for no mood (null).
        /// </summary>
        public NpcMoodDef GetRandomMood()
        {
            for (int i = 0; i < this.m_lisRandomMoods.Count; i++)
            {
                if (World.RandomRange(0.0f, 1.0f) <= this.m_lisRandomMoods[i].HappenChance)
                {
                    return this.m_lisRandomMoods[i];
                }
            }

            return null;
        }

        public NpcBackstoryData GetStory(int id)
        {
            NpcBackstoryData da;
            m_mapID2Story.TryGetValue(id, out da);
            return da;
        }
        /// <summary>
        /// Scratch buffer reused by GetRandomStory; each call overwrites its contents.
        /// </summary>
        List<NpcBackstoryData> datas = new List<NpcBackstoryData>();
        /// <summary>
        /// Returns null when the race or grade has no list. Otherwise keeps the stories whose Sex
        /// is None or equals sex, drops NotJoinGameStart stories when gamestart is set, and picks
        /// one of the rest at random. Because &amp;&amp; binds tighter than ||, the skip condition
        /// reads as (gamestart and NotJoinGameStart) or a sex mismatch.
        /// </summary>
        public NpcBackstoryData GetRandomStory(g_emBackstoryGrades grades, g_emNpcSex sex, string race, bool gamestart = false)
        {
            Dictionary<g_emBackstoryGrades, List<NpcBackstoryData>> d;
            if (!m_mapBackstories.TryGetValue(race, out d)) return null;
            List<NpcBackstoryData> storylist;
            if (!d.TryGetValue(grades, out storylist) || storylist.Count == 0) return null;
            datas.Clear();
            foreach (var item in storylist)
            {
                if (gamestart && item.NotJoinGameStart || item.Sex != g_emNpcSex.None && sex != item.Sex)
                    continue;
                datas.Add(item);
            }
            if (datas.Count > 0)
                return datas[World.RandomRange(0, datas.Count)];
            return null;
        }

        /// <summary>
        /// Asserts that the name exists. On first access the definition is merged with its Parent,
        /// resolved recursively, or with BodyDef._Base when it has no parent. The result is marked
        /// _Init so later calls skip the merge. GetRelationDef, GetDamageDef, GetRaceDef,
        /// GetMoodDef and GetFavourDef below follow the same pattern.
        /// </summary>
        public BodyDef GetBodyDef(string name)
        {
            GException.G_Assert(this.m_mapBodyDefs.ContainsKey(name), name);

            BodyDef body = this.m_mapBodyDefs[name];
            if (!body._Init)
            {
                BodyDef parent = BodyDef._Base;

                if (!string.IsNullOrEmpty(body.Parent))
                    parent = GetBodyDef(body.Parent);

                body = GameUlt.InheritClass<BodyDef>(body, parent);
                body._Init = true;
            }

            return body;
        }

        /// <summary>
        /// Same lazy parent merge as GetBodyDef. RandomRelation calls this for every relation it
        /// considers.
        /// </summary>
        public NpcRelationDef GetRelationDef(string name)
        {
            GException.G_Assert(this.m_mapRelationDefs.ContainsKey(name), name);

            NpcRelationDef data = this.m_mapRelationDefs[name];
            if (!data._Init)
            {
                NpcRelationDef parent = NpcRelationDef._Base;

                if (!string.IsNullOrEmpty(data.Parent))
                    parent = GetRelationDef(data.Parent);

                data = GameUlt.InheritClass<NpcRelationDef>(data, parent);
                data._Init = true;
            }

            return data;
        }

        /// <summary>
        /// Same lazy parent merge, falling back to NpcDamageDef._Base.
        /// </summary>
        public NpcDamageDef GetDamageDef(string name)
        {
            GException.G_Assert(this.m_mapDamageDefs.ContainsKey(name), name);

            NpcDamageDef data = this.m_mapDamageDefs[name];
            if (!data._Init)
            {
                NpcDamageDef parent = NpcDamageDef._Base;

                if (!string.IsNullOrEmpty(data.Parent))
                    parent = GetDamageDef(data.Parent);

                data = GameUlt.InheritClass<NpcDamageDef>(data, parent);
                data._Init = true;
            }

            return data;
        }

        /// <summary>
        /// Same lazy parent merge. GetNpcNameTabObject calls this, so an unknown race fails the
        /// assert there as well.
        /// </summary>
        public RaceDef GetRaceDef(string name)
        {
            GException.G_Assert(this.m_mapRaceDefs.ContainsKey(name), name);

            RaceDef race = this.m_mapRaceDefs[name];

            if (!race._Init)
            {
                RaceDef parent = RaceDef._Base;

                if (!string.IsNullOrEmpty(race.Parent))
                    parent = GetRaceDef(race.Parent);

                race = GameUlt.InheritClass<RaceDef>(race, parent);
                race._Init = true;
            }
            return race;
        }

        /// <summary>
        /// Same lazy parent merge, falling back to NpcMoodDef._Base.
        /// </summary>
        public NpcMoodDef GetMoodDef(string name)
        {
            GException.G_Assert(this.m_mapMoodDefs.ContainsKey(name), name);

            NpcMoodDef data = this.m_mapMoodDefs[name];
            if (!data._Init)
            {
                NpcMoodDef parent = NpcMoodDef._Base;

                if (!string.IsNullOrEmpty(data.Parent))
                    parent = GetMoodDef(data.Parent);

                data = GameUlt.InheritClass<NpcMoodDef>(data, parent);
                data._Init = true;
            }

            return data;
        }

        /// <summary>
        /// Same lazy parent merge, falling back to NpcFavourDef._Base.
        /// </summary>
        public NpcFavourDef GetFavourDef(string name)
        {
            GException.G_Assert(this.m_mapFavourDefs.ContainsKey(name), name);

            NpcFavourDef data = this.m_mapFavourDefs[name];
            if (!data._Init)
            {
                NpcFavourDef parent = NpcFavourDef._Base;

                if (!string.IsNullOrEmpty(data.Parent))
                    parent = GetFavourDef(data.Parent);

                data = GameUlt.InheritClass<NpcFavourDef>(data, parent);
                data._Init = true;
            }

            return data;
        }

        /// <summary>
        /// Unlike the other lookups, a missing name logs a warning and returns null instead of
        /// asserting; TriggerNpcStory returns early on that null.
        /// </summary>
        public NpcStoryDef GetNpcStoryDef(string name)
        {
            NpcStoryDef data = null;
            if (!this.m_mapNpcStoryDefs.TryGetValue(name, out data))
            { KLog.Warn("CantFind NpcStory :" + name); return data; }

            if (!data._Init)
            {
                NpcStoryDef parent = NpcStoryDef._Base;

                if (!string.IsNullOrEmpty(data.Parent))
                    parent = GetNpcStoryDef(data.Parent);

                data = GameUlt.InheritClass<NpcStoryDef>(data, parent);
                data._Init = true;
            }

            return data;
        }

        /// <summary>
        /// Walks the relation defs in dictionary order and returns the first that passes every
        /// filter and a rate roll, or null. A def passes when AutoGentrate is on, npc2's age fits,
        /// the sexes are opposite where required, it is not Parent for a reincarnated npc or Child
        /// for a reincarnated npc2, and npc2 holds none of its BanRelation entries.
        /// </summary>
        public NpcRelationDef RandomRelation(Npc npc, Npc npc2, float rate = 1.0f)
        {
            foreach (var relation in this.m_mapRelationDefs)
            {
                NpcRelationDef def = this.GetRelationDef(relation.Key);

                if (def.AutoGentrate == 0)
                    continue;
                // npc2 must be at least AgeMin and within npc's age plus AgeOffsetMin to
                // AgeOffsetMax. Example: npc aged 30 with offsets 18 and 40 accepts an npc2 aged
                // 48 to 70.
                if (npc2.Age < def.AgeMin ||
                    npc2.Age < (npc.Age + def.AgeOffsetMin) ||
                    npc2.Age > (npc.Age + def.AgeOffsetMax))
                    continue;

                if (def.OppositeSex > 0)
                    if (npc.Sex == npc2.Sex)
                        continue;

                if (npc.Reaincarnate > 0)
                {
                    //轮回身父子等关系比较复杂，暂时不生成
                    if (def.Name == "Parent")
                        continue;
                }
                if (npc2.Reaincarnate > 0)
                {
                    //轮回身父子等关系比较复杂，暂时不生成
                    if (def.Name == "Child")
                        continue;
                }
                //互斥判断，如果已经存在互斥关系，false
                bool charge = false;
                if (def.BanRelation != null)
                {
                    foreach (string s in def.BanRelation)
                    {
                        if (npc2.PropertyMgr.RelationData.m_mapRelationShips.ContainsKey(s))
                        {
                            charge = true;
                            break;
                        }
                    }
                }
                if (charge) continue;

                // Relations in both directions are combined into rl1. When both exist, rl2 is
                // appended to the list returned for npc.
                var rl1 = npc.PropertyMgr.RelationData.GetRelationShip(npc2);
                var rl2 = npc2.PropertyMgr.RelationData.GetRelationShip(npc);
                if (rl1 == null) rl1 = rl2;
                else if (rl2 != null) rl1.AddRange(rl2);
                // FitRelation applies only when the pair already shares some relation. A lone
                // 'None' then rules the def out; otherwise one of the listed relations must be
                // present. Pairs with no existing relation skip this check.
                if (def.FitRelation != null && def.FitRelation.Count > 0 && rl1 != null && rl1.Count > 0)
                {
                    //fit判断，如果没有需要的有缘关系，false
                    if (def.FitRelation.Count == 1 && def.FitRelation[0] == "None")
                    {
                        continue;
                    }
                    for (int i = 0; i < def.FitRelation.Count; i++)
                    {
                        if (rl1.Contains(def.FitRelation[i]))
                        {
                            charge = true;
                            break;
                        }
                    }
                    if (!charge) continue;
                }

                //排他判断
                if (def.SingleType != NpcRelationDef.em_RelationSingleType.None)
                {
                    // Only allows the relation only when npc has none of this relation yet.
                    // SexOnly allows at most two, and allows a second only when its sex differs
                    // from npc2's.
                    var ids = npc.PropertyMgr.RelationData.GetRelationShipNpcs(def.Name);
                    if (ids != null)
                    {
                        if (def.SingleType == NpcRelationDef.em_RelationSingleType.Only && ids.Count > 0) continue;
                        if (def.SingleType == NpcRelationDef.em_RelationSingleType.SexOnly)
                        {
                            if (ids.Count == 2) continue;
                            if (ids.Count == 1 && ids[0].Sex == npc2.Sex) continue;
                        }
                    }
                }

                // The rate roll is made per def. A failed roll moves on to the next qualifying def
                // instead of ending the search.
                if (World.RandomRange(0.0f, 1.0f) > rate)
                    continue;

                return def;
            }

            return null;
        }

        /// <summary>
        /// Runs the deferred work check once, however many CheckWorkFree calls came since the last
        /// step.
        /// </summary>
        public override void Step(float dt)
        {
            if (NeedUpdateWorkFree)
            {
                NeedUpdateWorkFree = false;
                DoCheckWorkFree();
            }
        }
        /// <summary>
        /// Runs every story def in test mode with effects off, passing '&lt;name&gt;-OBJ' as obj,
        /// so all events of each story are parsed and logged.
        /// </summary>
        public void TestNpcStory(Npc me, Npc other)
        {
            foreach (var item in m_mapNpcStoryDefs)
            {
                KLog.Dbg("Begin Test:" + item.Key);
                TriggerNpcStory(item.Key, me, other, item.Key + "-OBJ", true, true);
            }
        }
        /// <summary>
        /// Rank 0 is always hot. A rank below a quarter of the entry count is hot with chance (1 -
        /// rank/count) * 0.4; for example, rank 3 of 20 gives (1 - 0.15) * 0.4 = 0.34. Any other
        /// rank is not hot.
        /// </summary>
        public bool IsHotNpc(int id)
        {
            int tp = GetNpcHotRank(id);
            if (tp == 0) return true;
            else if (tp < HotNpc.Count / 4)
                return World.RandomRate((1 - ((float)tp / HotNpc.Count)) * 0.4f);
            return false;
        }
        /// <summary>
        /// 好头目可以去xml里面修改几率等
        /// </summary>
        public void TriggerNpcStory(string name, Npc me, Npc other = null, string obj = null, bool noeffect = false, bool test = false)
        {
            if (GameMain.Instance.TeachMode)
                return;
            if (me.PropertyMgr.Practice.GodCount > 0 || me.HealthState == g_emNpcHealthState.Demon)
                return;
            if (me.Race.RaceType != g_emNpcRaceType.Wisdom) return;
            NpcStoryDef d = GetNpcStoryDef(name);
            if (d == null) return;
            if (!test && !World.RandomRate(d.Rate))
                return;
            if (d.Events == null || d.Events.Count == 0) return;
            try
            {
                bool ishotnpc = this.IsHotNpc(me.ID);
                float trate = 0;
                foreach (var item in d.Events)
                {
                    if (item.JustHot > 0 && !ishotnpc) continue;
                    if (item.Rank == g_emNpcRank.None || me.Rank == item.Rank)
                        trate += item.Rate;
                }
                // Weighted pick: key falls between 0 and the total rate, and the first event whose
                // running sum reaches key is chosen. Example: rates 2, 3 and 5 give a total of 10;
                // key 6.5 passes the sums 2 and 5 and selects the third event.
                float key = World.RandomRange(0.0f, trate);
                float value = 0;
                int index = 0;
                foreach (var item in d.Events)
                {
                    // In test mode these filters are skipped and every event runs, since the loop
                    // never breaks.
                    if (!test && item.Rank != g_emNpcRank.None && me.Rank != item.Rank)
                        continue;
                    if (!test && item.JustHot > 0 && !ishotnpc) continue;
                    value += item.Rate;
                    if (test || value >= key)
                    {
                        if (!noeffect && me.view != null)
                        { me.view.AddTalk(true); }

                        if (!string.IsNullOrEmpty(item.MapStory) && me.IsPlayerThing )
                        {//目前为防止误用，只有友方npc（玩家npc）才能触发
                            if (test)
                                MapStoryMgr.Instance.TestStory(item.MapStory, me, "_InNpcStory");
                            else MapStoryMgr.Instance.TriggerStorySelection(item.MapStory, me, "_InNpcStory");
                        }
                        if (!string.IsNullOrEmpty(item.Story))
                        {
                            string s = GMyUBB.inst.ParseStory(item.Story, me, other, obj);
                            // If the story text parses to empty, the Normal story is tried with
                            // the same arguments and this call ends. The name check stops Normal
                            // from retrying itself.
                            if (string.IsNullOrEmpty(s))
                            {
                                if (name != "Normal")
                                    TriggerNpcStory("Normal", me, other, obj, noeffect, test);
                                return;
                            }
                            // The parsed text is stored as a memory, tied to other's ID, or to 0
                            // when there is no other NPC.
                            me.AddMemery(s, other == null ? 0 : other.ID);
                            if (test) KLog.Dbg(index + ":" + s);
                        }
                        index++;
                        if (!test)
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                KLog.Err(e.ToString());
            }
        }
        /// <summary>
        /// Creates an empty NpcBase thing, places it at key and initializes it with the Human race.
        /// </summary>
        public Npc AddNpcTest(int key, Map map)
        {
            Npc npc = this.thingmgr.AddEmptyNpcThing("NpcBase");
            npc.SetPostion(key);
            npc.InitNpc(this.GetRaceDef("Human"));

            this.m_lisNpc.Add(npc);
            return npc;
        }
        /// <summary>
        /// Registers the NPC with ThingMgr at key on map, sets its camp before InitNpcReal runs,
        /// and tracks it in m_lisNpc.
        /// </summary>
        public Npc AddNpc(Npc npc, int key, Map map, g_emFightCamp camp = g_emFightCamp.None)
        {
            this.thingmgr.AddNpcThing(npc, key, map);
            npc.SetCamp(camp);
            npc.InitNpcReal();

            this.m_lisNpc.Add(npc);
            return npc;
        }
        /// <summary>
        /// Destroys the event helper if one exists and clears the static Instance.
        /// </summary>
        public override void Destroy()
        {
            if (this.npcEvent != null)
            {
                this.npcEvent.Destroy();
            }
            Instance = null;
        }
        /// <summary>
        /// Only sets the flag; the scan itself runs on the next Step.
        /// </summary>
        public void CheckWorkFree()
        {
            NeedUpdateWorkFree = true;
        }
        /// <summary>
        /// First collects every work kind, from OutFire up to value 16, that at least one eligible
        /// player NPC has enabled and not banned. An eligible NPC has AtG set, is a Worker, is not
        /// a visitor and can act. Each kind that nobody covers, apart from Xiulian, Rest and Clean,
        /// then adds a shortage line to the slot-0 main button message. An empty message means
        /// every kind is covered.
        /// </summary>
        void DoCheckWorkFree()
        {
            var npcs = World.Instance.map.Things.GetPlayerActiveNpcs();
            List<g_emBehaviourWorkKind> works = new List<g_emBehaviourWorkKind>();
            for (int i = 0; i < npcs.Count; i++)
            {
                var curnpc = npcs[i];
                if (!curnpc.AtG || curnpc.Rank != g_emNpcRank.Worker||curnpc.IsVistor)
                    continue;
                if (!curnpc.CanDoAction) continue;
                for (g_emBehaviourWorkKind kind = g_emBehaviourWorkKind.OutFire; (int)kind < 17; kind++)
                {
                    if (kind == g_emBehaviourWorkKind.Xiulian || kind == g_emBehaviourWorkKind.Rest)
                        continue;
                    // A kind already covered by an earlier NPC is not checked again.
                    if (works.Contains(kind)) continue;
                    if (!curnpc.JobEngine.CheckBehaviourEnable(kind) || curnpc.JobEngine.CheckBehaviourBan(kind))
                        continue;
                    works.Add(kind);
                }
            }
            string msg = string.Empty;
            for (g_emBehaviourWorkKind kind = g_emBehaviourWorkKind.OutFire; (int)kind < 17; kind++)
            {
                if (kind == g_emBehaviourWorkKind.Xiulian || kind == g_emBehaviourWorkKind.Rest || kind == g_emBehaviourWorkKind.Clean)
                    continue;
                if (!works.Contains(kind))
                    msg += string.Format(TFMgr.Get("[{0}]缺少人手\n"), GameDefine.GetWorkName(kind));
            }
            Wnd_GameMain.Instance.SetMainBntMsg(0, msg);
        }
    }
}
