/*
 * Loads event tables, drivers and weather definitions at start, then schedules and fires game
 * events. On a day change the current driver picks an event type either by weight or because it is
 * overdue; a concrete event of that kind is then drawn by weight and queued with a trigger time a
 * short while ahead. Step fires due queued events through their EventBase behaviour, re-rolling
 * within the same kind when one fails, and it also expires timed weight modifiers. The queue, the
 * last-happen days and the modifiers live in the saved SL_EVENTDRIVER data, while Init rebuilds
 * the definitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using LuaInterface;
using UnityEngine;
using XiaWorld.EventDriver;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    public class GameEventMgr : IManagerModule
    {

        #region ====static====

        public static GameEventMgr Instance { get; private set; }

        public Dictionary<string, EventDriverDef> m_mapDrives = new Dictionary<string, EventDriverDef>();

        private Dictionary<int, EventData> m_mapEvents = new Dictionary<int, EventData>();

        /// <summary>
        /// Maps an event Kind to the ids in it; when rolling, a driver type's Name is used as the
        /// key.
        /// </summary>
        private Dictionary<string, List<int>> m_mapKind2Ids = new Dictionary<string, List<int>>();

        private Dictionary<string, WeatherDef> m_mapWeathers = new Dictionary<string, WeatherDef>();

        #endregion

        #region ====private====

        /// <summary>
        /// Saved state: the queue of pending events, the save data attached to them, the
        /// last-happen days per type and the active weight modifiers.
        /// </summary>
        SL_EVENTDRIVER Data = new SL_EVENTDRIVER();

        EventDriverDef CurDriver;


        /// <summary>
        /// Holds the summed extra weight per event id from active modifiers; RandomEvent adds it to
        /// the base weight.
        /// </summary>
        Dictionary<int, float> WeightAddtion = new Dictionary<int, float>();

        /// <summary>
        /// Holds one shared EventBase instance per class name, filled lazily by GetEventClass.
        /// </summary>
        Dictionary<string, EventBase> mapEventClass = new Dictionary<string, EventBase>();
        #endregion

        public override void Save(SL_GAME data)
        {
            data.EventDriver = Data;
        }

        /// <summary>
        /// Keeps the current state when the save has none, and makes sure the attached-data
        /// dictionary exists before AddEvent or TriggerEvent use it.
        /// </summary>
        public override IEnumerator Load(SL_GAME data)
        {
            if (data.EventDriver != null)
            {
                Data = data.EventDriver;
            }


            if (Data.EventData == null)
            {
                Data.EventData = new Dictionary<int, EventSaveData>();
            }
            return base.Load(data);
        }

        public override void AfterLoad(SL_GAME data)
        {
            // Clears every pending event when the load version is above 0 and at most 0.94902, the
            // world is at day 3000 or later, and more than 10 events are queued.
            if (GameWatch.Instance.LoadVersion <= 0.94902 && GameWatch.Instance.LoadVersion > 0 && World.Instance.DayCount >= 3000 && Data.Events != null && Data.Events.Count > 10)
            {
                Data.Events.Clear();
            }

            base.AfterLoad(data);
        }

        public EventBase GetEventClass(string name)
        {
            EventBase rt = null;
            if (!mapEventClass.TryGetValue(name, out rt))
            {
                // Resolves the name inside EventBase's namespace, ignoring case and throwing when
                // no such type exists, so the ClassName EventWeather becomes
                // XiaWorld.EventDriver.EventWeather.
                var eventtype = Type.GetType(typeof(EventBase).Namespace + "." + name, true, true);
                rt = Activator.CreateInstance(eventtype) as EventBase;
                mapEventClass[name] = rt;
            }

            return rt;
        }

        /// <summary>
        /// Copies the driver name from GameWatch into the saved data, then loads drivers, event
        /// tables and weather definitions.
        /// </summary>
        public override void Init()
        {
            
            Data.Driver = GameWatch.Instance.DriverName;
            GameMain.Instance.EventDriver = GameWatch.Instance.DriverName;
            Instance = this;
            InitDriver();

            InitEvents();
            InitWeather();

        }

        /// <summary>
        /// Returns one queued entry chosen at random as its raw {id, time, save-data id} array, or
        /// null when nothing is queued.
        /// </summary>
        public float[] GetRandomWillHappen()
        {
            if (Data.Events.Count == 0)
            {
                return null;
            }
            return Data.Events[World.RandomRange(0, Data.Events.Count)];
        }

        private void InitWeather()
        {
            KLog.Log(KLogLevel.Information, "Load WeatherDef");
            Instance = this;
            ModsMgr.Instance.LoadXmlDefs<WeatherDefs>("Settings/Weather", (weathers, flag) =>
            {
                // A later definition with the same name replaces the earlier one.
                foreach (WeatherDef j in weathers.Weathers)
                {
                    if (!m_mapWeathers.ContainsKey(j.Name))
                    {
                        m_mapWeathers.Add(j.Name, j);
                        continue;
                    }
                    m_mapWeathers[j.Name] = j;
                }
            }, "*.xml");

            ModsMgr.Instance.DoXmlDefsLanguage<WeatherDef>("Settings/Weather", m_mapWeathers);

            KLog.Log(KLogLevel.Information, "Load WeatherDef Count:" + m_mapWeathers.Count);
        }


        public EventData GetEventData(int id)
        {
            // Throws KeyNotFoundException for an unknown id.
            return m_mapEvents[id];
        }

        private void InitEvents()
        {
            ModsMgr.Instance.LoadTable("Settings/World/Events/", (tab, index, filepath) =>
            {
                // Data starts at row 3; rows with ID 0 are skipped, and a row that fails is logged
                // without stopping the load.
                for (int j = 3; j <= tab.Row; j++)
                {
                    try
                    {
                        EventData data = new EventData();
                        data.ID = tab.GetValue<int>(j, "ID");
                        if (data.ID == 0)
                        {
                            continue;
                        }
                        data.Kind = tab.GetValue<string>(j, "Kind");
                        data.Name = tab.GetValue<string>(j, "Name");
                        data.UnLockLevel = tab.GetValue<int>(j, "UnLockLevel");
                        data.Desc = tab.GetValue<string>(j, "Desc");
                        data.Weight = tab.GetValue<float>(j, "Weight");
                        data.Poptip = tab.GetValue<int>(j, "PopTip") > 0;
                        data.ClassName = tab.GetValue<string>(j, "ClassName");

                        data.fParam1 = tab.GetValue<float>(j, "fParam1");
                        data.sParam1 = tab.GetValue<string>(j, "sParam1");
                        data.fParam2 = tab.GetValue<float>(j, "fParam2");
                        data.sParam2 = tab.GetValue<string>(j, "sParam2");

                        // A repeated ID replaces the stored data, but the ID is appended to its
                        // kind's list again.
                        m_mapEvents[data.ID] = data;

                        if (!m_mapKind2Ids.ContainsKey(data.Kind))
                        {
                            m_mapKind2Ids[data.Kind] = new List<int>();
                        }
                        m_mapKind2Ids[data.Kind].Add(data.ID);
                    }
                    catch (Exception e)
                    {

                        KLog.Err(filepath + "\nROW:" + j + "\n" + e.ToString());
                    }

                }
            }, "*.txt");

            KTabObject tabLang = ModsMgr.Instance.OpenTableLanguage("Settings/World/EventList.txt", Encoding.UTF8);
            if (tabLang != null)
            {
                {

                    for (int j = 3; j <= tabLang.Row; j++)
                    {
                        try
                        {
                            int id = tabLang.GetValue<int>(j, "ID");
                            if (id == 0)
                            {
                                continue;
                            }
                            EventData data = null;
                            // Language rows only patch events that are already loaded; Name and
                            // Desc fall back to their current text, and sParam1 or sParam2 change
                            // only when the row gives a value.
                            if (m_mapEvents.TryGetValue(id, out data))
                            {

                                data.Name = tabLang.GetValue(j, "Name", data.Name);
                                data.Desc = tabLang.GetValue(j, "Desc", data.Desc);
                                var param1 = tabLang.GetValue<string>(j, "sParam1");
                                if (!string.IsNullOrEmpty(param1))
                                {
                                    data.sParam1 = param1;
                                }
                                var param2 = tabLang.GetValue<string>(j, "sParam2");
                                if (!string.IsNullOrEmpty(param2))
                                {
                                    data.sParam2 = param2;
                                }
                            }
                        }
                        catch (Exception e)
                        {

                            KLog.Err("Settings/World/EventList.txt" + "\nROW:" + j + "\n" + e.ToString());
                        }

                    }
                }
            }
        }

        private void InitDriver()
        {
            KLog.Log(KLogLevel.Information, "Load GameEventDrivers");

            string text = GFileUtil.ReadTXT(GFileUtil.LocateFile("Settings/World/EventDriver.xml"));
            // An empty file leaves no drivers loaded.
            if (text.Length == 0)
            {
                return;
            }

            try
            {
                var serializer = new XmlSerializer(typeof(EventDriverDefs));
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                EventDriverDefs rt = (EventDriverDefs)serializer.Deserialize(XmlReader.Create(new System.IO.StringReader(text), settings));
                foreach (EventDriverDef i in rt.Drivers)
                {
                    // Add throws on a duplicate driver name; the exception is logged, and the
                    // drivers added before it stay.
                    m_mapDrives.Add(i.Name, i);

                }
            }
            catch (Exception ex)
            {
                KLog.Err(ex.ToString());
            }
            KLog.Log(KLogLevel.Information, "Load GameEventDrivers Count:" + m_mapDrives.Count);

        }

        public EventDriverDef GetCurDriver()
        {
            // Resolves the driver named in the saved data on the first call and reuses that result
            // afterwards.
            if (CurDriver == null)
            {
                CurDriver = GeDriverDef(Data.Driver);
            }
            return CurDriver;
        }

        public EventDriverDef GeDriverDef(string name)
        {
            GException.G_Assert(m_mapDrives.ContainsKey(name));
            EventDriverDef rt = m_mapDrives[name];
            // An unresolved driver is combined with its parent through GameUlt.InheritClass,
            // recursing through Parent names down to EventDriverDef._Base, and the result is
            // flagged with _Init.
            if (!rt._Init)
            {
                EventDriverDef parent = EventDriverDef._Base;
                if (!string.IsNullOrEmpty(rt.Parent))
                {
                    parent = GeDriverDef(rt.Parent);
                }
                rt = GameUlt.InheritClass(rt, parent);
                rt._Init = true;

            }


            return rt;

        }

        public WeatherDef GeWeatherDef(string name)
        {
            // Resolves weather definitions the same way as GeDriverDef, rooted at
            // WeatherDef._Base; an empty name yields null.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            GException.G_Assert(m_mapWeathers.ContainsKey(name));
            WeatherDef rt = m_mapWeathers[name];
            if (!rt._Init)
            {
                WeatherDef parent = WeatherDef._Base;
                if (!string.IsNullOrEmpty(rt.Parent))
                {
                    parent = GeWeatherDef(rt.Parent);
                }
                rt = GameUlt.InheritClass(rt, parent);
                rt._Init = true;

            }


            return rt;

        }

        public void Start()
        {
            // Hooks OnDayChange to the day-change event; Destroy unregisters it.
            EventMgr.Instance.RegisterEvent(g_emEvent.DayChange, new EventMgr.EventHandler(OnDayChange));
        }

        private void OnDayChange(Thing t, object[] objs)
        {
            if (GameMain.Instance.NoEvent)
            {
                return;
            }
            int daycount = World.Instance.DayCount;
            EventDriverDef driver = GeDriverDef(Data.Driver);
            // Rolls at most once every AverageTimePerEvent days; with the base value of 2, a last
            // try on day 10 allows the next one on day 12.
            if (daycount - Data.LastTryDay < driver.AverageTimePerEvent)
            {
                return;
            }
            // DoubleRate is tested first and TripleRate only when it fails, so a roll gives one,
            // two or three attempts.
            int roltimes = 1;
            if (World.RandomRate(driver.DoubleRate))
            {
                roltimes = 2;
            }
            else if (World.RandomRate(driver.TripleRate))
            {
                roltimes = 3;
            }

            for (int i = 0; i < roltimes; i++)
            {
                var rolText = string.Empty;
                Data.LastTryDay = daycount;

                Dictionary<string, float> weight = new Dictionary<string, float>();
                // The empty key carries BlankWeight, so landing on it means no event for this
                // attempt.
                weight.Add(string.Empty, driver.BlankWeight);
                float weightall = driver.BlankWeight;
                List<string> mustids = new List<string>();
                foreach (EventDriverTypeData typeData in driver.Types)
                {
                    // A type is skipped before its ProtectTime day, or when its unlock level is
                    // above the school's.
                    if (typeData.ProtectTime > daycount || (SchoolMgr.Instance.UnLockLevel < typeData.UnLockLevel))
                    {
                        continue;
                    }
                    int lastdtime = Data.GetLastHappen(typeData.Name);
                    // Elapsed days count from the later of the last-happen day and ProtectTime;
                    // for example, ProtectTime 20, a last happen on day 15 and the current day 30
                    // give 10 elapsed days.
                    lastdtime = Mathf.Max(lastdtime, (int)typeData.ProtectTime);
                    if (daycount - lastdtime < typeData.IntervalMin)
                    {
                        continue;
                    }

                    // Types overdue by IntervalMax are forced: one of them is chosen uniformly,
                    // and the weight roll is skipped.
                    if (daycount - lastdtime >= typeData.IntervalMax)
                    {
                        mustids.Add(typeData.Name);
                    }
                    weight.Add(typeData.Name, typeData.Weight);

                    weightall += typeData.Weight;
                }

                if (mustids.Count > 0)
                {
                    rolText = mustids[World.RandomRange(0, mustids.Count)];
                }


                if (string.IsNullOrEmpty(rolText))
                {
                    // Adds weights in turn until the running sum reaches the roll; with
                    // BlankWeight 2 and types of weight 3 and 5, a roll of 4 passes the blank at 2
                    // and lands on the first type at 5.
                    float rolvalue = World.RandomRange(0, weightall);
                    float now = 0;
                    foreach (KeyValuePair<string, float> k in weight)
                    {
                        now += k.Value;
                        if (now >= rolvalue)
                        {
                            rolText = k.Key;
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(rolText))
                {
                    KLog.Dbg(rolText + " happen " + daycount);

                    // RandomEvent returns -1 when no event of the kind qualifies; nothing is
                    // queued then, but the type's last-happen day is still updated.
                    int evID = RandomEvent(rolText);
                    if (evID >= 0)
                    {
                        // Queues the event 1260 to 1740 seconds ahead; for example, a draw of 0.5
                        // gives (0.5 + 2) × 600 = 1500.
                        float time = (World.RandomRange(0.1f, 0.9f) + 2) * 600;
                        var ev = AddEvent(evID, World.Instance.TolSecond + time);
                        // When the prophesy flag is set, the player is told the event and its
                        // delay in advance.
                        if (ev != null && World.Instance.GetFlag(g_emWorldFlag.Magic_Prophesy) > 0)
                        {
                            Wnd_StorySelect.Select(TFMgr.Get("周天神算"), string.Format(TFMgr.Get("{0}可能会发生事件:\n[color=#D06508]{1}[/color]"), GameUlt.Second2String(time), ev.Name));
                            if (MessageMgr.UseOldMessage)
                            {
                                MsgMgr.Instance.AddMsg((int)g_emMsgType.Prophesy, null, string.Format("{0}[{1}]", GameUlt.Second2String(time), ev.Name), 0, true, false);
                            }
                            else
                            {
                                MessageMgr.Instance.AddMessage(MessageDef.BagForeseePerform, null, string.Format("{0}[{1}]", GameUlt.Second2String(time), ev.Name));
                            }
                        }
                    }
                    Data.SetLastHappen(rolText, daycount);
                }
            }


        }

        public EventData AddEvent(int id, float t, EventSaveData sdata = null)
        {
            int did = 0;
            if (sdata != null)
            {
                // Save-data ids start at 1 because the counter is pre-incremented, which leaves 0
                // to mean no attached data.
                Data.EventData.Add(++Data.EventDataID, sdata);
                did = Data.EventDataID;
            }
            // Each queue entry is {event id, trigger time, save-data id}, stored as floats.
            float[] tmpData = { id, t, did };
            Data.Events.Add(tmpData);
            // The queue is kept sorted by trigger time, so the first due entry Step finds is the
            // earliest.
            Data.Events.Sort((vs1, vs2) =>
            {
                return vs1[1].CompareTo(vs2[1]);

            });
            EventData data = m_mapEvents[id];
            KLog.Dbg(string.Format("after{0} happen {1}", tmpData[1] - World.Instance.TolSecond, data.Name));
            return data;
        }

        public void SetWeightModifier(List<int> ids, float value, float keeptime, bool remove = false)
        {
            // Modifiers add up per event id, and an entry that reaches exactly 0 is dropped;
            // remove negates the value, so expiry takes back the same amount.
            if (remove)
            {
                value *= -1;
            }

            foreach (var i in ids)
            {
                EventData data = m_mapEvents[i];
                if (!WeightAddtion.ContainsKey(i))
                {
                    WeightAddtion[i] = value;
                }
                else
                {
                    WeightAddtion[i] += value;
                }
                if (WeightAddtion[i] == 0)
                {
                    WeightAddtion.Remove(i);
                }

            }

            // Only new modifiers are recorded with an end time; Step expires them by calling back
            // with remove set.
            if (!remove)
            {
                Data.WeightModifiers.Add(new WeightModifier { IDs = ids, Value = value, EndTime = World.Instance.TolSecond + keeptime });
            }


        }

        public Wnd_StorySelect PopEvent(int id, Npc npc = null, string txt = null)
        {
            if (id <= 0)
            {
                return null;
            }

            var evm = m_mapEvents[id];
            return Wnd_StorySelect.Select(evm.Name, GameDefine.GetFixedStory(npc, evm.Desc, null, txt));
        }

        public bool TriggerEvent(int id, Npc npc = null, string txt = null, Func<int, string> cb = null, bool jsutpop = false, int sdataid = 0)
        {
            // In Build mode events are ignored and success is reported.
            if (World.Instance.GameMode == g_emGameMode.Build)
            {
                return true;
            }

            try
            {
                KLog.Dbg("EventID:" + id);
                if (!m_mapEvents.ContainsKey(id))
                {
                    return false;
                }

                EventData data = m_mapEvents[id];
                EventSaveData sdata = null;
                // Attached save data is consumed: it is removed from the saved state, and its text
                // fills txt when no text was passed.
                if (sdataid > 0)
                {
                    sdata = Data.EventData[sdataid];
                    Data.EventData.Remove(sdataid);
                    if (string.IsNullOrEmpty(txt))
                    {
                        txt = sdata.txt;
                    }
                }

                // An event with a class succeeds only when Check and Enter both pass, and only
                // then are the popup and cb shown; an event without a class just shows the popup
                // when Poptip is set.
                if (!string.IsNullOrEmpty(data.ClassName))
                {
                    EventBase ev = GetEventClass(data.ClassName);
                    if (ev.Check(data) && ev.Enter(data, sdata))
                    {
                        if (data.Poptip)
                        {
                            Wnd_StorySelect.Select(data.Name, GameDefine.GetFixedStory(npc, data.Desc, null, txt), cb);
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (data.Poptip)
                    {
                        Wnd_StorySelect.Select(data.Name, GameDefine.GetFixedStory(npc, data.Desc, null, txt));
                    }
                }
                return true;

            }
            catch (Exception ex)
            {
                // Any exception, such as a bad enum name or number in the event's parameters, is
                // logged and counts as failure.
                KLog.Err(ex.ToString() + string.Format("\n{0}", id));
                return false;
            }




        }



        /// <summary>
        /// Expired modifiers are gathered in this reused list first, so the saved list is not
        /// changed while it is being iterated.
        /// </summary>
        private List<WeightModifier> lisremove = new List<WeightModifier>();

        public override void Step(float dt)
        {
            foreach (WeightModifier i in Data.WeightModifiers)
            {
                if (i != null)
                {
                    if (i.EndTime < World.Instance.TolSecond)
                    {
                        lisremove.Add(i);
                    }
                }

            }
            foreach (WeightModifier i in lisremove)
            {
                if (i == null)
                {
                    continue;
                }
                SetWeightModifier(i.IDs, i.Value, 0, true);
                Data.WeightModifiers.Remove(i);
            }
            lisremove.Clear();

            // At most one due event fires per step, and the queue ordering makes it the earliest.
            for (int i = 0; i < Data.Events.Count; i++)
            {
                float[] tmpData = Data.Events[i];
                if (World.Instance.TolSecond >= tmpData[1])
                {
                    EventData data = m_mapEvents[(int)tmpData[0]];
                    string kind = data.Kind;
                    int tottIMes = 5;
                    // On failure another event of the same kind is drawn and tried, up to 5 more
                    // times, and the entry is removed afterwards either way; entries with only two
                    // values carry no save data.
                    while (!TriggerEvent((int)tmpData[0],null,null,null, false, tmpData.Length > 2 ? (int)tmpData[2] : 0) && tottIMes > 0 && !string.IsNullOrEmpty(kind))
                    {
                        tmpData[0] = RandomEvent(kind);
                        tottIMes--;
                    }

                    Data.Events.RemoveAt(i);
                    break;
                }

            }
        }

        private int RandomEvent(string kind)
        {
            // Builds a weighted list of the kind's unlocked events that pass Check, then draws
            // from it the same way OnDayChange does; the result is -1 when the list is empty.
            List<int> all_ids = m_mapKind2Ids[kind];
            List<float[]> tmpWeight = new List<float[]>();
            float weightall = 0;
            foreach (int j in all_ids)
            {
                var ev = m_mapEvents[j];
                if (ev.UnLockLevel > SchoolMgr.Instance.UnLockLevel)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(ev.ClassName))
                {
                    if (!GetEventClass(ev.ClassName).Check(ev))
                    {
                        continue;
                    }
                }
                // An event of weight 10 with an active +5 modifier enters the draw at 15.
                float ww = ev.Weight;
                if (WeightAddtion.ContainsKey(j))
                {
                    ww += WeightAddtion[j];
                }
                weightall += ww;
                tmpWeight.Add(new float[] { ww, j });
            }
            float rolvalue = World.RandomRange(0, weightall);
            float now = 0;
            int ssaid = -1;
            foreach (float[] k in tmpWeight)
            {
                now += k[0];
                if (now >= rolvalue)
                {
                    ssaid = (int)k[1];
                    break;
                }
            }
            return ssaid;
        }

        public override void Destroy()
        {
            Instance = null;
            EventMgr.Instance.RemoveEvent(g_emEvent.DayChange, new EventMgr.EventHandler(OnDayChange));
        }


        #region ====子类====

        /// <summary>
        /// One row of the event tables; Kind groups rows for rolling, and ClassName picks the
        /// EventBase that reads the four parameters.
        /// </summary>
        public class EventData
        {


            public int ID;
            public string Kind;
            public string Name;
            public string Desc;
            public float Weight;
            public bool Poptip;
            public int UnLockLevel;

            public string ClassName;//EVENTDRIVER

            public float fParam1;
            public string sParam1;
            public float fParam2;
            public string sParam2;

        }


        /// <summary>
        /// A timed boost to event weights; EndTime is compared with World.Instance.TolSecond.
        /// </summary>
        public class WeightModifier
        {
            public List<int> IDs = new List<int>();
            public float Value;
            public float EndTime;
        }

        /// <summary>
        /// Per-queued-event data passed to Enter; the attack and visitor behaviours forward param1,
        /// and txt feeds the popup text.
        /// </summary>
        public class EventSaveData
        {
            public string txt;
            public int param1;
        }

        #endregion

    }




}
