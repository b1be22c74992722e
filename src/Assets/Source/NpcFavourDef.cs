/*
 * Maps a favour entry from XML: a value, a duration in days, and a maximum stack. For the Trigger
 * type it also names a script that decides at first meeting. Numeric fields default to MinValue
 * when absent. _Base sets value 0, duration 0 and a stack of 1.
 */
using System.Xml.Serialization;

namespace XiaWorld
{
    // 好感定义 Settings/Npc/Favour
    public class NpcFavourDef
    {
        public enum emFacourType
        {
            Normal = 0,
            Trigger,    // 初次见面时由Trigger脚本判断是否触发
        }

        [XmlIgnore] public bool _Init;
        [XmlAttribute] public string Parent;
        [XmlAttribute] public string Name;

        public emFacourType Type;
        public string Trigger;
        /// <summary>
        /// Callers can format the display name with a {0} placeholder.
        /// </summary>
        public string DisplayName;          // 可带{0}
        public float Value = float.MinValue;
        public float Duration = float.MinValue;    // 持续天数,<=0永久
        public int MaxStack = int.MinValue;

        public static NpcFavourDef _Base = new NpcFavourDef
        {
            _Init = true,
            Value = 0,
            Duration = 0,
            MaxStack = 1,
        };
    }
}
