/*
 * Keeps the world-map places: their definitions loaded from mod XML, each place's saved state
 * (school, lock state, pending omen, arrival tally) and the trips NPCs are making to them. Init
 * loads the definitions, MakeRandomPlaces or UnLockPlace then create the state entries, and
 * GetPlaceDef merges each definition with its parent the first time it is asked for.
 * AddNpcMapExplore queues a trip, and Step moves every trip each tick through outbound, visit and
 * return stages, firing stories and child-place reveals on the way. CallBackNpc cuts a trip short,
 * and Save and Load hand both collections to the save game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// Marks the class for XLua's Lua-to-C# binding.
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]

    public class PlacesMgr : IManagerModule
    {
        /// <summary>
        /// Set in Init and cleared in Destroy; holds null before Init and after Destroy.
        /// </summary>
        public static PlacesMgr Instance;
        /// <summary>
        /// Place definitions keyed by Name. Entries may be swapped for their parent-merged form on
        /// first use through GetPlaceDef.
        /// </summary>
        private Dictionary<string, PlaceDef> m_mapPlaces = new Dictionary<string, PlaceDef>();
        /// <summary>
        /// Per-place state, present only for places that were generated or unlocked. A definition
        /// without a Location never gets an entry here.
        /// </summary>
        public Dictionary<string, PlaceData> Places = new Dictionary<string, PlaceData>();
        /// <summary>
        /// Trips in progress. Step advances them and removes finished ones.
        /// </summary>
        public List<MapExploreData> MapExplors = new List<MapExploreData>();

        /// <summary>
        /// Distinct positive school ids owned by places in Places. RandomPlaceSchool picks from
        /// this list.
        /// </summary>
        private List<Int32> SchoolCache = new List<Int32>();

        /// <summary>
        /// Scratch list, reused each tick, that collects trips finished during Step's loop.
        /// </summary>
        private List<MapExploreData> lisremove = new List<MapExploreData>();

        public override void Init()
        {
            KLog.Log(KLogLevel.Log, "Load PlaceDef");

            PlacesMgr.Instance = this;

            // The same definitions load again on a new Init, so all state is cleared first.
            m_mapPlaces.Clear();

            Places.Clear();
            MapExplors.Clear();
            SchoolCache.Clear();

            ModsMgr.Instance.LoadXmlDefs<PlaceDefs>("Settings/World/Places", (Places, flag) =>
            {
                foreach (PlaceDef def in Places.Places)
                {
                    // When several mods define the same Name, the definition loaded last replaces
                    // the earlier one.
                    if (!m_mapPlaces.ContainsKey(def.Name))
                    {
                        m_mapPlaces.Add(def.Name, def);
                    }
                    else
                    {
                        m_mapPlaces[def.Name] = def;
                    }
                }
            });

            // Applies localised text to the loaded definitions, after every mod file has been
            // merged.
            ModsMgr.Instance.DoXmlDefsLanguage("Settings/World/Places", m_mapPlaces);

            KLog.Log(KLogLevel.Log, "Load PlaceDef Count:" + m_mapPlaces.Count);
        }

        //获取随机地点，t : 0-所有，1-已解锁，2-未解锁
        public string RandomPlaceUnOrLock(int t)
        {
            // The enumerator skips ahead a random number of steps, then scans at most Places.Count
            // entries, going back to the start when it runs off the end. The first entry whose
            // lock state matches t is returned. It gives null when nothing matches or Places is
            // empty.
            var run = Places.GetEnumerator();
            var range = World.RandomRange(1, Places.Count + 1);
            for (int i = 0; i < range; i++)
                run.MoveNext();
            for (int i = 0; i < Places.Count; i++)
            {
                var data = run.Current.Value;
                if (t == 0)
                    return run.Current.Key;
                else if (t == 1 && data.UnLock)
                    return run.Current.Key;
                else if (t == 2 && !data.UnLock)
                    return run.Current.Key;
                // Wrap-around: a fresh enumerator with one MoveNext points at the first entry
                // again, so the scan can finish the circle.
                if (!run.MoveNext())
                {
                    run = Places.GetEnumerator();
                    run.MoveNext();
                }
            }

            return null;
        }
        //生成所有地点数据
        public void MakeRandomPlaces()
        {
            // Calls GetPlaceDef rather than using def.Value so that each definition gets its
            // parent merged before data is made from it.
            foreach (var def in m_mapPlaces)
            {
                AddPlaceData(GetPlaceDef(def.Key));
            }
        }

        //解锁所有地点
        public void UnlockAll()
        {
            // In the first pass, places marked UnLocked and all of their children are unlocked. In
            // the second pass, every remaining definition is unlocked. Both passes run silently,
            // and UnLockPlace skips any place that is already unlocked.
            foreach (var def in m_mapPlaces)
            {
                if (def.Value.UnLocked > 0)
                {
                    UnLockPlace(def.Key, msg: false);
                    if (def.Value.Children != null)
                    {
                        foreach (var child in def.Value.Children)
                        {
                            UnLockPlace(child, msg: false);
                        }
                    }
                }
            }
            foreach (var def in m_mapPlaces)
            {
                UnLockPlace(def.Key, msg: false);
            }
        }

        //检查子地点是否都已解锁
        public bool CheckChildAllUnlock(string name)
        {
            PlaceDef def = GetPlaceDef(name);

            // A place with no children counts as fully unlocked.
            if (def.Children == null || def.Children.Count == 0)
            {
                return true;
            }

            foreach (var child in def.Children)
            {
                var data = GetPlaceData(child);
                if (!data.UnLock)
                    return false;
            }
            return true;
        }

        //随机地点
        public string RandomPlace(int level = -1)
        {
            // Works the same way as RandomPlaceUnOrLock, but the skip count comes from
            // World.RandomRange(1, Places.Count). When level is negative, the entry it lands on is
            // returned at once. Otherwise it scans around the circle for a definition whose Level
            // equals level.
            var run = Places.GetEnumerator();
            var range = World.RandomRange(1, Places.Count);
            for (int i = 0; i < range; i++)
                run.MoveNext();

            if (level < 0)
            {
                return run.Current.Key;
            }

            for (int i = 0; i < Places.Count; i++)
            {
                var cur = run.Current;
                var def = GetPlaceDef(cur.Key);
                if (def.Level == level)
                {
                    return cur.Key;
                }
                if (!run.MoveNext())
                {
                    run = Places.GetEnumerator();
                    run.MoveNext();
                }
            }

            return null;
        }
        //随机地点预兆
        public g_emExploreKind RandomPlaceForecast(string place)
        {
            // Indexing throws KeyNotFoundException when the place has no data entry. The omen is
            // picked evenly from the event list, not by Rate. It is stored only on unlocked
            // places, but it is always returned.
            var data = Places[place];
            var def = GetPlaceDef(place);
            if (def.Events == null)
                return g_emExploreKind.None;
            var pet = def.Events[World.RandomRange(0, def.Events.Count)];
            if (data.UnLock)
            {
                data.Forecast = pet.Name;
            }
            return pet.Name;
        }

        //随机派系
        public Int32 RandomPlaceSchool(int rankmin = -4, int rankmax = 4)
        {
            // Filters the known place schools by rank, bounds included, and returns one at random.
            // It returns 0 when none falls in range.
            List<Int32> cache = new List<int>();
            for (int i = 0; i < SchoolCache.Count; i++)
            {
                int id = SchoolCache[i];
                SchoolData school = SchoolGlobleMgr.Instance.GetSchoolData(id);
                if ((int)school.Rank >= rankmin && (int)school.Rank <= rankmax)
                    cache.Add(school.ID);
            }
            if (cache.Count > 0)
            {
                return cache[World.RandomRange(0, cache.Count)];
            }

            return 0;
        }

        public PlaceData AddPlaceData(PlaceDef def)
        {
            // A definition without a Location is never given data, so UnLockPlace and GetDistance
            // never handle it.
            if (def.Location == null)
            {
                return null;
            }

            PlaceData data = default(PlaceData);
            // Any existing entry for the name is replaced with a fresh one, and its unlock state
            // and tallies are reset.
            Places[def.Name] = data = new PlaceData();
            data.School = def.School;
            // A school of 0 in the definition means "assign a random school".
            if (data.School == 0)
            {
                data.School = SchoolGlobleMgr.Instance.RandomSchool();
            }
            if (data.School > 0 && !SchoolCache.Contains(data.School))
            {
                SchoolCache.Add(data.School);
            }
            // The starting lock state comes from the definition. A place added here as already
            // unlocked is later skipped by UnLockPlace, so no discovery stats or event fire for
            // it.
            data.UnLock = def.UnLocked > 0;

            return data;
        }

        public bool IsLocked(string name)
        {
            // An empty name counts as not locked. A name with no data entry counts as locked.
            if (string.IsNullOrEmpty(name))
                return false;
            if (!Places.ContainsKey(name))
                return true;
            var data = GetPlaceData(name);
            if (data == null)
                return false;
            return !data.UnLock;
        }

        public string GetSchoolPlace(Int32 school)
        {
            if (school <= 0)
                return null;

            // Returns the first place owned by the school, in dictionary order.
            foreach (var iter in Places)
            {
                if (iter.Value.School == school)
                {
                    return iter.Key;
                }
            }
            return null;
        }

        public string GetRandomUnLockPlace(string name)
        {
            List<string> cache = new List<string>();
            PlaceDef def = GetPlaceDef(name);
            // Collects the children that IsLocked reports as locked, including children that have
            // no data entry yet, and returns one at random. It returns null when every child is
            // open.
            foreach (var child in def.Children)
            {
                if (IsLocked(child))
                {
                    cache.Add(child);
                }
            }
            if (cache.Count > 0)
            {
                return cache[World.RandomRange(0, cache.Count)];
            }
            return null;
        }


        public PlaceData UnLockPlace(string name, Int32 school = 0, bool msg = false)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            // An unknown name that still has a definition gets its data created here, so places
            // can be unlocked without MakeRandomPlaces having run.
            if (!Places.ContainsKey(name))
            {
                if (m_mapPlaces.ContainsKey(name))
                {
                    AddPlaceData(GetPlaceDef(name));
                }
                else
                {
                    return null;
                }
            }
            var data = GetPlaceData(name);
            // A null result means nothing changed: the place has no data (no Location) or was
            // already unlocked. A non-null result is returned only for a fresh unlock.
            if (data == null || data.UnLock == true)
                return null;

            SchoolMgr.Instance.AddSchoolData(g_emSchoolData.FoundPlace, 1);

            // Discovering an owned place starts a relation with its school at value 0.
            if (data.School > 0)
            {
                SchoolMgr.Instance.AddSchoolRelation(data.School, 0);
            }

            data.UnLock = true;

            if (msg)
            {
                var pdef = GetPlaceDef(name);
                Wnd_Message.Show(string.Format(TFMgr.Get("一个新的地点被发现：{0}"), pdef.DisplayName), 1);
            }
            // Fired after UnLock is set, so listeners see the new state.
            EventMgr.Instance.EventTrigger(g_emEvent.PlaceUpdate);
            return data;
        }


        public PlaceData GetPlaceData(string name)
        {
            PlaceData data = null;
            Places.TryGetValue(name, out data);
            return data;
        }

        public PlaceDef GetPlaceDef(string name)
        {
            // The name must exist among the definitions. On first access the definition is merged
            // over its parent, or over PlaceDef._Base when it has none. The parent is resolved by
            // this same method first, so a chain of inheritance is applied from the root down.
            GException.G_Assert(m_mapPlaces.ContainsKey(name), name);
            var def = m_mapPlaces[name];
            if (def._Init == false)
            {
                PlaceDef pdef = PlaceDef._Base;
                if (!String.IsNullOrEmpty(def.Parent))
                {
                    pdef = GetPlaceDef(def.Parent);
                }
                def = GameUlt.InheritClass(def, pdef);
                def._Init = true;
            }
            return def;
        }

        /// <summary>
        /// Always returns 0, so the AddLing call in AddNpcMapExplore deducts nothing.
        /// </summary>
        public float GetLingCost(string place)
        {
            return 0;
        }
        public float GetDistance(string place)
        {
            var def = GetPlaceDef(place);
            // Straight-line distance from the place's Location to World.Instance.OurPlace.
            var dis = Vector2.Distance(new Vector2(def.Location.X, def.Location.Y), World.Instance.OurPlace);
            return dis;
        }
        public float GetCoat(Npc npc, string place)
        {
            var dis = GetDistance(place);
            // Travel time for one leg is three times the distance, divided by the NPC's fly speed
            // with its percent bonus and the current driver's explore bonus. Example: distance
            // 100, speed 10, bonus 0.5, driver bonus 0 gives 300 / (10 × 1.5 × 1) = 20.
            var time = dis * 3;
            return time / (npc.GetProperty("WorldMapFlySpeed") * (1 + npc.GetProperty("WorldMapFlySpeedAddP")) * (1 + GameEventMgr.Instance.GetCurDriver().MapExploringAddp));
        }

        public void AddNpcMapExplore(Npc npc, string place, bool isstay = false)
        {
            MapExploreData data = new MapExploreData { NpcID = npc.ID, Place = place };
            // Countdown to the first story on the way, 600 to 4800 time units.
            data.Story = World.RandomRange(1f, 8f) * 600;
            // NeedTime covers one leg only. The return leg in stage 2 uses the same value.
            data.NeedTime = GetCoat(npc, place);
            data.IsStay = isstay;
            MapExplors.Add(data);

            var cost = GetLingCost(place);

            npc.AddLing(-cost);
            GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Explore_Count, 1);
            SchoolMgr.Instance.AddSchoolData(g_emSchoolData.Explore, 1);
            GameWatch.Instance.BuryingPoint(BuryingPointType.Explore, 1);
        }

        public void TryUnlock(PlaceData data, PlaceDef def, int npcid)
        {
            if (def.Children == null || def.Children.Count == 0 || def.ExploreNum <= 0)
                return;
            // Children are revealed in proportion to arrivals. Example: ArrivedCount 3, ExploreNum
            // 4, 4 children gives floor(0.75 × 4) = 3. If one child is already open, cnt drops to
            // 2, and the sys_openplace story selection is triggered twice.
            float p = (float)(data.ArrivedCount) / def.ExploreNum;
            int cnt = Mathf.FloorToInt(p * def.Children.Count);
            cnt = Mathf.Clamp(cnt, 0, def.Children.Count);
            if (cnt == 0)
                return;
            foreach (var child in def.Children)
            {
                // Each open child pays off one of the reveals owed. When enough are open, nothing
                // is triggered.
                if (!IsLocked(child))
                {
                    cnt--;
                    if (cnt <= 0)
                        return;
                }
            }
            if (cnt > 0)
            {
                for (int i = 0; i < cnt; i++)
                {
                    MapStoryMgr.Instance.TriggerStorySelection("sys_openplace", ThingMgr.Instance.FindThingByID(npcid) as Npc, def.Name);
                }
                // The count added is only the number of story selections triggered here.
                GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.FindPlace_Count, cnt);
            }
        }
        public bool CheckNpcExplore(Npc npc)
        {
            return MapExplors.Find((data) => { return data.NpcID == npc.ID; }) != null;
        }

        public override void Step(float dt)
        {
            // No trip advances while the world is loading.
            if (WorldMgr.Instance.IsLoading)
                return;
            // Finished trips are collected and removed after the loop, because removing from a
            // List during foreach throws.
            lisremove.Clear();
            foreach (var data in MapExplors)
            {
                data.StageP += dt;
                var npc = ThingMgr.Instance.FindThingByID(data.NpcID) as Npc;
                switch (data.Stage)
                {
                    case 0:
                        //未抵达
                        //随机旅途故事
                        ChekStoryOnTheWay(data, dt);
                        {
                            var toil = npc.JobEngine.CurJob != null ? npc.JobEngine.CurJob.GetCurToil() : null;
                            if (toil != null)
                            {
                                // Progress treats the whole trip as 2 × NeedTime + 1: two legs
                                // plus a one-unit visit. Stage 0 fills the first NeedTime of it.
                                toil.SetProgress(data.StageP / (data.NeedTime * 2 + 1));
                            }
                        }
                        if (data.StageP >= data.NeedTime)
                        {
                            data.Stage = 1;
                            data.StageP = 0;
                            //到达
                            var placedata = GetPlaceData(data.Place);
                            var placedef = GetPlaceDef(data.Place);
                            // Places with ExploreNum 0 or less do not add to the tally here.
                            if (placedef.ExploreNum > 0)
                            {
                                // The bonus property is added before truncation to int. For
                                // example, 1.7 counts as 1 arrival.
                                placedata.ArrivedCount += (int)(1 + npc.GetProperty("ExperienceFindSpeedAddV"));
                            }
                            TryUnlock(placedata, placedef, data.NpcID);
                            // ArrivedCount is still 0 only when it was not increased above, which
                            // means the first visit to a place whose arrivals don't count. The
                            // tally is set to 1, so the link story fires at most once per place,
                            // and only if some linked place is still locked.
                            if (placedata.ArrivedCount == 0)
                            {
                                placedata.ArrivedCount = 1;
                                if (placedef.Links != null && placedef.Links.Count > 0)
                                {
                                    bool isok = false;
                                    foreach (var link in placedef.Links)
                                    {
                                        if (IsLocked(link))
                                        {
                                            isok = true;
                                            break;
                                        }
                                    }
                                    if (isok)
                                    {
                                        var npcLock = ThingMgr.Instance.FindThingByID(data.NpcID) as Npc;
                                        MapStoryMgr.Instance.TriggerStorySelection("sys_openplacelink", npcLock, data.Place);
                                    }
                                }
                            }
                            if (data.IsStay)
                            {
                                // Stay trips start their story countdown at 1, so the first stay
                                // story fires after one time unit in the place.
                                data.Story = 1;
                            }
                        }
                        break;
                    case 1:
                        {
                            var toil = npc.JobEngine.CurJob != null ? npc.JobEngine.CurJob.GetCurToil() : null;
                            if (data.IsStay)
                            {
                                //长居
                                if (!npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_EXPLORESTAY))
                                {
                                    npc.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_EXPLORESTAY, 1);
                                }
                                //到达
                                if (toil != null)
                                {
                                    toil.SetProgress(0);
                                }

                                data.Story -= dt;
                                if (data.Story <= 0)
                                {
                                    TriggerStory(data.Place, data.NpcID);
                                    data.Story = World.RandomRange(2f, 4f) * 600;
                                }

                                // A stay ends by itself after 600 × 7 × 4 = 16800 time units. The
                                // NPC then cannot explore for as long as it stayed.
                                if (data.StageP >= 600 * 7 * 4)
                                {
                                    data.Stage = 2;
                                    //state change
                                    var mod = npc.AddModifier("Modifier_Sys_CanNotExperience", 1);
                                    mod.Duration = data.StageP;
                                    data.StageP = 0;

                                    GameEventMgr.Instance.TriggerEvent(10032, npc, null);
                                }
                            }
                            else
                            {
                                if (toil != null)
                                {
                                    toil.SetProgress((data.StageP + data.NeedTime) / (data.NeedTime * 2 + 1));
                                }

                                // A visit without stay lasts one time unit and triggers exactly
                                // one place story.
                                if (data.StageP >= 1)
                                {
                                    TriggerStory(data.Place, data.NpcID);
                                    data.StageP = 0;
                                    data.Stage = 2;
                                }
                            }
                        }
                        break;
                    case 2:
                        //返回
                        if (data.IsStay)
                        {
                            // This runs on every return tick of a stay trip, which also clears the
                            // flag when CallBackNpc moved the trip to stage 2.
                            npc.RemoveSpecialFlag(g_emNpcSpecailFlag.FLAG_EXPLORESTAY);
                            //state change
                        }
                        {
                            var toil = npc.JobEngine.CurJob != null ? npc.JobEngine.CurJob.GetCurToil() : null;
                            if (toil != null)
                            {
                                // The +1 accounts for the one-unit visit, so progress goes from
                                // (NeedTime + 1) to (2 × NeedTime + 1) and reaches 1 on arrival
                                // home.
                                toil.SetProgress((data.StageP + data.NeedTime + 1) / (data.NeedTime * 2 + 1));
                            }
                        }
                        ChekStoryOnTheWay(data, dt);
                        if (data.StageP >= data.NeedTime)
                        {
                            //OK
                            LeaveNpcMapExplore(data);
                            lisremove.Add(data);
                        }
                        break;
                }

                // The disciple's story timer counts down here, once for each trip record this NPC
                // has, and its neck story fires when the timer reaches 0 or below.
                if (npc.Rank == g_emNpcRank.Disciple)
                {
                    if (npc.PropertyMgr.Practice.StoryBroken > 0)
                    {
                        npc.PropertyMgr.Practice.StoryBroken -= dt;
                        if (npc.PropertyMgr.Practice.StoryBroken <= 0)
                        {
                            MapStoryMgr.Instance.TriggerStorySelection(npc.PropertyMgr.Practice.CurNeck.Story, npc);
                        }
                    }
                }
            }

            foreach (var remove in lisremove)
                MapExplors.Remove(remove);
        }

        private void ChekStoryOnTheWay(MapExploreData data, float dt)
        {
            // A countdown of 0 or below turns road stories off. After a story fires, the countdown
            // is reset to 3000 to 6000.
            if (data.Story > 0)
            {
                data.Story -= dt;
                if (data.Story <= 0)
                {
                    data.Story = World.RandomRange(5f, 10f) * 600;
                    //trigger random story
                    TriggerStory("_OnTheWay", data.NpcID);
                }
            }
        }

        private void TriggerStory(string placename, int npcid, bool nosecret = false)
        {
            Npc npc = ThingMgr.Instance.FindThingByID(npcid) as Npc;
            var place = GetPlaceDef(placename);
            var secretdata = MapStoryMgr.Instance.GetSecretByPlace(placename);
            string story = String.Empty;
            bool issecret = false;
            if (!nosecret && secretdata != null)
            {
                var secretdef = MapStoryMgr.Instance.GetSecretDef(secretdata.ID);
                //trigger secret
                story = secretdef.Story;
                issecret = true;
            }
            else
            {
                var placedata = GetPlaceData(placename);
                //预兆
                g_emExploreKind pe = g_emExploreKind.None;
                if (placedata != null && placedata.Forecast != g_emExploreKind.None)
                {
                    pe = placedata.Forecast;
                }
                else
                {
                    pe = RandomPlaceEvent(place);
                }

                if (pe == g_emExploreKind.None)
                    return;
                //trigger event
                story = MapStoryMgr.Instance.RandomStory(pe);
                // The omen is cleared only once a story was found for it, so an unused omen stays
                // for the next visit.
                if (placedata != null && !string.IsNullOrEmpty(story))
                    placedata.Forecast = g_emExploreKind.None;
            }
            if (!string.IsNullOrEmpty(story))
            {
                MapStoryMgr.Instance.TriggerStorySelection(story, npc, placename, secretdata, (jump) =>
                {
                    // After a secret story, a normal place story follows with secrets disabled,
                    // unless the callback reports jump as true.
                    if (jump)
                        return;
                    if (issecret)
                    {
                        TriggerStory(placename, npcid, true);
                    }
                });
            }
        }

        private g_emExploreKind RandomPlaceEvent(PlaceDef place)
        {
            if (place.Events == null || place.Events.Count == 0)
                return g_emExploreKind.None;
            // Weighted pick: ram is drawn in [0, total Rate], and the first event whose running
            // sum reaches it wins. Example: rates 1 and 3 with ram 2.5 gives sums 1, then 4, so
            // the second event is chosen.
            float all = 0f;
            foreach (var pet in place.Events)
            {
                all += pet.Rate;
            }
            float ram = World.RandomRange(0f, all);
            float comp = 0f;
            foreach (var pet in place.Events)
            {
                comp += pet.Rate;
                if (comp >= ram)
                {
                    return pet.Name;
                }
            }
            return g_emExploreKind.None;
        }

        private void LeaveNpcMapExplore(MapExploreData data)
        {
            var npc = ThingMgr.Instance.FindThingByID(data.NpcID) as Npc;
            npc.LeaveMapExplore();
        }


        public bool CallBackNpc(Npc npc)
        {
            var data = MapExplors.Find((d) =>
            {
                return d.NpcID == npc.ID;
            });
            if (data != null)
            {
                // Returns false when the NPC has no trip.
                return CallBackNpc(data);
            }
            return false;
        }

        public bool CallBackNpc(MapExploreData data)
        {
            // Turning back on the way out makes the return take as long as the distance covered so
            // far. Example: NeedTime 20 and StageP 5 gives StageP 15, so 5 units remain.
            if (data.Stage == 0)
            {
                data.Stage = 2;
                data.StageP = data.NeedTime - data.StageP;
                return true;
            }
            else if (data.Stage == 1)
            {
                data.Stage = 2;

                // A stay recalled after more than 3000 time units blocks exploring for as long as
                // it lasted. Recalling from the place means the full return leg, because StageP
                // restarts at 0.
                if (data.IsStay && data.StageP > 3000)
                {
                    var npc = ThingMgr.Instance.FindThingByID(data.NpcID)as Npc;
                    if (npc != null)
                    {
                        var mod = npc.AddModifier("Modifier_Sys_CanNotExperience", 1);
                        mod.Duration = data.StageP;
                    }
                }
                data.StageP = 0;
                return true;
            }
            // A trip already returning cannot be recalled.
            return false;
        }

        public override void Save(SaveLoad.SL_GAME data)
        {
            data.Place = new SaveLoad.SL_PlACE();
            // The live collections are handed to the save object as they are.
            data.Place.Founded = Places;
            data.Place.MapExplors = MapExplors;
        }

        public override System.Collections.IEnumerator Load(SaveLoad.SL_GAME data)
        {
            Places = data.Place.Founded;
            MapExplors = data.Place.MapExplors;
            // Adds the schools of the loaded places to SchoolCache so that RandomPlaceSchool works
            // after a load. Ids already present are skipped.
            foreach (var kv in Places)
            {
                var place = kv.Value;
                if (place.School > 0 && !SchoolCache.Contains(place.School))
                {
                    SchoolCache.Add(place.School);
                }
            }
            yield break;
        }

        public override void Destroy()
        {
            Instance = null;
        }

        /// <summary>
        /// 地点信息
        /// </summary>
        public class PlaceData
        {
            /// <summary>
            /// Short JSON keys set the property names used in saves.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("S")]
            public int School;
            [Newtonsoft.Json.JsonProperty("U")]
            public bool UnLock;
            [Newtonsoft.Json.JsonProperty("F")]
            public g_emExploreKind Forecast;
            [Newtonsoft.Json.JsonProperty("A")]
            public bool Arrived;
            /// <summary>
            /// Arrival tally used by TryUnlock to work out how many children are revealed.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("AC")]
            public int ArrivedCount;
        }

        /// <summary>
        /// 探索信息
        /// </summary>
        public class MapExploreData
        {
            /// <summary>
            /// 探索NPCID
            /// </summary>
            public int NpcID;
            /// <summary>
            /// Place name; a key into both the definitions and Places.
            /// </summary>
            public string Place;
            /// <summary>
            /// 0-去程，1-驻留，2-回程
            /// </summary>
            public int Stage;
            /// <summary>
            /// Time for one leg of the trip, from GetCoat.
            /// </summary>
            public float NeedTime = 0;
            /// <summary>
            /// Time spent in the current stage. It is reset, or set by CallBackNpc, at each stage
            /// change.
            /// </summary>
            public float StageP;
            /// <summary>
            /// Countdown to the next story. On the road, 0 or below turns stories off. In a stay it
            /// is the next place-story timer.
            /// </summary>
            public float Story = 0;
            /// <summary>
            /// A stay trip keeps the NPC at the place, firing stories, until it is recalled or
            /// 16800 time units pass.
            /// </summary>
            public bool IsStay = false;
        }
    }
}
