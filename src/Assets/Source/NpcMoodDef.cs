/*
 * Maps an NPC mood from XML: its value, a duration in days, stacking with a per-stack ratio,
 * deepening at an interval up to a maximum, a random chance, and features that exclude it. Numeric
 * fields default to MinValue when absent. _Base sets value 0, one day, a single stack, ratio 1,
 * Deepen 0, DeeponMax 1 and chance 0.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    // 情绪定义 Settings/Npc/Moods
    public class NpcMoodDef
    {
        [XmlIgnore] public bool _Init;
        [XmlAttribute] public string Parent;
        [XmlAttribute] public string Name;

        public string DisplayName;
        public string Desc;
        public string Group;                                // 同组互相替换
        public float Value = float.MinValue;                // 情绪值
        public float Duration = float.MinValue;             // 持续天数,<=0一直存在
        public int MaxStack = int.MinValue;
        public float StackRatio = float.MinValue;           // 叠加衰减
        public float Deepen = float.MinValue;               // 加深间隔(秒),>0会加深
        public int DeeponMax = int.MinValue;
        public float HappenChance = float.MinValue;         // 随机发生几率
        /// <summary>
        /// Each excluding feature name is written as an li element.
        /// </summary>
        [XmlArrayItem("li")] public List<string> MutexFeatures;

        public static NpcMoodDef _Base = new NpcMoodDef
        {
            _Init = true,
            Value = 0,
            Duration = 1,
            MaxStack = 1,
            StackRatio = 1,
            Deepen = 0,
            DeeponMax = 1,
            HappenChance = 0,
        };
    }
}
