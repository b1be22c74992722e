/*
 * Tracks one NPC's practice state: the GongDef it follows, its stage and bottleneck ("neck")
 * position, skill-tree experience and learned esotericas, its master/apprentice links, and the
 * tribulation cloud tied to Thunder and God necks. Init must run first with the owning Npc,
 * because nearly every member reads it through me. Progress enters through DoPractice or
 * AddResource and reaches AddPractice, which raises StageValue up to the next neck's location;
 * there TouchNeck is set and Step counts down, after which TryBrokenNeck rolls GetBrokenRate and
 * calls BrokenNeck or BrokenNeckFailed, and BrokenNeck may call UpgradeStage. Tree learning is
 * checked by CheckTreeUnitCanLearn and paid through GetTreeExpNeed and LearnTreeNode, which spend
 * TreeExp and raise DaoHang.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.Fight;
using XiaWorld.Modifier;
using XLua;

namespace XiaWorld
{
    /// <summary>
    /// Opt-in serialization: only members tagged JsonProperty are written to the save, so me,
    /// _Master, old_t, FiveBaseTol, TreeActived and AddSkills are rebuilt or reset at run time
    /// after a load.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [LuaCallCSharp(GenFlag.No)]
    public class NpcPractice
    {
        /// <summary>
        /// ID of this NPC's master, 0 for none. Reading Master resolves it lazily and sets it back
        /// to 0 once that NPC is no longer a disciple.
        /// </summary>
        [JsonProperty()] public int MasterID;

        /// <summary>
        /// IDs of NPCs accepted through ReceiveApprentice; stays null until the first one and is
        /// appended without a duplicate check.
        /// </summary>
        [JsonProperty] public List<int> ApprenticeList;
        /// <summary>
        /// Index into Gong.Stages; -1 means no stage yet, which CurStage, LogicStage and
        /// GongStateLevel report as null, 0 and None. ChangeGong sets it to -1 and then calls
        /// UpgradeStage, which moves it to 0.
        /// </summary>
        [JsonProperty] private int StageIndex = -1;
        /// <summary>
        /// Index in the current stage's Necks of the last neck reached, -1 before the first.
        /// AddPractice increments it when a neck is reached, UpgradeStage resets it, and
        /// BrokenNeckFailed steps it back when StageValue has dropped below that neck.
        /// </summary>
        [JsonProperty] public int NeckIndex = -1;
        [JsonProperty] public List<string> DanFormulas = new List<string>();
        [JsonProperty] public List<string> Magics = new List<string>();
        [JsonProperty] public List<string> Spells = new List<string>();
        /// <summary>
        /// Esoterica IDs learned outside the gong's own tree; null until AddEsotericaList first
        /// creates it, so every reader checks for null.
        /// </summary>
        [JsonProperty] public List<string> EsotericaList;

        /// <summary>
        /// Names of learned skill-tree units. A unit's def may name an Esoteriac, which then counts
        /// as learned for CanBeTeach and CheckIsLearnedEsoteric.
        /// </summary>
        [JsonProperty] public List<string> LearnedTree = new List<string>();

        [JsonProperty] public int ShieldID;

        /// <summary>
        /// Set when an Explore neck is reached (at least 100) and cleared to 0 whenever a neck is
        /// broken.
        /// </summary>
        [JsonProperty] public float StoryBroken;

        /// <summary>
        /// ID of the cloud fabao made by AddJieCloud, 0 for none. Each place that kills the cloud
        /// through CloudKillSelf also writes 0 here.
        /// </summary>
        [JsonProperty] public int JieCloudID;

        /// <summary>
        /// Progress toward the cap of 25000, changed only through AddZhuJi and only while
        /// LogicStage is 0; IsZhuJi is true at the cap.
        /// </summary>
        [JsonProperty]
        public float ZhuJiValue { get; private set; }

        /// <summary>
        /// Band (0, 1 or 2) last applied by AddZhuJi, kept so the band modifier is swapped only
        /// when the band actually changes.
        /// </summary>
        [JsonProperty] private int ZhujiLevel;

        [JsonProperty] public GongDef Gong { get; private set; }

        [JsonProperty] public float GodPenalty;

        /// <summary>
        /// Count of God necks survived without ascending. Any value above 0 makes GongStateLevel
        /// report God2, pauses the neck timer in Step while practicing, and makes BrokenNeck skip
        /// neck rewards.
        /// </summary>
        [JsonProperty] public int GodCount;

        /// <summary>
        /// Definition of the current stage, or null when there is no gong or StageIndex is still
        /// -1.
        /// </summary>
        public GongStage CurStage
        {
            get
            {
                if (Gong == null || StageIndex < 0)
                {
                    return null;
                }

                return Gong.Stages[StageIndex];
            }
        }

        /// <summary>
        /// Absolute progress inside the current stage. Change it only through SetStageValue so
        /// StageValueP keeps matching StageValue / CurStage.Value.
        /// </summary>
        [JsonProperty] public float StageValue { get; private set; }

        /// <summary>
        /// Fraction of the current stage completed; after a load, Init rebuilds StageValue from it
        /// and the stage's Value.
        /// </summary>
        [JsonProperty] public float StageValueP { get; private set; }

        /// <summary>
        /// True while the NPC sits at a neck. Positive practice is refused and CurNeck returns a
        /// neck only while this is set.
        /// </summary>
        [JsonProperty] public bool TouchNeck { get; private set; }

        /// <summary>
        /// Failed attempts at the current neck. FailedEffectBroken multiplies it into the success
        /// rate; breaking the neck or entering a new stage resets it to 0.
        /// </summary>
        [JsonProperty] public int NeckTryCount { get; private set; }

        [JsonProperty] public g_emPracticeBehaviourKind BehaviourKind { get; private set; }

        [JsonProperty] public float GoldLing { get; set; }

        /// <summary>
        /// Raised through AddResource; at 500 or more it breaks the current neck. BeginWorkBroken
        /// and WorkBrokenFinish both reset it to 0.
        /// </summary>
        [JsonProperty] public float UnderstandV { get; private set; }

        [JsonProperty] public float ExperiencV { get; private set; }

        /// <summary>
        /// Element picked when a God neck is reached or survived; AddJieCloud gives it priority
        /// over the contrary of the gong's element.
        /// </summary>
        [JsonProperty] public g_emElementKind GodElement;

        /// <summary>
        /// Practice change not yet applied. AddPractice banks every change here and applies the sum
        /// only once its magnitude reaches 0.1.
        /// </summary>
        [JsonProperty] private float addptemp;

        /// <summary>
        /// Time banked by Step while the NPC can't act; moved into TimeEnterNeck in chunks of at
        /// least 0.1 so the neck countdown stands still meanwhile.
        /// </summary>
        [JsonProperty] private float addNeckTtemp;

        /// <summary>
        /// AddPractice drops Practice mode to None when a neck is reached, and AddEsotericaExp
        /// drops Skill mode to None when an esoterica is finished.
        /// </summary>
        [JsonProperty]
        public g_emPracticeBehaviourKind PracticeMode { get; private set; }

        /// <summary>
        /// Skills CheckTreeActive tests for an affordable level-up; the same set UpdateSill holds,
        /// in a different order.
        /// </summary>
        private List<g_emNpcSkillType> AddSkills = new List<g_emNpcSkillType>()
        {
            g_emNpcSkillType.Medicine,
            g_emNpcSkillType.Manual,
            g_emNpcSkillType.Fabao,
            g_emNpcSkillType.FightSkill,
            g_emNpcSkillType.Barrier,
        };

        /// <summary>
        /// Place in the lineage. A root takes SchoolMgr's ApprenticeLevel + 1; Apprentice keeps the
        /// smaller of the current value and the master's rank + 1.
        /// </summary>
        [JsonProperty] public int MasterRank { get; private set; }

        /// <summary>
        /// Lineage path as digits. A root is "0", and Apprentice prefixes the master's flag with
        /// the master's apprentice count, so the second apprentice of a root gets "10".
        /// GetApprenticeIndex reads the first digit and GetApprenticeRelation compares two flags
        /// from their ends.
        /// </summary>
        [JsonProperty] public string MasterFlag { get; private set; }

        /// <summary>
        /// Set by MakeGold from the GoldDanLevel map; tree units with a GoldLevel require at least
        /// that value.
        /// </summary>
        [JsonProperty] public int GoldLevel { get; private set; }

        /// <summary>
        /// World.Instance.TolSecond when the current neck was entered. Countdowns are measured from
        /// it, and Step pushes it forward while the NPC can't act.
        /// </summary>
        [JsonProperty] public float TimeEnterNeck { get; private set; }

        /// <summary>
        /// Incremented by AddEsotericaList only for esotericas whose template has Hide of 0 or
        /// less.
        /// </summary>
        [JsonProperty] public int EsotercaCount { get; private set; }

        /// <summary>
        /// Spendable skill-tree experience; AddTreeExp never lets it drop below 0.
        /// </summary>
        [JsonProperty] public float TreeExp { get; private set; }

        /// <summary>
        /// Sum of the difficulties of everything learned through the tree or esotericas.
        /// GetTreeExpNeed grows with its square, so each unit learned makes the next one dearer.
        /// </summary>
        [JsonProperty] public int DaoHang { get; private set; }

        /// <summary>
        /// Not saved; recomputed by RefuseTreeActive.
        /// </summary>
        public bool TreeActived { get; private set; }
        /// <summary>
        /// Cache for Potential: the sum of the five base attributes, filled on first read while it
        /// is 0 and not saved, so a load recomputes it.
        /// </summary>
        private float FiveBaseTol;

        /// <summary>
        /// Cache for Master; Reborn and Init clear this field on apprentices so their next read
        /// looks the master up again.
        /// </summary>
        Npc _Master;

        /// <summary>
        /// Owning NPC, set by Init; nearly every method dereferences it.
        /// </summary>
        private Npc me;

        /// <summary>
        /// Countdown remainder from the previous Step, used to send the neck alert once when the
        /// remainder crosses 600. Not saved, so it starts at 0 each session.
        /// </summary>
        private float old_t;

        /// <summary>
        /// Resolves MasterID to an Npc once and caches it. A read can change state: if the master
        /// is found but no longer a disciple, both MasterID and the cache are cleared and null is
        /// returned.
        /// </summary>
        public Npc Master
        {
            get
            {
                if (MasterID == 0)
                {
                    return null;
                }

                if (_Master == null)
                {
                    _Master = ThingMgr.Instance.FindThingByID(MasterID) as Npc;
                }

                if (_Master != null)
                {
                    if (!_Master.IsDisciple)
                    {
                        MasterID = 0;
                        _Master = null;
                    }
                }

                return _Master;
            }
        }

        /// <summary>
        /// Level of the current stage, or 0 without a gong or before the first stage. Several
        /// stages may share a Level, which is why UpgradeStage loops over levels crossed.
        /// </summary>
        public int LogicStage
        {
            get
            {
                if (Gong == null || StageIndex == -1)
                {
                    return 0;
                }

                return Gong.Stages[StageIndex].Level;
            }
        }

        /// <summary>
        /// Switches to the named gong, grants a huge TreeExp and clears DaoHang and every learned
        /// unit; stage and neck state are left as they were.
        /// </summary>
        public void TEST_ResetTree(string gong)
        {
            Gong = PracticeMgr.Instance.GetGongDef(gong);
            TreeExp = 9999999.0f;
            DaoHang = 0;
            LearnedTree.Clear();
        }

        /// <summary>
        /// Drops this NPC's own master and detaches every apprentice by clearing their MasterID and
        /// cache. ApprenticeList itself is kept. Any tribulation cloud is removed.
        /// </summary>
        public void Reborn()
        {
            MasterID = 0;
            if (ApprenticeList != null)
            {
                foreach (int item in ApprenticeList)
                {
                    Npc npc = ThingMgr.Instance.FindThingByID(item) as Npc;
                    if (npc != null)
                    {
                        npc.PropertyMgr.Practice.MasterID = 0;
                        npc.PropertyMgr.Practice._Master = null;
                    }
                }
            }

            KillCloud();
        }

        /// <summary>
        /// True when the current or the next neck is a Thunder or God neck, the two kinds that come
        /// with a cloud.
        /// </summary>
        public bool HaveCloud()
        {
            GongStageNeck n1 = CurNeck, n2 = NextNeck;
            return (n1 != null && (n1.Kind == g_emGongBottleNeckType.God || n1.Kind == g_emGongBottleNeckType.Thunder)) ||
                   (n2 != null && (n2.Kind == g_emGongBottleNeckType.God || n2.Kind == g_emGongBottleNeckType.Thunder));
        }

        /// <summary>
        /// DaoHang plus the AbilityLvAddV property, floored at 0 and truncated to int;
        /// GetTreeExpNeed is built on it.
        /// </summary>
        public int GetDaoHang()
        {
            return (int)UnityEngine.Mathf.Max(0, DaoHang + me.GetProperty("AbilityLvAddV"));
        }

        /// <summary>
        /// False when the esoterica is already known, either directly in EsotericaList or through a
        /// learned tree unit whose def names it.
        /// </summary>
        public bool CanBeTeach(string name)
        {
            if (EsotericaList != null && EsotericaList.Contains(name))
            {
                return false;
            }

            foreach (string item in LearnedTree)
            {
                NpcSkillTreeDef tdef = PracticeMgr.Instance.SkillTree.GetDef(item);
                if (tdef != null)
                {
                    if (tdef.Esoteriac == name)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reverse of CanBeTeach for the same name, except that a null LearnedTree is tolerated
        /// here.
        /// </summary>
        public bool CheckIsLearnedEsoteric(string name)
        {
            if (EsotericaList != null)
            {
                var learn = EsotericaList.Contains(name);

                if (learn)
                {
                    return true;
                }
            }

            if (LearnedTree != null)
            {
                foreach (string item in LearnedTree)
                {
                    NpcSkillTreeDef tdef = PracticeMgr.Instance.SkillTree.GetDef(item);
                    if (tdef != null)
                    {
                        if (tdef.Esoteriac == name)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// With a 60% roll and a non-empty EsotericaList, returns a random entry from it; otherwise
        /// tries a random learned tree unit's Esoteriac. Returns null when both are empty, or when
        /// the roll fails and no tree unit is learned.
        /// </summary>
        public string RandomLearnedEsoteric()
        {
            if (EsotericaList != null && EsotericaList.Count > 0 && World.RandomRate(0.6f))
            {
                return EsotericaList[World.RandomRange(0, EsotericaList.Count)];
            }

            if (LearnedTree != null && LearnedTree.Count > 0)
            {
                NpcSkillTreeDef tdef =
                    PracticeMgr.Instance.SkillTree.GetDef(LearnedTree[World.RandomRange(0, LearnedTree.Count)]);
                if (tdef != null)
                {
                    return tdef.Esoteriac;
                }
            }

            return null;
        }

        /// <summary>
        /// Positive gains (unless immediate) are scaled by the MindState2TreeExp entry for the
        /// mind-state level and by IntelligenceSkillEXPConstant; costs pass through unscaled.
        /// TreeExp is clamped at 0 and the scaled amount is returned.
        /// </summary>
        public float AddTreeExp(float v, bool immediate = false)
        {
            if (v > 0 && !immediate)
            {
                v *= GameDefine.MindState2TreeExp[me.Needs.GetNeedLevel(g_emNeedType.MindState)] *
                     me.GetProperty("IntelligenceSkillEXPConstant");
            }

            TreeExp += v;
            if (TreeExp < 0)
            {
                TreeExp = 0;
            }

            // Tutorial step for player-owned non-visitor NPCs once TreeExp reaches 2000.
            if (World.Instance.NewBee)
                if (me.IsPlayerThing && !me.IsVistor)
                {
                    if (TreeExp >= 2000)
                        TeachMgr.Instance.FinishTask(22);
                }

            return v;
        }

        /// <summary>
        /// Cost of one unit of difficulty dif: dif * (400 + 2 * d * d) * (1 + event driver's
        /// TreeExpAddtion), with d from GetDaoHang. For dif 2, d 10 and no driver bonus: 2 * (400 +
        /// 200) = 1200.
        /// </summary>
        public float GetTreeExpNeed(int dif)
        {
            var daoHang = GetDaoHang();

            return (1f * dif) * (400 + 2 * daoHang * daoHang) * (1 + GameEventMgr.Instance.GetCurDriver().TreeExpAddtion);
        }

        /// <summary>
        /// Pays the unit's cost times expp (0 makes it free, as RandomTree uses), adds its
        /// esoterica's difficulty to DaoHang, records the unit and hands the esoterica to
        /// EsotericaMgr. No learnability checks are made here; callers use CheckTreeUnitCanLearn
        /// first.
        /// </summary>
        public void LearnTreeNode(NpcSkillTreeDef def, float expp = 1.0f, bool msg = true)
        {
            // Passed as a negative amount, so AddTreeExp does not scale it and clamps TreeExp at 0
            // if the cost exceeds what is held.
            AddTreeExp(-GetTreeExpNeed(def) * expp, false);
            EsotericaData esoterica = EsotericaMgr.Instance.GetSysEsoterica(def.Esoteriac);
            DaoHang += esoterica.Difficulty;
            LearnedTree.Add(def.Name);
            EsotericaMgr.Instance.EsotericaFinish(me, def.Esoteriac, msg, true);
        }

        /// <summary>
        /// Picks only from EsotericaList; null when it is missing or empty.
        /// </summary>
        public string GetRandomLearnedEsoterica()
        {
            if (EsotericaList == null || EsotericaList.Count == 0)
            {
                return null;
            }

            return EsotericaList[World.RandomRange(0, EsotericaList.Count)];
        }

        /// <summary>
        /// Buys one base level of a skill with tree experience. Cost and DaoHang both follow the
        /// skill's current level; expfix scales only the cost.
        /// </summary>
        public void LearnTreeSkillNode(g_emNpcSkillType skill, float expfix = 1.0f)
        {
            int level = me.PropertyMgr.SkillData.GetSkillLevel(skill);
            // One difficulty step per five levels: levels 0 to 4 give 1, level 5 gives ceil(6 / 5)
            // = 2, level 7 gives ceil(8 / 5) = 2.
            int difficulty = (int)UnityEngine.Mathf.Ceil((level + 1) / 5.0f);

            float needExp = GetTreeExpNeed(difficulty);
            var skillLove = me.PropertyMgr.SkillData.GetSkillLove(skill);
            // A skill love of 1 cuts the cost to 71%, a love of 2 to 33%; other values pay full
            // price.
            if (skillLove == 1)
            {
                needExp = needExp * 0.71f;
            }

            if (skillLove == 2)
            {
                needExp = needExp * 0.33f;
            }

            AddTreeExp(-needExp * expfix, false);
            DaoHang += difficulty;
            me.PropertyMgr.SkillData.AddSkillBaseLevel(skill, 1, false);

            // Reports the skill's new level for the disciple achievement, only for player-owned
            // non-visitor disciples.
            if (me.IsDisciple && me.IsPlayerThing && !me.IsVistor)
                GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.DSkillLevel,
                    me.PropertyMgr.SkillData.GetSkillLevel(skill), skill.ToString(), false);
        }

        public void LearnTreeEquptNode(ItemThing item)
        {
            LearnEsoterica(item);
        }

        /// <summary>
        /// 0 for units without an esoterica; otherwise the cost at that esoterica's difficulty.
        /// </summary>
        public float GetTreeExpNeed(NpcSkillTreeDef def)
        {
            if (string.IsNullOrEmpty(def.Esoteriac))
            {
                return 0;
            }

            EsotericaData esoterica = EsotericaMgr.Instance.GetSysEsoterica(def.Esoteriac);

            return GetTreeExpNeed(esoterica.Difficulty);
        }

        public bool IsLearnedTreeUnit(string name)
        {
            return LearnedTree.Contains(name);
        }

        /// <summary>
        /// Skills RandomTree picks from when granting random skill levels.
        /// </summary>
        private static g_emNpcSkillType[] UpdateSill = new g_emNpcSkillType[]
        {
            g_emNpcSkillType.Fabao, g_emNpcSkillType.FightSkill, g_emNpcSkillType.Barrier, g_emNpcSkillType.Medicine,
            g_emNpcSkillType.Manual
        };

        /// <summary>
        /// Grants free random progress: when skill is true, a random number of skill levels drawn
        /// from StageLevel2RandomSkillPoint for the current level, then a random number of
        /// learnable units of gongname (default: the own gong). All of it costs no TreeExp, but
        /// DaoHang still grows.
        /// </summary>
        public void RandomTree(bool skill = true, string gongname = null)
        {
            if (skill)
            {
                var level = GongStateLevel;
                if (level > g_emGongStageLevel.None)
                {
                    // Row of two bounds handed to World.RandomRange to draw the skill-level count.
                    int[] counts = GameDefine.StageLevel2RandomSkillPoint[(int)level];
                    int skillCount = World.RandomRange(counts[0], counts[1]);
                    if (skillCount > 0)
                    {
                        while (skillCount > 0)
                        {
                            skillCount--;
                            // expfix 0 makes the level free of TreeExp while DaoHang still rises
                            // by its difficulty.
                            LearnTreeSkillNode(UpdateSill[World.RandomRange(0, UpdateSill.Length)], 0.0f);
                        }
                    }
                }
            }

            // Must run after the skill step; Gong must be set when gongname is null.
            gongname = gongname == null ? Gong.Name : gongname;

            var treeUnits = PracticeMgr.Instance.SkillTree.GetGongTree(gongname);
            int cc = 0;
            foreach (var item in treeUnits)
            {
                var treeDef = PracticeMgr.Instance.SkillTree.GetDef(item);
                if (treeDef.Level <= GongStateLevel)
                {
                    cc++;
                }
            }

            // Counts tree units at or below the current level, then draws a float between a third
            // of that and one more, truncated. For 6 such units, RandomRange(2, 7) truncates to
            // 2..6, or 7 at the top edge if the range includes it.
            cc = (int)World.RandomRange((float)cc / 3, cc + 1);

            for (int i = 0; i < cc; i++)
            {
                string name = GetRandomTreeLearnAble(gongname);
                if (string.IsNullOrEmpty(name))
                {
                    return;
                }

                // Units of the own gong go through LearnTreeNode; units of another gong are
                // learned by their esoterica through LearnEsotericaEx, which stores them in
                // EsotericaList unless the esoterica is already known or is on the own gong's
                // tree.
                if (gongname == Gong.Name)
                {
                    LearnTreeNode(PracticeMgr.Instance.SkillTree.GetDef(name), 0.0f);
                }
                else
                {
                    NpcSkillTreeDef def = PracticeMgr.Instance.SkillTree.GetDef(name);
                    LearnEsotericaEx(def.Esoteriac, 0.0f, false);
                }
            }
        }

        /// <summary>
        /// Starts at a random position in the gong's tree set and walks it once in full, wrapping
        /// around, returning the first unit CheckTreeUnitCanLearn accepts with the experience check
        /// skipped; null if none passes.
        /// </summary>
        private string GetRandomTreeLearnAble(string gongname = null)
        {
            gongname = gongname == null ? Gong.Name : gongname;
            var treeUnits = PracticeMgr.Instance.SkillTree.GetGongTree(gongname);
            var enumer = treeUnits.GetEnumerator();
            // MoveNext is called startIndex times (1..Count), so Current starts at the element at
            // position startIndex - 1.
            int startIndex = World.RandomRange(1, treeUnits.Count + 1);
            for (int i = 0; i < startIndex; i++)
            {
                enumer.MoveNext();
            }

            for (int i = 0; i < treeUnits.Count; i++)
            {
                string name = enumer.Current;
                if (CheckTreeUnitCanLearn(name, true) > 0)
                {
                    return name;
                }

                // At the end of the set, restart the enumerator and step onto its first element,
                // so exactly Count units are tried.
                if (!enumer.MoveNext())
                {
                    enumer = treeUnits.GetEnumerator();
                    enumer.MoveNext();
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the player-facing reasons a unit can't be learned, one newline-prefixed line per
        /// failing check, in this order. An empty string means none of these checks failed; whether
        /// the unit is already learned or has no esoterica is not tested here, unlike
        /// CheckTreeUnitCanLearn.
        /// </summary>
        public string GetTreeUnitCanLearnString(string name)
        {
            string txt = string.Empty;
            if (me.IsDeath || me.IsCorpse)
            {
                txt = TFMgr.Get("角色已死亡");
                return txt;
            }

            NpcSkillTreeDef def = PracticeMgr.Instance.SkillTree.GetDef(name);
            if (GongStateLevel < def.Level)
            {
                txt += string.Format(TFMgr.Get("\n境界不够：{0}"), GameDefine.GongStageLevelTxt[def.Level]);
            }

            if (def.MutexUnit != null)
            {
                foreach (string item in def.MutexUnit)
                {
                    if (IsLearnedTreeUnit(item))
                    {
                        txt += string.Format(TFMgr.Get("\n与{0}不能共存"),
                            PracticeMgr.Instance.SkillTree.GetDef(item).DisplayName);
                    }
                }
            }

            // GetFiveBaseNeed returns one requirement per base property, indexed by
            // g_emNpcBasePropertyType; each shortfall lists the current value against the need.
            if (!string.IsNullOrEmpty(def.FiveBase))
            {
                int[] need = def.GetFiveBaseNeed();
                for (int i = 0; i < need.Length; i++)
                {
                    g_emNpcBasePropertyType type = (g_emNpcBasePropertyType)i;
                    float props = me.PropertyMgr.BaseData.GetValue(type);
                    if (props < need[i])
                    {
                        txt += string.Format("\n{0}：{1:F0}/{2:F0}", GameDefine.GetBasePropertyName(type), props,
                            need[i]);
                    }
                }
            }

            if (def.GoldLevel != 0 && GoldLevel < def.GoldLevel)
            {
                txt += string.Format(TFMgr.Get("\n金丹品级不够：{0}品"), GameUlt.Num2Chinese(def.GoldLevel));
            }

            if (me.MaxLing < def.LingMax)
            {
                txt += string.Format(TFMgr.Get("\n灵气最大值不够：{0:F0}/{1:F0}"), me.MaxLing, def.LingMax);
            }

            if (GodCount < def.GodCount)
            {
                txt += string.Format(TFMgr.Get("\n天劫洗礼次数不够：{0:N0}/{1:N0}"), GodCount, def.GodCount);
            }

            // Cost is recomputed for display; it depends on DaoHang, so it rises as units are
            // learned.
            if (TreeExp < GetTreeExpNeed(def))
            {
                txt += string.Format(TFMgr.Get("\n所需经验不足：{0:F0}/{1:F0}"), TreeExp, GetTreeExpNeed(def));
            }

            if (!string.IsNullOrEmpty(def.Esoteriac))
            {
                EsotericaData esoterica = EsotericaMgr.Instance.GetSysEsoterica(def.Esoteriac);
                if (!CheckDaoHang(esoterica.Difficulty))
                {
                    txt += string.Format(TFMgr.Get("\n已达到道行上限"));
                }
            }

            if (def.PreUnit != null)
            {
                foreach (string item in def.PreUnit)
                {
                    if (!IsLearnedTreeUnit(item))
                    {
                        txt += string.Format(TFMgr.Get("\n需要前置条件：{0}"),
                            PracticeMgr.Instance.SkillTree.GetDef(item).DisplayName);
                    }
                }
            }

            if (def.Skills != null)
            {
                foreach (var item in def.Skills)
                {
                    if (me.PropertyMgr.SkillData.GetSkillLevel(item.Name) < item.Level)
                    {
                        txt += string.Format(TFMgr.Get("\n{0}等级：{1}/{2}"),
                            GameDefine.GetSkillName(item.Name, me.IsDisciple),
                            me.PropertyMgr.SkillData.GetSkillLevel(item.Name), item.Level);
                    }
                }
            }

            return txt;
        }

        /// <summary>
        /// True when there is something to spend tree experience on: an affordable level for one of
        /// AddSkills, an affordable equipped esoterica item the NPC's level allows, or a learnable
        /// unit of the own gong. Dead, non-player and visitor NPCs are always false.
        /// </summary>
        private bool CheckTreeActive()
        {
            if (me.IsDeath || me.IsCorpse)
            {
                return false;
            }

            if (!me.IsPlayerThing || me.IsVistor)
            {
                return false;
            }

            foreach (var item in AddSkills)
            {
                int level = me.PropertyMgr.SkillData.GetSkillLevel(item);
                // Levels of 20 and above can't be bought here and are skipped.
                if (level >= 20)
                {
                    continue;
                }

                int difficulty = (int)UnityEngine.Mathf.Ceil((level + 1) / 5.0f);
                float exp = GetTreeExpNeed(difficulty);
                if (exp <= TreeExp)
                {
                    return true;
                }
            }

            var selfLv = GongStateLevel;
            // Walks every equip slot from Tool1 to NeckORing in enum order, considering only
            // esoterica items.
            for (g_emEquipType i = g_emEquipType.Tool1; i <= g_emEquipType.NeckORing; i++)
            {
                ItemThing item2 = me.GetEquip(i);
                if (item2 == null || !item2.IsEsoterica)
                {
                    continue;
                }

                EsotericaData esoterica = EsotericaMgr.Instance.GetEsoterica(item2.EsotericaID);
                float exp = GetTreeExpNeed(esoterica.Difficulty);
                if (exp <= TreeExp && selfLv >= esoterica.GLevel)
                {
                    return true;
                }
            }

            // Learnability here includes the TreeExp check, since add is left false.
            var gongTree = PracticeMgr.Instance.SkillTree.GetGongTree(Gong.Name);
            if (gongTree != null)
            {
                foreach (var item in gongTree)
                {
                    if (CheckTreeUnitCanLearn(item) > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Recomputes TreeActived and fires EsotericaChanged only when the answer flips, so
        /// listeners are not told about unchanged state.
        /// </summary>
        public void RefuseTreeActive()
        {
            bool old = TreeActived;
            TreeActived = CheckTreeActive();
            if (old != TreeActived)
            {
                EventMgr.Instance.EventTrigger(g_emEvent.EsotericaChanged, me);
            }
        }

        /// <summary>
        /// Returns 1 when learnable, 0 when already learned, or a negative reason code: -9 dead,
        /// -11 no esoterica, -1 level too low, -8 not enough TreeExp, -6 gold level, -5 max ling,
        /// -7 god count, -10 DaoHang cap, -9 base properties, -2 mutex unit learned, -3
        /// prerequisite missing, -4 skill level. Callers treat any value above 0 as learnable.
        /// </summary>
        public int CheckTreeUnitCanLearn(string name, bool add = false)
        {
            if (me.IsDeath || me.IsCorpse)
            {
                return -9;
            }

            if (IsLearnedTreeUnit(name))
            {
                return 0;
            }

            NpcSkillTreeDef def = PracticeMgr.Instance.SkillTree.GetDef(name);
            if (string.IsNullOrEmpty(def.Esoteriac))
            {
                return -11;
            }

            if (GongStateLevel < def.Level)
            {
                return -1;
            }

            // With add set (RandomTree's path) the experience check is skipped, because those
            // grants cost nothing.
            if (!add)
                if (TreeExp < GetTreeExpNeed(def))
                {
                    return -8;
                }

            if (def.GoldLevel != 0 && GoldLevel < def.GoldLevel)
            {
                return -6;
            }

            if (me.MaxLing < def.LingMax)
            {
                return -5;
            }

            if (GodCount < def.GodCount)
            {
                return -7;
            }

            if (!string.IsNullOrEmpty(def.Esoteriac))
            {
                EsotericaData esoterica = EsotericaMgr.Instance.GetSysEsoterica(def.Esoteriac);

                if (!CheckDaoHang(esoterica.Difficulty))
                {
                    return -10;
                }
            }

            if (!string.IsNullOrEmpty(def.FiveBase))
            {
                int[] need = def.GetFiveBaseNeed();
                for (int i = 0; i < need.Length; i++)
                {
                    g_emNpcBasePropertyType type = (g_emNpcBasePropertyType)i;
                    float props = me.PropertyMgr.BaseData.GetValue(type);
                    if (props < need[i])
                    {
                        // Shares -9 with the dead-NPC case, so the code alone can't tell these two
                        // failures apart.
                        return -9;
                    }
                }
            }

            if (def.MutexUnit != null)
            {
                foreach (string item in def.MutexUnit)
                {
                    if (IsLearnedTreeUnit(item))
                    {
                        return -2;
                    }
                }
            }

            if (def.PreUnit != null)
            {
                foreach (string item in def.PreUnit)
                {
                    if (!IsLearnedTreeUnit(item))
                    {
                        return -3;
                    }
                }
            }

            if (def.Skills != null)
            {
                foreach (var item in def.Skills)
                {
                    if (me.PropertyMgr.SkillData.GetSkillLevel(item.Name) < item.Level)
                    {
                        return -4;
                    }
                }
            }

            return 1;
        }

        public bool LearnedEsoterical(string id)
        {
            if (EsotericaList == null)
            {
                return false;
            }

            return EsotericaList.Contains(id);
        }

        /// <summary>
        /// None without a gong or stage; God2 once any God neck has been survived; otherwise the
        /// level mapped from LogicStage by GameDefine.GetGongStageLevel.
        /// </summary>
        public g_emGongStageLevel GongStateLevel
        {
            get
            {
                if (Gong == null || StageIndex == -1)
                {
                    return g_emGongStageLevel.None;
                }

                if (GodCount > 0)
                {
                    return g_emGongStageLevel.God2;
                }

                return GameDefine.GetGongStageLevel(LogicStage);
            }
        }

        public bool CheckMagic(string name)
        {
            return Magics.Contains(name);
        }

        /// <summary>
        /// Adds a magic once; the first time for a player-owned non-visitor NPC it also shows mini
        /// help 35.
        /// </summary>
        public void AddMagic(string name)
        {
            if (!Magics.Contains(name))
            {
                Magics.Add(name);
                if (me.IsPlayerThing && !me.IsVistor)
                {
                    UILogicMgr.Instance.ShowMiniHelp(35, true);
                }
            }
        }

        /// <summary>
        /// Stored penalty plus the GodPenaltyAddV property; AddPenalty changes only the stored
        /// part.
        /// </summary>
        public float GetPenalty()
        {
            return GodPenalty + me.GetProperty("GodPenaltyAddV");
        }

        public void AddPenalty(float v)
        {
            GodPenalty += v;
        }


        /// <summary>
        /// Practice-speed multiplier from the master, used by DoPractice. 1 when there is no usable
        /// master (dead, corpse, puppet, zombie) or the master is behind this NPC; otherwise 1.5 if
        /// both follow the same gong, else 1.2.
        /// </summary>
        public float GetMasterEffect()
        {
            Npc master = Master;
            if (master == null || master.IsDeath || master.IsCorpse || master.IsPuppet || master.IsZombie)
            {
                return 1;
            }

            // Behind means a lower LogicStage, or the same LogicStage with less StageValue; a
            // master at the same stage and value still counts as ahead.
            if (master.PropertyMgr.Practice.LogicStage < LogicStage)
            {
                return 1;
            }
            else if (master.PropertyMgr.Practice.LogicStage == LogicStage)
            {
                if (master.PropertyMgr.Practice.StageValue < StageValue)
                {
                    return 1;
                }
            }

            if (master.PropertyMgr.Practice.Gong == Gong)
            {
                return 1.5f;
            }

            return 1.2f;
        }

        /// <summary>
        /// True only when the formula was newly added; a duplicate leaves the list unchanged.
        /// </summary>
        public bool LearnDanFormulas(string name)
        {
            if (!DanFormulas.Contains(name))
            {
                DanFormulas.Add(name);
                return true;
            }

            return false;
        }

        public bool LearnSpell(string name)
        {
            if (!Spells.Contains(name))
            {
                Spells.Add(name);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Read from the MaxAbilityLv property.
        /// </summary>
        public float GetDaoHangMax()
        {
            return me.GetProperty("MaxAbilityLv");
        }

        public bool CheckDaoHang(float v)
        {
            return true;
        }

        /// <summary>
        /// Learns an esoterica by ID unless it is already known. If it belongs to the own gong's
        /// tree it is learned as that tree unit through LearnTreeNode, or skipped if that unit is
        /// learned; otherwise it is finished through EsotericaMgr, paid for, added to DaoHang and
        /// stored in EsotericaList.
        /// </summary>
        public void LearnEsotericaEx(string id, float expp = 1.0f, bool msg = true)
        {
            if (!CanBeTeach(id))
            {
                return;
            }

            // Gong must be set: its tree is scanned for a unit naming this esoterica, and the
            // first match ends the method.
            var gongTree = PracticeMgr.Instance.SkillTree.GetGongTree(Gong.Name);
            foreach (var item in gongTree)
            {
                var def = PracticeMgr.Instance.SkillTree.GetDef(item);
                if (def.Esoteriac == id)
                {
                    if (!IsLearnedTreeUnit(item))
                    {
                        LearnTreeNode(def, expp, msg);
                    }

                    return;
                }
            }

            // Path for esotericas outside the own tree: cost is difficulty-based and scaled by
            // expp, like tree units.
            EsotericaData esoterica = EsotericaMgr.Instance.GetSysEsoterica(id);
            EsotericaMgr.Instance.EsotericaFinish(me, id, msg, true);
            float needexp = GetTreeExpNeed(esoterica.Difficulty) * expp;
            AddTreeExp(-needexp, false);
            DaoHang += esoterica.Difficulty;
            me.PropertyMgr.Practice.AddEsotericaList(id);
        }

        /// <summary>
        /// Creates the list on first use and ignores duplicates; EsotercaCount rises only for
        /// templates that are not hidden.
        /// </summary>
        public void AddEsotericaList(string id)
        {
            if (EsotericaList == null)
            {
                EsotericaList = new List<string>();
            }

            if (!EsotericaList.Contains(id))
            {
                EsotericaData esoterica = EsotericaMgr.Instance.GetEsoterica(id);
                EsoteriacDef template = EsotericaMgr.Instance.GetEsotericaTemplate(esoterica.TID);
                // Hide of 0 or less counts toward EsotercaCount.
                if (template.Hide <= 0)
                {
                    EsotercaCount++;
                }

                EsotericaList.Add(id);
            }
        }

        /// <summary>
        /// Adds study experience to the esoterica item in the Esoterica equip slot and completes it
        /// when enough is gathered. Returns true when no item is equipped or the esoterica was
        /// finished, false when the teacher's level is too low or more experience is still needed.
        /// </summary>
        public bool AddEsotericaExp(float exp, Npc npc = null, g_emEsotericaType type = g_emEsotericaType.None)
        {
            ItemThing item = me.Equip.GetEquip(g_emEquipType.Esoterica);
            if (item == null)
            {
                // Nothing equipped counts as done, so callers see no pending study.
                return true;
            }

            EsotericaData esoterica = EsotericaMgr.Instance.GetEsoterica(item.EsotericaID);
            EsoteriacDef template = EsotericaMgr.Instance.GetEsotericaTemplate(esoterica.TID);

            if (npc != null)
            {
                if (npc.PropertyMgr.Practice.GongStateLevel < esoterica.GLevel)
                {
                    return false;
                }

                // With a teacher, experience scales by the teacher's Intelligence * 0.25, and by
                // 2.4 more when the item is bound to that teacher. For exp 10 and Intelligence 8:
                // 10 * 8 * 0.25 = 20, bound: 48.
                exp = exp * npc.PropertyMgr.Intelligence * 0.25f;
                if (item.Bind2Npc == npc.ID)
                {
                    exp *= 2.4f;
                }
            }

            // NpcLearnIt receives this NPC's gain and returns a value compared against
            // esoterica.Exp to decide completion.
            exp = esoterica.NpcLearnIt(me.ID, exp);
            if (exp >= esoterica.Exp)
            {
                if (npc != null)
                {
                    if (npc.IsPlayerThing && !npc.IsVistor)
                    {
                        GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Esoterica_Count, 1f);
                        GameWatch.Instance.BuryingPoint(BuryingPointType.Esoterica, 1);
                    }
                }

                // Completion order: grant the esoterica, record it, unequip, remove from bag,
                // remove the item thing, then notify.
                EsotericaMgr.Instance.EsotericaFinish(me, item.EsotericaID, true, true);
                AddEsotericaList(item.EsotericaID);
                me.Equip.UnEquipItem(g_emEquipType.Esoterica, false, 0);
                me.Bag.RemoveItem(item);
                ThingMgr.Instance.RemoveThing(item, true, false);
                MsgMgr.Instance.AddMsg(MsgDefine.MSG_INDEX_ESOTERICA_FINISH, me);
                // A finished study ends Skill mode, so the NPC stops studying.
                if (me.PropertyMgr.Practice.PracticeMode == g_emPracticeBehaviourKind.Skill)
                {
                    me.PropertyMgr.Practice.ChangeMode(g_emPracticeBehaviourKind.None);
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Learns an esoterica item at once instead of by study: counts it for player-owned
        /// non-visitors, learns it through LearnEsotericaEx, then unequips and removes the item.
        /// </summary>
        public void LearnEsoterica(ItemThing mjitem)
        {
            EsotericaData esoterica = EsotericaMgr.Instance.GetEsoterica(mjitem.EsotericaID);
            EsoteriacDef template = EsotericaMgr.Instance.GetEsotericaTemplate(esoterica.TID);
            if (me.IsPlayerThing && !me.IsVistor)
            {
                GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Esoterica_Count, 1f);
                GameWatch.Instance.BuryingPoint(BuryingPointType.Esoterica, 1);
            }

            // The item is consumed even when LearnEsotericaEx returns early because the esoterica
            // was already known.
            LearnEsotericaEx(mjitem.EsotericaID);
            me.Equip.UnEquipItem(mjitem, false, 0);
            me.Bag.RemoveItem(mjitem);
            ThingMgr.Instance.RemoveThing(mjitem, true, false);
        }

        /// <summary>
        /// Reapplies every reward this NPC's progress has earned, with messages off, used when the
        /// NPC changes body. Neck rewards are replayed for all stages up to the current one, then
        /// every tree and list esoterica is finished again, then the cloud is dropped unless the
        /// current neck is a Thunder or God neck.
        /// </summary>
        public void RefushAfterBeRobBody(bool rob = false)
        {
            GongStage current = CurStage;
            GongStageNeck currentNeck = CurNeck;
            // Stages before the current one replay all their necks; the current stage replays only
            // necks up to NeckIndex.
            for (int i = 0; i <= StageIndex; i++)
            {
                GongStage gs = Gong.Stages[i];
                if (current == gs && gs.Necks != null)
                {
                    for (int j = 0; j <= NeckIndex; j++)
                    {
                        GongStageNeck gsn = gs.Necks[j];
                        // The neck the NPC is still sitting at has not been broken yet, so it is
                        // skipped while TouchNeck is set.
                        if (!TouchNeck || gsn != currentNeck)
                        {
                            GetBronkenNeckRewards(gsn, false, false);
                        }
                    }
                }
                else if (gs.Necks != null)
                {
                    foreach (GongStageNeck gsn in gs.Necks)
                    {
                        GetBronkenNeckRewards(gsn, false, false);
                    }
                }
            }

            // Esoterica effects are reapplied through EsotericaFinish with both flags false,
            // without touching TreeExp or DaoHang.
            if (LearnedTree != null)
            {
                foreach (var item in LearnedTree)
                {
                    NpcSkillTreeDef skillTreeDef = PracticeMgr.Instance.SkillTree.GetDef(item);
                    if (skillTreeDef != null && !string.IsNullOrEmpty(skillTreeDef.Esoteriac))
                    {
                        EsotericaMgr.Instance.EsotericaFinish(me, skillTreeDef.Esoteriac, false, false);
                    }
                }
            }

            if (EsotericaList != null)
            {
                foreach (var item in EsotericaList)
                {
                    EsotericaMgr.Instance.EsotericaFinish(me, item, false, false);
                }
            }

            // Only Thunder and God necks keep a cloud; any other state drops it.
            if (JieCloudID != 0)
            {
                if (currentNeck == null
                    || (currentNeck.Kind != g_emGongBottleNeckType.God &&
                        currentNeck.Kind != g_emGongBottleNeckType.Thunder))
                {
                    FabaoBase fabao = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID);
                    if (fabao != null)
                    {
                        fabao.CloudKillSelf();
                    }

                    JieCloudID = 0;
                }
            }

            // When robbing, a surviving cloud ID is replaced by a fresh cloud bound to this NPC.
            if (rob && JieCloudID != 0)
            {
                AddJieCloud();
            }
        }

        /// <summary>
        /// Stage after the current one, or null on the last stage or without a gong.
        /// </summary>
        public GongStage NextStage
        {
            get
            {
                if (Gong == null)
                {
                    return null;
                }

                if (StageIndex == Gong.Stages.Count - 1)
                {
                    return null;
                }

                return Gong.Stages[StageIndex + 1];
            }
        }

        /// <summary>
        /// Neck the NPC is sitting at, or null when no gong, no neck reached, not at a neck, or
        /// NeckIndex out of range.
        /// </summary>
        public GongStageNeck CurNeck
        {
            get
            {
                if (Gong == null || NeckIndex < 0 || !TouchNeck)
                {
                    return null;
                }

                List<GongStageNeck> necks = Gong.Stages[StageIndex].Necks;
                if (NeckIndex >= necks.Count)
                {
                    return null;
                }

                return necks[NeckIndex];
            }
        }

        /// <summary>
        /// Neck AddPractice is heading for, or null after the last neck of the stage; it does not
        /// require TouchNeck.
        /// </summary>
        public GongStageNeck NextNeck
        {
            get
            {
                if (Gong == null)
                {
                    return null;
                }

                List<GongStageNeck> necks = Gong.Stages[StageIndex].Necks;
                if (NeckIndex >= necks.Count - 1)
                {
                    return null;
                }

                return necks[NeckIndex + 1];
            }
        }

        public bool IsZhuJi
        {
            get { return ZhuJiValue >= 25000; }
        }

        /// <summary>
        /// 40 / Age plus a tenth of the cached attribute sum plus the
        /// PotentialOfBasepracticeAddValue property. Age 20 and a sum of 25 give 2 + 2.5 = 4.5
        /// before the property.
        /// </summary>
        public float Potential
        {
            get
            {
                if (FiveBaseTol == 0)
                {
                    FiveBaseTol = me.PropertyMgr.Perception + me.PropertyMgr.Physique +
                                  me.PropertyMgr.Charisma + me.PropertyMgr.Intelligence +
                                  me.PropertyMgr.Luck;
                }

                return 40f / me.Age + FiveBaseTol / 10 +
                       me.GetProperty("PotentialOfBasepracticeAddValue");
            }
        }

        /// <summary>
        /// Binds this record to its NPC; must run before any other member. During a load it
        /// reconciles StageValue with StageValueP; with resetmaster it points every apprentice back
        /// at this NPC's ID.
        /// </summary>
        public void Init(Npc n, bool resetmaster = false)
        {
            me = n;
            if (LearnedTree == null)
            {
                LearnedTree = new List<string>();
            }

            if (WorldMgr.Instance.IsLoading)
            {
                if (Gong != null)
                {
                    if (CurStage != null)
                    {
                        // Saves with LoadVersion at or below the threshold carry only an absolute
                        // StageValue, so the fraction is derived from it; later saves rebuild the
                        // absolute value from the fraction.
                        if (GameWatch.Instance.LoadVersion <= 0.9419f)
                        {
                            StageValueP = StageValue / CurStage.Value;
                        }
                        else
                        {
                            StageValue = StageValueP * CurStage.Value;
                        }
                    }

                    GongStageNeck n2 = CurNeck;
                    // At a neck, progress is pinned exactly to the neck's location, the same value
                    // AddPractice sets when the neck is reached.
                    if (n2 != null && TouchNeck)
                    {
                        StageValue = n2.Location * CurStage.Value;
                    }
                }
            }

            // Clearing each apprentice's _Master makes their next Master read look this NPC up
            // again.
            if (resetmaster)
            {
                if (ApprenticeList != null)
                {
                    foreach (int item in ApprenticeList)
                    {
                        Npc npc = ThingMgr.Instance.FindThingByID(item) as Npc;
                        if (npc != null)
                        {
                            npc.PropertyMgr.Practice.MasterID = me.ID;
                            npc.PropertyMgr.Practice._Master = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the cloud fabao if it still exists and clears the ID either way.
        /// </summary>
        public void KillCloud()
        {
            if (JieCloudID != 0)
            {
                FabaoBase fabao = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID);
                if (fabao != null)
                {
                    fabao.CloudKillSelf();
                }

                JieCloudID = 0;
            }
        }

        /// <summary>
        /// Remaining neck time: NeckCountdown + NeckCountdownAddV - (TolSecond - TimeEnterNeck),
        /// floored at 0. Returns -1 when not at a neck or when the neck has no countdown.
        /// </summary>
        public float GetNeckCountdown()
        {
            if (TouchNeck)
            {
                GongStageNeck g = CurNeck;
                if (g.NeckCountdown > 0)
                {
                    return UnityEngine.Mathf.Max(0,
                        g.NeckCountdown + me.GetProperty("NeckCountdownAddV") -
                        (World.Instance.TolSecond - TimeEnterNeck));
                }
            }

            return -1;
        }

        /// <summary>
        /// Per-tick driver for neck countdowns. It pauses the timer while the NPC can't act,
        /// updates the cloud's progress, warns when 600 remain, and starts the break when time runs
        /// out. Dead, corpse and practice-die NPCs are skipped.
        /// </summary>
        public void Step(float dt)
        {
            if (me.IsDeath || me.IsCorpse || me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTICEDIE))
            {
                return;
            }

            // Also paused for God-count NPCs while they practice: time is added to TimeEnterNeck
            // so the elapsed count stays the same.
            if (!me.CanDoAction ||
                (GodCount > 0 && me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTIVING)))
            {
                addNeckTtemp += dt;
                if (addNeckTtemp >= 0.1f)
                {
                    TimeEnterNeck += addNeckTtemp;
                    addNeckTtemp = 0;
                }
            }

            if (TouchNeck && !me.HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck))
            {
                GongStageNeck g = CurNeck;
                if (g != null)
                {
                    if (g.NeckCountdown > 0)
                    {
                        // t is the time left. With a countdown of 1000 entered 700 ago and no
                        // bonus, t = 300.
                        float total = g.NeckCountdown + me.GetProperty("NeckCountdownAddV");
                        float t = total - (World.Instance.TolSecond - TimeEnterNeck);
                        FabaoBase jiecloud = null;

                        if (JieCloudID != 0)
                        {
                            jiecloud = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID);
                            if (jiecloud != null)
                            {
                                // Progress rises from 0 to 1 over the last min(600, total) units:
                                // with t 300 and total 1000, Lerp(1, 0, 300 / 600) = 0.5.
                                if (t < 600)
                                {
                                    jiecloud.SetJieCloudProgress(UnityEngine.Mathf.Lerp(1.0f, 0f,
                                        t / UnityEngine.Mathf.Min(600, total)));
                                }
                                else
                                {
                                    jiecloud.SetJieCloudProgress(0);
                                }
                            }
                            else
                            {
                                // A cloud that no longer exists is forgotten so later code does
                                // not look it up again.
                                JieCloudID = 0;
                            }
                        }

                        // Fires only on the tick that crosses 600, because old_t holds the
                        // previous remainder.
                        if (t <= 600 && old_t >= 600)
                        {
                            if (!MessageMgr.UseOldMessage)
                            {
                                MessageMgr.Instance.AddMessage(MsgDefine.MSG_NECK_ALERT,
                                    new List<Thing>() { me });
                            }
                        }

                        // Time is up: an NPC able to act is given a BrokenNeck command and job at
                        // its tile, with the building there passed along; otherwise the break
                        // starts at once through BeginBroken.
                        if (t <= 0 && !me.HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck))
                        {
                            if (me.CanDoAction)
                            {
                                Thing building =
                                    me.map.Things.GetThingAtGrid(me.Key, g_emThingType.Building);
                                Command cmd = me.AddCommand("BrokenNeck", me.Key, building);
                                JobBase job = JobMgr.Instance.CreateJob("JobBrokenNeck", cmd);
                                me.JobEngine.BeginJob(job);
                                if (MessageMgr.UseOldMessage)
                                {
                                    MsgMgr.Instance.AddMsg(MsgDefine.MSG_INDEX_BROKEN_NESK_ALERT, me);
                                }
                                else
                                {
                                    MessageMgr.Instance.AddMessage(MsgDefine.MSG_BROKEN_NESK,
                                        new List<Thing>() { me });
                                }

                                EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);
                            }
                            else
                            {
                                BeginBroken();
                            }
                        }

                        old_t = t;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a cloud fabao bound to this NPC and stores its ID. The cloud's element is the
        /// contrary of the gong's element through ReverseElementContraryMap, overridden by
        /// GodElement when set; Gong must be set.
        /// </summary>
        public void AddJieCloud()
        {
            if (me.IsDeath || me.IsCorpse)
            {
                return;
            }

            var itemThing = ItemRandomMachine.CreateJieCloud();
            itemThing.Fabao.SetProperty(g_emFaBaoP.MaxLing, 9999999);
            g_emElementKind kind = g_emElementKind.None;
            if (Gong.ElementKind != g_emElementKind.None)
            {
                kind = (g_emElementKind)GameDefine.ReverseElementContraryMap[(int)Gong.ElementKind];
            }

            if (GodElement != g_emElementKind.None)
            {
                kind = GodElement;
            }

            itemThing.SetElementKind(kind);
            FabaoBase cloud = FightMgr.Instance.FabaoMgr.CreateJieCloud(itemThing, me);
            JieCloudID = cloud.ID;
        }

        public bool IsWaitReceive()
        {
            return me.HasSpecialFlag(g_emNpcSpecailFlag.WaitReceive);
        }

        /// <summary>
        /// Withdraws a pending request: finds the master's ReceiveApprentice command for this NPC
        /// and finishes it, then clears MasterID. Does nothing without a valid living master or
        /// when no such command is queued.
        /// </summary>
        public void CancelApprentice()
        {
            if (Master == null || Master.IsDeath || !Master.IsValid)
            {
                return;
            }

            var commands = Master.CheckCommand("ReceiveApprentice", false);
            if (commands == null)
            {
                return;
            }

            var com = commands.Find((c) =>
            {
                var cr = c as CommandReceiveApprentice;
                return cr != null && cr.NpcID == me.ID;
            });
            if (com != null)
            {
                com.FinishCommand(true, false);
            }

            MasterID = 0;
        }

        public void SetBehavourKind(g_emPracticeBehaviourKind k)
        {
            BehaviourKind = k;
        }

        /// <summary>
        /// Grants a resource. Ling and Age go to the NPC, Experience and Understand to counters
        /// here, Stage to AddPractice; any other kind trips the assertion.
        /// </summary>
        public void AddResource(g_emPracticeResourceType t, float v)
        {
            switch (t)
            {
                case g_emPracticeResourceType.Ling:
                    me.AddLing(v);
                    break;
                case g_emPracticeResourceType.Age:
                    me.AddMaxAge(v);
                    break;
                case g_emPracticeResourceType.Experience:
                    ExperiencV += v;
                    break;
                case g_emPracticeResourceType.Understand:
                    UnderstandV += v;
                    // At 500 Understand the current neck breaks without a God roll.
                    if (UnderstandV >= 500)
                    {
                        BrokenNeck(false);
                    }

                    break;
                case g_emPracticeResourceType.Stage:
                    AddPractice(v);
                    break;
                default:
                    GException.G_Assert(false);
                    break;
            }
        }

        /// <summary>
        /// Affordability test matching CostResource.
        /// </summary>
        public bool CheckResource(g_emPracticeResourceType t, float v)
        {
            switch (t)
            {
                case g_emPracticeResourceType.Ling:
                    return me.LingV >= v;
                case g_emPracticeResourceType.Age:
                    // Age is strict: the remaining lifespan must exceed v, so it can never be
                    // spent to exactly zero.
                    return me.MaxAge - me.Age > v;
                case g_emPracticeResourceType.Experience:
                    return ExperiencV >= v;
                case g_emPracticeResourceType.Understand:
                    return UnderstandV >= v;
                case g_emPracticeResourceType.Stage:
                    return StageValue >= v;
                default:
                    GException.G_Assert(false);
                    break;
            }

            return false;
        }

        /// <summary>
        /// Spends a resource; Stage is lowered through SetStageValue, which stops at 0.
        /// </summary>
        private void CostResource(g_emPracticeResourceType t, float v)
        {
            switch (t)
            {
                case g_emPracticeResourceType.Ling:
                    me.AddLing(-v);
                    break;
                case g_emPracticeResourceType.Age:
                    me.AddMaxAge(-v);
                    break;
                case g_emPracticeResourceType.Experience:
                    ExperiencV -= v;
                    break;
                case g_emPracticeResourceType.Understand:
                    UnderstandV -= v;
                    break;
                case g_emPracticeResourceType.Stage:
                    SetStageValue(StageValue - v);
                    break;
                default:
                    GException.G_Assert(false);
                    break;
            }
        }

        /// <summary>
        /// Pays the current neck's resource costs and one of each listed item from the bag; nothing
        /// is checked here, so CheckNeckCondition should be called first.
        /// </summary>
        public void BrokenNeckCost()
        {
            GongStageNeck neck = CurNeck;
            if (neck == null)
            {
                return;
            }

            if (neck.ResourceCost != null)
            {
                foreach (GongStageNeck.BottleNeckCost item in neck.ResourceCost)
                {
                    CostResource(item.kind, item.value);
                }
            }

            if (neck.ItemCost != null)
            {
                foreach (ItemCostData item in neck.ItemCost)
                {
                    me.Bag.CostItem(item.name, 1, item.tag, item.minlevel, item.maxlevel);
                }
            }
        }

        /// <summary>
        /// True when every resource cost of the current neck is affordable and each listed item can
        /// be found, false without a current neck.
        /// </summary>
        public bool CheckNeckCondition()
        {
            GongStageNeck neck = CurNeck;
            if (neck == null)
            {
                return false;
            }

            if (neck.ResourceCost != null)
            {
                foreach (GongStageNeck.BottleNeckCost item in neck.ResourceCost)
                {
                    if (!CheckResource(item.kind, item.value))
                    {
                        return false;
                    }
                }
            }

            if (neck.ItemCost != null)
            {
                foreach (ItemCostData item in neck.ItemCost)
                {
                    int count;
                    // One matching item in the bag settles that entry; otherwise the map is
                    // searched for item.count items, and only a null result fails.
                    ItemThing ifind = me.Bag.FindItem(item.name, 1, out count, false, item.tag,
                        item.minlevel,
                        item.maxlevel);
                    if (ifind != null)
                    {
                        continue;
                    }

                    List<ItemThing> find = me.map.Things.FindItems(me, 9999, item.count, item.name, 0,
                        item.tag, item.minlevel, item.maxlevel);
                    if (find == null)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// With a master, the NPC waits for acceptance: the WaitReceive flag is set and the master
        /// gets a ReceiveApprentice command. Without one it becomes the root of a new lineage,
        /// takes the gong and starts the JobPracticeFeeling job.
        /// </summary>
        public void PreApprentice(string gongname, Npc master = null)
        {
            if (master != null)
            {
                me.SetSpecialFlag(g_emNpcSpecailFlag.WaitReceive, 1);
                master.AddCommand("ReceiveApprentice", me);
                MasterID = master.ID;
                if (!string.IsNullOrEmpty(gongname))
                {
                    Gong = PracticeMgr.Instance.GetGongDef(gongname);
                }
            }
            else
            {
                Apprentice(null);
                Gong = PracticeMgr.Instance.GetGongDef(gongname);
                Up2DiscipleBefore();
            }
        }

        /// <summary>
        /// Relation key from this NPC to another, from their MasterFlag strings; null when either
        /// flag is missing or the lineages end in different digits.
        /// </summary>
        public string GetApprenticeRelation(Npc to)
        {
            string m1 = to.PropertyMgr.Practice.MasterFlag;
            if (MasterFlag == null || m1 == null)
            {
                return null;
            }

            // lo is the difference in flag length, i.e. in lineage depth; beyond two levels either
            // way a fixed key is returned.
            var lo = MasterFlag.Length - m1.Length;
            if (lo > 2)
            {
                return "PracticeOtherChildChild";
            }

            if (lo < -2)
            {
                return "PracticeOtherMasterMaster";
            }

            // The last digit is the root's own digit, so flags ending differently belong to
            // different lineages.
            if (MasterFlag[MasterFlag.Length - 1] != m1[m1.Length - 1])
            {
                return null;
            }

            // offset becomes 1 if any compared digit matches, and j ends at the last mismatching
            // position counted from the end. For "10" vs "20": offset 1, j 1, so offset = 1 + 2 -
            // 1 = 2 and the key is ApprenticeRelations[0][2].
            int offset = 0;
            int cursor = UnityEngine.Mathf.Min(MasterFlag.Length, m1.Length);
            int j = cursor;
            for (int i = 0; i < cursor; i++)
            {
                if (MasterFlag[MasterFlag.Length - i - 1] == m1[m1.Length - i - 1])
                {
                    offset = 1;
                }
                else
                {
                    j = i;
                }
            }

            offset += UnityEngine.Mathf.Max(MasterFlag.Length, m1.Length) - j;
            // Clamped to 0..4 before it indexes the relation table.
            offset = UnityEngine.Mathf.Clamp(offset, 0, 4);

            return GameDefine.ApprenticeRelations[lo][offset];
        }

        /// <summary>
        /// Sets relations both ways between this NPC and every other active player disciple that is
        /// not a root, then repeats for the master, so the refresh climbs the whole lineage up to
        /// the root.
        /// </summary>
        public void UpdateApprenticeFlag()
        {
            List<Npc> find = me.map.Things.GetPlayerActiveNpcs();
            foreach (Npc item in find)
            {
                if (item == me || !item.IsValid || !item.IsDisciple || !me.IsDisciple || item.IsVistor ||
                    item.PropertyMgr.Practice.MasterFlag == "0")
                {
                    continue;
                }

                me.PropertyMgr.RelationData.AddRelationShip(item,
                    item.PropertyMgr.Practice.GetApprenticeRelation(me));
                item.PropertyMgr.RelationData.AddRelationShip(me, GetApprenticeRelation(item));
            }

            if (Master != null)
            {
                Master.PropertyMgr.Practice.UpdateApprenticeFlag();
            }
        }

        /// <summary>
        /// First digit of MasterFlag, or 9 when the flag is empty or null.
        /// </summary>
        public int GetApprenticeIndex()
        {
            if (string.IsNullOrEmpty(MasterFlag))
            {
                return 9;
            }

            return int.Parse(MasterFlag[0].ToString());
        }

        /// <summary>
        /// Links this NPC under a master, or makes it a root when master is null. Linking sets
        /// MasterID, rank and flag, rebuilds relations with every player disciple (the master even
        /// if it is a root), refreshes relations for this NPC's own apprentices, and climbs the
        /// lineage with UpdateApprenticeFlag.
        /// </summary>
        public void Apprentice(Npc master)
        {
            if (master != null)
            {
                MasterID = master.ID;
                MasterRank = UnityEngine.Mathf.Min(MasterRank, (Master.PropertyMgr.Practice.MasterRank + 1));
                SchoolMgr.Instance.NewApprenticeLevel(MasterRank);
                int c = master.PropertyMgr.Practice.ApprenticeList == null
                    ? 0
                    : master.PropertyMgr.Practice.ApprenticeList.Count;
                // The master's apprentice count goes in front, so a root's first apprentice (count
                // 0) gets "00" and its second gets "10".
                MasterFlag = c.ToString() + master.PropertyMgr.Practice.MasterFlag;
                List<Npc> find = me.map.Things.GetPlayerActiveNpcs();
                foreach (Npc item in find)
                {
                    if (item == me || !item.IsValid || item.Rank != g_emNpcRank.Disciple || item.IsVistor)
                    {
                        continue;
                    }

                    // Roots other than the master are left out.
                    if (item != master)
                        if (item.PropertyMgr.Practice.MasterFlag == "0")
                        {
                            continue;
                        }

                    me.PropertyMgr.RelationData.AddRelationShip(item,
                        item.PropertyMgr.Practice.GetApprenticeRelation(me));
                    item.PropertyMgr.RelationData.AddRelationShip(me, GetApprenticeRelation(item));
                }

                if (ApprenticeList != null && ApprenticeList.Count > 0)
                {
                    foreach (int item in ApprenticeList)
                    {
                        Npc np = ThingMgr.Instance.FindThingByID(item) as Npc;
                        if (np != null)
                        {
                            foreach (Npc item2 in find)
                            {
                                if (item2 == np || !item2.IsValid || !item2.IsDisciple || item2.IsVistor)
                                {
                                    continue;
                                }

                                np.PropertyMgr.RelationData.AddRelationShip(item2,
                                    item2.PropertyMgr.Practice.GetApprenticeRelation(np));
                                item2.PropertyMgr.RelationData.AddRelationShip(np,
                                    np.PropertyMgr.Practice.GetApprenticeRelation(item2));
                            }
                        }
                    }
                }

                UpdateApprenticeFlag();
            }
            else
            {
                // A root takes the school's next apprentice level and flag "0".
                MasterRank = SchoolMgr.Instance.ApprenticeLevel + 1;
                SchoolMgr.Instance.NewApprenticeLevel(MasterRank);
                MasterFlag = "0";
            }

            EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);

            if (master != null)
            {
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(MsgDefine.MSG_INDEX_APPRENTICE_ALERT, me, master.GetName());
                }
                else
                {
                    MessageMgr.Instance.AddMessage(MsgDefine.MSG_APPRENTICE,
                        new List<Thing>() { me },
                        master.GetName());
                }
            }
        }

        /// <summary>
        /// Records an accepted apprentice; no duplicate check.
        /// </summary>
        public void ReceiveApprentice(Npc npc)
        {
            if (ApprenticeList == null)
            {
                ApprenticeList = new List<int>();
            }

            ApprenticeList.Add(npc.ID);
        }

        /// <summary>
        /// Cancels any running Up2Disciple job, then starts JobPracticeFeeling.
        /// </summary>
        public void Up2DiscipleBefore()
        {
            me.JobEngine.InterruptJob("Up2Disciple", true);

            me.JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobPracticeFeeling"));
        }

        /// <summary>
        /// Promotes the NPC to disciple: fills ZhuJi, changes rank, resets to the gong's first
        /// stage, scales crafting skills, converts DouFa levels into combat levels, applies llevel
        /// stage-ups and picks a shield, then clears the pre-disciple modifiers.
        /// </summary>
        public void Up2Disciple(string gongname = null, int llevel = 0)
        {
            if (!IsZhuJi)
            {
                AddZhuJi(25000);
            }

            if (me.Rank != g_emNpcRank.Disciple)
            {
                me.ChangeRank(g_emNpcRank.Disciple, true, false, true);
            }

            ChangeGong(gongname);
            if (me.IsPlayerThing && !me.IsVistor)
            {
                GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.SelectGong,
                    GetFiveBaseEfficiency(), Gong.Name, false);
                GameWatch.Instance.BuryingPoint(BuryingPointType.Up2Disciple, gongname);
            }

            if (me.IsPlayerThing)
            {
                SchoolMgr.Instance.AddDiscipleCount(me);
            }

            // Medicine and Manual are rebased to DanQi * 0.04 of their level, rounded. DanQi 10
            // gives 0.4; Medicine 7 becomes (int)(2.8 + 0.5) = 3, with experience reset.
            float dq = me.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.DanQi) * 0.04f;
            int old = me.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Medicine);
            old = (int)(old * dq + 0.5f);
            NpcSkillData.NpcSkillUnit unit = me.PropertyMgr.SkillData.GetSkill(g_emNpcSkillType.Medicine);
            unit.Exp = 0;
            unit.BaseLevel = old;
            old = me.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Manual);
            old = (int)(old * dq + 0.5f);
            unit = me.PropertyMgr.SkillData.GetSkill(g_emNpcSkillType.Manual);
            unit.Exp = 0;
            unit.BaseLevel = old;

            // Each DouFa level becomes one base level in a random skill among enum values 13 to
            // 15.
            int doufa = me.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.DouFa);
            while (doufa > 0)
            {
                doufa--;
                me.PropertyMgr.SkillData.AddSkillBaseLevel((g_emNpcSkillType)(13 + World.RandomRange(0, 3)),
                    1,
                    true);
            }

            // noevent is true, so LogicStateUpgradeEvent does not run for these levels.
            for (int i = 0; i < llevel; i++)
            {
                UpgradeStage(true);
            }

            // Later assignments override earlier ones: 30% take 90011, otherwise 90007..90011; a
            // gong with an element has a 50% chance of 90000 plus the element value; females have
            // 30% and males 1% chance of 90012.
            if (World.RandomRate(0.3f))
            {
                ShieldID = 90011;
            }
            else
            {
                ShieldID = World.RandomRange(90007, 90011);
            }

            if (Gong.ElementKind != g_emElementKind.None)
            {
                if (World.RandomRate(0.5f))
                {
                    ShieldID = 90000 + (int)Gong.ElementKind;
                }
            }

            if (me.Sex == g_emNpcSex.Female)
            {
                if (World.RandomRate(0.3f))
                {
                    ShieldID = 90012;
                }
            }
            else if (me.Sex == g_emNpcSex.Male)
            {
                if (World.RandomRate(0.01f))
                {
                    ShieldID = 90012;
                }
            }


            // The ZhuJi band modifiers and the third achievement modifier go once the NPC is a
            // disciple.
            me.RemoveModifier("BasePracticeAchievements1");
            me.RemoveModifier("BasePracticeAchievements2");
            me.RemoveModifier("BasePracticeAchievements3");
            me.AddMood("BecomeDisciple");
            if (World.Instance.NewBee)
                if (me.IsPlayerThing && !me.IsVistor)
                {
                    TeachMgr.Instance.FinishTask(6);
                }

            MsgMgr.Instance.RemoveMsgByThing(me);

            EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);
        }

        /// <summary>
        /// Resets progress to the first stage of a gong. A non-empty name equal to the current gong
        /// returns without resetting; a null or empty name keeps the current gong but still resets.
        /// </summary>
        public void ChangeGong(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                if (Gong != null)
                {
                    if (Gong.Name == name)
                    {
                        return;
                    }
                }

                Gong = PracticeMgr.Instance.GetGongDef(name);
            }

            // Reset before UpgradeStage, which moves StageIndex from -1 to 0 and fires level
            // events from 0 up to that stage's Level.
            StageIndex = -1;
            SetStageValue(0);
            NeckIndex = -1;
            NeckTryCount = 0;
            UpgradeStage();

            EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);
        }

        /// <summary>
        /// Applies a broken neck's rewards: modifier, esoterica slots, absorb speed, max ling, max
        /// age and granted esotericas, collecting their descriptions for one message. noaward skips
        /// all of these; msg is forced off in teach mode.
        /// </summary>
        private void GetBronkenNeckRewards(GongStageNeck neck, bool msg = true, bool noaward = false)
        {
            if (GameMain.Instance.TeachMode)
            {
                msg = false;
            }

            if (neck != null)
            {
                string txt = string.Empty;

                if (!noaward)
                {
                    if (!string.IsNullOrEmpty(neck.AddModifier))
                    {
                        float ss = 1;
                        ModifierBase md = me.PropertyMgr.AddModifier(neck.AddModifier, ss, true, 1);
                        if (md != null)
                        {
                            txt = md.ModifierDesc + "\n";
                        }
                    }

                    if (neck.AddEsotericaMax != 0)
                    {
                        txt += PropertyMgr.Instance.GetPropertyAddtionDesc("EsotericaNum", me, neck.AddEsotericaMax) + "\n";
                        me.PropertyMgr.ModifierProperty("EsotericaNum", neck.AddEsotericaMax, 0, 0, 0);
                    }

                    if (neck.AddLingAbsorbSpeed != 0)
                    {
                        txt += PropertyMgr.Instance.GetPropertyAddtionDesc("LingAbsorbSpeed", me, neck.AddLingAbsorbSpeed) + "\n";
                        me.PropertyMgr.ModifierProperty("LingAbsorbSpeed", neck.AddLingAbsorbSpeed, 0, 0, 0);
                    }

                    if (neck.AddLingMax != 0)
                    {
                        txt += PropertyMgr.Instance.GetPropertyAddtionDesc("NpcLingMaxValue", me, neck.AddLingMax) + "\n";
                        me.PropertyMgr.ModifierProperty("NpcLingMaxValue", neck.AddLingMax, 0, 0, 0);
                    }

                    if (neck.AddMaxAge != 0)
                    {
                        txt += PropertyMgr.Instance.GetPropertyAddtionDesc("MaxAge", me, neck.AddMaxAge) + "\n";
                        me.PropertyMgr.ModifierProperty("MaxAge", neck.AddMaxAge, 0, 0, 0);
                    }

                    if (neck.Esoterocas != null)
                    {
                        foreach (var eso in neck.Esoterocas)
                        {
                            EsotericaData esoterica = EsotericaMgr.Instance.GetSysEsoterica(eso);
                            EsotericaMgr.Instance.EsotericaFinish(me, esoterica.Name, msg, true);
                            me.PropertyMgr.Practice.AddEsotericaList(esoterica.Name);
                        }
                    }
                }

                // Runs even with noaward: a God neck always adds one god count to the equipped
                // attack fabao.
                if (neck.Kind == g_emGongBottleNeckType.God)
                {
                    ItemThing item = me.GetEquip(g_emEquipType.AtkFabao);
                    if (item != null)
                    {
                        item.Fabao.AddGodCount(1);
                    }
                }

                // Shown only when a reward produced text.
                if (msg && !string.IsNullOrEmpty(txt))
                {
                    Wnd_Message.Show(txt, 1, null, true, string.Format(TFMgr.Get("{0}瓶颈突破成功"), me.GetName()));
                }
            }
        }

        /// <summary>
        /// Practice multiplier for the season, interpolated from mapSeasonPractice for the element;
        /// kind defaults to the gong's element and None returns 1.
        /// </summary>
        public float Season2Practice(g_emElementKind kind = g_emElementKind.None, float day = -1)
        {
            if (kind == g_emElementKind.None)
            {
                kind = Gong.ElementKind;
            }

            if (kind == g_emElementKind.None)
            {
                return 1.0f;
            }

            // The integer part of the season point picks the table entry and the fraction
            // interpolates: a point of 1.25 gives Lerp(valus[1], valus[2], 0.25).
            float plus = me.world.Weather.GetSeasonPoint(day);
            int before = (int)plus;
            float x = plus - before;

            float[] valus = GameDefine.mapSeasonPractice[(int)kind - 1];
            float a1 = UnityEngine.Mathf.Lerp(valus[before], valus[before + 1], x);
            return a1;
        }

        /// <summary>
        /// One tick of sitting practice: computes a practice gain from attributes, location, mood,
        /// master, season and driver, applies it through AddPractice, restores rest and adds moods
        /// for place, ling and element.
        /// </summary>
        public void DoPractice(float dt)
        {
            Npc n = me;
            float power = 0;
            float endValue = 1;
            if (n.PropertyMgr.Practice.Gong.ElementKind != g_emElementKind.None)
            {
                power = n.map.GetElementPower(n.Key, n.PropertyMgr.Practice.Gong.ElementKind);
                endValue = GameDefine.GetValueByMap(GameDefine.ElementPower2PracticeEfficiency, power);
            }

            float ling = n.map.GetLing(n.Key);

            // Base 0.4 times five-base efficiency times (0.7 + ling / 250), so ling 75 gives 1.0,
            // then times emotion, mind state, element power, master, deep practice coefficient,
            // season and driver bonus.
            float add = 0.4f * n.PropertyMgr.Practice.GetFiveBaseEfficiency() * (0.7f + ling / 250f) *
                        n.GetProperty("EmotionEfficiency") *
                        GameDefine.MindState2PracticeSpeed[n.Needs.GetNeedLevel(g_emNeedType.MindState)]
                        * endValue * n.PropertyMgr.Practice.GetMasterEffect() *
                        n.GetProperty("DeepPracticeSpeedSpecialCoefficient") * Season2Practice() *
                        (1 + GameEventMgr.Instance.GetCurDriver().PracticeAddp);
            // Rest multiplier: a building's RestEffectiveness when above 0, else 1; outdoors the
            // terrain's PracticeEffectiveness is used for rest instead.
            float rv3 = 1;
            if (n.InBuilding != null)
            {
                add *= n.InBuilding.PracticeEffectiveness;
                if (n.InBuilding.RestEffectiveness > 0)
                {
                    rv3 = n.InBuilding.RestEffectiveness;
                }
            }
            else
            {
                TerrainDef def = n.map.Terrain.GetTerrain(n.Key);
                rv3 = def.PracticeEffectiveness;
            }

            // After a gold dan is formed, the driver's GoldAddtion boosts practice further.
            if (GoldLevel > 0)
            {
                add *= 1f + GameEventMgr.Instance.GetCurDriver().GoldAddtion;
            }

            AddPractice(add * dt);
            // Rest recovers at 0.417 per unit time, scaled by rv3 and FatigueRecoveryConstant; rv3
            // of 1.2 or more also grants SitCrosslegged2.
            n.Needs.AddNeedValue(g_emNeedType.Rest, 0.417f * rv3 * dt * n.GetProperty("FatigueRecoveryConstant"));
            if (rv3 >= 1.2)
            {
                n.AddMood("SitCrosslegged2");
            }

            if (n.InBuilding == null)
            {
                n.AddMood("SitCrosslegged1");
            }

            n.AddMood(GameDefine.GetValueByMap(GameDefine.PracticeLing2MoonNameMap, ling));
            if (n.PropertyMgr.Practice.Gong.ElementKind != g_emElementKind.None)
            {
                n.AddMood(GameDefine.GetValueByMap(GameDefine.PracticeElement2MoonNameMap, power));
            }
        }

        /// <summary>
        /// The first God survival wipes every mood.
        /// </summary>
        public void AddGodCount(int v)
        {
            GodCount += v;
            if (GodCount == 1)
            {
                me.PropertyMgr.MoodData.RemoveAllMood();
            }
        }

        /// <summary>
        /// Clears the current neck. Returns false when there is none or it is a Die neck. A God
        /// neck either ascends the NPC (god true) or counts one survival and restarts the same neck
        /// with a new cloud; every other kind leaves the neck and may advance the stage.
        /// </summary>
        public bool BrokenNeck(bool god = false)
        {
            KLog.Dbg("BrokenNeck");
            JieCloudID = 0;

            GongStageNeck neck = CurNeck;
            if (neck == null || neck.Kind == g_emGongBottleNeckType.Die)
            {
                return false;
            }

            if (neck != null)
            {
                GameWatch.Instance.BuryingPoint(BuryingPointType.BrokenNeck, 1);

                // Rewards show a message only before any God survival and are skipped entirely
                // once GodCount is above 0.
                GetBronkenNeckRewards(neck, (GodCount <= 0), (GodCount > 0));
                me.PropertyMgr.MoodData.RemoveMoodByGroup("BottleNeck");
                if (neck.Kind == g_emGongBottleNeckType.Thunder)
                {
                    me.AddMood("ThunderDisaster2");
                    if (JieCloudID != 0)
                    {
                        FabaoBase fabao = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID);
                        if (fabao != null)
                        {
                            fabao.CloudKillSelf();
                        }

                        JieCloudID = 0;
                    }
                }
                else if (neck.Kind == g_emGongBottleNeckType.Gold)
                {
                    me.AddMood("Dan2");
                    if (GoldLevel <= 3)
                    {
                        me.AddMood("Dan3");
                    }
                    else if (GoldLevel >= 4 && GoldLevel <= 6)
                    {
                        me.AddMood("Dan4");
                    }
                }
                else if (neck.Kind == g_emGongBottleNeckType.God)
                {
                    // Ascension: records stats, clears messages, turns the NPC into a corpse and
                    // puts a Building_YiTui on its tile, replacing any building there, then fires
                    // game event 10018.
                    if (god)
                    {
                        GameWatch.Instance.BuryingPoint(BuryingPointType.God, Gong.Name);
                        GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.God_Count, 1f);
                        if (me.IsPlayerThing && !me.IsVistor)
                            GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.God,
                                0, Gong.Name, false);
                        if (MessageMgr.UseOldMessage)
                        {
                            MsgMgr.Instance.RemoveMsg(MsgDefine.MSG_INDEX_ABATTOIR, me);
                            MsgMgr.Instance.RemoveMsg(MsgDefine.MSG_INDEX_MURDERER, me);
                            MsgMgr.Instance.RemoveMsg(MsgDefine.MSG_INDEX_KILLER, me);
                            MsgMgr.Instance.RemoveMsg(MsgDefine.MSG_INDEX_NORMAL, me);
                        }
                        else
                        {
                            me.InvokeMessageRemoveEven();
                        }

                        me.ChangeToCorpse(true);
                        BuildingThing building =
                            me.map.Things.GetThingAtGrid(me.Key, g_emThingType.Building) as BuildingThing;
                        if (building != null)
                        {
                            building.DoDismantle();
                        }

                        // The new building takes the gong's element, is bound to the NPC and
                        // finished, and its name and description are built from the NPC's name,
                        // god count, year, season and gong.
                        building = ThingMgr.Instance.AddBuildingThing(0, "Building_YiTui", me.map, null,
                            g_emThingDir.Down, g_emFightCamp.None, null, false);

                        building.SetElementKind(me.PropertyMgr.Practice.Gong.ElementKind);
                        building.SetPostion(me.Key, false, true);
                        (building.Helper as BuildingHelperYiTui).SetNpc(me);

                        building.Bag.RemoveBeg(ThingsBag.emBegType.None, 0);
                        building.BuildFinish(true);
                        building.SetName(me.GetName() + building.GetName());
                        building.SetDesc(string.Format(
                            TFMgr.Get("仙人{0}经过无量劫难，度{1}重天劫，于天苍历{2}年{3}斩断尘缘，以{4}证得天仙之境。"), me.GetName(),
                            GameUlt.Num2Chinese(me.PropertyMgr.Practice.GodCount),
                            246 + World.Instance.YearCount,
                            GameDefine.sessontxt[(int)World.Instance.Weather.GetSeason()],
                            me.PropertyMgr.Practice.Gong.DisplayName));


                        me.SetBed(null);
                        me.SetPracticePlace(null);
                        me.PickUp();

                        GameEventMgr.Instance.TriggerEvent(10018, me, null, null, false, 0);
                    }
                    else
                    {
                        // Surviving without ascending: GodCount rises, a new random element and
                        // cloud are set and the timer restarts, so the NPC stays at this God neck.
                        me.AddMood("ThunderDisaster2");
                        if (JieCloudID != 0)
                        {
                            FabaoBase fabao = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID);
                            if (fabao != null)
                            {
                                fabao.CloudKillSelf();
                            }

                            JieCloudID = 0;
                        }

                        AddGodCount(1);
                        GameWatch.Instance.BuryingPoint(BuryingPointType.GodCount, GodCount);
                        GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.GroundGod,
                            GodCount, null, false);
                        StoryBroken = 0;
                        MsgMgr.Instance.RemoveMsg(MsgDefine.MSG_INDEX_ENCOUNT_NECK, me);
                        me.AddMood("ThunderDisaster1");
                        GodElement = (g_emElementKind)World.RandomRange(1, 6);
                        AddJieCloud();
                        TimeEnterNeck = World.Instance.TolSecond;

                        EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);
                    }

                    // Returns before TouchNeck is cleared, so God necks never fall through to the
                    // stage-up code below.
                    return true;
                }
                else
                {
                    me.AddMood("BottleNeck1");
                }

                // A neck held for 8400 or more since entry adds BottleNeck4.
                if (World.Instance.TolSecond - TimeEnterNeck >= 8400f)
                {
                    me.AddMood("BottleNeck4");
                }

                if (neck.Kind == g_emGongBottleNeckType.Work)
                {
                    WorkBrokenFinish();
                }
            }

            // Leaves the neck; if the stage is already full, moves to the next stage right away.
            TouchNeck = false;
            NeckTryCount = 0;
            if (StageValue >= CurStage.Value)
            {
                UpgradeStage();
            }

            StoryBroken = 0;
            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.AddMsg(MsgDefine.MSG_INDEX_BROKEN_OK, me);
            }
            else
            {
                MessageMgr.Instance.AddMessage(MsgDefine.MSG_BROKEN_OK, new List<Thing>() { me }, null, 0);
            }

            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.RemoveMsg(MsgDefine.MSG_INDEX_ENCOUNT_NECK, me);
            }
            else
            {
                MessageMgr.Instance.RemoveMessage(MsgDefine.MSG_ENCOUNT_NECK,
                    new List<Thing>() { me });
            }

            EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);

            return true;
        }

        /// <summary>
        /// Moves to the next stage unless already on the last. Fires a level event for each
        /// LogicStage level crossed, resets stage progress and neck position, and removes any
        /// cloud.
        /// </summary>
        public void UpgradeStage(bool noevent = false)
        {
            if (StageIndex >= Gong.Stages.Count - 1)
            {
                return;
            }

            KLog.Dbg("UpgradeStage");
            // Before the first stage the previous level counts as 0, so ChangeGong's first call
            // fires events for every level up to stage 0's.
            int prelevel = 0;
            if (CurStage != null)
            {
                prelevel = CurStage.Level;
            }

            StageIndex++;
            int curlevel = CurStage.Level;
            if (!noevent)
            {
                for (int i = prelevel; i < curlevel; i++)
                {
                    LogicStateUpgradeEvent(i);
                }
            }

            // StageValueP is recomputed against the new stage's Value.
            SetStageValue(0);
            NeckIndex = -1;
            NeckTryCount = 0;
            if (StageIndex > 0)
            {
                me.AddMood("StageUp");
            }

            // Cloud removal on a stage change, as in KillCloud.
            if (JieCloudID != 0)
            {
                FabaoBase fabao = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID);
                if (fabao != null)
                {
                    fabao.CloudKillSelf();
                }

                JieCloudID = 0;
            }

            if (me.IsPlayerThing && !me.IsVistor)
            {
                if (GongStateLevel == g_emGongStageLevel.Dan1)
                    TeachMgr.Instance.FinishTask(26);
            }

            EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);
        }

        public void ChangeMode(g_emPracticeBehaviourKind mode)
        {
            PracticeMode = mode;
        }

        /// <summary>
        /// Season bonus to break chance for the gong's element from mapSeasonBroken, interpolated
        /// as in Season2Practice; 0 for gongs without an element.
        /// </summary>
        public float GetSeasonEffectBroken()
        {
            if (Gong.ElementKind == g_emElementKind.None)
            {
                return 0;
            }

            float plus = me.world.Weather.GetSeasonPoint();
            int before = (int)plus;
            float x = plus - before;

            float[] valus = GameDefine.mapSeasonBroken[(int)Gong.ElementKind - 1];
            float a1 = UnityEngine.Mathf.Lerp(valus[before], valus[before + 1], x);
            return a1;
        }

        /// <summary>
        /// Light bonus to break chance, with light read as 0..100 and scaled to 0..1. Chaos gets a
        /// flat 0.08.
        /// </summary>
        public float GetLightEffectBroken()
        {
            if (Gong.ElementKind == g_emElementKind.Chaos)
            {
                return 0.08f;
            }

            float light = me.world.Weather.GetLight() / 100f;
            // Huo and Mu favour light: -0.04 in darkness to +0.04 at full light; Shui and Jin are
            // mirrored.
            if (Gong.ElementKind == g_emElementKind.Huo || Gong.ElementKind == g_emElementKind.Mu)
            {
                return (light * 0.08f - 0.04f);
            }
            else if (Gong.ElementKind == g_emElementKind.Shui || Gong.ElementKind == g_emElementKind.Jin)
            {
                return (0.04f - light * 0.08f);
            }
            else if (Gong.ElementKind == g_emElementKind.Tu || Gong.ElementKind == g_emElementKind.None)
            {
                // Tu and None peak at 0.08 at half light and fall to 0 at either extreme.
                return (0.08f - UnityEngine.Mathf.Abs(light - 0.5f) * 0.16f);
            }

            return 0;
        }

        public float GetWeatherEffectBroken()
        {
            return me.map.GetWorldProperty((g_emMapProperty)(12 + (int)Gong.ElementKind));
        }

        /// <summary>
        /// NeckTryCount times the per-failure bonus parsed from the neck's FailedChangeAdd; 3
        /// failures at 0.05 add 0.15.
        /// </summary>
        public float FailedEffectBroken(int sub = 0)
        {
            return NeckTryCount * GameDefine.GetValueFromSting(CurNeck.FailedChangeAdd, me);
        }

        public float MindStateEffectBroken()
        {
            return GameDefine.MindState2BrokenNeck[me.Needs.GetNeedLevel(g_emNeedType.MindState)];
        }

        public float DanEffectBroken()
        {
            return me.GetProperty("PracticeRateAddPFromDan");
        }

        public float FengshuiEffectBroken()
        {
            if (!SchoolMgr.Instance.Created)
            {
                return 0;
            }

            return GameDefine.SchoolFengShuiEffect[(int)SchoolMgr.Instance.FengShui][0];
        }

        public float LingEffectBroken(int key)
        {
            return me.map.GetLing(key) / 3000f;
        }

        public float ElementEffectBroken(int key)
        {
            float rv = 0;
            if (Gong.ElementKind != g_emElementKind.None)
            {
                rv = GameDefine.GetValueByMap(GameDefine.ElementPower2BrokenRate,
                    me.map.GetElementPower(key, Gong.ElementKind));
            }

            return rv;
        }

        /// <summary>
        /// 0.8 + 0.075 per Luck point: Luck 4 gives 1.1.
        /// </summary>
        public float LuckEffectBroken()
        {
            return 0.8f + 0.075f * me.PropertyMgr.Luck;
        }

        /// <summary>
        /// Chance of breaking the current neck, clamped to 0..1 after scaling by Consciousness. key
        /// is a map tile; 0 skips the ling and element terms.
        /// </summary>
        public float GetBrokenRate(int subcount = 0, int key = 0)
        {
            GongStageNeck neck = CurNeck;
            if (neck == null)
            {
                return 0;
            }

            float rv = 0;
            // For Chance and Gold necks: (base + failure bonus) times luck, mind state and dan,
            // plus feng shui, light, weather and season, plus tile terms, times the gold dan
            // factor. Base 0.3 with a 0.1 failure bonus and luck 1.1: 0.44 before the additive
            // terms.
            if (neck.Kind == g_emGongBottleNeckType.Chance || neck.Kind == g_emGongBottleNeckType.Gold)
            {
                rv = GameDefine.GetValueFromSting(neck.SuccessChange, me) + FailedEffectBroken(subcount);

                rv *= LuckEffectBroken();
                rv *= MindStateEffectBroken();
                rv *= DanEffectBroken();
                rv += FengshuiEffectBroken();
                rv += GetLightEffectBroken();
                rv += GetWeatherEffectBroken();
                rv += GetSeasonEffectBroken();
                if (key != 0)
                {
                    rv += LingEffectBroken(key);
                    rv += ElementEffectBroken(key);
                }

                rv *= GlodDanEffectBroken();
            }
            else if (neck.Kind == g_emGongBottleNeckType.Gold)
            {
                rv = 1;
            }
            else if (neck.Kind == g_emGongBottleNeckType.Thunder ||
                     neck.Kind == g_emGongBottleNeckType.God)
            {
                // Thunder and God necks have a rate of 1 before the Consciousness scaling; Die
                // necks and any other kind stay at 0.
                rv = 1;
            }
            else if (neck.Kind == g_emGongBottleNeckType.Die)
            {
                rv = 0;
            }

            return UnityEngine.Mathf.Clamp(
                rv * me.PropertyMgr.GetBodyFunction(g_emNpcBasePropertyType.Consciousness), 0, 1);
        }

        /// <summary>
        /// Records the gold dan from the gathered ling v, takes its GoldLevel from the GoldDanLevel
        /// map, raises max ling through a modification of v * 0.01 (3000 gives 30), then breaks the
        /// neck without the God roll.
        /// </summary>
        public void MakeGold(float v)
        {
            GoldLing = v;
            GoldLevel = (int)GameDefine.GetValueByMap(GameDefine.GoldDanLevel, v);

            me.PropertyMgr.ModifierProperty("NpcLingMaxValue", 0, 0, v * 0.01f, 0);
            BrokenNeck(false);
        }

        /// <summary>
        /// Row of GlodDanEffectBroken for the gold level, first column up to LogicStage 9 and
        /// second beyond; 1 without a gold dan.
        /// </summary>
        public float GlodDanEffectBroken()
        {
            if (GoldLevel <= 0)
            {
                return 1;
            }

            float[] values = GameDefine.GlodDanEffectBroken[GoldLevel];
            if (LogicStage <= 9)
            {
                return values[0];
            }

            return values[1];
        }

        /// <summary>
        /// Gold-forming factors mirror the break factors as 1 + 5 * effect: an element bonus of 0.1
        /// gives 1.5. A key of 0 or less gives 1.
        /// </summary>
        public float ElementEffectGold(int key)
        {
            if (key <= 0)
            {
                return 1;
            }

            return 1 + ElementEffectBroken(key) * 5f;
        }

        public float LightEffectGold()
        {
            return 1 + GetLightEffectBroken() * 5f;
        }

        public float SeasonEffectGold()
        {
            return 1 + GetSeasonEffectBroken() * 5f;
        }

        public float WeatherEffectGold()
        {
            return 1 + GetWeatherEffectBroken() * 5f;
        }

        public float LuckEffectGold()
        {
            return 0.8f + 0.075f * me.PropertyMgr.Luck;
        }

        public float MindStateEffectGold()
        {
            return GameDefine.MindState2GoldDan[me.Needs.GetNeedLevel(g_emNeedType.MindState)];
        }

        /// <summary>
        /// Ling absorbed while forming gold: tile ling / 40 times Lerp(1, 3, power / 4 + 0.5), so
        /// power -2 gives 1 and power 2 gives 3, times LingAbsorbSpeed. Returns 0 for key 0 or
        /// less.
        /// </summary>
        public float LingAbsorbEffectGold(int key)
        {
            if (key <= 0)
            {
                return 0;
            }

            float plus = me.GetProperty("LingAbsorbSpeed");

            return UnityEngine.Mathf.Max(
                       me.map.GetLing(key) * UnityEngine.Mathf.Lerp(1, 3,
                           me.map.GetElementPower(key, Gong.ElementKind) / 4f + 0.5f) / 40f, 0) *
                   plus;
        }

        public float BaseAbsorbEffectGold()
        {
            return 20;
        }

        /// <summary>
        /// Gold-forming speed: (20 + tile ling / 20) times five-base efficiency and the luck, mind,
        /// light, weather, season and element gold factors. Ling 200 gives 30 before the
        /// multipliers.
        /// </summary>
        public float GoldEffectSpeed(int key)
        {
            return (BaseAbsorbEffectGold() + me.map.GetLing(key) / 20f) * GetFiveBaseEfficiency() *
                   LuckEffectGold() * MindStateEffectGold() * LightEffectGold() * WeatherEffectGold() *
                   SeasonEffectGold() * ElementEffectGold(key);
        }

        /// <summary>
        /// Rolls GetBrokenRate on the NPC's tile, fires the matching success or failure story, then
        /// calls BrokenNeck or BrokenNeckFailed. The story fires before the neck state changes.
        /// </summary>
        public bool TryBrokenNeck(int subcount = 1)
        {
            GongStageNeck neck = CurNeck;
            if (neck == null)
            {
                return false;
            }

            float rv = GetBrokenRate(subcount, me.Key);
            if (World.RandomRate(rv))
            {
                if (neck.Kind == g_emGongBottleNeckType.Gold)
                {
                    NpcMgr.Instance.TriggerNpcStory("GoldSucceed", me);
                }
                else if (neck.Kind == g_emGongBottleNeckType.Thunder ||
                         neck.Kind == g_emGongBottleNeckType.God)
                {
                    NpcMgr.Instance.TriggerNpcStory("ThunderSucceed", me);
                }
                else
                {
                    NpcMgr.Instance.TriggerNpcStory("BrokenSucceed", me);
                }

                BrokenNeck();
                return true;
            }

            BrokenNeckFailed();
            if (neck.Kind == g_emGongBottleNeckType.Gold)
            {
                NpcMgr.Instance.TriggerNpcStory("GoldFailed", me);
            }
            else if (neck.Kind == g_emGongBottleNeckType.Thunder ||
                     neck.Kind == g_emGongBottleNeckType.God)
            {
                NpcMgr.Instance.TriggerNpcStory("ThunderFailed", me);
            }
            else
            {
                NpcMgr.Instance.TriggerNpcStory("BrokenFailed", me);
            }

            return false;
        }

        /// <summary>
        /// Applies a failed break: removes the cloud, counts the try, deals damage, punishes
        /// Thunder and God failures, adds the neck's fail modifier and leaves the neck if progress
        /// has slipped below it.
        /// </summary>
        public void BrokenNeckFailed()
        {
            if (JieCloudID != 0)
            {
                FabaoBase fabao = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID);
                if (fabao != null)
                {
                    fabao.CloudKillSelf();
                }

                JieCloudID = 0;
            }

            NeckTryCount++;
            GongStageNeck towhich = CurNeck;
            // Every kind but Chance restarts its countdown from now.
            if (towhich.Kind != g_emGongBottleNeckType.Chance)
            {
                TimeEnterNeck = World.Instance.TolSecond;
            }

            // Random damage from the neck's Damages list at a severity drawn from 0.1..0.8.
            GameDefine.RandomDamage(me, CurNeck.Damages, World.RandomRange(0.1f, 0.8f), TFMgr.Get("瓶颈突破失败"),
                false);
            // Thunder and God failures strike the tile, add whole-body thunder damage, a mood and
            // SysPracticeDie. A God failure that does not kill outright kills through BodyData; a
            // Thunder survivor unlocks achievement 2006.
            if (towhich.Kind == g_emGongBottleNeckType.Thunder || towhich.Kind == g_emGongBottleNeckType.God)
            {
                me.map.StrikePoint(me.Key, 200f, 0.2f);
                me.AddDamage("TheWholeBody", "Jin_ThunderDamage", 0.8f);
                me.AddMood("ThunderDisaster3");
                me.AddModifier("SysPracticeDie", 1f);
                if (me.IsDeath)
                {
                    GameWatch.Instance.Achievement.UnLockAchievement(2005);
                    GameWatch.Instance.BuryingPoint(BuryingPointType.Thunder, 1);
                }
                else
                {
                    if (towhich.Kind == g_emGongBottleNeckType.God)
                    {
                        me.PropertyMgr.BodyData.Kill(TFMgr.Get("天劫"), false);
                        GameWatch.Instance.BuryingPoint(BuryingPointType.Thunder, 1);
                    }
                    else
                    {
                        GameWatch.Instance.Achievement.UnLockAchievement(2006);
                        GameWatch.Instance.BuryingPoint(BuryingPointType.Thunder, 0);
                    }
                }
            }
            else
            {
                me.AddMood("BottleNeck2");
            }

            if (!string.IsNullOrEmpty(towhich.FailModifier))
            {
                me.AddModifier(towhich.FailModifier, 1, false);
            }

            // If costs have pushed progress below the neck's location, the NPC steps back out of
            // it and must reach it again through AddPractice.
            if ((int)StageValue < (int)(CurNeck.Location * CurStage.Value))
            {
                TimeEnterNeck = 0;
                NeckIndex--;
                TouchNeck = false;
            }

            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.AddMsg(MsgDefine.MSG_INDEX_BROKEN_FAILED, me);
            }
            else
            {
                MessageMgr.Instance.AddMessage(MsgDefine.MSG_BROKEN_OK, new List<Thing>() { me },
                    null, 1);
            }

            EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me, true);

            GameWatch.Instance.BuryingPoint(BuryingPointType.BrokenNeck, 0);
        }

        /// <summary>
        /// Adds ZhuJi progress, only at LogicStage 0, clamps it to 0..25000 and swaps the band
        /// modifier when the band changes. Further gains are refused once the cap is reached.
        /// </summary>
        public void AddZhuJi(float v)
        {
            if (LogicStage > 0)
            {
                return;
            }

            if (ZhuJiValue >= 25000 && v > 0)
            {
                return;
            }

            ZhuJiValue += v;
            if (ZhuJiValue < 0)
            {
                ZhuJiValue = 0;
            }

            // The full-ZhuJi message fires only when a gain passes 25000 and is clamped; a gain
            // that lands exactly on 25000 sends none.
            if (ZhuJiValue > 25000)
            {
                ZhuJiValue = 25000;
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(MsgDefine.MSG_INDEX_ZHUJIMAN, me);
                }
                else
                {
                    MessageMgr.Instance.AddMessage(MsgDefine.MSG_ZHUJI_OK, new List<Thing>() { me });
                }
            }

            // Bands: up to half is 0, up to 90% is 1, above is 2. 20000 gives 0.8, band 1.
            float rv = ZhuJiValue / 25000;
            int level = 0;
            if (rv <= 0.5f)
            {
                level = 0;
            }
            else if (rv <= 0.9f)
            {
                level = 1;
            }
            else
            {
                level = 2;
            }

            if (level != ZhujiLevel)
            {
                me.RemoveModifier("BasePracticeAchievements1");
                me.RemoveModifier("BasePracticeAchievements2");
                if (level == 1)
                {
                    me.AddModifier("BasePracticeAchievements1", 1, false, 1);
                }
                else if (level == 2)
                {
                    me.AddModifier("BasePracticeAchievements2", 1, false, 1);
                }

                ZhujiLevel = level;
            }
        }

        /// <summary>
        /// Single writer for stage progress: clamps to 0 and keeps StageValueP equal to StageValue
        /// / CurStage.Value when a stage exists.
        /// </summary>
        public void SetStageValue(float v)
        {
            StageValue = v;
            if (StageValue < 0)
            {
                StageValue = 0;
            }

            if (CurStage != null)
            {
                StageValueP = StageValue / CurStage.Value;
            }
        }

        /// <summary>
        /// Applies practice progress and handles reaching the next neck or the end of the stage.
        /// Gains are refused at a neck or with the practice-die flag; losses always pass.
        /// </summary>
        public void AddPractice(float v)
        {
            if (v == 0)
            {
                return;
            }

            if (v >= 0)
            {
                if (TouchNeck || me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTICEDIE))
                {
                    return;
                }
            }

            // Changes are banked until their sum reaches 0.1 in magnitude: 0.03 per tick is
            // applied on the fourth tick as 0.12.
            addptemp += v;
            if (UnityEngine.Mathf.Abs(addptemp) < 0.1f)
            {
                return;
            }

            v = addptemp;
            addptemp = 0;

            SetStageValue(StageValue + v);
            GongStageNeck n = NextNeck;
            if (n != null)
            {
                // Reaching the neck's location (a fraction of the stage's Value) enters it:
                // progress is pinned there, NeckIndex moves up, the timer starts and TouchNeck
                // blocks further gains. Only one neck is entered per call.
                if (StageValue >= n.Location * CurStage.Value)
                {
                    KLog.Dbg(TFMgr.Get("遇到瓶颈"));
                    if (me.IsPlayerThing && !me.IsVistor)
                    {
                        if (MessageMgr.UseOldMessage)
                        {
                            MsgMgr.Instance.AddMsg(MsgDefine.MSG_INDEX_ENCOUNT_NECK, me);
                        }
                        else
                        {
                            MessageMgr.Instance.AddMessage(MsgDefine.MSG_ENCOUNT_NECK,
                                new List<Thing>() { me });
                        }

                        UILogicMgr.Instance.ShowMiniHelp(30, true);
                    }

                    NeckIndex++;
                    SetStageValue(n.Location * CurStage.Value);
                    TimeEnterNeck = World.Instance.TolSecond;
                    TouchNeck = true;
                    if (n.Kind == g_emGongBottleNeckType.Explore)
                    {
                        // Explore necks take ExploreValue * 600 scaled by
                        // ExperienceNeckTimeCostCoefficient, at least 100.
                        StoryBroken = UnityEngine.Mathf.Max(100,
                            n.ExploreValue * 600 *
                            me.GetProperty("ExperienceNeckTimeCostCoefficient"));
                    }

                    if (n.Kind == g_emGongBottleNeckType.Thunder || n.Kind == g_emGongBottleNeckType.God)
                    {
                        me.AddMood("ThunderDisaster1");
                        // God element: random once God necks have been survived, else the contrary
                        // of the gong's element, else None; AddJieCloud then uses it.
                        if (n.Kind == g_emGongBottleNeckType.God)
                        {
                            if (GodCount > 0)
                            {
                                GodElement = (g_emElementKind)World.RandomRange(1, 6);
                            }
                            else if (Gong.ElementKind != g_emElementKind.None)
                            {
                                GodElement =
                                    (g_emElementKind)GameDefine.ReverseElementContraryMap[
                                        (int)Gong.ElementKind];
                            }
                            else
                            {
                                GodElement = g_emElementKind.None;
                            }
                        }

                        AddJieCloud();
                    }
                    else if (n.Kind == g_emGongBottleNeckType.Gold)
                    {
                        me.AddMood("Dan1");
                    }

                    if (PracticeMode == g_emPracticeBehaviourKind.Practice)
                    {
                        ChangeMode(g_emPracticeBehaviourKind.None);
                    }

                    EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, me);
                }
            }
            else
            {
                // With no neck left in the stage, full progress moves straight to the next stage.
                if (StageValue >= CurStage.Value)
                {
                    UpgradeStage();
                }
            }
        }

        /// <summary>
        /// Starts the break of the current neck: Work necks turn the NPC into a worker, Thunder and
        /// God necks clear the countdown bonus and start the cloud (creating it if needed), Explore
        /// necks open the world window.
        /// </summary>
        public void BeginBroken()
        {
            GongStageNeck neck = CurNeck;
            if (neck.Kind == g_emGongBottleNeckType.Work)
            {
                BeginWorkBroken();
            }
            else if (neck.Kind == g_emGongBottleNeckType.Thunder || neck.Kind == g_emGongBottleNeckType.God)
            {
                me.PropertyMgr.CleanModifierProperty("NeckCountdownAddV");
                if (JieCloudID == 0)
                {
                    AddJieCloud();
                }

                FabaoBase fabao = FightMgr.Instance.FabaoMgr.GetFaBao(JieCloudID);
                fabao.BeginJieCloud();
            }
            else if (neck.Kind == g_emGongBottleNeckType.Explore)
            {
                Wnd_World.Instance.ShowOrUpdate();
            }
        }

        /// <summary>
        /// Work break: flag, worker rank and modifier; Understand counts from 0 until AddResource
        /// reaches 500 and BrokenNeck calls WorkBrokenFinish.
        /// </summary>
        private void BeginWorkBroken()
        {
            me.AddSpecialFlag(g_emNpcSpecailFlag.WorkBroken, 1);
            UnderstandV = 0;
            me.ChangeRank(g_emNpcRank.Worker, true, false, true);
            me.AddModifier("Sys_WorkBroken");
        }

        /// <summary>
        /// Undoes BeginWorkBroken: removes the modifier, resets Understand and restores the
        /// disciple rank and flag.
        /// </summary>
        private void WorkBrokenFinish()
        {
            me.RemoveModifier("Sys_WorkBroken");
            UnderstandV = 0;
            me.ChangeRank(g_emNpcRank.Disciple, true, false, true);
            me.RemoveSpecialFlag(g_emNpcSpecailFlag.WorkBroken);
        }

        public float GetFiveBaseEfficiency()
        {
            return GetFiveBaseEfficiency(Gong, me);
        }

        /// <summary>
        /// Fit of an NPC's five base attributes to a gong's needs, in the order Perception,
        /// Physique, Charisma, Intelligence, Luck. Each point short costs 0.2, each point over adds
        /// 0.04, meeting every need adds 0.25, and the result never drops below 0.5.
        /// </summary>
        public static float GetFiveBaseEfficiency(GongDef g, Npc npc)
        {
            int[] need = g.GetFiveBaseNeed();
            float[] al = new float[5]
            {
                npc.PropertyMgr.Perception,
                npc.PropertyMgr.Physique,
                npc.PropertyMgr.Charisma,
                npc.PropertyMgr.Intelligence,
                npc.PropertyMgr.Luck
            };
            float needLess = 0;
            float neenMore = 0;
            for (int i = 0; i < 5; i++)
            {
                float value = al[i];
                int item2 = need[i];
                // A negative need means the gong ignores that attribute.
                if (item2 < 0)
                {
                    continue;
                }

                if (value > item2)
                {
                    neenMore += value - item2;
                }
                else
                {
                    needLess += item2 - value;
                }
            }

            // Needs [5, 5, -1, 5, 5] against [6, 4, x, 7, 5]: short 1, over 3, so 1 - 0.2 + 0.12 =
            // 0.92. With no shortfall and 2 over: 1 + 0.08 + 0.25 = 1.33.
            return UnityEngine.Mathf.Max(0.5f,
                1f - 0.2f * needLess + 0.04f * neenMore + 0.25f * (needLess == 0 ? 1 : 0));
        }

        private void LogicStateUpgradeEvent(int level)
        {
        }

        public void BeginJieNan(g_emGongJieNan type)
        {
        }
    }
}
