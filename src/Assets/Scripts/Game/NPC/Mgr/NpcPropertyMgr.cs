/*
 * Tracks an NPC's active moods and turns them into a mood value that drifts over time. AddMood
 * resolves feature redirects and exclusions, then stacks, refreshes or replaces entries per group,
 * and ApplyMood adds each entry's scaled value to a running total; RemoveMood and UnApplyMood take
 * it back out. Entries live both in per-group lists and in an ID map, and the two must be kept in
 * step. Step, called per tick, grows deepening moods, expires timed ones, eases RealMoodValue
 * toward the clamped CurMoodValue, and raises or clears low-mood messages and the NegativeTime
 * modifier. GetSaveData and AfterLoad persist the running total, the ID counter and the entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    public class NpcMoodMgr
    {
        /// <summary>
        /// One active mood entry. IsVaild turns false once the entry is removed, so a second
        /// removal is ignored; Stack counts deepening steps, not the group's size.
        /// </summary>
        public class NpcMood
        {
            public int ID;
            public string Group;
            public NpcMoodDef def;
            public float KeepTime;
            public float LastDeepen;
            public string ExDesc;
            public bool IsVaild = true;
            public int Stack = 1;
        }
        NpcPropertyMgr Mgr;
        /// <summary>
        /// Next mood ID to hand out; it is saved and restored so that IDs stay unique across loads.
        /// </summary>
        int MID = 1;
        Dictionary<int, NpcMood> m_mapId2Mood = new Dictionary<int, NpcMood>();
        /// <summary>
        /// Per mood name, the sum of negative contributions applied minus those later removed;
        /// positive contributions are not recorded.
        /// </summary>
        public Dictionary<string, float> MoodValueTol = new Dictionary<string, float>();
        /// <summary>
        /// Keyed by the def's Group when it has one, otherwise by the def's Name; a group's entries
        /// are cleared when a different def arrives in it.
        /// </summary>
        public Dictionary<string,List<NpcMood>> MoodList
        {
            get;
            private set;
        }

        /// <summary>
        /// Displayed mood, eased toward the clamped CurMoodValue in Step rather than set directly.
        /// </summary>
        public float RealMoodValue
        {
            get; private set;
        }

        int GetMoodLastF;
        float LastRMood;
        /// <summary>
        /// Target mood, computed at most once per frame and cached. Example: BaseEmotionAddV 50,
        /// driver BaseMood 0.2, m_fMoodValue 20 and amplification 1 give 50*1.2 + 20 = 80.
        /// </summary>
        public float CurMoodValue
        {
            get
            {
                int f = World.Instance.FrameCount;
                if (GetMoodLastF == f)
                {
                    return LastRMood;
                }

                LastRMood = Mgr.GetProperty("BaseEmotionAddV", false) * (1 + GameEventMgr.Instance.GetCurDriver().BaseMood) + m_fMoodValue * Mgr.me.GetProperty("EmotionAmplificationFactor");
                GetMoodLastF = f;
                return LastRMood;
            }
        }
        /// <summary>
        /// Running sum of applied mood contributions; it starts at RealMoodValue minus 40, i.e. 20.
        /// </summary>
        float m_fMoodValue;

        public NpcMoodMgr(NpcPropertyMgr mgr)
        {
            this.Mgr = mgr;
            this.RealMoodValue = 60;
            this.m_fMoodValue = this.RealMoodValue - 40;
            this.MoodList = new Dictionary<string, List<NpcMood>>();
        }

        /// <summary>
        /// Flattens the per-group lists into one saved list; MoodValueTol is stored by reference,
        /// not copied.
        /// </summary>
        public void GetSaveData(SL_NpcPropertyMgr data)
        {
            SL_NpcMoodData d = new SL_NpcMoodData();
            d.MID = this.MID;
            data.MoodData = d;
            d.RValue = this.RealMoodValue;
            d.CValue = this.m_fMoodValue;
            foreach (var v in this.MoodList)
            {
                foreach (var m in v.Value)
                {
                    d.Moods.Add(m);
                }
            }
            d.MoodValueTol = this.MoodValueTol;
        }
        /// <summary>
        /// Removes every mood through RemoveMood so that each contribution is taken back out, but
        /// unlike RemoveAllMood it leaves the values unreset. The entries are copied first because
        /// RemoveMood edits the map being enumerated.
        /// </summary>
        public void Reborn()
        {
            List <NpcMood> mLst = new List<NpcMood>();
            foreach (var v in this.m_mapId2Mood)
            {
                mLst.Add(v.Value);
            }
            foreach (var m in mLst)
            {
                RemoveMood(m);
            }
        }
        /// <summary>
        /// Rebuilds both the group lists and the ID map from the saved entries, appending to any
        /// lists that already exist. A missing save block still leaves MoodValueTol non-null.
        /// </summary>
        public void AfterLoad(SL_NpcPropertyMgr data)
        {
            SL_NpcMoodData d = data.MoodData;

            if (d != null)
                this.MoodValueTol = d.MoodValueTol;

            if (this.MoodValueTol == null)
                this.MoodValueTol = new Dictionary<string, float>();

            if (d != null)
                this.MID = d.MID;
            if (d != null)
            {
                RealMoodValue = d.RValue;
                m_fMoodValue = d.CValue;
                foreach (var v in d.Moods)
                {
                    if (!MoodList.ContainsKey(v.Group))
                    {
                        MoodList[v.Group] = new List<NpcMood>();
                    }
                    MoodList[v.Group].Add(v);
                    m_mapId2Mood[v.ID] = v;
                }
            }
        }

        /// <summary>
        /// Returns the new entry, or the refreshed existing entry for a full group. It returns null
        /// when the mood is blocked or when a non-group mood is already at MaxStack.
        /// </summary>
        public NpcMood AddMood(string name, string ex = null)
        {
            // NPCs with a nonzero GodCount take no moods.
            if (this.Mgr.me.PropertyMgr.Practice.GodCount > 0)
            {
                return null;
            }

            // A feature's MoodBranch can swap this mood for another; the first match wins, and the
            // replacement goes through the whole method again.
            foreach (var f in Mgr.FeatureList)
            {
                if (f.MoodBranch != null)
                {
                    var mb = f.MoodBranch.Find(d => { return d.Old == name;});
                    if (mb != null)
                    {
                        return AddMood(mb.New, ex);
                    }
                }
            }

            NpcMoodDef def = NpcMgr.Instance.GetMoodDef(name);
            // Moods that list any feature the NPC has as mutex are refused.
            if (def.MutexFeatures != null && def.MutexFeatures.Count > 0)
            {
                if(Mgr.me.PropertyMgr.FeatureList.Exists(deff => { return def.MutexFeatures.Contains(deff.Name); }))
                    return null;
            }

            string gName = def.Name;
            bool group = false;
            if (!string.IsNullOrEmpty(def.Group))
            {
                group = true;
                gName = def.Group;
            }

            List<NpcMood> mLst = null;
            if (!MoodList.TryGetValue(gName, out mLst))
            {
                mLst = new List<NpcMood>();
                MoodList[gName] = mLst;
            }
            
            // A non-group mood at its limit restarts the oldest entry's timer instead of stacking.
            if (!group && mLst.Count >= def.MaxStack)
            {
                mLst[0].KeepTime = 0;
                return null;
            }

            // Grouped moods replace each other. A different def empties the group, taking each
            // value out from the end down; the same def at its limit is refreshed and returned.
            if (group && mLst.Count > 0)
            {    
                if (mLst[0].def != def)
                {
                    for (int i = mLst.Count - 1; i >= 0; --i)
                    {
                        RemoveMood(mLst[i]);
                    }
                    mLst.Clear();
                }else if (mLst.Count >= def.MaxStack)
                {
                    mLst[0].KeepTime = 0;
                    return mLst[0];
                }
            }
            

            NpcMood m = new NpcMood();
            // Deepening is timed from the moment the entry is created.
            if (def.Deepen > 0)
            {
                m.LastDeepen = World.Instance.TolSecond;
            }

            m.def = def;
            m.Group = gName;
            m.ExDesc = ex;
            m.ID = MID++;

            mLst.Add(m);
            m_mapId2Mood[m.ID] = m;
          
            // The mood is applied only after it is added, because ApplyMood reads the group's
            // count to find this entry's stack position.
            ApplyMood(def, gName);

            EventMgr.Instance.EventTrigger(g_emEvent.ModifierMood, Mgr.me);
 
            return m;
        }

        float randomtime = 0;
        /// <summary>
        /// Adds one contribution to m_fMoodValue. A new stacked entry adds
        /// Value*StackRatio^(count-1): with Value -10 and ratio 0.5, the second entry gives -5. A
        /// deepening step (Deepon) adds the plain Value, posts a nightmare message for player NPCs,
        /// and leaves group unused.
        /// </summary>
        void ApplyMood(NpcMoodDef def, string group, bool Deepon = false)
        {
            float vf = def.Value;

            if (!Deepon)
            {
                int stack = this.MoodList[group].Count - 1;
                vf = def.Value * Mathf.Pow(def.StackRatio, stack);
            }
            else if (this.Mgr.me.IsPlayerThing)
            {
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg((int)g_emBubbleMsg.NpcNightmare, Mgr.me, def.DisplayName);
                }
                else
                {
                    MessageMgr.Instance.AddMessage((int)g_emBubbleMsg.Nightmare, new List<Thing>() { Mgr.me }, def.DisplayName);
                }
            }
                
            this.m_fMoodValue += vf;

            // Only negative contributions are totalled per mood name.
            if (vf < 0)
            {
                if (!MoodValueTol.ContainsKey(def.Name))
                {
                    MoodValueTol[def.Name] = vf;
                }else
                {
                    MoodValueTol[def.Name] += vf;
                }
            }
        }

        /// <summary>
        /// Called after the entry has left its list, so count is the remaining size and the amount
        /// removed is the newest stack term. Entries that added -10 and -5 are undone by -5 and
        /// then -10, whichever is removed first. A deepened entry removes Value*Stack instead:
        /// Stack 3 and Value -4 remove -12.
        /// </summary>
        void UnApplyMood(NpcMoodDef def, string group,int DeepStack = 0)
        {
            float vf = def.Value * DeepStack;
            if (DeepStack <= 1)
            {
                int stack = this.MoodList[group].Count;
                vf = def.Value * Mathf.Pow(def.StackRatio, stack);
            }

            this.m_fMoodValue -= vf;

            // Negative amounts are handed back to MoodValueTol only if the name was ever recorded.
            if (vf < 0 && MoodValueTol.ContainsKey(def.Name))
            {
                MoodValueTol[def.Name] -= vf;
            }
        }

        /// <summary>
        /// Copies the group into a scratch list first, since RemoveMood shrinks the list being
        /// walked.
        /// </summary>
        public void RemoveMoodByGroup(string name)
        {
            List<NpcMood> mLst = null;
            if (!MoodList.TryGetValue(name, out mLst))
            {
                return;
            }

            lisRemoveMood.AddRange(mLst);
            for (int i = 0; i < lisRemoveMood.Count; ++i)
            {
                RemoveMood(lisRemoveMood[i]);
            }
            lisRemoveMood.Clear();
        }

        /// <summary>
        /// Starts at a random entry and walks the ID map once round, wrapping to the start. It
        /// returns the first def that matches t (0 any, 1 positive Value, 2 negative Value), or
        /// null if none matches.
        /// </summary>
        public NpcMoodDef GetRandomMood(int t = 0)
        {
            Dictionary<int, NpcMood>.Enumerator emu= this.m_mapId2Mood.GetEnumerator();
            int r = World.RandomRange(1, m_mapId2Mood.Count + 1);
            for (int i =0;i < r;++i)
            {
                emu.MoveNext();
            }

            for (int i = 0; i < m_mapId2Mood.Count; ++i)
            {
                NpcMoodDef def = emu.Current.Value.def;

                if (t == 0)
                    return def;

                if (t == 1 && def.Value > 0)
                    return def;

                if (t == 2 && def.Value < 0)
                    return def;

                if (!emu.MoveNext())
                {
                    emu = this.m_mapId2Mood.GetEnumerator();
                    emu.MoveNext();
                }
            }

            return null;
        }

        /// <summary>
        /// Restarts a mood's duration timer; returns false for an unknown ID.
        /// </summary>
        public bool UpdateMood(int id)
        {
            if (this.m_mapId2Mood.ContainsKey(id))
            {
                this.m_mapId2Mood[id].KeepTime = 0;
                return true;
            }
            return false;
        }

        public void RemoveMood(int id)
        {
            if (this.m_mapId2Mood.ContainsKey(id))
            {
                RemoveMood(this.m_mapId2Mood[id]);
            }
        }

        /// <summary>
        /// Removes only moods with a positive Duration; they are copied first for the same
        /// enumeration reason.
        /// </summary>
        public void RemoveTimeMood()
        {
            List<NpcMood> tLst = new List<NpcMood>();
            foreach (var m in m_mapId2Mood)
            {
                if (m.Value.def.Duration > 0)
                {
                    tLst.Add(m.Value);
                }
            }

            foreach (var t in tLst)
            {
                RemoveMood(t);
            }
        }

        /// <summary>
        /// Clears every mood, then resets both values to the constructor's starting point, whatever
        /// the removals left.
        /// </summary>
        public void RemoveAllMood()
        {
            List<NpcMood> tLst = new List<NpcMood>();
            foreach (var m in m_mapId2Mood)
            {
                    tLst.Add(m.Value);
            }

            foreach (var t in tLst)
            {
                RemoveMood(t);
            }
            this.RealMoodValue = 60;
            this.m_fMoodValue = this.RealMoodValue - 40;
        }

        /// <summary>
        /// Order matters here: the entry leaves its list before UnApplyMood reads the list size,
        /// and IsVaild blocks a second unapply of the same entry.
        /// </summary>
        public void RemoveMood(NpcMood mood)
        {
            if (!mood.IsVaild)
                return;

            GException.G_Assert(this.MoodList.ContainsKey(mood.Group), mood.Group);
            GException.G_Assert(this.MoodList[mood.Group].Contains(mood), mood.ID.ToString());

            this.MoodList[mood.Group].Remove(mood);
            this.m_mapId2Mood.Remove(mood.ID);
            mood.IsVaild = false;

            UnApplyMood(mood.def, mood.Group, mood.Stack);
            EventMgr.Instance.EventTrigger(g_emEvent.ModifierMood, Mgr.me);
        }

        List<NpcMood> lisRemove = new List<NpcMood>();
        List<NpcMood> lisRemoveMood = new List<NpcMood>();
        /// <summary>
        /// Per-tick update; TeachMode freezes moods entirely. dt builds up in randomtime, and once
        /// it reaches 60 an alive NPC gets a random mood and the counter restarts.
        /// </summary>
        public void Step(float dt)
        {
            if(GameMain.Instance.TeachMode)
            {
                return;
            }
            
            randomtime += dt;
            if(randomtime >= 60 && Mgr.me.HealthState == g_emNpcHealthState.Alive)
            {
                randomtime = 0;
                NpcMoodDef def = NpcMgr.Instance.GetRandomMood();
                if (def != null)
                {
                    AddMood(def.Name);
                }
            }


            float TolSecond = World.Instance.TolSecond;
            bool touchAply = false;
            foreach (var pair in this.MoodList)
            {
                List<NpcMood> lst = pair.Value;
                for (int i = 0; i < lst.Count; ++i)
                {
                    NpcMood m = lst[i];
                    // Deepening applies only to untimed single-stack moods: each Deepen interval
                    // adds Value again until Stack reaches DeeponMax.
                    if (m.def.Duration <= 0 && m.def.Deepen > 0 
                        && m.Stack < m.def.DeeponMax 
                        && m.def.MaxStack <= 1
                        && (TolSecond - m.LastDeepen) >= m.def.Deepen)
                    {
                        m.LastDeepen = TolSecond;
                        m.Stack++;
                        ApplyMood(m.def, null, true);
                        touchAply = true;

                    }

                    // Timed moods expire when KeepTime reaches Duration*600 (Duration 2 expires at
                    // 1200). They are queued because RemoveMood would change the lists being
                    // walked.
                    if (m.def.Duration <= 0)
                        continue;
                    m.KeepTime += dt;
                    if (m.KeepTime >= m.def.Duration * 600)
                    {
                        lisRemove.Add(m);
                        continue;
                    }
                }

            }

            for (int i = 0;i < lisRemove.Count;++i)
            {
                NpcMood m = lisRemove[i];
                RemoveMood(m);
            }
            // One event covers every deepening step in this tick.
            if (touchAply)
            {
                EventMgr.Instance.EventTrigger(g_emEvent.ModifierMood, Mgr.me);
            }

            lisRemove.Clear();


            float oldV = RealMoodValue;
            // Eases toward the target clamped to 0..200, moving 6% of the gap per unit of dt with
            // a floor of 0.1, halved while sleeping or below 40. A gap of 40 gives 2.4.
            float nextValue = Mathf.Clamp(this.CurMoodValue,0,200);
            float speed = Mathf.Max( Mathf.Abs(nextValue - this.RealMoodValue) * 0.06f,0.1f);
            if (this.Mgr.me.IsSleeping || this.RealMoodValue < 40)
                speed /= 2;

            // A sleeping, player-owned non-visitor's mood may only rise; FLAG_NOMOOD freezes the
            // value.
            if (!this.Mgr.me.IsSleeping || this.Mgr.me.IsVistor || !(this.Mgr.me.IsPlayerThing && nextValue <= this.RealMoodValue))
            {
                if (!this.Mgr.me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOMOOD))
                {
                    this.RealMoodValue = Mathf.MoveTowards(this.RealMoodValue, nextValue, speed * dt);
                }
            }

            // Threshold reactions apply only to living player NPCs that are not corpses and not
            // disciples.
            if (this.Mgr.me.IsPlayerThing && !this.Mgr.me.IsDeath && !Mgr.me.IsCorpse && Mgr.me.Rank != g_emNpcRank.Disciple)
            {
                // The sad message fires only on crossing below 40 in this tick, not on every tick
                // under it.
                if (RealMoodValue < 40 && oldV >= 40)
                {
                    if (MessageMgr.UseOldMessage)
                    {
                        MsgMgr.Instance.AddMsg((int)g_emBubbleMsg.NpcSad, Mgr.me);

                    }
                    else
                    {
                        MessageMgr.Instance.AddMessage((int)g_emBubbleMsg.Sad, new List<Thing>() { Mgr.me });
                    }
                    UILogicMgr.Instance.ShowMiniHelp((int)g_emMiniHelp.Sad);
                }

                if (RealMoodValue > 40 && oldV < RealMoodValue)
                {
                    MessageMgr.Instance.RemoveMessage((int)g_emBubbleMsg.Sad, new List<Thing>() { Mgr.me });
                }

                // Below 30 the NPC gets NegativeTime and its job is interrupted. This is skipped
                // while FLAG_NEGATIVETIME or FLAG_NOTNEGATIVE is set, and for visitors.
                if (RealMoodValue < 30)
                {
                    if (!Mgr.me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NEGATIVETIME)
                        && !Mgr.me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOTNEGATIVE)
                        && !this.Mgr.me.IsVistor)
                    {
                        Mgr.me.AddModifier("NegativeTime", 1, false);
                        Mgr.me.JobEngine.InterruptJob(TFMgr.Get("怠工"), true);
                        UILogicMgr.Instance.ShowMiniHelp((int)g_emMiniHelp.NegativeTime);
                        if (MessageMgr.UseOldMessage)
                        {
                            MsgMgr.Instance.AddMsg((int)g_emBubbleMsg.NpcTVLow, Mgr.me);
                        }
                        else
                        {
                            MessageMgr.Instance.AddMessage((int)g_emBubbleMsg.TVLow, new List<Thing>() { Mgr.me });
                        }
                    }
                }
                // Recovery needs 45, above the 30 trigger, so the state does not flip back and
                // forth around a single threshold.
                if (this.RealMoodValue >= 45)
                {
                    if (Mgr.me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NEGATIVETIME))
                    {
                        Mgr.me.RemoveModifier("NegativeTime");
                        MessageMgr.Instance.RemoveMessage((int)g_emBubbleMsg.TVLow, new List<Thing>() { Mgr.me });
                        if (MessageMgr.UseOldMessage)
                        {
                            MsgMgr.Instance.AddMsg((int)g_emBubbleMsg.NpcTVGood, this.Mgr.me, null, 0);
                        }
                        else
                        {
                            MessageMgr.Instance.AddMessage((int)g_emBubbleMsg.TVGood, new List<Thing>() { Mgr.me });
                        }

                    }
                }
            }

        }
    }
}
