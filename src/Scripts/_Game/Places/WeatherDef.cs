/*
 * Describes one weather type read from XML: display data, duration and temperature ranges, thunder
 * and show weight, seasons and map property effects, with a Parent name and a _Base that holds
 * default values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld
{
    public class WeatherDef
    {

        [XmlIgnore]
        public bool _Init;
        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;
        public string DisplayName;
        public string Icon;
        public string Kind;
        public String ClassName;
        public Int32 Event = Int32.MinValue;
        public string Modifier;
        [XmlElement("SunColor")]
        public string SunColorTxt;
        [XmlIgnore]
        public Color SunColor
        {
            get { return GameUlt.HtmlString2Color(SunColorTxt); }
        }
        public g_emWeatherKind ShowKind;

        /// <summary>
        /// These float fields start at float's minimum value; _Base carries the concrete defaults.
        /// </summary>
        public float DurationMin = -3.4028235E+38f;
        public float DurationMax = -3.4028235E+38f;
        public float TempMin = -3.4028235E+38f;
        public float TempMax = -3.4028235E+38f;

        public float Thunder = -3.4028235E+38F;
        public float ShowWeight = -3.4028235E+38F;
        public float LockHour = -3.4028235E+38f;

        [XmlArrayItem("li")]
        public List<g_emSeason> Season;


        [XmlArrayItem("li")]
        public List<WeatherEffect> MapEffect;

        public string Mod;
        public string StoryDesc;

        /// <summary>
        /// Pairs a map property with a value, both read from attributes of each li element.
        /// </summary>
        public class WeatherEffect
        {
            [XmlAttribute]
            public g_emMapProperty Name;
            [XmlAttribute]
            public float Value;
        }

        /// <summary>
        /// _Base is already marked _Init.
        /// </summary>
        public static WeatherDef _Base = new WeatherDef
        {
            _Init = true,
            Event = 0,
            LockHour = -1f,
            SunColorTxt = "00000000",

            DurationMin = 1,
            DurationMax = 1,
            Thunder = 0,
            ShowWeight = 0,
            TempMin = -1000,
            TempMax = 1000,
        };
    }
}
