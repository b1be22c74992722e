/*
 * Keeps one NPC's persistent traits: age, sex, name, base attribute arrays, body, relations,
 * practice, skills, mood, backstories, features, experiences, per-name property adjustments and a
 * list of modifiers. Json.NET writes only the [JsonProperty] members. A fresh NPC is built by the
 * (Npc, RaceDef) constructor; a loaded one by the parameterless constructor, then AfterLoad, which
 * relinks the owner, rebuilds the runtime lists from saved IDs and names and rebuilds mood from
 * MoodSave. Features and experiences attach modifiers through AddModifier, and removals go through
 * RemoveModifier so Leave runs. Step advances age, modifiers and the sub-systems and kills the NPC
 * when Age reaches MaxAge.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.Modifier;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Npc的属性: 年龄性别名字,五系,身体,情绪,人际,修行,技能,特性,经历,Modifier,以及属性的加成
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class NpcPropertyMgr
    {
        /// <summary>
        /// 五系与身体机能的基础值和加成
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class NpcBaseData
        {
            /// <summary>
            /// The three arrays are sized by Count and indexed by the enum value cast to int, so
            /// every base attribute and body function has one slot in each.
            /// </summary>
            [JsonProperty] public float[] BaseValue = new float[(int)g_emNpcBasePropertyType.Count];
            [JsonProperty] public float[] AddV = new float[(int)g_emNpcBasePropertyType.Count];
            [JsonProperty] public float[] AddP = new float[(int)g_emNpcBasePropertyType.Count];

            /// <summary>
            /// Flat additions are applied before the percent. Example: BaseValue 6, AddV 2, AddP
            /// 0.5 gives (6 + 2) * 1.5 = 12.
            /// </summary>
            public float GetValue(g_emNpcBasePropertyType type)
            {
                int i = (int)type;
                return (BaseValue[i] + AddV[i]) * (1f + AddP[i]);
            }

            /// <summary>
            /// Only the base part changes, so a later percent bonus also scales this amount.
            /// </summary>
            public void AddBase(g_emNpcBasePropertyType type, float v)
            {
                BaseValue[(int)type] += v;
            }

            /// <summary>
            /// Both parts accumulate; passing the negated values reverses an earlier call.
            /// </summary>
            public void AddAddion(g_emNpcBasePropertyType type, float addv, float addp = 0f)
            {
                AddV[(int)type] += addv;
                AddP[(int)type] += addp;
            }
        }

        /// <summary>
        /// Neither field is serialized; both are set by the constructor or by AfterLoad, and they
        /// stay null between deserialization and AfterLoad.
        /// </summary>
        public Npc me;
        public RaceDef racedef;

        [JsonProperty] public float Age { get; private set; }
        [JsonProperty] public g_emNpcSex Sex { get; private set; }
        [JsonProperty] public string PrefixName { get; private set; }
        [JsonProperty] public string SuffixName { get; private set; }

        [JsonProperty] public NpcBaseData BaseData { get; private set; }
        [JsonProperty] public NpcBodyData BodyData { get; private set; }
        [JsonProperty] public NpcRelation RelationData { get; private set; }
        [JsonProperty] public NpcPractice Practice { get; private set; }
        [JsonProperty] public NpcSkillData SkillData { get; private set; }
        /// <summary>
        /// Mood has no JsonProperty; it is saved through MoodSave instead.
        /// </summary>
        public NpcMoodMgr MoodData { get; private set; }

        /// <summary>
        /// Filled only in OnSerializing and set back to null at the end of AfterLoad.
        /// </summary>
        [JsonProperty] private SL_NpcPropertyMgr MoodSave;
        /// <summary>
        /// Parallel to BackStory's three slots; an ID of 0 or below is read back as an empty slot.
        /// </summary>
        [JsonProperty] private int[] BackStoryIDs = new int[3];
        /// <summary>
        /// Holds the feature names in the same order as FeatureList; RemoveFeature removes the same
        /// index from both.
        /// </summary>
        [JsonProperty] private List<string> m_lisFeatureNames = new List<string>();
        [JsonProperty] private List<string> m_lisExperienceNames = new List<string>();
        /// <summary>
        /// Entries are created only when a property is first adjusted or overwritten; a missing
        /// entry means the plain value from PropertyMgr.
        /// </summary>
        [JsonProperty] private Dictionary<string, PropertyExData> m_mapPropertyEx = new Dictionary<string, PropertyExData>();
        /// <summary>
        /// TypeNameHandling.Auto writes the concrete subclass name, so loading recreates each
        /// modifier as its own subclass.
        /// </summary>
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)] public List<ModifierBase> m_lisModifiers = new List<ModifierBase>();

        /// <summary>
        /// These three are runtime only and are rebuilt from BackStoryIDs and the name lists in
        /// AfterLoad.
        /// </summary>
        public NpcBackstoryData[] BackStory { get; private set; }
        public List<NpcFeatureDef> FeatureList { get; private set; }
        public List<NpcExperienceDef> ExperienceList { get; private set; }

        public string Name
        {
            get { return PrefixName + SuffixName; }
        }

        /// <summary>
        /// Each attribute getter returns GetValue, which applies the flat and percent bonuses.
        /// </summary>
        public float Perception
        {
            get { return BaseData.GetValue(g_emNpcBasePropertyType.Perception); }
        }

        public float Physique
        {
            get { return BaseData.GetValue(g_emNpcBasePropertyType.Physique); }
        }

        public float Charisma
        {
            get { return BaseData.GetValue(g_emNpcBasePropertyType.Charisma); }
        }

        public float Intelligence
        {
            get { return BaseData.GetValue(g_emNpcBasePropertyType.Intelligence); }
        }

        public float Luck
        {
            get { return BaseData.GetValue(g_emNpcBasePropertyType.Luck); }
        }

        // 读档用
        public NpcPropertyMgr()
        {
            // Creates only the runtime containers; Json.NET then fills the saved members, and
            // AfterLoad must run before the object is used.
            BackStory = new NpcBackstoryData[3];
            FeatureList = new List<NpcFeatureDef>();
            ExperienceList = new List<NpcExperienceDef>();
        }

        public NpcPropertyMgr(Npc npc, RaceDef def) : this()
        {
            me = npc;
            racedef = def;
            Sex = g_emNpcSex.Male;
            Age = def.AdultAge;
            BaseData = new NpcBaseData();
            // The loop follows enum order from Perception through Luck; later types such as body
            // functions keep base 0.
            for (g_emNpcBasePropertyType type = g_emNpcBasePropertyType.Perception; type <= g_emNpcBasePropertyType.Luck; type++)
            {
                BaseData.BaseValue[(int)type] = World.RandomRange(1, 11);
            }
            BodyData = new NpcBodyData();
            BodyData.Init(this, def.Body);
            RelationData = new NpcRelation();
            RelationData.Init(this);
            SkillData = new NpcSkillData();
            SkillData.Init(this);
            MoodData = new NpcMoodMgr(this);
            Practice = new NpcPractice();
            Practice.Init(npc);
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // A new snapshot is taken on every save, so the file holds the current mood state.
            MoodSave = new SL_NpcPropertyMgr();
            MoodData.GetSaveData(MoodSave);
        }

        public void AfterLoad(Npc npc, RaceDef def)
        {
            me = npc;
            racedef = def;
            // Sub-objects missing from an older save are created new; an existing BodyData goes
            // through AfterLoad instead of Init.
            if (BaseData == null)
                BaseData = new NpcBaseData();
            if (BodyData == null)
            {
                BodyData = new NpcBodyData();
                BodyData.Init(this, def.Body);
            }
            else
                BodyData.AfterLoad(this, def.Body);
            if (RelationData == null)
                RelationData = new NpcRelation();
            // Relations, skills and practice are re-initialised even when loaded, so they refer to
            // this manager and its Npc again.
            RelationData.Init(this);
            if (SkillData == null)
                SkillData = new NpcSkillData();
            SkillData.Init(this);
            if (Practice == null)
                Practice = new NpcPractice();
            Practice.Init(npc);
            MoodData = new NpcMoodMgr(this);
            if (MoodSave != null)
                MoodData.AfterLoad(MoodSave);
            MoodSave = null;

            // BackStory is rebuilt from the saved IDs; an ID of 0 or below yields null.
            for (int i = 0; i < BackStoryIDs.Length; i++)
            {
                BackStory[i] = BackStoryIDs[i] > 0 ? NpcMgr.Instance.GetStory(BackStoryIDs[i]) : null;
            }
            FeatureList.Clear();
            foreach (string name in m_lisFeatureNames)
            {
                // Features are added without a null check, so FeatureList keeps the same count and
                // order as m_lisFeatureNames, which RemoveFeature indexes by position.
                FeatureList.Add(NpcMgr.Instance.FeatureMgr.GetDef(name));
            }
            ExperienceList.Clear();
            foreach (string name in m_lisExperienceNames)
            {
                // Unknown experience names are skipped, so ExperienceList can be shorter than
                // m_lisExperienceNames.
                NpcExperienceDef edef = NpcMgr.Instance.ExperienceMgr.GetDef(name);
                if (edef != null)
                    ExperienceList.Add(edef);
            }
            // Null entries are dropped before AfterLoad is called on each remaining modifier.
            m_lisModifiers.RemoveAll(m => m == null);
            foreach (var mod in m_lisModifiers)
            {
                mod.AfterLoad(this);
            }
        }

        #region 年龄名字
        public void AddAge(float v)
        {
            // Age never drops below zero: age 3 with v = -5 gives 0.
            Age = Mathf.Max(0f, Age + v);
        }

        public void AddMaxAge(float v)
        {
            // MaxAge is held as a flat addition in the property map, and Step compares Age with
            // it.
            ModifierProperty("MaxAge", v);
        }

        public void ChangeName(string prefix, string suffix)
        {
            PrefixName = prefix;
            SuffixName = suffix;
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, me);
        }

        /// <summary>
        /// 随机年龄,性别(None时随机)与名字; random时也随机五系
        /// </summary>
        public void RandomAgeSexAndName(g_emNpcSex sex = g_emNpcSex.None, bool random = false)
        {
            if (sex == g_emNpcSex.None)
            {
                // Female only when the race has genders and the 50% roll passes; otherwise male.
                sex = (racedef.HasGenders > 0 && World.RandomRate(0.5f)) ? g_emNpcSex.Female : g_emNpcSex.Male;
            }
            Sex = sex;
            // Example: AdultAge 16 gives an age between 16 and 40.
            Age = World.RandomRange(racedef.AdultAge, racedef.AdultAge * 2.5f);
            PrefixName = NpcMgr.Instance.GetRandomPrefixName(racedef.Name, sex);
            SuffixName = NpcMgr.Instance.GetRandomSuffixName(racedef.Name, sex);
            // Only the base values are rerolled; AddV and AddP from earlier effects remain.
            if (random)
            {
                for (g_emNpcBasePropertyType type = g_emNpcBasePropertyType.Perception; type <= g_emNpcBasePropertyType.Luck; type++)
                {
                    BaseData.BaseValue[(int)type] = World.RandomRange(1, 11);
                }
            }
        }

        public void SetSex(g_emNpcSex sex)
        {
            Sex = sex;
        }
        #endregion

        #region 背景,特性,经历
        /// <summary>
        /// 背景故事的影响: 五系,技能,喜好,特性
        /// </summary>
        public void EffectStory(NpcBackstoryData story, bool oncreate = true)
        {
            if (story == null)
                return;
            // Grades picks the slot, clamped to 0..2, so a grade of 5 writes slot 2 and a negative
            // grade writes slot 0.
            int index = Mathf.Clamp((int)story.Grades, 0, BackStory.Length - 1);
            BackStory[index] = story;
            BackStoryIDs[index] = story.ID;
            // Index i of BaseProperty is read as the attribute type with that enum value.
            for (int i = 0; i < story.BaseProperty.Length; i++)
            {
                BaseData.AddBase((g_emNpcBasePropertyType)i, story.BaseProperty[i]);
            }
            // The loop starts at index 1, so skill index 0 is never applied; zero entries are
            // skipped, and SkillLove must be at least as long as SkillLevel.
            for (int j = 1; j < story.SkillLevel.Length; j++)
            {
                if (story.SkillLevel[j] != 0)
                    SkillData.AddSkillBaseLevel((g_emNpcSkillType)j, story.SkillLevel[j], oncreate);
                if (story.SkillLove[j] != 0)
                    SkillData.AddSkillLove((g_emNpcSkillType)j, story.SkillLove[j], oncreate);
            }
            foreach (string f in story.Features)
            {
                if (!string.IsNullOrEmpty(f))
                    AddFeature(f);
            }
        }

        public void AddFeature(string name)
        {
            // The name must resolve to a known feature, since def is dereferenced below without a
            // null check.
            NpcFeatureDef def = NpcMgr.Instance.FeatureMgr.GetDef(name);
            if (FeatureList.Contains(def))
                return;
            // Mutually exclusive features are removed before this one is added.
            if (def.Mutex != null)
            {
                foreach (string m in def.Mutex)
                    RemoveFeature(m);
            }
            FeatureList.Add(def);
            m_lisFeatureNames.Add(def.Name);
            if (def.ModifierDef != null)
            {
                // The tag written on the shared definition lets RemoveFeature and
                // ClearNormalModifier find the modifier later; an unnamed modifier takes the
                // feature's name.
                def.ModifierDef.FromFeature = def.Name;
                if (string.IsNullOrEmpty(def.ModifierDef.Name))
                    def.ModifierDef.Name = def.Name;
                AddModifier(def.ModifierDef, 1f, false, 1);
            }
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, me);
        }

        public void RemoveFeature(string name)
        {
            // Removes at one index from both lists, which works only while they stay in the same
            // order.
            int index = m_lisFeatureNames.IndexOf(name);
            if (index < 0)
                return;
            m_lisFeatureNames.RemoveAt(index);
            FeatureList.RemoveAt(index);
            // Every modifier tagged with this feature is removed, each through RemoveModifier so
            // its Leave runs.
            RemoveModifierWhere(m => m.def != null && m.def.FromFeature == name);
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, me);
        }

        public bool CheckExperienceVaild(string name)
        {
            // False for an unknown name, an experience already held, or a mutex in either
            // direction. Example: if a held experience lists the new name in its Mutex, the new
            // one is refused.
            NpcExperienceDef def = NpcMgr.Instance.ExperienceMgr.GetDef(name);
            if (def == null || ExperienceList.Contains(def))
                return false;
            foreach (var e in ExperienceList)
            {
                if ((def.Mutex != null && def.Mutex.Contains(e.Name)) || (e.Mutex != null && e.Mutex.Contains(def.Name)))
                    return false;
            }
            return true;
        }

        public void AddExperience(string name)
        {
            // Unlike CheckExperienceVaild this does not test Mutex, and it raises no ThingUpdate
            // event.
            NpcExperienceDef def = NpcMgr.Instance.ExperienceMgr.GetDef(name);
            if (def == null || ExperienceList.Contains(def))
                return;
            ExperienceList.Add(def);
            m_lisExperienceNames.Add(def.Name);
            if (def.ModifierDef != null)
            {
                def.ModifierDef.FromExperience = def.Name;
                if (string.IsNullOrEmpty(def.ModifierDef.Name))
                    def.ModifierDef.Name = def.Name;
                AddModifier(def.ModifierDef, 1f, false, 1);
            }
        }
        #endregion

        #region 属性
        public PropertyExData GetGetPropertyData(string name)
        {
            // Returns null when the name has no entry; it never creates one.
            PropertyExData data = null;
            m_mapPropertyEx.TryGetValue(name, out data);
            return data;
        }

        private PropertyExData GetOrAddPropertyData(string name)
        {
            PropertyExData data = GetGetPropertyData(name);
            if (data == null)
            {
                data = new PropertyExData();
                m_mapPropertyEx[name] = data;
            }
            return data;
        }

        /// <summary>
        /// 属性值: 覆盖值,或由定义的基础值与加成算出
        /// </summary>
        public float GetProperty(string name, bool noow = false)
        {
            // With no entry the default from PropertyMgr is used; an overwrite wins unless noow is
            // true; otherwise the four accumulated adjustments go to PropertyMgr.
            PropertyExData data = GetGetPropertyData(name);
            if (data == null)
                return PropertyMgr.Instance.GetProperty(name, me);
            if (data.ow != null && !noow)
                return data.ow.Value;
            return PropertyMgr.Instance.GetProperty(name, me, data.addv, data.addp, data.basev, data.basep);
        }

        public float GetProperty(g_emNpcProperty name, bool noow = false)
        {
            // The enum member's name is the lookup key, so it must match the property name used
            // elsewhere.
            return GetProperty(name.ToString(), noow);
        }

        public void ModifierProperty(string name, float addv, float addp = 0f, float basev = 0f, float basep = 0f)
        {
            // Adjustments accumulate; calling again with negated values undoes them.
            PropertyExData data = GetOrAddPropertyData(name);
            data.addv += addv;
            data.addp += addp;
            data.basev += basev;
            data.basep += basep;
        }

        public void CleanModifierProperty(string name)
        {
            // Zeroes the four adjustments but keeps the entry and any overwrite.
            PropertyExData data = GetGetPropertyData(name);
            if (data == null)
                return;
            data.addv = 0f;
            data.addp = 0f;
            data.basev = 0f;
            data.basep = 0f;
        }

        public void SetPropertyOverwrite(string name, float v)
        {
            // The overwrite is returned by GetProperty until it is removed, unless the caller
            // passes noow.
            GetOrAddPropertyData(name).ow = v;
        }

        public void RemovePropertyOverwrite(string name)
        {
            PropertyExData data = GetGetPropertyData(name);
            if (data != null)
                data.ow = null;
        }

        /// <summary>
        /// 种族的基础属性(PropertyDef.BaseValueS)
        /// </summary>
        public float GetBaseProperty(string name)
        {
            string v = null;
            // Walks from this race up through its Parent chain; the nearest race that defines the
            // name wins. Example: child race lacks the key and the parent stores "1.5", giving
            // 1.5.
            for (RaceDef def = racedef; def != null; def = string.IsNullOrEmpty(def.Parent) ? null : NpcMgr.Instance.GetRaceDef(def.Parent))
            {
                if (def.BaseProperties != null && def.BaseProperties.TryGetValue(name, out v))
                    return float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
            }
            return 0f;
        }

        /// <summary>
        /// 身体机能(1为健全)由身体各部位与加成决定; 五系取五系值
        /// </summary>
        public float GetBodyFunction(g_emNpcBasePropertyType type)
        {
            // Types before _FUNCTIONBEGIN are plain attributes; the rest add BaseData's bonus to
            // the body's function and clamp at 0, so a function of 0.8 with a bonus of -1 gives 0.
            if (type < g_emNpcBasePropertyType._FUNCTIONBEGIN)
                return BaseData.GetValue(type);
            return Mathf.Max(0f, BodyData.GetFunction(type) + BaseData.GetValue(type));
        }
        #endregion

        #region Modifier
        public ModifierBase FindModifier(string name)
        {
            // Invalid modifiers and modifiers with no def are skipped; the first match is
            // returned.
            return m_lisModifiers.Find(m => m.IsVaild && m.def != null && m.def.Name == name);
        }

        public ModifierBase AddModifier(string name, float scale = 1f, bool makedesc = false, int stack = 1)
        {
            // An unknown name only logs a warning and returns null.
            if (!ModifierMgr.Instance.HasDef(name))
            {
                KLog.Warn("Cant find modifier:" + name);
                return null;
            }
            return AddModifier(ModifierMgr.Instance.GetDef(name), scale, makedesc, stack);
        }

        public ModifierBase AddModifier(ModifierDef def, float scale = 1f, bool makedesc = false, int stack = 1)
        {
            // An active modifier with the same name only gains stacks; scale and makedesc are
            // ignored, and no event is raised.
            ModifierBase mod = FindModifier(def.Name);
            if (mod != null)
            {
                mod.AddStack(stack);
                return mod;
            }
            // The class is found by reflection in ModifierBase's assembly: ClassName "Foo"
            // resolves to XiaWorld.Modifier.Foo, which needs a parameterless constructor.
            Type type = typeof(ModifierBase).Assembly.GetType("XiaWorld.Modifier." + def.ClassName);
            if (type == null)
            {
                KLog.Err("Cant find modifier class:" + def.ClassName);
                return null;
            }
            mod = (ModifierBase)Activator.CreateInstance(type);
            // Init runs before the modifier joins the list, and Enter runs after, so Enter sees it
            // as attached.
            mod.Init(def, this, scale, stack, makedesc);
            m_lisModifiers.Add(mod);
            mod.Enter();
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, me);
            return mod;
        }

        /// <summary>
        /// onestack: 只去掉一层
        /// </summary>
        public void RemoveModifier(string name, bool onestack = false)
        {
            ModifierBase mod = FindModifier(name);
            if (mod == null)
                return;
            // With one stack left, or when onestack is false, the whole modifier is removed.
            if (onestack && mod.Stack > 1)
            {
                mod.AddStack(-1);
                return;
            }
            RemoveModifier(mod);
        }

        public void RemoveModifier(ModifierBase mod)
        {
            // Remove returns false for a modifier not in the list, so Leave never runs twice for
            // the same removal.
            if (!m_lisModifiers.Remove(mod))
                return;
            if (mod.def != null)
                mod.Leave();
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, me);
        }

        private void RemoveModifierWhere(Predicate<ModifierBase> match)
        {
            // FindAll returns a separate list, so removing inside the loop does not change the
            // list being enumerated.
            List<ModifierBase> list = m_lisModifiers.FindAll(match);
            foreach (var mod in list)
            {
                RemoveModifier(mod);
            }
        }

        public void RemoveAllModifier()
        {
            RemoveModifierWhere(m => true);
        }

        public void ClearFightModifier()
        {
            RemoveModifierWhere(m => m.FightModifier);
        }

        /// <summary>
        /// 去掉特性与经历以外的Modifier
        /// </summary>
        public void ClearNormalModifier()
        {
            // A modifier with no def counts as normal and is removed too.
            RemoveModifierWhere(m => m.def == null || (string.IsNullOrEmpty(m.def.FromFeature) && string.IsNullOrEmpty(m.def.FromExperience)));
        }

        /// <summary>
        /// 有Modifier禁止这项工作
        /// </summary>
        public bool IsJobBan(g_emBehaviourWorkKind kind)
        {
            // Only valid modifiers with a BanJobs list count.
            foreach (var mod in m_lisModifiers)
            {
                if (mod.IsVaild && mod.def != null && mod.def.BanJobs != null && mod.def.BanJobs.Contains(kind))
                    return true;
            }
            return false;
        }
        #endregion

        #region 夺舍,转世
        /// <summary>
        /// 被from夺舍: 神魂(名字,修行,技能,人际)换成from的,肉身留下
        /// </summary>
        public void BeRobBody(NpcPropertyMgr from)
        {
            // Name, skills, relations and practice come from the other NPC and are re-initialised
            // for this one; BaseData, age, sex, features and modifiers stay with this body.
            PrefixName = from.PrefixName;
            SuffixName = from.SuffixName;
            SkillData = from.SkillData;
            SkillData.Init(this);
            RelationData = from.RelationData;
            RelationData.Init(this);
            Practice = from.Practice;
            Practice.Init(me, true);
            Practice.RefushAfterBeRobBody(true);
            MoodData.RemoveAllMood();
            BodyData.Revive2PuppetBody();
        }

        /// <summary>
        /// 转世为from: 除肉身所属外一切重来
        /// </summary>
        public void Reborn(Npc from)
        {
            NpcPropertyMgr f = from.PropertyMgr;
            // Modifiers are removed first so each Leave runs while the old property entries still
            // exist; the map is cleared after.
            RemoveAllModifier();
            m_mapPropertyEx.Clear();
            // The old practice gets its Reborn call before it is replaced by the other NPC's.
            Practice.Reborn();
            Practice = f.Practice;
            Practice.Init(me);
            SkillData = f.SkillData;
            SkillData.Init(this);
            BaseData = f.BaseData;
            Sex = f.Sex;
            Age = f.Age;
            PrefixName = f.PrefixName;
            SuffixName = f.SuffixName;
            for (int i = 0; i < BackStory.Length; i++)
            {
                BackStory[i] = f.BackStory[i];
                BackStoryIDs[i] = f.BackStoryIDs[i];
            }
            // Both lists are cleared and refilled through AddFeature and AddExperience, so the
            // copied traits also attach their modifiers to this NPC.
            FeatureList.Clear();
            m_lisFeatureNames.Clear();
            foreach (string name in f.m_lisFeatureNames)
                AddFeature(name);
            ExperienceList.Clear();
            m_lisExperienceNames.Clear();
            foreach (string name in f.m_lisExperienceNames)
                AddExperience(name);
            BodyData.Reborn();
            RelationData.Reborn();
            MoodData.Reborn();
        }
        #endregion

        public void OnPutDown()
        {
            // A zero step lets the body update without advancing time, only for a living NPC.
            if (!me.IsDeath)
                BodyData.Step(0f);
        }

        /// <summary>
        /// Scratch copy for Step, so removals and additions during a modifier's Step do not change
        /// the list being enumerated; it is emptied after each use.
        /// </summary>
        private List<ModifierBase> lisStepModifiers = new List<ModifierBase>();

        public void Step(float dt)
        {
            if (me.IsDeath)
                return;
            // One year takes 600 times YearLength units of dt, with YearLength at least 1.
            // Example: YearLength 4 and dt 1 add 1/2400 of a year.
            Age += dt / (600f * Mathf.Max(1, me.world.Weather.YearLength));
            lisStepModifiers.AddRange(m_lisModifiers);
            foreach (var mod in lisStepModifiers)
            {
                mod.Step(dt);
                if (!mod.IsVaild)
                    RemoveModifier(mod);
            }
            lisStepModifiers.Clear();
            BodyData.Step(dt);
            RelationData.Step(dt);
            // Mood and practice advance only for the Wisdom race type, and never for puppets or
            // zombies.
            if (racedef.RaceType == g_emNpcRaceType.Wisdom && !me.IsPuppet && !me.IsZombie)
            {
                MoodData.Step(dt);
                Practice.Step(dt);
            }
            // IsDeath is checked again because the body step above may have killed the NPC; MaxAge
            // is read with any overwrite applied.
            if (!me.IsDeath && !me.IsPuppet && Age >= GetProperty("MaxAge"))
            {
                BodyData.Kill(TFMgr.Get("寿元耗尽"), false);
            }
        }
    }
}
