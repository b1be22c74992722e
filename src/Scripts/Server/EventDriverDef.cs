/*
 * Holds the XML-mapped settings for event drivers, which GameEventMgr reads from EventDriver.xml
 * and uses on each day change to roll events. A driver lists event types with a weight, an unlock
 * level and day limits, plus tuning numbers, and may name a parent driver that is combined with it
 * when first resolved.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using System;

namespace XiaWorld
{
    public class EventDriverTypeData
    {
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public float Weight;
        [XmlAttribute]
        public int UnLockLevel;
        /// <summary>
        /// Before day ProtectTime the type cannot roll; IntervalMin and IntervalMax bound the days
        /// since it last happened, and the default IntervalMax never forces the type.
        /// </summary>
        public float ProtectTime;
        public float IntervalMin;
        public float IntervalMax = float.MaxValue;
    }

    public class EventDriverDef
    {
        [XmlIgnore]
        public bool _Init;
        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;
        public string DisplayName;
        public string MindStateMoods;
        [XmlArrayItem("Type")]
        public List<EventDriverTypeData> Types;


        public float AverageTimePerEvent = float.MinValue;
        public float BlankWeight = float.MinValue;
        public float ThunderAddion = float.MinValue;
        public float DoubleRate = float.MinValue;
        public float TripleRate = float.MinValue;

        public float GoldAddtion = float.MinValue;
        public float TreeExpAddtion = float.MinValue;
        public float GrowAddp = float.MinValue;
        public float DropAddp = float.MinValue;
        public float BaseMood = float.MinValue;
        public float WorkAddp = float.MinValue;
        public float PracticeAddp = float.MinValue;
        public float MapExploringAddp = float.MinValue;


        /// <summary>
        /// Serves as the root parent for drivers without a Parent; unlike the float.MinValue field
        /// defaults, it supplies concrete values such as two days per event.
        /// </summary>
        public static EventDriverDef _Base = new EventDriverDef
        {
            _Init = true,
            AverageTimePerEvent = 2,
            BlankWeight = 0,
            DoubleRate = 0,
            TripleRate = 0,
            ThunderAddion = 0,

            GoldAddtion = 0,
            TreeExpAddtion = 0,
            GrowAddp = 0,
            DropAddp = 0,
            BaseMood = 0,
            WorkAddp = 0,
            PracticeAddp = 0,
            MapExploringAddp = 0,
        };

    }

    [XmlRoot("EventDrivers")]
    public class EventDriverDefs
    {
        [XmlArray("List"), XmlArrayItem("Driver")]
        public List<EventDriverDef> Drivers = new List<EventDriverDef>();
    }



}
