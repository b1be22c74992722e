/*
 * Holds one race definition deserialized from XML: display names, template and body references,
 * name-generator pieces, numeric settings and flags, slaughter drops, and a list of base property
 * name/value pairs.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    // 种族定义 Settings/Npc/Race
    public class RaceDef
    {
        public class BasePropertyData
        {
            [XmlAttribute] public string Name;
            [XmlAttribute] public string Value;
        }

        [XmlIgnore] public bool _Init;
        [XmlAttribute] public string Parent;
        [XmlAttribute] public string Name;

        public string MaleName;
        public string FemaleName;
        public g_emNpcRaceType RaceType;
        public string Template;                 // 创建时使用的ThingDef
        public string Body;                     // 身体定义 BodyDef
        public string Flag;
        public string NormalAttack;
        public string NameGeneratorPrefix;
        public string NameGeneratorMaleSuffix;
        public string NameGeneratorFemaleSuffix;

        /// <summary>
        /// Numeric fields start at MinValue, so an absent XML element stays distinguishable from a
        /// given 0; in _Base the int flags HasEquip through WinterHide are 0 or 1.
        /// </summary>
        public float AdultAge = float.MinValue;
        public float WarningRange = float.MinValue;
        public int HasEquip = int.MinValue;
        public int HasGenders = int.MinValue;
        public int Revive = int.MinValue;
        public int WinterHide = int.MinValue;

        [XmlArrayItem("li")] public List<DropItemData> SlaughterItems;
        /// <summary>
        /// These name/value pairs are what XML fills; BaseProperties below is XmlIgnore, so the
        /// serializer never fills it.
        /// </summary>
        [XmlArrayItem("li")] public List<BasePropertyData> BaseP = new List<BasePropertyData>();
        [XmlIgnore] public Dictionary<string, string> BaseProperties;

        /// <summary>
        /// Shared static instance with _Init set and defaults: template NpcBase, body Human, adult
        /// age 16, warning range 4, genders on, and equip, revive and winter hide off.
        /// </summary>
        public static RaceDef _Base = new RaceDef
        {
            _Init = true,
            Template = "NpcBase",
            Body = "Human",
            AdultAge = 16,
            WarningRange = 4,
            HasEquip = 0,
            HasGenders = 1,
            Revive = 0,
            WinterHide = 0,
        };
    }
}
