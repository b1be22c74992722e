/*
 * Tracks a map's season calendar, day-night light and temperature, and its active weathers, and
 * pushes the results to rendering, sound and messages. Init lays out the season boundaries from
 * the biome's season lengths and builds the yearly curve. ChangeDay uses that curve and the
 * current year day to rebuild the day-length, light and temperature curves and to post or remove
 * season notices. Step retires expired or orphaned weathers, and Update drives sun colour, angle
 * and foliage each frame. UpdateShow rebuilds all display state from the Weathers list whenever
 * that list changes. Init must run before ChangeDay, and ChangeDay before anything that evaluates
 * LCurue or TCurue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DigitalRuby.WeatherMaker;
using Newtonsoft.Json;
using System.Linq;

namespace XiaWorld
{
    /// <summary>
    /// Only members marked JsonProperty are saved, which here means the active Weathers list and
    /// LastBGM; every curve and season boundary is rebuilt by Init and ChangeDay after loading.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WeatherMapData
    {
        /// <summary>
        /// One active weather instance; Kind groups definitions so that only one weather of a kind
        /// is active at a time, and a nonzero Bind ties the weather's life to that thing instead of
        /// to EndTime.
        /// </summary>
        public class WeatherData
        {
            public string Kind;
            public string Name;
            public float EndTime;
            public int Bind;
        }
        /// <summary>
        /// Hour-of-day temperature factor, 0 at the coldest point and 1 at 14h; rebuilt by
        /// ChangeDay.
        /// </summary>
        public AnimationCurve TCurue;
        /// <summary>
        /// Hour-of-day light factor, 1 at noon and 0 before sunrise-1 and after sundown+2; rebuilt
        /// by ChangeDay.
        /// </summary>
        public AnimationCurve LCurue;
        /// <summary>
        /// Day length in hours, by day of year.
        /// </summary>
        public AnimationCurve DCurue;
        /// <summary>
        /// Yearly warmth factor by day of year, from 0.2 at the year's start, to 1 at mid-summer,
        /// to 0 at mid-winter, and back to 0.2 at the year's end.
        /// </summary>
        public AnimationCurve MTCurue;
        Map map;
        World world;
        private BiomeDef biomde { get { return map.Biomedef; } }
        public int YearLength { get; private set; }
        public int SpringStart { get; private set; }
        public int SummerStart { get; private set; }
        public int AutumnStart { get; private set; }
        public int WinterStart { get; private set; }
        [Newtonsoft.Json.JsonProperty]
        public List<WeatherData> Weathers = new List<WeatherData>();
        /// <summary>
        /// Scratch list for weathers to retire, so that Weathers is not modified while Step
        /// enumerates it.
        /// </summary>
        private List<WeatherData> endlist = new List<WeatherData>();
        /// <summary>
        /// Daily peak temperature, set once per ChangeDay.
        /// </summary>
        float TopTemp;
        float m_fLight;
        float m_fTemperature;

        /// <summary>
        /// Frame stamps that let GetLight and GetBaseTemperature compute at most once per world
        /// frame.
        /// </summary>
        int m_nFrameUpdateLight;
        int m_nFrameUpdateTemp;
        float m_fSunRise;
        float m_fSunDown;

        public g_emWeatherKind CurWeather;

        public float CurWeatherWeight;

        [Newtonsoft.Json.JsonProperty]
        int LastBGM;

        public float ThunderValue = 0;

        public void LoadInit(Map m)
        {
            Init(m);
            UpdateShow();
            // When the loaded save reports this exact load version, messages 4 and 5 are dropped
            // here; ChangeDay re-adds them when the season calls for it.
            if (GameWatch.Instance.LoadVersion > 0 && GameWatch.Instance.LoadVersion == 0.9495f)
            {
                MessageMgr.Instance.RemoveMessage(4);
                MessageMgr.Instance.RemoveMessage(5);
            }
        }

        /// <summary>
        /// Hour that overrides world.DayHour for light and sun angle; -1 means no override, and
        /// UpdateShow resets it from active weather definitions.
        /// </summary>
        public float LockHour = -1;

        public void Init(Map m)
        {
            map = m;
            world = map.World;
            // Seasons run in the order spring, summer, autumn, winter, and each start is the
            // running sum of the earlier lengths. Example: lengths 10/10/10/10 give starts 0, 10,
            // 20, 30 and YearLength 40.
            YearLength = biomde.Seasons.Spring.Length + biomde.Seasons.Autumn.Length + biomde.Seasons.Summer.Length + biomde.Seasons.Winter.Length;
            SpringStart = 0;
            SummerStart = SpringStart + biomde.Seasons.Spring.Length;
            AutumnStart = SummerStart + biomde.Seasons.Summer.Length;
            WinterStart = AutumnStart + biomde.Seasons.Autumn.Length;
            // Keys at mid-summer and mid-winter make the warmest and coldest points of the year
            // fall in the middle of those seasons.
            MTCurue = new AnimationCurve();
            MTCurue.AddKey(0, 0.2f);
            MTCurue.AddKey(SummerStart + biomde.Seasons.Summer.Length / 2, 1f);
            MTCurue.AddKey(WinterStart + biomde.Seasons.Winter.Length / 2, 0f);
            MTCurue.AddKey(YearLength, 0.2f);
        }

        public void ChangeDay()
        {
            DCurue = new AnimationCurve();
            DCurue.AddKey(0, 10.3f);
            DCurue.AddKey(SpringStart, 12f);
            DCurue.AddKey(SummerStart + biomde.Seasons.Summer.Length / 2, 15f);
            DCurue.AddKey(WinterStart + biomde.Seasons.Winter.Length / 2, 10f);
            DCurue.AddKey(YearLength, 10.3f);
            // Day length for today sets sunrise and sundown symmetrically around noon. Example: 12
            // hours gives sunrise at 6 and sundown at 18.
            float dayv = DCurue.Evaluate(world.YearDayCount);
            m_fSunRise = 12 - dayv / 2;
            m_fSunDown = 12 + dayv / 2;
            // With sunrise 6 and sundown 18, light is 0 until 5h, rises to 1 at noon, and falls
            // back to 0 at 20h.
            LCurue = new AnimationCurve();
            LCurue.AddKey(0, 0f);
            LCurue.AddKey(m_fSunRise - 1, 0f);
            LCurue.AddKey(12, 1f);
            LCurue.AddKey(m_fSunDown + 2, 0f);
            LCurue.AddKey(24, 0f);

            TCurue = new AnimationCurve();
            // Midnight value keeps the night part of the curve connected. Example: sunrise 6 gives
            // v = 4/10 = 0.4, so the factor falls from 0.4 at 0h to 0 at 4h, rises to 1 at 14h and
            // returns to 0.4 at 24h.
            float v = (m_fSunRise - 2) / (16f - m_fSunRise);
            TCurue.AddKey(0f, v);
            TCurue.AddKey(m_fSunRise - 2, 0f);
            TCurue.AddKey(14, 1);
            TCurue.AddKey(24, v);

            float topmin = biomde.Weather.TempTopMin;
            float topmax = biomde.Weather.TempTopMax;
            // During the biome's protection years both ends of the peak-temperature range are
            // shifted by the protection additions.
            if (world.YearCount < biomde.Weather.ProtectYear)
            {
                topmin += biomde.Weather.ProtectTempMinAdd;
                topmax += biomde.Weather.ProtectTempMaxAdd;
            }
            // Mathf.Lerp clamps, so TopTemp stays between topmin and topmax; mid-summer gives
            // topmax and mid-winter gives topmin.
            TopTemp = Mathf.Lerp(topmin, topmax, MTCurue.Evaluate(world.YearDayCount));

            // No season messages on the first day.
            if (world.DayCount <= 1)
                return;
            g_emSeason season = GetSeason();
            // GetSeasonV is the fraction of the season still remaining, so sesonv <= 0.3 means the
            // last 30% of autumn and sesonv >= 0.7 below means the first 30% of summer.
            float sesonv = GetSeasonV();
            if (season == g_emSeason.Autumn && sesonv <= 0.3f)
            {
                if (MessageMgr.UseOldMessage)
                    MsgMgr.Instance.AddMsg(38);
                else
                    MessageMgr.Instance.AddMessage(5);
            }
            else if (season == g_emSeason.Winter)
            {
                if (MessageMgr.UseOldMessage)
                    MsgMgr.Instance.RemoveMsg(38);
                else
                    MessageMgr.Instance.RemoveMessage(5);
            }

            if (season == g_emSeason.Summer)
            {
                if (sesonv >= 0.7f)
                {
                    if (MessageMgr.UseOldMessage)
                        MsgMgr.Instance.AddMsg(39);
                    else
                        MessageMgr.Instance.AddMessage(4);
                }
                else
                {
                    if (MessageMgr.UseOldMessage)
                        MsgMgr.Instance.RemoveMsg(39);
                    else
                        MessageMgr.Instance.RemoveMessage(4);
                }

            }
        }

        /// <summary>
        /// Returns how far the current time is through autumn, from 0 at its start toward 1 at its
        /// end, and 0 outside autumn. The arithmetic counts 600 YearSecond units per day. Example:
        /// autumn starting on day 20 and lasting 10 days, with YearSecond 13500, gives (13500 -
        /// 12000) / 6000 = 0.25.
        /// </summary>
        public float GetAutumnWitherValue()
        {
            var daycount = world.YearDayCount;
            if (daycount >= AutumnStart && daycount < WinterStart)
            {
                float v = (world.YearSecond - AutumnStart * 600) / (biomde.Seasons.Autumn.Length * 600f);
                return v;
            }
            return 0;
        }

        /// <summary>
        /// Sets plant foliage from the season and accumulates snow cover; it is called each frame
        /// from Update.
        /// </summary>
        private void UpdateSesson()
        {
            var season = GetSeason();
            var daycount = world.YearDayCount;
            if (season == g_emSeason.Autumn)
            {
                float v = (world.YearSecond - AutumnStart * 600) / (biomde.Seasons.Autumn.Length * 600f);
                // Leaves thin as autumn proceeds, 1 at its start and near 0 at its end.
                RenderPool.Instance.SetPlantLeaf(1 - v);
            }

            if (season == g_emSeason.Spring)
            {
                // Leaves regrow over the first 20% of spring and then stay at 1. Example: a 10-day
                // spring is fully leafed after 2 days, that is 1200 units.
                float v = (world.YearSecond - SpringStart * 600) / (biomde.Seasons.Spring.Length * 600f * 0.2f);
                v = Mathf.Clamp(v, 0, 1f);
                RenderPool.Instance.SetPlantLeaf(v, false);
            }
            if (season == g_emSeason.Winter)
            {
                RenderPool.Instance.SetPlantLeaf(0);
            }

            // Snow changes at 1/600 per second, doubled when the weather weight read through
            // map.World.Weather is above 0.4. Example: doubled at a delta time of 0.016 gives
            // about 0.0000533 per frame, so about 19 frames accumulate before the 0.001 threshold
            // is passed.
            float flag = 1f / 600 * (map.World.Weather.CurWeatherWeight > 0.4f ? 2f : 1f) * Time.deltaTime;
            m_fSnowChange += flag;
            if (Mathf.Abs(m_fSnowChange) > 0.001f)
            {
                // At a global temperature of 1 or below, snow builds up only while it is snowing;
                // above 1 it melts at twice the rate.
                if (map.GetGlobleTemperature() <= 1)
                {
                    if (CurWeather == g_emWeatherKind.Snow)
                    {
                        RenderPool.Instance.AddPlantSnow(m_fSnowChange);
                        RenderPool.Instance.AddBuildingSnow(m_fSnowChange);
                        RenderPool.Instance.AddRoofSnow(m_fSnowChange);
                    }
                }
                else
                {
                    RenderPool.Instance.AddPlantSnow(-m_fSnowChange * 2f);
                    RenderPool.Instance.AddBuildingSnow(-m_fSnowChange * 2f);
                    RenderPool.Instance.AddRoofSnow(-m_fSnowChange * 2f);
                }
                m_fSnowChange = 0;
            }
        }

        private string m_strSoundKey;
        /// <summary>
        /// Switches the ambient loop only when season or day/night changes, and occasionally starts
        /// a random biome BGM track.
        /// </summary>
        public void UpdateSound()
        {
            var season = GetSeason();
            float hour = world.DayHour;
            bool day = true;
            // Here night means more than 2 hours after sundown or more than 2 hours before
            // sunrise, the same window that adds Moon and Star in GetFunLookSkyType.
            if (hour > m_fSunDown + 2 || hour < m_fSunRise - 2)
                day = false;

            // The key is the season name followed by the bool, so the loop is replaced only when
            // one of the two changes.
            var skey = season.ToString() + day;
            if (m_strSoundKey != skey)
            {
                m_strSoundKey = skey;
                var sdata = GetSeasonDatas(season);
                if (day && !string.IsNullOrEmpty(sdata.DaySound))
                    GameWatch.Instance.PlayUnder2(sdata.DaySound);
                else if (!day && !string.IsNullOrEmpty(sdata.NightSound))
                    GameWatch.Instance.PlayUnder2(sdata.NightSound);
                else
                    GameWatch.Instance.PlayUnder2(null);
            }

            // The gap test is always at least 1 day, because both branches give 1. A track starts
            // only when none is playing and a 0.0003 chance passes on this Step.
            if (world.DayCount - LastBGM >= (world.DayCount < 5 ? 1 : 1) && !GameWatch.Instance.IsPlayingBGM() && World.RandomRate(0.0003f))
            {
                LastBGM = world.DayCount;
                var bgms = biomde.BGM;
                // While DayCount is under 10 the random lower bound is 1, so the first entry of
                // the biome BGM list is skipped.
                GameWatch.Instance.PlayBGM(bgms[World.RandomRange(world.DayCount < 10 ? 1 : 0, bgms.Count)], false, false);
            }
        }

        private BiomeSeasonData GetSeasonDatas(g_emSeason season)
        {
            switch (season)
            {
                case g_emSeason.Spring:
                    return biomde.Seasons.Spring;
                case g_emSeason.Summer:
                    return biomde.Seasons.Summer;
                case g_emSeason.Winter:
                    return biomde.Seasons.Winter;
                case g_emSeason.Autumn:
                    return biomde.Seasons.Autumn;
            }
            return null;
        }

        /// <summary>
        /// Any rain or snow maps to the matching type, and any other active precipitation gives
        /// Room. Under a clear sky one type is picked at random from Sky, Room and Cloud, plus
        /// SunRise or SunDown in the hour after each, plus Moon and Star at night.
        /// </summary>
        public g_emFunLookSkyType GetFunLookSkyType()
        {
            if (CurWeather == g_emWeatherKind.Rain)
                return g_emFunLookSkyType.Rain;
            if (CurWeather == g_emWeatherKind.Snow)
                return g_emFunLookSkyType.Snow;
            if (CurWeather != g_emWeatherKind.None)
                return g_emFunLookSkyType.Room;
            List<g_emFunLookSkyType> selectlist = new List<g_emFunLookSkyType>() { g_emFunLookSkyType.Sky, g_emFunLookSkyType.Room, g_emFunLookSkyType.Cloud };
            float hour = world.DayHour;
            if (hour > m_fSunRise && hour < m_fSunRise + 1)
                selectlist.Add(g_emFunLookSkyType.SunRise);
            if (hour > m_fSunDown && hour < m_fSunDown + 1)
                selectlist.Add(g_emFunLookSkyType.SunDown);
            if (hour > m_fSunDown + 2 || hour < m_fSunRise - 2)
            {
                selectlist.Add(g_emFunLookSkyType.Moon);
                selectlist.Add(g_emFunLookSkyType.Star);
            }
            return selectlist[World.RandomRange(0, selectlist.Count)];
        }

        /// <summary>
        /// Uses the half-open ranges [start, next start); any day from WinterStart onward,
        /// including days at or past YearLength, counts as winter.
        /// </summary>
        public g_emSeason GetSeason()
        {
            var daycount = world.YearDayCount;
            if (daycount >= SpringStart && daycount < SummerStart)
            {
                return g_emSeason.Spring;
            }
            if (daycount >= SummerStart && daycount < AutumnStart)
            {
                return g_emSeason.Summer;
            }
            if (daycount >= AutumnStart && daycount < WinterStart)
            {
                return g_emSeason.Autumn;
            }
            return g_emSeason.Winter;
        }

        /// <summary>
        /// Days left until the next season starts. Example: in summer from day 10 to 20, day 13
        /// gives 7.
        /// </summary>
        public int GetSeasonDays()
        {
            var daycount = world.YearDayCount;
            switch (GetSeason())
            {
                case g_emSeason.Spring:
                    return SummerStart - daycount;
                case g_emSeason.Summer:
                    return AutumnStart - daycount;
                case g_emSeason.Autumn:
                    return WinterStart - daycount;
                case g_emSeason.Winter:
                    return YearLength - daycount;
            }
            return 0;
        }

        /// <summary>
        /// Remaining fraction of the current season, 1 on its first day and shrinking toward 0.
        /// Example: summer days 10 to 20 on day 13 give 7/10 = 0.7.
        /// </summary>
        public float GetSeasonV()
        {
            var daycount = world.YearDayCount;
            switch (GetSeason())
            {
                case g_emSeason.Spring:
                    return (SummerStart - daycount) * 1f / biomde.Seasons.Spring.Length;
                case g_emSeason.Summer:
                    return (AutumnStart - daycount) * 1f / biomde.Seasons.Summer.Length;
                case g_emSeason.Autumn:
                    return (WinterStart - daycount) * 1f / biomde.Seasons.Autumn.Length;
                case g_emSeason.Winter:
                    return (YearLength - daycount) * 1f / biomde.Seasons.Winter.Length;
            }
            return 1f;
        }

        public float GetLight()
        {
            // The light value is cached for the current world frame, so repeated calls in one
            // frame reuse m_fLight.
            if (m_nFrameUpdateLight != world.FrameCount)
            {
                float hour = world.DayHour;
                if (LockHour >= 0) hour = LockHour;

                float value = LCurue.Evaluate(hour);
                // Dividing by 0.33 saturates light early, because Lerp clamps. Example: a curve
                // value of 0.165 gives 0.5, the midpoint of SunMin and SunMax, and any curve value
                // from 0.33 up gives SunMax.
                value /= 0.33f;
                m_fLight = Mathf.Lerp(biomde.Weather.SunMin, biomde.Weather.SunMax, value);
                m_nFrameUpdateLight = world.FrameCount;
            }
            // The map's LightAddP property scales the light by (1 + value), and the result never
            // drops below 0.
            return Mathf.Max(0, m_fLight * (1f + map.GetWorldProperty(g_emMapProperty.LightAddP)));
        }

        public float GetBaseTemperature()
        {
            if (m_nFrameUpdateTemp != world.FrameCount)
            {
                // Daily swing is 10 degrees below TopTemp: TopTemp - 10 at the coldest point and
                // TopTemp at 14h. This reads world.DayHour directly and is cached once per frame.
                m_fTemperature = Mathf.Lerp(-10, 0, TCurue.Evaluate(world.DayHour)) + TopTemp;
                m_nFrameUpdateTemp = world.FrameCount;
            }
            return m_fTemperature;
        }

        /// <summary>
        /// Per-tick logic: the rain and snow swap, retiring weathers, random lightning strikes and
        /// sound.
        /// </summary>
        public void Step(float dt)
        {
            WeatherChange();
            foreach (var data in Weathers)
            {
                // A weather ends once total seconds reach its EndTime; a bound weather also ends
                // when its thing is gone, no longer AtG, or is a dead Npc.
                if (world.TolSecond >= data.EndTime)
                {
                    endlist.Add(data);
                }
                else if (data.Bind > 0)
                {
                    var th = ThingMgr.Instance.FindThingByID(data.Bind);
                    if (th == null || !th.AtG || (th.ThingType == g_emThingType.Npc && (th as Npc).IsDeath))
                    {
                        endlist.Add(data);
                    }
                }
            }
            if (endlist.Count > 0)
            {
                foreach (var data in endlist)
                {
                    // Each ended weather's map properties and NPC modifiers are undone before it
                    // leaves the list, and only then is the display rebuilt and WeatherUpdate
                    // fired.
                    var def = GameEventMgr.Instance.GeWeatherDef(data.Name);
                    UnApplyWeather(def);
                    Weathers.Remove(data);
                }
                endlist.Clear();
                UpdateShow();
                EventMgr.Instance.EventTrigger(g_emEvent.WeatherUpdate);
            }

            // Strike chance per Step rises from 0.00001 at a thunder value near 0 to 0.0001 at 1,
            // and only after day 10; points inside a Room area are never struck.
            if (world.DayCount > 10 && ThunderValue > 0 && World.RandomRate(Mathf.Lerp(0.00001f, 0.0001f, ThunderValue)))
            {
                var gi = World.Instance.map.GetRandomWalkAbleKeyinLifeArea();
                if (AreaMgr.Instance.CheckArea(gi, "Room") == null)
                    map.StrikePoint(gi);
            }

            UpdateSound();
        }

        /// <summary>
        /// Lets the first Update snap NoonColor to its target instead of fading.
        /// </summary>
        bool first = true;
        float m_fSnowChange;

        public void Update(float dt)
        {
            if (GameMain.Instance.NoDayNight || !World.Instance.IsStart)
                return;
            float hour = world.DayHour;
            if (LockHour >= 0) hour = LockHour;
            float value = LCurue.Evaluate(hour);
            // Alpha is forced to 1 before the comparison so that target and current colour compare
            // as opaque.
            Color temcolor = MapRender.Instance.NoonTargetColor;
            temcolor.a = 1;
            if (MapRender.Instance.NoonColor != temcolor)
            {
                if (first)
                {
                    MapRender.Instance.NoonColor = temcolor;
                }
                else
                {
                    // Each later frame moves NoonColor 0.5% of the way to its target, giving a
                    // gradual tint change after weather changes.
                    MapRender.Instance.NoonColor = Color.Lerp(MapRender.Instance.NoonColor, temcolor, 0.005f);
                }
            }
            var a = MapRender.Instance.MorningColor;
            var b = MapRender.Instance.NoonColor;
            float record = 1;
            // After noon the sun rotation is mirrored, so it sets on the opposite side from where
            // it rose.
            if (hour > 12) record = -1;
            // Between sunrise and sundown the light blends from NightColor to NoonColor; otherwise
            // both ends are NightColor. At night in summer one firefly effect is spawned at a
            // random grid cell and recycled once day returns.
            if (hour < m_fSunDown && hour > m_fSunRise)
            {
                a = MapRender.Instance.NightColor;
                b = MapRender.Instance.NoonColor;
                if (firefly != null)
                {
                    ResourceLoader.Inst.Recycle(firefly, 0f);
                    firefly = null;
                }
            }
            else
            {
                if (firefly == null && GetSeason() == g_emSeason.Summer)
                {
                    firefly = EffectPool.Instance.GetEffect(100000, GridMgr.Inst.Grid2Postion(World.RandomRange(1, GridMgr.Inst.GridCount)));
                }

                a = MapRender.Instance.NightColor;
                b = MapRender.Instance.NightColor;
            }

            // At light value 0 the sun sits at 90 degrees pitch with a yaw of 0 to 90 taken from
            // the yearly curve, and at value 1 it points straight along zero rotation.
            MapRender.Instance.SunLight.transform.eulerAngles = Vector3.Lerp(new Vector3(90, Mathf.Lerp(0, 90, MTCurue.Evaluate(world.YearDayCount)), 0) * record, Vector3.zero, value);
            if (value < 0.001f)
            {
                MapRender.Instance.SunLight.gameObject.SetActive(false);
            }
            else
                MapRender.Instance.SunLight.gameObject.SetActive(true);

            MapRender.Instance.SunLight.color = Color.Lerp(a, b, value);
            MapRender.Instance.ShadowLight.color = MapRender.Instance.SunLight.color;

            UpdateSesson();

            first = false;
        }

        GameObject firefly;
        /// <summary>
        /// Rain turns to snow at a global temperature of 1 or below, and snow turns back to rain
        /// above 1. UpdateShow resets precipitation from definitions, so this swap is reapplied on
        /// each Step.
        /// </summary>
        void WeatherChange()
        {
            if (MapRender.Instance.WeatherMaker.Precipitation == WeatherMakerPrecipitationType.Rain)
            {
                if (map.GetGlobleTemperature() <= 1)
                {
                    MapRender.Instance.WeatherMaker.Precipitation = WeatherMakerPrecipitationType.Snow;
                    CurWeather = g_emWeatherKind.Snow;
                }
            }
            else if (MapRender.Instance.WeatherMaker.Precipitation == WeatherMakerPrecipitationType.Snow)
            {
                if (map.GetGlobleTemperature() > 1)
                {
                    MapRender.Instance.WeatherMaker.Precipitation = WeatherMakerPrecipitationType.Rain;
                    CurWeather = g_emWeatherKind.Rain;
                }
            }
        }

        /// <summary>
        /// Setting EndTime to 1 makes the next Step retire the weather once TolSecond is at least
        /// 1, which also undoes its effects there.
        /// </summary>
        public void StopWeather(string name)
        {
            foreach (var data in Weathers)
            {
                if (data.Name == name)
                {
                    data.EndTime = 1;
                }
            }
        }

        public void ClearAllWeather()
        {
            foreach (var data in Weathers)
            {
                data.EndTime = 1;
            }
        }

        /// <summary>
        /// Checks whether a weather could start now: a known definition, an allowed season, a
        /// global temperature within TempMin..TempMax, and no active weather of the same kind. Here
        /// Kind falls back to Name only when it is null.
        /// </summary>
        public bool CheckWeatherHappen(string name)
        {
            var def = GameEventMgr.Instance.GeWeatherDef(name);
            if (def == null)
                return false;
            if (def.Season != null && !def.Season.Contains(GetSeason()))
                return false;
            var temp = map.GetGlobleTemperature();
            if (temp < def.TempMin)
                return false;
            if (temp > def.TempMax)
                return false;
            var kind = def.Kind == null ? def.Name : def.Kind;
            var data0 = Weathers.Find((data) => { return data.Kind == kind; });
            if (data0 != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts a weather and returns whether it did. didnow skips the season check, and no
        /// temperature check is made here. An active weather of the same kind is replaced only when
        /// over is true or bind is nonzero; otherwise the call fails.
        /// </summary>
        public bool BeginWeather(string name, bool over = false, int bind = 0, bool didnow = false)
        {
            var def = GameEventMgr.Instance.GeWeatherDef(name);
            if (def == null)
                return false;
            if (!didnow)
            {
                if (def.Season != null && !def.Season.Contains(GetSeason()))
                    return false;
            }


            var kind = (string.IsNullOrEmpty(def.Kind) ? def.Name : def.Kind);
            var data0 = Weathers.Find((data) => { if (data == null) return false; return data.Kind == kind; });
            if (data0 != null)
            {
                if (!over && bind == 0)
                    return false;
                // The replaced weather's effects are undone before the new ones are added, so
                // world property additions do not stack.
                UnApplyWeather(GameEventMgr.Instance.GeWeatherDef(data0.Name)); Weathers.Remove(data0);
            }
            ApplyWeather(def);
            // A bound weather gets an EndTime of 100000000, so it ends only through its bound
            // thing. Otherwise it lasts a random DurationMin..DurationMax multiplied by 600
            // seconds.
            var data = new WeatherData()
            {
                Bind = bind,
                Name = name,
                EndTime = bind > 0 ? 100000000f : World.Instance.TolSecond + World.RandomRange(def.DurationMin, def.DurationMax) * 600,
                Kind = kind
            };
            Weathers.Add(data);
            UpdateShow();
            EventMgr.Instance.EventTrigger(g_emEvent.WeatherUpdate);
            return true;
        }

        /// <summary>
        /// 季节点数值计算
        /// </summary>
        /// <param name="cday">指定时间，默认为-1，不指定为当前时间</param>
        /// <returns></returns>
        public float GetSeasonPoint(float cday = -1)
        {
            // Shifts the calendar back by 10 days and wraps negative results to the end of the
            // year before dividing into eighths of a year. Example: YearLength 40 gives count 5,
            // so day 25 gives 15/5 = 3 and day 4 gives 34/5 = 6.8.
            var daycount = cday >= 0 ? cday : world.YearDayCount * 1f;

            float dayoffset = 10;
            daycount -= dayoffset;
            float count = YearLength / 8f; //半个季度为一个阶段
            if (daycount < 0)
            {
                daycount = YearLength + daycount;
            }
            float value = daycount / count; //计算时间点
            return value;
        }

        /// <summary>
        /// Adds each MapEffect value to the map's world properties and gives the Modifier to player
        /// NPCs active at this moment. It fires the definition's Event when it is positive and
        /// loads its Mod object asynchronously.
        /// </summary>
        void ApplyWeather(WeatherDef def)
        {
            if (def.MapEffect != null)
            {
                foreach (var effect in def.MapEffect)
                {
                    map.AddWorldProperty(effect.Name, effect.Value);
                }
            }
            if (!string.IsNullOrEmpty(def.Modifier))
            {
                var npcs = map.Things.GetPlayerActiveNpcs();
                foreach (var npc in npcs)
                {
                    npc.AddModifier(def.Modifier, 1f, false, 1);
                }
            }
            if (def.Event > 0)
            {
                GameEventMgr.Instance.TriggerEvent(def.Event);
            }
            if (!string.IsNullOrEmpty(def.Mod))
            {
                ResourceLoader.Inst.NewGameObjectAsync(def.Mod, null, string.Empty);
            }
            UpdateShow();
        }

        /// <summary>
        /// Mirrors ApplyWeather by subtracting the same property values and removing the modifier;
        /// it does not reverse the event or the loaded object, and it reports the weather's end for
        /// achievements.
        /// </summary>
        void UnApplyWeather(WeatherDef def)
        {
            if (def.MapEffect != null)
            {
                foreach (var effect in def.MapEffect)
                {
                    map.AddWorldProperty(effect.Name, -effect.Value);
                }
            }
            if (!string.IsNullOrEmpty(def.Modifier))
            {
                var npcs = map.Things.GetPlayerActiveNpcs();
                foreach (var npc in npcs)
                {
                    npc.RemoveModifier(def.Modifier);
                }
            }
            GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.WeatherEnd, 0, def.Name);
        }

        /// <summary>
        /// Resets every display setting to default and then folds in the active weathers in list
        /// order, so a later entry overrides an earlier one's LockHour, sun colour, kind and
        /// weight.
        /// </summary>
        void UpdateShow()
        {
            MapRender.Instance.NoonTargetColor = MapRender.Instance.NoonColorBak;
            MapRender.Instance.WeatherMaker.Precipitation = WeatherMakerPrecipitationType.None;
            MapRender.Instance.WeatherMaker.PrecipitationIntensity = 0;
            MapRender.Instance.WeatherMaker.LightningScript.LightningIntervalTimeRange.Maximum = 0f;
            MapRender.Instance.WeatherMaker.LightningScript.LightningIntervalTimeRange.Minimum = 0f;
            MapRender.Instance.WeatherMaker.LightningScript.EnableLightning = false;
            CurWeather = g_emWeatherKind.None;
            ThunderValue = 0;
            LockHour = -1;
            foreach (var data in Weathers)
            {
                var def = GameEventMgr.Instance.GeWeatherDef(data.Name);
                if (def.LockHour >= 0)
                    LockHour = def.LockHour;
                if (def.SunColor != Color.clear)
                {
                    MapRender.Instance.NoonTargetColor = def.SunColor;
                }
                if (def.ShowKind != g_emWeatherKind.None)
                    CurWeather = def.ShowKind;
                if (def.ShowKind != g_emWeatherKind.None)
                {
                    if (def.ShowKind == g_emWeatherKind.Rain)
                    {
                        MapRender.Instance.WeatherMaker.Precipitation = WeatherMakerPrecipitationType.Rain;
                        CurWeather = g_emWeatherKind.Rain;
                    }
                    else if (def.ShowKind == g_emWeatherKind.Snow)
                    {
                        MapRender.Instance.WeatherMaker.Precipitation = WeatherMakerPrecipitationType.Snow;
                        CurWeather = g_emWeatherKind.Snow;
                    }
                    else if (def.ShowKind == g_emWeatherKind.Hail)
                    {
                        MapRender.Instance.WeatherMaker.Precipitation = WeatherMakerPrecipitationType.Hail;
                        CurWeather = g_emWeatherKind.Hail;
                    }
                    else if (def.ShowKind == g_emWeatherKind.SandMist)
                    {
                        MapRender.Instance.WeatherMaker.Precipitation = WeatherMakerPrecipitationType.SandMist;
                        CurWeather = g_emWeatherKind.SandMist;
                    }
                    MapRender.Instance.WeatherMaker.PrecipitationIntensity = def.ShowWeight;
                    CurWeatherWeight = def.ShowWeight;
                }
                if (def.Thunder > 0)
                {
                    MapRender.Instance.WeatherMaker.LightningScript.EnableLightning = true;
                    // Higher thunder shortens the lightning interval. Example: Thunder 0.5 gives a
                    // minimum of 1.65 and a maximum of 3.3.
                    float v = Mathf.Lerp(3f, 0.3f, def.Thunder);
                    MapRender.Instance.WeatherMaker.LightningScript.LightningIntervalTimeRange.Minimum = v;
                    MapRender.Instance.WeatherMaker.LightningScript.LightningIntervalTimeRange.Maximum = v * 2f;
                    ThunderValue = def.Thunder;
                }

            }
            // Plant wind follows the final precipitation intensity times 8, so it is 0 when no
            // weather shows precipitation.
            RenderPool.Instance.SetPlantWind(MapRender.Instance.WeatherMaker.PrecipitationIntensity * 8);
        }
    }

}
