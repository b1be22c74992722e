/*
 * Holds the player's sect state as a game manager: its name parts, three score buckets with the
 * prestige rank and size level derived from them, the sect master, the sub-halls (Tang) with their
 * leaders and members, relations with other sects, unlocked techniques and buildings, feng shui
 * totals, the hourly schedule and automatic cooking. Only JsonProperty members are saved: Save
 * hands this object to the save data, Load copies those properties back, and AfterLoad2 then
 * recounts members. Score setters run ScoreUpdate, which can change rank and level and open the
 * suffix picker. Leader and membership changes all end in UpdateTangPower and UpdateMasterPower,
 * which strip and reapply modifiers, moods and favour. Init must run first to set Instance, and
 * Step drives a daily power refresh and the daily food order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using XLua;
using XiaWorld.Fight;
using XiaWorld.Modifier;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// OptIn means only members marked JsonProperty are written; map_FengshuiTol, FengShuiValue and
    /// didday are not part of the saved state.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [LuaCallCSharp(GenFlag.No)]
    public class SchoolMgr : IManagerModule
    {
        /// <summary>
        /// One entry per hour, 0 to 23, filled with a default schedule in Init, read through
        /// World.DayHour by GetTimePlanning and scanned by GetFristEatHour to time the food order.
        /// </summary>
        [JsonProperty]
        public g_emTimePlanning[] TimePlanning { get; private set; }

        /// <summary>
        /// Init sets -1, NewApprenticeLevel only ever raises it, and CheckSchoolKill sets it to 0;
        /// while it is -1 the FengShui property reports Good without looking at the unit totals.
        /// </summary>
        [JsonProperty]
        public int ApprenticeLevel { get; set; }

        /// <summary>
        /// When true, Step queues food once per day, using FoodNames[FoodIndex] as the dish.
        /// </summary>
        [JsonProperty]
        public bool AutoCook;
        /// <summary>
        /// Index into FoodNames; SendFoodCMD resets a negative value to 0 before using it.
        /// </summary>
        [JsonProperty]
        public int FoodIndex;

        /// <summary>
        /// Backing field for DiscipleCount, raised by AddDiscipleCount and reset by
        /// CheckSchoolKill; it is separate from the member counts kept in SchoolData.
        /// </summary>
        [JsonProperty]
        public int _DiscipleCount;

        /// <summary>
        /// Prefix and Suffix are joined to form Name; CreateSchool sets both, SelectSchoolName can
        /// replace Suffix, and CheckSchoolKill sets both to null.
        /// </summary>
        [JsonProperty]
        public string Prefix { get; private set; }

        [JsonProperty]
        public string Suffix { get; private set; }

        /// <summary>
        /// Grows through AddUnLockScore and is mapped to UnLockLevel there.
        /// </summary>
        [JsonProperty]
        public float UnLockScore { get; private set; }
        
        /// <summary>
        /// Set when the first technique enters GongList in UnLockGong and cleared by
        /// CheckSchoolKill.
        /// </summary>
        [JsonProperty]
        public bool Practice { get; private set; }


        /// <summary>
        /// Set by CreateSchool; while false, ScoreUpdate does nothing, SetUnitFengshui gives no
        /// reward, Step queues no food, and CheckSchoolKill raises the no-sect event instead of the
        /// destruction event.
        /// </summary>
        [JsonProperty]
        public bool Created;
        [JsonProperty]
        public g_emPrestigeRank PrestigeRank;
        /// <summary>
        /// Index 0 is BaseScore, index 1 BadScore and index 2 GoodScore; Score is their sum and
        /// each setter clamps its bucket at zero.
        /// </summary>
        [JsonProperty]
        private float[] Scores = new float[3];


        [JsonProperty]
        public g_emSchoolLevel Level;
        /// <summary>
        /// Thing ID of the sect master, with 0 meaning none; changed through SetMaster and cleared
        /// by CheckSchoolKill.
        /// </summary>
        [JsonProperty]
        public int MasterID;

        /// <summary>
        /// Filled from the first master set through SetMaster while it is still null, and not
        /// changed afterwards in this class.
        /// </summary>
        [JsonProperty]
        public string GrandMaster;
        [JsonProperty]
        public int UnLockLevel;
        /// <summary>
        /// Building names without duplicates, since UnLockBuilding checks before adding.
        /// </summary>
        [JsonProperty]
        public List<string> UnLockBds = new List<string>();

        [JsonProperty]
        private bool FirstOne = true;

        /// <summary>
        /// On destruction outside newbee mode, CheckSchoolKill moves the contents of GongList into
        /// GongListBak and empties GongList.
        /// </summary>
        [JsonProperty]
        public List<string> GongList = new List<string>();

        [JsonProperty]
        public List<string> GongListBak = new List<string>();

        /// <summary>
        /// Counters keyed by the integer value of g_emSchoolData; GetSchoolData reads a missing key
        /// as 0, and UpdateCount writes raw keys 0 and 1 directly.
        /// </summary>
        [JsonProperty]
        public Dictionary<int, int> SchoolData = new Dictionary<int, int>();

        /// <summary>
        /// Other sect ID to relation value, clamped to -1200..1200 by AddSchoolRelation; it stays
        /// null until the first relation is added and is set back to null on destruction, so every
        /// reader checks for null.
        /// </summary>
        [JsonProperty]
        public Dictionary<int, float> SchoolRelation;

        /// <summary>
        /// One-shot flag so the reward for best feng shui (event plus 300 BaseScore) is given once,
        /// whether it is reached in SetUnitFengshui or in CreateSchool.
        /// </summary>
        [JsonProperty]
        public bool TipFengshui;

        /// <summary>
        /// Last Tang ID handed out; CreateTang pre-increments it, so the first tang gets 1 and IDs
        /// are not reused after RemoveTang, leaving 0 free to mean "no tang".
        /// </summary>
        [JsonProperty]
        private int TangMID;
        [JsonProperty]
        public List<Tang> Tangs = new List<Tang>();
        /// <summary>
        /// DayCount of the last daily UpdateSchoolPower call made by Step.
        /// </summary>
        [JsonProperty]
        private int UpdatePower;
        /// <summary>
        /// A sub-hall: Master is its leader's thing ID (0 for none), Npcs holds member IDs, Mastery
        /// names a TangMasteryDef, and Area is the bound AreaTang ID (0 for none).
        /// </summary>
        public class Tang
        {
            public int Id;
            public int Master;
            public List<int> Npcs = new List<int>();
            public string Mastery;
            public string Name;
            public bool close;
            public int Area;
            /// <summary>
            /// Level the leader reaches in the tang's mastery as computed by the TangMasteryDef; 0
            /// when there is no leader, no mastery, or the leader ID no longer resolves to an Npc.
            /// </summary>
            public int GetTangMasterPower()
            {
                if (Master != 0 && !string.IsNullOrEmpty(Mastery))
                {
                    Npc master = ThingMgr.Instance.FindThingByID(Master) as Npc;
                    if (master != null)
                    {
                        TangMasteryDef masteryDef = SchoolGlobleMgr.Instance.GetTangMasteryDef(Mastery);
                        return masteryDef.GetLevel(master);
                    }
                }
                return 0;
            }

            /// <summary>
            /// Each member costs 4, offset by the sect master's power rather than the tang
            /// leader's: 5 members and a master power of 7 give 20 - 7 = 13, while a power of 25
            /// gives 0.
            /// </summary>
            public int GetTangMasterPressure()
            {
                if (Npcs == null || Npcs.Count == 0)
                {
                    return 0;
                }

                int v = Mathf.Max(0, Npcs.Count * 4 - Instance.GetMasterPower());
                return v;
            }
            /// <summary>
            /// Active only when the tang is open, has both a leader and a mastery, and the sect
            /// itself has a master; only active tangs count toward GetMasterPressure and get
            /// effects reapplied in UpdateTangPower.
            /// </summary>
            public bool IsActive()
            {
                return !close && Master != 0 && !string.IsNullOrEmpty(Mastery) && Instance.MasterID > 0;
            }
        }

        /// <summary>
        /// Running sum of every value in map_FengshuiTol, kept in step by SetUnitFengshui and
        /// RemoveUnitFengshui; FengShui divides it by the unit count.
        /// </summary>
        public float FengShuiValue { get; private set; }
        private static string[] FoodNames = new string[] { "Item_HomeFood", "Item_DeliciousFood", "Item_DelicacyFood" };

        public static SchoolMgr Instance { get; private set; }

        /// <summary>
        /// String concatenation treats null as empty, so after CheckSchoolKill clears both parts
        /// Name is an empty string.
        /// </summary>
        public string Name { get { return Prefix + Suffix; } }

        public int DiscipleCount
        {
            get { return _DiscipleCount; }
            set
            {
                _DiscipleCount = value;
            }
        }

        /// <summary>
        /// Feng shui unit ID to the value converted from its rank, so a unit's earlier contribution
        /// can be subtracted before a new one is added.
        /// </summary>
        Dictionary<int, int> map_FengshuiTol = new Dictionary<int, int>();

        public float Score
        {
            get
            {
                return Scores[0] + Scores[1] + Scores[2];
            }
        }

        public float BaseScore
        {
            get
            {
                return Scores[0];
            }
            set
            {
                // Every assignment runs ScoreUpdate, even one that keeps the same value; assigning
                // -50 stores 0.
                Scores[0] = Mathf.Max(value, 0);
                ScoreUpdate();
            }
        }

        public float GoodScore
        {
            get
            {
                return Scores[2];
            }
            set
            {
                Scores[2] = Mathf.Max(value, 0);
                ScoreUpdate();
            }
        }

        public float BadScore
        {
            get
            {
                return Scores[1];
            }
            set
            {
                Scores[1] = Mathf.Max(value, 0);
                ScoreUpdate();
            }
        }



        /// <summary>
        /// Picks a related sect ID: t = 0 accepts any entry, t = 1 only positive relations and t =
        /// 2 only negative ones. The enumerator is first advanced a random number of steps taken
        /// from World.RandomRange(1, Count + 1), then up to Count entries are checked from there,
        /// wrapping at the end. It returns 0 when the map is null or empty or nothing matches; a
        /// relation of exactly 0 never matches t = 1 or t = 2.
        /// </summary>
        public int RandomSchoolRelationExist(int t)
        {
            if (SchoolRelation == null || SchoolRelation.Count == 0)
            {
                return 0;
            }
            Dictionary<int, float>.Enumerator et = SchoolRelation.GetEnumerator();
            var rd = World.RandomRange(1, SchoolRelation.Count + 1);
            for (int i = 0; i < rd; i++)
            {
                et.MoveNext();
            }

            for (int i = 0; i < SchoolRelation.Count; i++)
            {
                var c = et.Current;
                if (t == 0)
                {
                    return et.Current.Key;
                }
                else if (t == 1 && c.Value > 0)
                {
                    return et.Current.Key;
                }
                else if (t == 2 && c.Value < 0)
                {
                    return et.Current.Key;
                }

                // Passing the last entry restarts the enumeration at the first entry, so the scan
                // can still check entries that came before the random starting point.
                if (!et.MoveNext())
                {
                    et = SchoolRelation.GetEnumerator();
                    et.MoveNext();
                }
            }
            return 0;
        }

        /// <summary>
        /// A new tang has no leader, mastery or members, so it stays inactive until
        /// ChangeTangMaster and ChangeTangMastery are called; no UpdateSchool event is raised here.
        /// </summary>
        public void CreateTang(string name)
        {
            Tangs.Add(new Tang() { Name = name, Id = ++TangMID });
        }

        /// <summary>
        /// Order matters: members are released first while the leader is still known, so their
        /// favour toward that leader can be removed. Then the leader is cleared and the area
        /// unbound. After the tang is removed, the sect master's pressure is recomputed because the
        /// number of active tangs may have dropped.
        /// </summary>
        public void RemoveTang(int id)
        {
            SetTangNpcs(id, new List<int>());
            ChangeTangMaster(id, null);
            var tang = GetTang(id);
            if (tang.Area > 0)
            {
                AreaTang area = AreaMgr.Instance.FindAreaByID(tang.Area) as AreaTang;
                if (area != null)
                {
                    area.SetTang(null);
                }
                tang.Area = 0;
            }
            Tangs.Remove(tang);
            UpdateMasterPower();
            EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool);
        }

        public void ChangeTangName(int id, string name)
        {
            Tang tang = GetTang(id);
            tang.Name = name;
            EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool);
        }

        public Tang GetTang(int id)
        {
            return Tangs.Find(t => { return t.Id == id; });
        }

        /// <summary>
        /// Bonus by the master's GongStateLevel, used as an index; this table has six entries.
        /// </summary>
        private static int[] GRank2MasterPower = new int[] { 0, 0, 1, 3, 5, 5 };
        /// <summary>
        /// Power is Charisma - 5 and SocialContact level - 15, each clamped to -5..5, plus the
        /// cultivation bonus, truncated to int. Charisma 8, social 22 and state index 3 give 3 + 5
        /// + 3 = 11; charisma 1, social 12 and index 0 give -4 - 3 + 0 = -7, which adds to
        /// pressure. A passed Npc is used instead of looking up MasterID, and 0 is returned when
        /// there is no master.
        /// </summary>
        public int GetMasterPower(Npc masternpc = null)
        {
            if (MasterID != 0 && masternpc == null)
            {
                masternpc = ThingMgr.Instance.FindThingByID(MasterID) as Npc;
            }
            if (masternpc != null)
            {
                float pw = 0;
                pw += Mathf.Clamp(masternpc.PropertyMgr.BaseData.GetValue(g_emNpcBasePropertyType.Charisma) - 5, -5, 5); //魅力
                pw += Mathf.Clamp(masternpc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.SocialContact) - 15, -5, 5); //社交
                pw += GRank2MasterPower[(int)masternpc.PropertyMgr.Practice.GongStateLevel];

                return (int)pw;
            }
            return 0;
        }

        /// <summary>
        /// Each active tang costs 6, offset by master power and floored at 0: 3 active tangs with
        /// power 11 give 18 - 11 = 7.
        /// </summary>
        public int GetMasterPressure()
        {
            if (Tangs != null && Tangs.Count > 0)
            {
                int tn = 0;
                foreach (Tang tang in Tangs)
                {
                    if (tang.IsActive())
                    {
                        tn++;
                    }
                }
                if(tn == 0)
                {
                    return 0;
                }
                return Mathf.Max(0, tn * 6 - GetMasterPower());
            }
            return 0;
        }

        /// <summary>
        /// Recomputes the sect master's debuff and then every tang; Step calls it once per in-game
        /// day and SetMaster calls it after each change of master.
        /// </summary>
        public void UpdateSchoolPower()
        {
            UpdateMasterPower();
            if (Tangs.Count > 0)
            {
                foreach (Tang tang in Tangs)
                {
                    UpdateTangPower(tang);
                }
            }
        }

        /// <summary>
        /// The debuff is removed before it is reapplied, so it never stacks, and its strength
        /// equals the current pressure. MasterData[1] keeps the highest pressure seen during this
        /// master's term, which SetMaster later uses for the lingering debuff when the master is
        /// replaced.
        /// </summary>
        private void UpdateMasterPower()
        {
            if (MasterID > 0)
            {
                Npc npc = ThingMgr.Instance.FindThingByID(MasterID) as Npc;
                if (npc != null)
                {
                    npc.RemoveModifier("Modifier_Sys_ZangMenDebuff");
                    var d = GetMasterPressure();
                    if (d > 0)
                    {
                        if (d > npc.MasterData[1])
                        {
                            npc.MasterData[1] = d;
                        }
                        npc.AddModifier("Modifier_Sys_ZangMenDebuff", 1, false, d);
                    }
                }
            }
        }

        /// <summary>
        /// First strips everything a tang may have granted: the leader's debuff, and each member's
        /// mastery modifier, NoAllBuff and disappointment mood. With clear set it stops there;
        /// ChangeTangMastery uses that so removal happens under the old mastery name. Otherwise, if
        /// the tang is active, the effects are rebuilt from current values.
        /// </summary>
        private void UpdateTangPower(Tang tang, bool clear = false)
        {
            int mpw = GetMasterPower();
            Npc master = ThingMgr.Instance.FindThingByID(tang.Master) as Npc;
            if (master != null)
            {
                master.RemoveModifier("Modifier_Sys_TangZhuDebuff");
            }

            if (!string.IsNullOrEmpty(tang.Mastery))
            {
                TangMasteryDef def = SchoolGlobleMgr.Instance.GetTangMasteryDef(tang.Mastery);
                if (tang.Npcs != null)
                {
                    foreach (int n in tang.Npcs)
                    {
                        Npc npc = ThingMgr.Instance.FindThingByID(n) as Npc;
                        if (npc != null)
                        {
                            npc.PropertyMgr.MoodData.RemoveMoodByGroup("Mood_Sys_School_Disappointment");
                            npc.RemoveModifier(def.Modifier);
                            npc.RemoveModifier("Modifier_Sys_NoAllBuff");
                        }
                    }
                }
            }
            if (clear)
            {
                return;
            }

            if (tang.IsActive())
            {
                if (master != null)
                {
                    // The leader's debuff strength is the tang pressure; SetMaxTangPressure
                    // receives that value as well.
                    int v = tang.GetTangMasterPressure();
                    if (v > 0)
                    {
                        master.SetMaxTangPressure(v);
                        master.AddModifier("Modifier_Sys_TangZhuDebuff", 1, false, v);
                    }
                }

                if (!string.IsNullOrEmpty(tang.Mastery))
                {
                    TangMasteryDef def = SchoolGlobleMgr.Instance.GetTangMasteryDef(tang.Mastery);
                    // The leader's mastery level gets the sect master's power added only when it
                    // is above 0, then is rounded to tenths: level 12 with master power 11 gives
                    // 23, then 2.8, stored as 2. Level 3 with power 0 gives 0.8, stored as 0, and
                    // a level of 0 stays 0 whatever the master power is.
                    int power = tang.GetTangMasterPower();
                    if (power > 0)
                    {
                        power = power + mpw;
                    }
                    power = (int)(power / 10f + 0.5f);
                    if (tang.Npcs != null)
                    {
                        foreach (int n in tang.Npcs)
                        {
                            Npc npc = ThingMgr.Instance.FindThingByID(n) as Npc;
                            if (npc != null)
                            {
                                // Positive power grants the mastery modifier at that strength;
                                // zero or less gives NoAllBuff instead and, when there is a
                                // leader, the disappointment mood and the negative leader favour.
                                if (power > 0)
                                {
                                    npc.AddModifier(def.Modifier, 1, false, power);
                                }
                                else
                                {
                                    npc.AddModifier("Modifier_Sys_NoAllBuff", 1, false, 1);
                                }

                                if (master != null)
                                {
                                    // Both favour kinds are removed before one is added, so each
                                    // member ends up with exactly one of them toward the leader.
                                    npc.PropertyMgr.RelationData.RemoveFavour(master, "Favour_School_TangZhu");
                                    npc.PropertyMgr.RelationData.RemoveFavour(master, "Favour_School_FiveTangZhu");
                                    if (power <= 0)
                                    {
                                        npc.AddMood("Mood_Sys_School_Disappointment", string.Empty);
                                        npc.AddFavour(master, "Favour_School_FiveTangZhu");
                                    }
                                    else
                                    {
                                        npc.AddFavour(master, "Favour_School_TangZhu");
                                    }

                                }
                            }
                        }
                    }
                }


            }
        }

        /// <summary>
        /// Runs when clearing the leader or switching to a different one, and does nothing when the
        /// same leader is passed again. The old leader gets moods, loses the tang role and debuff,
        /// and members lose their favour toward them. The new leader gets moods and the role, and
        /// message 45 for this tang (posted by UpdateNpcRemove) is withdrawn. Finally the tang and
        /// the sect master's pressure are recomputed, since active tang count may change.
        /// </summary>
        public void ChangeTangMaster(int id, Npc master)
        {
            Tang tang = GetTang(id);
            if (master == null || tang.Master != master.ID)
            {
                if (tang.Master > 0)
                {
                    Npc od = ThingMgr.Instance.FindThingByID(tang.Master) as Npc;
                    if (od != null)
                    {
                        od.AddMood("Mood_Sys_School_TangZhu3", string.Empty);
                        UpdateNpcMood(od, "Mood_Sys_School_TangZhu4", "Mood_Sys_School_TangZhu5", id);
                        od.RemoveTangMaster(id);
                        od.RemoveModifier("Modifier_Sys_TangZhuDebuff");
                        if (tang.Npcs != null)
                        {
                            foreach (int n in tang.Npcs)
                            {
                                Npc npc = ThingMgr.Instance.FindThingByID(n) as Npc;
                                if (npc != null)
                                {
                                    npc.PropertyMgr.RelationData.RemoveFavour(od, "Favour_School_TangZhu");
                                    npc.PropertyMgr.RelationData.RemoveFavour(od, "Favour_School_FiveTangZhu");
                                }
                            }
                        }
                    }
                }

                tang.Master = master == null ? 0 : master.ID;
                if (master != null)
                {
                    master.AddMood("Mood_Sys_School_TangZhu0", string.Empty);
                    UpdateNpcMood(master, "Mood_Sys_School_TangZhu1", "Mood_Sys_School_TangZhu2", id);
                    master.LevelTang();
                    master.AddTangMaster(id);
                    MessageMgr.Instance.RemoveMessageByOther(45, tang.Id);
                }

                UpdateTangPower(tang);
                UpdateMasterPower();
                EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool);
            }
        }

        /// <summary>
        /// Replaces the member list. Members missing from the new list lose the tang, its modifiers
        /// and their leader favour; new members are then assigned to the tang. The tang stores the
        /// caller's list object itself, and passing the list it already holds returns at once, so
        /// changing tang.Npcs in place and passing it back has no effect. Null is accepted and
        /// leaves the tang without a list.
        /// </summary>
        public void SetTangNpcs(int id, List<int> Npcs)
        {
            Tang tang = GetTang(id);
            if (tang.Npcs == Npcs)
            {
                return;
            }

            Npc master = ThingMgr.Instance.FindThingByID(tang.Master) as Npc;

            if (tang.Npcs != null)
            {
                foreach (int n in tang.Npcs)
                {
                    if (Npcs == null || !Npcs.Contains(n))
                    {
                        Npc npc = ThingMgr.Instance.FindThingByID(n) as Npc;
                        if (npc != null)
                        {
                            npc.SetJoinedTang(0);
                            if (!string.IsNullOrEmpty(tang.Mastery))
                            {
                                TangMasteryDef def = SchoolGlobleMgr.Instance.GetTangMasteryDef(tang.Mastery);
                                npc.RemoveModifier(def.Modifier); 
                            }
                            npc.RemoveModifier("Modifier_Sys_NoAllBuff");
                            if (master != null)
                            {
                                npc.PropertyMgr.RelationData.RemoveFavour(master, "Favour_School_TangZhu");
                                npc.PropertyMgr.RelationData.RemoveFavour(master, "Favour_School_FiveTangZhu");
                            }
                        }
                    }
                }
                tang.Npcs.Clear();
            }

            if (Npcs != null)
            {
                foreach (int n in Npcs)
                {
                    Npc npc = ThingMgr.Instance.FindThingByID(n) as Npc;
                    if (npc != null)
                    {
                        npc.LevelTang();
                        npc.SetJoinedTang(id);
                    }
                }
            }

            tang.Npcs = Npcs;
            UpdateTangPower(tang);
            EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool);
        }

        /// <summary>
        /// Does nothing if the Npc is not a member; UpdateNpcRemove calls it for every tang, so
        /// most calls are no-ops.
        /// </summary>
        public void TangRemoveNpc(int id, Npc npc)
        {
            Tang tang = GetTang(id);
            if (tang.Npcs != null && tang.Npcs.Contains(npc.ID))
            {
                tang.Npcs.Remove(npc.ID);
                npc.SetJoinedTang(0);
                if (!string.IsNullOrEmpty(tang.Mastery))
                {
                    TangMasteryDef def = SchoolGlobleMgr.Instance.GetTangMasteryDef(tang.Mastery);
                    npc.RemoveModifier(def.Modifier);
                }
                npc.RemoveModifier("Modifier_Sys_NoAllBuff");
                UpdateTangPower(tang);
                EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool);
            }
        }

        /// <summary>
        /// A clear pass runs under the old mastery so the old definition's modifier is removed,
        /// then effects are rebuilt under the new one; passing the current name does nothing.
        /// </summary>
        public void ChangeTangMastery(int id, string Mastery)
        {
            Tang tang = GetTang(id);
            if (tang.Mastery != Mastery)
            {
                if (!string.IsNullOrEmpty(tang.Mastery))
                {
                    UpdateTangPower(tang, true);
                }
                tang.Mastery = Mastery;
                UpdateTangPower(tang);
                EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool);
            }
        }

        /// <summary>
        /// Skipped while World.Newborn is positive or in build mode. When no disciples or workers
        /// remain, it raises a destruction event (with text built from score level and name) if the
        /// sect was created, or a different event otherwise. Most sect state is then reset and
        /// Newborn is set to 600, which blocks this check while it stays positive. Tangs, unlocked
        /// buildings, UnLockScore, UnLockLevel, the schedule, TipFengshui and GrandMaster are not
        /// reset here.
        /// </summary>
        public void CheckSchoolKill() 
        {
            if (World.Instance.Newborn > 0 || World.Instance.GameMode == g_emGameMode.Build)
            {
                return;
            }
            if (GetSchoolData(g_emSchoolData.NumDisciple) + GetSchoolData(g_emSchoolData.NumWorker) == 0)
            {
                //有弟子 但都死了的情况
                if (Created)
                {
                    // The total score is mapped to a level that indexes SchoolScoreLevelTxts for
                    // the event text.
                    int l = (int)GameDefine.GetValueByMap<float>(GameDefine.SchoolScore2EnemeyLevel, Score);
                    string ss = string.Format(TFMgr.Get("天苍历{0}年，在修行界{1}的{2}覆灭。"), 246 + World.Instance.YearCount, GameDefine.SchoolScoreLevelTxts[l], Name);
                    GameEventMgr.Instance.TriggerEvent(10028, null, ss);
                    GameWatch.Instance.BuryingPoint(BuryingPointType.GameSchoolDestory, new Dictionary<string, object>() { { "Time", World.Instance.TolSecond }, { "Name", Name } });
                }
                else
                {
                    GameEventMgr.Instance.TriggerEvent(10027);
                }
                GameWatch.Instance.PlayBGM("bgm4");
                ApprenticeLevel = 0;
                Prefix = null;
                Suffix = null;
                GongListBak.Clear();
                // In newbee mode GongList is kept and the backup stays empty, because it was
                // cleared just above.
                if (!GameWatch.Instance.NewbeeMode)
                {
                    GongListBak.AddRange(GongList);
                    GongList.Clear();
                }
                Practice = false;
                _DiscipleCount = 0;
                Created = false;
                Scores = new float[3];
                PrestigeRank = g_emPrestigeRank.None;
                MasterID = 0;
                Level = g_emSchoolLevel.None;
                SchoolRelation = null;
                SchoolData.Clear();
                World.Instance.Newborn = 600;
            }
        }

        /// <summary>
        /// A key not yet present must start with a positive amount (asserted); existing keys accept
        /// negative amounts with no floor. Changes to the member kinds also check the two
        /// member-count achievements against the new totals.
        /// </summary>
        public void AddSchoolData(g_emSchoolData kind, int add = 1)
        {
            int k = (int)kind;
            if (!SchoolData.ContainsKey(k))
            {
                GException.G_Assert(add > 0);
                SchoolData[k] = add;
            }
            else
            {
                SchoolData[k] += add;
            }

            if (kind == g_emSchoolData.NumDisciple || kind == g_emSchoolData.NumWorker)
            {
                GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.GameSchoolOwn, GetSchoolData(g_emSchoolData.NumWorker) + GetSchoolData(g_emSchoolData.NumDisciple));
                if (kind == g_emSchoolData.NumDisciple)
                {
                    GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.GameSchoolDiscipleOwn, GetSchoolData(g_emSchoolData.NumDisciple));
                }
            }
            EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool);
        }
        public int GetDiscipleMax()
        {
            return GameDefine.GetSchoolMaxDNpc(Level);
        }

        public int GetSchoolData(g_emSchoolData kind)
        {
            int v = 0;
            var k = (int)kind;
            SchoolData.TryGetValue(k, out v);
            return v;
        }

        /// <summary>
        /// Returns false for an empty name or one already unlocked. With msg, a window shows the
        /// technique's display name, and its callback opens the technique picker for that name.
        /// Practice is switched on when the list reaches exactly one entry.
        /// </summary>
        public bool UnLockGong(string name, bool msg = true)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            if (GongList.Contains(name))
            {
                return false;
            }
            GongList.Add(name);
            GongDef def = PracticeMgr.Instance.GetGongDef(name);
            if (msg)
            {
                Wnd_Message.Show(string.Format(TFMgr.Get("获得了新的修炼功法：\n[align=center][color=#306BC7]{0}[/color][/align]"), def.DisplayName), 1, (string rs) =>
                {
                    Wnd_SelectGongs2.Instance.Select(null, null, name);
                });
            }
            if(GongList.Count == 1)
            {
                Practice = true;
            }
            return true;
        }

        /// <summary>
        /// The cap counts current disciples plus those with WaitReceive status, so a full sect
        /// shows the limit message and stops. Otherwise a technique is picked, and an empty pick
        /// cancels before PreApprentice runs.
        /// </summary>
        public void UpNpc2Disciple(Npc npc)
        {
            if (GetSchoolData(g_emSchoolData.NumDisciple) + GetSchoolData(g_emSchoolData.WaitReceive) >= GetDiscipleMax())
            {
                Wnd_Message.Show(string.Format(TFMgr.Get("内门弟子数量达到上限:{0}。\n内门弟子数量受门派规模影响。\n你可以扩大门派规模或者将其他弟子踢出门派。"), GetDiscipleMax()));
                return;
            }
            Wnd_SelectGongs2.Instance.Select(npc, (name)=>
            {
                if (!string.IsNullOrEmpty(name))
                {
                    npc.PropertyMgr.Practice.PreApprentice(name);
                } 
            });
        }


        /// <summary>
        /// Only the first three disciples get the congratulation action, and the first one also
        /// triggers FristOne.
        /// </summary>
        public void AddDiscipleCount(Npc npc)
        {
            DiscipleCount++;
            if (DiscipleCount <= 3)
            {
                npc.AddSimpleActionCommand(5, "ksXL", TFMgr.Get("祝贺"));
                if (DiscipleCount == 1)
                {
                    FristOne(npc);
                }
            }
        }

        /// <summary>
        /// Average of unit values mapped to a rank: three units summing to 12 give
        /// GetSchoollFengshui(4).
        /// </summary>
        public g_emFengshuiRank FengShui
        {
            get
            {
                if (ApprenticeLevel == -1)
                {
                    return g_emFengshuiRank.Good;
                }
                return GameDefine.GetSchoollFengshui(FengShuiValue / map_FengshuiTol.Count);
            }
        }
        /// <summary>
        /// Default schedule: hours 0 to 4 and 22 to 23 sleep, 5 and 6 practice, 7, 13 and 19 eat;
        /// the other hours keep the enum's zero value. Death and ascension events are both routed
        /// to OnNpcDeath, and Destroy removes the same handlers.
        /// </summary>
        public override void Init()
        {
            Instance = this;
            TimePlanning = new g_emTimePlanning[24];
            for (int i = 0; i < 24; i++)
            {
                if (i >= 0 && i <= 4)
                {
                    TimePlanning[i] = g_emTimePlanning.Sleep;
                }
                if (i >= 22 && i <= 24)
                {
                    TimePlanning[i] = g_emTimePlanning.Sleep;
                }
                if (i >= 5 && i <= 6)
                {
                    TimePlanning[i] = g_emTimePlanning.Practice;
                }
                if (i == 13 || i == 7 || i == 19)
                {
                    TimePlanning[i] = g_emTimePlanning.Eat;
                }
            }
            ApprenticeLevel = -1;
            if (UnLockScore == 0)
            {
                UnLockScore = 0;
            }
            EventMgr.Instance.RegisterEvent(g_emEvent.NpcDeath, OnNpcDeath);
            EventMgr.Instance.RegisterEvent(g_emEvent.NpcGod, OnNpcDeath);
        }

        /// <summary>
        /// Ignored while loading. The level only rises, and only the event for the new level fires,
        /// so a jump from level 2 to 4 triggers UnLockLevel2Event[4] alone. CreateSchool and
        /// SelectSchoolName pass 1000000 here.
        /// </summary>
        public void AddUnLockScore(float score)
        {
            if (WorldMgr.Instance.IsLoading)
            {
                return;
            }
            int l = UnLockLevel;
            UnLockScore += score;
            int l2 = GameDefine.GetValueByMap<int>(GameDefine.UnLockScore2Level, UnLockScore);
            if (l < l2)
            {
                GameEventMgr.Instance.TriggerEvent(GameDefine.UnLockLevel2Event[l2]);
                UnLockLevel = l2;
                Wnd_GameMain.Instance.UpdateCMDS();
                Wnd_GameMain.Instance.CancelSelect();
            }
        }

        private void FristOne(Npc npc)
        {
            GameEventMgr.Instance.TriggerEvent(10011, npc);
            World.Instance.OpenLingView();
        }

        /// <summary>
        /// Death and ascension both strip sect master, tang leader and tang membership roles
        /// through UpdateNpcRemove.
        /// </summary>
        private void OnNpcDeath(Thing t, object[] objs)
        {
            UpdateNpcRemove(t as Npc);
        }

        public float GetSchoolRelation(int id)
        {
            if (SchoolRelation == null)
            {
                return 0;
            }
            float v = 0;
            SchoolRelation.TryGetValue(id, out v);
            return v;
        }

        /// <summary>
        /// Demotes the Npc to Joiner, makes it a friend rather than a member, drops its bed and
        /// practice place and sends it off the map, then removes its roles. A farewell text is
        /// built from the remaining player Npcs. UpdateCount at the end recounts members and can
        /// end the sect through CheckSchoolKill if nobody is left.
        /// </summary>
        public void KickNpc(int id)
        {
            Npc npc = ThingMgr.Instance.FindThingByID(id) as Npc;
            if (npc == null)
            {
                return;
            }
            EventMgr.Instance.EventTrigger(g_emEvent.NpcBeKick, npc);
            npc.ChangeRank(g_emNpcRank.Joiner, true, false, true);
            npc.SetCamp(g_emFightCamp.Friend);
            npc.SetBed(null);
            npc.SetPracticePlace(null);
            npc.AddMood("BeKick", string.Empty);
            npc.JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobLeaveMap"));
            if (npc.view != null)
            {
                npc.view.fogunit.enabled = false;
            }
            UpdateNpcRemove(npc);
            string ss = string.Empty;
            foreach (Npc pn in npc.map.Things.GetPlayerActiveNpcs())
            {
                if (pn != null && pn.IsDeath || pn.IsVistor)
                {
                    continue;
                }
                ss += string.Format(TFMgr.Get(" 再见,{0}!\n"), pn.GetName());
            }
            GameEventMgr.Instance.TriggerEvent(10012, npc, ss);
            EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool);
            GameWatch.Instance.Achievement.UnLockAchievement((int)g_emAchievement.Nianshou_1);
            Instance.UpdateCount();
        }

        public bool IsBuildingInUnLockList(string name)
        {
            return UnLockBds.Contains(name);
        }

        public void UnLockBuilding(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            if (!UnLockBds.Contains(name))
            {
                UnLockBds.Add(name);
            }
        }

        /// <summary>
        /// Adds to the stored relation and clamps it to -1200..1200. Only negative changes can
        /// schedule hostile follow-up events, and the tier depends on the new total: at or below
        /// -1000, -500 or -200, each with its own event ID, due 1.1 to 1.9 times 600 seconds later
        /// going by the 0.1..0.9 range passed to RandomRange. A relation of -150 changed by -100
        /// becomes -250 and schedules event 10019; each further negative change below -200
        /// schedules again.
        /// </summary>
        public void AddSchoolRelation(int id, float value)
        {
            if (SchoolRelation == null)
            {
                SchoolRelation = new Dictionary<int, float>();
            }
            if (!SchoolRelation.ContainsKey(id))
            {
                SchoolRelation[id] = value;
            }
            else
            {
                SchoolRelation[id] += value;
            }
            SchoolRelation[id] = Mathf.Clamp(SchoolRelation[id], -1200, 1200);

            if (value < 0)
            {
                SchoolData score = SchoolGlobleMgr.Instance.GetSchoolData(id);
                if (SchoolRelation[id] <= -1000)
                {
                    GameEventMgr.Instance.TriggerEvent(10022, null, score.Name);
                    GameEventMgr.Instance.AddEvent(10021, World.Instance.TolSecond + ((World.RandomRange(0.1f, 0.9f) + 1) * 600),
                        new GameEventMgr.EventSaveData() { txt = score.Name, param1 = score.ID });
                }
                else if (SchoolRelation[id] <= -500)
                {
                    GameEventMgr.Instance.TriggerEvent(10022, null, score.Name);
                    GameEventMgr.Instance.AddEvent(10020, World.Instance.TolSecond + ((World.RandomRange(0.1f, 0.9f) + 1) * 600),
                        new GameEventMgr.EventSaveData() { txt = score.Name, param1 = score.ID });
                }
                else if (SchoolRelation[id] <= -200)
                {
                    GameEventMgr.Instance.TriggerEvent(10022, null, score.Name);
                    GameEventMgr.Instance.AddEvent(10019, World.Instance.TolSecond + ((World.RandomRange(0.1f, 0.9f) + 1) * 600),
                        new GameEventMgr.EventSaveData() { txt = score.Name, param1 = score.ID });
                }
            }

            EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool);
            KLog.Dbg("AddSchoolRelation {0} {1}", id, value);
        }
        /// <summary>
        /// Goes through the BaseScore setter, so ScoreUpdate runs: p = 0.5 halves the base score.
        /// </summary>
        public void ChangeBaseScoreP(float p)
        {
            BaseScore = BaseScore * p;
        }

        public int GetNpcCount()
        {
            return GetSchoolData(g_emSchoolData.NumDisciple) + GetSchoolData(g_emSchoolData.NumWorker);
        }

        /// <summary>
        /// With justmaster the Npc keeps its tang membership and only loses leader roles. A removed
        /// tang leader also produces message 45 tagged with the tang ID, which ChangeTangMaster
        /// withdraws when a new leader is set.
        /// </summary>
        public void UpdateNpcRemove(Npc npc, bool justmaster = false)
        {
            if (npc.ID == MasterID)
            {
                SetMaster(null);
            }
            if (Tangs != null)
            {
                foreach (Tang tang in Tangs)
                {
                    if (npc.ID == tang.Master)
                    {
                        ChangeTangMaster(tang.Id, null);
                        if (MessageMgr.UseOldMessage)
                        {
                            MsgMgr.Instance.AddMsg(56, null, tang.Name);
                        }
                        else
                        {
                            MessageMgr.Instance.AddMessage(45, null, tang.Name, -1, 0, tang.Id);
                        }
                    }
                    if (!justmaster)
                    {
                        TangRemoveNpc(tang.Id, npc);
                    }
                }
            }
           
        }

        /// <summary>
        /// Keeps the current master while they are still a valid living disciple on the map.
        /// Otherwise it picks the player Npc (Disciple rank or WorkBroken flag, not visitor or god,
        /// AtG) with the highest stage plus progress fraction: stage 3 at 50 of 200 scores 3.25 and
        /// beats stage 3 at 0. The score must be above 0, so with no candidate SetMaster(null) is
        /// called.
        /// </summary>
        public void UpdateMaster()
        {
            if (MasterID != 0)
            {
                Npc npc = ThingMgr.Instance.FindThingByID(MasterID) as Npc;
                if (npc != null && !npc.IsDeath && npc.IsDisciple && !npc.IsPuppet && !npc.IsZombie && npc.IsValid && !npc.IsVistor
                    && !npc.IsGod && npc.AtG
                    )
                {
                    return;
                }
            }

            List<Npc> npcs = World.Instance.map.Things.GetPlayerActiveNpcs();
            Npc master = null;
            float level = 0;
            foreach (Npc npc in npcs)
            {
                if (npc.IsVistor)
                {
                    continue;
                }
                if (npc.Rank == g_emNpcRank.Disciple || npc.HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken))
                {
                    if (!npc.IsGod && npc.AtG)
                    {
                        float v = npc.PropertyMgr.Practice.LogicStage + npc.PropertyMgr.Practice.StageValue / npc.PropertyMgr.Practice.CurStage.Value;
                        if (v > level)
                        {
                            level = v;
                            master = npc;
                        }
                    }
                }
            }
            SetMaster(master);
        }

        /// <summary>
        /// Does nothing when the ID is unchanged. The old master loses title, favour and debuff,
        /// and gets a lingering _Old debuff at their peak pressure (MasterData[1]) lasting days in
        /// office clamped to 14..84, times 600: 30 days give 18000. This happens only when their
        /// start day in MasterData[0] is not today and the peak is above 0; both slots are then
        /// reset. The new master's start day is stored in MasterData[0].
        /// </summary>
        public void SetMaster(Npc master)
        {
            int newID = master != null ? master.ID : 0;
            if (MasterID != newID)
            {
                if (MasterID > 0)
                {
                    Npc od = ThingMgr.Instance.FindThingByID(MasterID) as Npc;
                    if (od != null)
                    {
                        od.RemoveTitleByName(TFMgr.Get("掌门"));
                        World.Instance.AddFavour2AllPlayerNpc("Favour_School_ZhangMen", od, true);
                        od.AddMood("Mood_Sys_School_ZhangMen3", string.Empty);
                        od.RemoveModifier("Modifier_Sys_ZangMenDebuff");
                        if (od.MasterData[0] != World.Instance.DayCount && od.MasterData[1] > 0)
                        {
                            // An unknown start day of 0 is replaced by today, so the span is 0 and
                            // the clamp raises it to 14 days, 8400.
                            if (od.MasterData[0] == 0)
                            {
                                od.MasterData[0] = World.Instance.DayCount;
                            }
                            ModifierBase modifierBase = od.AddModifier("Modifier_Sys_ZangMenDebuff_Old", 1, false, od.MasterData[1]);
                            if (modifierBase != null)
                            {
                                modifierBase.Duration = Mathf.Clamp(World.Instance.DayCount - od.MasterData[0], 14, 84) * 600;
                            }
                            od.MasterData[0] = 0;
                            od.MasterData[1] = 0;
                        }
                        UpdateNpcMood(od, "Mood_Sys_School_ZhangMen4", "Mood_Sys_School_ZhangMen5", 0);
                    }
                }
                MasterID = newID;
                if (newID > 0)
                {
                    master.AddTitle(TFMgr.Get("掌门"), 0, g_emNpcTitleType.Normal, 4);
                    World.Instance.AddFavour2AllPlayerNpc("Favour_School_ZhangMen", master);
                    master.LevelTang();
                    master.AddMood("BeSchoolMaster", string.Empty);
                    master.MasterData[0] = World.Instance.DayCount;
                    UpdateNpcMood(master, "Mood_Sys_School_ZhangMen1", "Mood_Sys_School_ZhangMen2", 0);
                    if (!GameMain.Instance.TeachMode)
                    {
                        GameEventMgr.Instance.TriggerEvent(10003, master);
                    }
                }
                else
                {
                    GameEventMgr.Instance.TriggerEvent(10004);
                }

                if (GrandMaster == null)
                {
                    GrandMaster = master.GetName();
                }
                UpdateSchoolPower();
                EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool);
            }
        }

        /// <summary>
        /// Binds a tang to an area, or unbinds it when area is null. An area already bound to
        /// another tang first has that tang unbound through a recursive call with null; passing the
        /// area already bound does nothing, and no UpdateSchool event is raised.
        /// </summary>
        public void BingTangArea(int id, AreaTang area)
        {
            Tang tang = GetTang(id);
            if (area == null || tang.Area != area.ID)
            {
                if (tang.Area > 0)
                {
                    AreaTang od = AreaMgr.Instance.FindAreaByID(tang.Area) as AreaTang;
                    if (od != null)
                    {
                        od.SetTang(null);
                    }
                }
                if(area != null)
                {
                    if (area.BindTang > 0)
                    {
                        BingTangArea(area.BindTang, null);
                    }
                    area.SetTang(tang);
                }

                tang.Area = area != null ? area.ID : 0;
            }
        }

        /// <summary>
        /// tang = 0 reaches every eligible player Npc, otherwise only members of that tang. A
        /// relation above 70 gives the good mood and one below 70 the bad mood, so exactly 70, or
        /// no relation data at all, gives neither. The old mood of the same group is removed first
        /// so moods do not stack.
        /// </summary>
        private void UpdateNpcMood(Npc npc, string good, string bad, int tang)
        {
            List<Npc> npcs = World.Instance.map.Things.GetPlayerActiveNpcs();
            foreach (Npc pn in npcs)
            {
                if (pn != null && !pn.IsVistor && !pn.IsGod && pn.AtG)
                {
                    if (tang == 0 || pn.TangJoined == tang)
                    {
                        NpcRelation.NpcRelationData d = pn.PropertyMgr.RelationData.GetRelationData(npc);
                        if (d != null)
                        {
                            if (d.Value > 70)
                            {
                                pn.PropertyMgr.MoodData.RemoveMoodByGroup(good);
                                pn.AddMood(good, npc.GetName());
                            }
                            if (d.Value < 70)
                            {
                                pn.PropertyMgr.MoodData.RemoveMoodByGroup(bad);
                                pn.AddMood(bad, npc.GetName());
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Both buckets under 300 give None. Bad under 300 picks the good tiers at 300, 800 and
        /// 1600, and good under 300 picks the bad tiers at the same limits; both at 300 or more
        /// give Rank0. Good 900 with bad 100 gives Rank12, 500 and 500 give Rank0, and good 100
        /// with bad 900 gives Rank22. A change of Level from the score opens the suffix picker.
        /// </summary>
        private void ScoreUpdate()
        {
            if (!Created)
            {
                return;
            }
            GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.SchoolScore, Score);
            var op = PrestigeRank;
            if (BadScore < 300)
            {
                if (GoodScore >= 1600)
                {
                    PrestigeRank = g_emPrestigeRank.Rank13;
                }
                else if (GoodScore >= 800)
                {
                    PrestigeRank = g_emPrestigeRank.Rank12;
                }
                else if (GoodScore >= 300)
                {
                    PrestigeRank = g_emPrestigeRank.Rank11;
                }
                else
                {
                    PrestigeRank = g_emPrestigeRank.None;
                }
            }
            else
            {
                if (GoodScore >= 300)
                {
                    PrestigeRank = g_emPrestigeRank.Rank0;
                }
            }

            if (GoodScore < 300)
            {
                if (BadScore >= 1600)
                {
                    PrestigeRank = g_emPrestigeRank.Rank23;
                }
                else if (BadScore >= 800)
                {
                    PrestigeRank = g_emPrestigeRank.Rank22;
                }
                else if (BadScore >= 300)
                {
                    PrestigeRank = g_emPrestigeRank.Rank21;
                }
            }
            if(PrestigeRank != op)
            {
                GameWatch.Instance.BuryingPoint(BuryingPointType.SchoolPrestige, (int)PrestigeRank);
            }
            GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.SchoolRank, 0, PrestigeRank.ToString());
            g_emSchoolLevel ls = GameDefine.GetValueByMap<g_emSchoolLevel>(GameDefine.SchoolScore2Level, Score);
            if (Level != ls)
            {
                Level = ls;
                EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool);
                SelectSchoolName();
            }
        }

        /// <summary>
        /// The current suffix is appended to the choices and preselected, so it may appear twice.
        /// With msg, the callback also adds unlock score and, by level, registers the player sect
        /// and unlocks the level achievements; ScoreUpdate calls this with msg left true.
        /// </summary>
        public void SelectSchoolName(bool msg = true)
        {
            List<string> sufs = GetSuffixs();

            List<int> defs = null;
            if (!string.IsNullOrEmpty(Suffix))
            {
                sufs.Add(Suffix);
                defs = new List<int>() { sufs.Count - 1 };
            }

            Wnd_SelectCommon.Instance.Select(sufs, (List<int> select) =>
            {
                if (select != null && select.Count > 0)
                {
                    Suffix = sufs[select[0]];
                    GameWatch.Instance.BuryingPoint(BuryingPointType.SchoolSuffix, Suffix);
                }
                if (msg)
                {
                    AddUnLockScore(1000000);
                    if (Level > g_emSchoolLevel.Zhai)
                    {
                        GlobleDataMgr.Instance.AddPlayerSchool();
                    }
                    if (Level == g_emSchoolLevel.Pai)
                    {
                        GameWatch.Instance.Achievement.UnLockAchievement((int)g_emAchievement.MenPai);
                    }
                    else if (Level == g_emSchoolLevel.Dong)
                    {
                        GameWatch.Instance.Achievement.UnLockAchievement((int)g_emAchievement.MenDong);
                    }
                }
                EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool);
            }, 0, 1, defs, null, null, null, TFMgr.Get("请选择门派后缀"));
        }

        /// <summary>
        /// The unit's old contribution is subtracted before the new one is added, so repeated calls
        /// for the same ID do not double count. The best-feng-shui reward fires only for a created
        /// sect, when the new rank is lower in enum order than before and equals Best, and only
        /// once.
        /// </summary>
        public void SetUnitFengshui(int id, g_emFengshuiRank rank)
        {
            var op = FengShui;
            if (map_FengshuiTol.ContainsKey(id))
            {
                FengShuiValue -= map_FengshuiTol[id];
            }
            map_FengshuiTol[id] = GameDefine.SchoolFengshuiConvert[(int)rank];
            FengShuiValue += map_FengshuiTol[id];
            if (Created)
            {
                var cp = GameDefine.GetSchoollFengshui(FengShuiValue / map_FengshuiTol.Count);
                GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.SchoolFengshui, 0, cp.ToString());
                if (!TipFengshui && FengShui < op && FengShui == g_emFengshuiRank.Best)
                {
                    TipFengshui = true;
                    GameEventMgr.Instance.TriggerEvent(10031, null, Name);
                    BaseScore += 300;
                }
            }
        }

        /// <summary>
        /// An unknown ID changes nothing.
        /// </summary>
        public void RemoveUnitFengshui(int id)
        {
            if (map_FengshuiTol.ContainsKey(id))
            {
                FengShuiValue -= map_FengshuiTol[id];
                map_FengshuiTol.Remove(id);
            }
        }

        /// <summary>
        /// Input "0" or empty cancels, and text failing the word check is rejected. The sect starts
        /// at level Zhai, with Created set directly, so ScoreUpdate is not run here. Because
        /// SetUnitFengshui rewards only created sects, best feng shui reached before creation is
        /// rewarded at the end of this callback.
        /// </summary>
        public void CreateSchool() 
        {
            Wnd_Message.ShowSchoolNamed(
            (rs, end) =>
            {
                if (rs == "0" || string.IsNullOrEmpty(rs))
                {
                    return;
                }
                if (GameUlt.WordCheck(rs))
                {
                    Wnd_Message.Show(TFMgr.Get("文中含有敏感词汇，请斟酌后重书。"));
                    return;
                }
                if (string.IsNullOrEmpty(rs))
                {
                    rs = TFMgr.Get("无名");
                }
                Prefix = rs;
                Suffix = end;
                Created = true;
                Level = g_emSchoolLevel.Zhai;
                GameWatch.Instance.Achievement.UnLockAchievement((int)g_emAchievement.MenZhai);
                AddUnLockScore(1000000);
                GameEventMgr.Instance.TriggerEvent(10004);
                if (World.Instance.NewBee)
                {
                    TeachMgr.Instance.FinishTask(11);
                }
                EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool);
                if (Wnd_GameMain.Instance != null)
                {
                    Wnd_GameMain.Instance.SetMainBntMsg(1);
                }
                GameWatch.Instance.BuryingPoint(BuryingPointType.SchoolCreate, Name);
                GameWatch.Instance.BuryingPoint(BuryingPointType.SchoolSuffix, Suffix);
                if (!TipFengshui && FengShui == g_emFengshuiRank.Best)
                {
                    TipFengshui = true;
                    GameEventMgr.Instance.TriggerEvent(10031, null, Name);
                    BaseScore += 300;
                }
            }, false);
        }


        /// <summary>
        /// Only raises the level; a lower or equal value is ignored.
        /// </summary>
        public void NewApprenticeLevel(int level)
        {
            if (level > ApprenticeLevel)
            {
                ApprenticeLevel = level;
            }
        }

        /// <summary>
        /// Stores this manager itself, so the JsonProperty members are written from the live
        /// object.
        /// </summary>
        public override void Save(SL_GAME data)
        {
            data.School = this;
        }

        /// <summary>
        /// Copies the loaded JsonProperty values into this instance; unsaved members such as
        /// map_FengshuiTol keep their current contents.
        /// </summary>
        public override IEnumerator Load(SL_GAME data)
        {
            GameUlt.CopyJsonProperty(typeof(SchoolMgr), data.School, this);
            yield break;
        }
        /// <summary>
        /// Recounts members, which can run CheckSchoolKill; ensures GongListBak exists and forces
        /// UnLockLevel to 5 for Pai and 6 for Dong. For created sects whose save has LoadVersion at
        /// or below 0.9488, UpdateMaster picks the master again.
        /// </summary>
        public override void AfterLoad2(SL_GAME data)
        {
            UpdateCount();
            if (GongListBak == null)
            {
                GongListBak = new List<string>();
            }
            if (Level == g_emSchoolLevel.Pai)
            {
                UnLockLevel = 5;
            }
            if (Level == g_emSchoolLevel.Dong)
            {
                UnLockLevel = 6;
            }

            if (GameWatch.Instance.LoadVersion <= 0.9488 && Created)
            {
                UpdateMaster();
            }
        }

        /// <summary>
        /// Rebuilds the two member counters from active player Npcs, skipping visitors and gods:
        /// disciples go under key 1 and everyone else under key 0. It then checks whether the sect
        /// has died out.
        /// </summary>
        public void UpdateCount()
        {
            List<Npc> npcs = World.Instance.map.Things.GetPlayerActiveNpcs();
            SchoolData[0] = 0;
            SchoolData[1] = 0;
            if (npcs != null)
            {
                foreach (Npc npc in npcs)
                {
                    if (npc.IsVistor || npc.IsGod)
                    {
                        continue;
                    }
                    if (npc.IsDisciple)
                    {
                        SchoolData[1]++;
                    }
                    else
                    {
                        SchoolData[0]++;
                    }
                }
            }
            CheckSchoolKill();
        }

        /// <summary>
        /// h must be an hour from 0 to 23, the range of TimePlanning.
        /// </summary>
        public void SetPlan(int h, g_emTimePlanning p)
        {
            TimePlanning[h] = p;
        }

        public g_emTimePlanning GetTimePlanning()
        {
            return TimePlanning[(int)World.Instance.DayHour];
        }

        /// <summary>
        /// Earliest hour planned as Eat, or -1 when none is.
        /// </summary>
        public int GetFristEatHour()
        {
            for (int i = 0; i < 24; i++)
            {
                if (TimePlanning[i] == g_emTimePlanning.Eat)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Before creation, the main button shows a hint once there is a disciple. Power is
        /// refreshed whenever DayCount differs from UpdatePower. With AutoCook, food is ordered
        /// once per day, 4 hours before the first meal hour, wrapping past midnight: a first meal
        /// at 2 gives hour 22, and the default meal at 7 gives hour 3. A false result from
        /// SendFoodCMD leaves didday unchanged, so the order is tried again on later steps in that
        /// hour.
        /// </summary>
        public override void Step(float dt)
        {
            if (!Created && Wnd_GameMain.Instance != null)
            {
                if (GetSchoolData(g_emSchoolData.NumDisciple) > 0)
                {
                    Wnd_GameMain.Instance.SetMainBntMsg(1, TFMgr.Get("可以建立门派了"));
                }
                else
                {
                    Wnd_GameMain.Instance.SetMainBntMsg(1);
                }
            }
            if (UpdatePower != World.Instance.DayCount)
            {
                UpdatePower = World.Instance.DayCount;
                UpdateSchoolPower();
            }
            if (!AutoCook || didday >= World.Instance.DayCount)
            {
                return;
            }
            var h = GetFristEatHour();
            if (h == -1)
            {
                return;
            }
            h = h - 4;
            if (h < 0)
            {
                h = 24 + h;
            }
            if (Created && (int)World.Instance.DayHour == h)
            {
                if (SendFoodCMD())
                {
                    didday = World.Instance.DayCount;
                }
            }
        }

        /// <summary>
        /// DayCount of the last successful food order, which stops a second order on the same day.
        /// </summary>
        int didday;
        /// <summary>
        /// Target is 3 portions per active player Npc, minus warehouse stock; the rest is divided
        /// by 4, rounded up, and reduced by the Count of matching entries already queued in
        /// kitchens. The remaining tasks are spread round-robin across kitchens. With 10 Npcs,
        /// stock 12 and 2 queued: 30 - 12 = 18, ceil(4.5) = 5, 5 - 2 = 3, so kitchens A, B get A,
        /// B, A. Returns false only when there is no building list or no kitchen.
        /// </summary>
        private bool SendFoodCMD()
        {
            if (FoodIndex < 0)
            {
                FoodIndex = 0;
            }
            int npcCount = World.Instance.map.Things.GetPlayerActiveNpcs().Count;
            int needcount = npcCount * 3;
            string fi = FoodNames[FoodIndex];
            ThingDef fooddef = ThingMgr.Instance.GetDef(g_emThingType.Item, fi);
            int c = World.Instance.Warehouse.GetItemCount(fooddef);
            if (c >= needcount)
            {
                return true;
            }
            needcount -= c;
            List<Thing> bds = ThingMgr.Instance.GetThingList(g_emThingType.Building);
            if (bds == null)
            {
                return false;
            }
            List<Thing> kbds = bds.FindAll(t => t.def.Name == "Kitchen");
            if (kbds.Count == 0)
            {
                return false;
            }
            needcount = Mathf.CeilToInt(needcount / 4f);
            foreach (BuildingThing bd in kbds)
            {
                bd.ProduceMachine.m_lisProduceList.ForEach(data =>
                {
                    if (data.thingDef == fooddef)
                    {
                        needcount -= (int)data.Count;
                    }
                });
                if (needcount <= 0)
                {
                    break;
                }
            }
            while (needcount > 0)
            {
                foreach (BuildingThing bd in kbds)
                {
                    if (needcount <= 0)
                    {
                        break;
                    }
                    bd.ProduceMachine.AddTask(fi);
                    needcount--;
                }
                if (needcount <= 0)
                {
                    break;
                }
            }
            return true;
        }



        /// <summary>
        /// Unregisters the same handler that Init registered for both events and clears Instance.
        /// </summary>
        public override void Destroy()
        {
            EventMgr.Instance.RemoveEvent(g_emEvent.NpcDeath, OnNpcDeath);
            EventMgr.Instance.RemoveEvent(g_emEvent.NpcGod, OnNpcDeath);
            Instance = null;
        }

        /// <summary>
        /// The base suffixes are always offered. Ranks at or above Rank0 add the righteous sets,
        /// and ranks at or below Rank0 add the demonic sets, each gated by level Pai and Dong;
        /// Rank0 gets both, and None gets only the base list.
        /// </summary>
        public List<string> GetSuffixs()
        {
            List<string> sufs = new List<string>() { TFMgr.Get("派"), TFMgr.Get("洞"), TFMgr.Get("窟"), TFMgr.Get("山") ,TFMgr.Get("楼") , TFMgr.Get("居") , TFMgr.Get("府") , TFMgr.Get("坊"), TFMgr.Get("谷")
            , TFMgr.Get("园") , TFMgr.Get("苑") , TFMgr.Get("门") , TFMgr.Get("阁") , TFMgr.Get("轩") , TFMgr.Get("帮") ,  TFMgr.Get("坞") , TFMgr.Get("寨")};
            if (PrestigeRank != g_emPrestigeRank.None)
            {
                if (PrestigeRank >= g_emPrestigeRank.Rank0)
                {
                    if (Level >= g_emSchoolLevel.Pai)
                    {
                        sufs.AddRange(new string[] { TFMgr.Get("宫"), TFMgr.Get("宗"), TFMgr.Get("道") });
                    }
                    if (Level >= g_emSchoolLevel.Dong)
                    {
                        sufs.AddRange(new string[] { TFMgr.Get("洞天"), TFMgr.Get("圣地"), TFMgr.Get("仙境") });
                    }
                }
                if (PrestigeRank <= g_emPrestigeRank.Rank0)
                {
                    if (Level >= g_emSchoolLevel.Pai)
                    {
                        sufs.AddRange(new string[] { TFMgr.Get("魔教"), TFMgr.Get("狱"), TFMgr.Get("陵"), TFMgr.Get("教") });
                    }
                    if (Level >= g_emSchoolLevel.Dong)
                    {
                        sufs.AddRange(new string[] { TFMgr.Get("魔宫"), TFMgr.Get("魔殿"), TFMgr.Get("妖窟") });
                    }
                }
            }
            return sufs;
        }
    }
}
