/*
 * Defines esoterica entries read from an Esoteriacs root holding a List of Esoteriac elements.
 * Each entry has text, element and type kinds, and li lists of skills, dans, places, secrets,
 * flags, magics, spells and buildings. It also has six int fields that start at int.MinValue, all
 * of which _Base sets. GetIcon prefers the entry's own Icon and otherwise picks a default path by
 * Type, and the two virtual members let subclasses change the system flag and the effect text.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using i32 = System.Int32;
namespace XiaWorld
{
    public class EsoteriacDef
    {
        public static EsoteriacDef _Base = new EsoteriacDef()
        {
            MyTreasure = 0,
            StarLevel = 0,
            Difficulty = 1,
            Hide = 0,
            Exp = 500,
            Level = 0
        };

        /// <summary>
        /// Indexed by the integer value of Type, so Type values 0 through 7 each have an entry.
        /// </summary>
        private static string[] NormalIcons = new string[]{
            "res/Sprs/ui/icon_jichu",
            "res/Sprs/ui/icon_yujian",
            "res/Sprs/ui/icon_shufa",
            "res/Sprs/ui/icon_huti",
            "res/Sprs/ui/icon_liandan",
            "res/Sprs/ui/icon_lianqi",
            "res/Sprs/ui/icon_shentong",
            "res/Sprs/ui/icon_jichu",
        };

        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;
        public string Icon;
        public string DisplayName;
        public string Desc;
        public g_emElementKind Element;
        public g_emEsotericaType Type;

        public string EffectDesc;

        [XmlArrayItem("li")]
        public List<string> Skills;
        [XmlArrayItem("li")]
        public List<string> Dans;
        [XmlArrayItem("li")]
        public List<string> Places;


        [XmlArrayItem("li")]
        public List<i32> Secrets;

        [XmlArrayItem("li")]
        public List<g_emNpcSpecailFlag> Flags;

        [XmlArrayItem("li")]
        public List<string> Magics;

        [XmlArrayItem("li")]
        public List<string> Spells;

        [XmlArrayItem("li")]
        public List<string> Buildings;

        public string Modifier;
        public i32 StarLevel = i32.MinValue;
        public i32 Hide = i32.MinValue;
        public g_emGongStageLevel GLevel = g_emGongStageLevel.Qi;
        public i32 Exp = i32.MinValue;
        public i32 Difficulty = i32.MinValue;
        public i32 Level = i32.MinValue;
        public i32 MyTreasure = i32.MinValue;
        [XmlIgnore]
        public bool _Init = false;

        /// <summary>
        /// The base class always answers true; only an override can return false.
        /// </summary>
        public virtual bool IsSysEsoteriac
        {
            get { return true; }
        }

        /// <summary>
        /// Ignores data and npc here and returns the configured EffectDesc.
        /// </summary>
        public virtual string GetEffectDesc(EsotericaData data, Npc npc = null)
        {
            return this.EffectDesc;
        }
        /// <summary>
        /// A null or empty Icon falls through to the table. Example: Icon empty and (int)Type 2
        /// gives the third NormalIcons path.
        /// </summary>
        public string GetIcon()
        {
            if (!string.IsNullOrEmpty(this.Icon))
                return this.Icon;
            return NormalIcons[(i32)this.Type];
        }
    }
    [XmlRoot("Esoteriacs")]
    public class EsoteriacDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Esoteriac")]
        public List<EsoteriacDef> datas = new List<EsoteriacDef>();
    }
}
