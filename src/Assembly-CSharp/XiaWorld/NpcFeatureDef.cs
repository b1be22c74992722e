/*
 * Describes one NPC feature for XML loading, with the same attribute and element layout as
 * experiences and li-wrapped lists; _Init is not serialized.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    // 特性定义 Settings/Npc/Features
    public class NpcFeatureDef
    {
        /// <summary>
        /// One mood substitution, read from the Old and New attributes of an li element.
        /// </summary>
        public class MoodBranchData
        {
            [XmlAttribute] public string Old;
            [XmlAttribute] public string New;
        }

        [XmlIgnore] public bool _Init;
        [XmlAttribute] public string Parent;
        [XmlAttribute] public string Name;

        public g_emNpcFeatureDefType Type;
        public string DisplayName;
        public string Desc;
        public ModifierDef ModifierDef;                             // 拥有特性时附加的效果
        [XmlArrayItem("li")] public List<string> Mutex;             // 互斥特性
        [XmlArrayItem("li")] public List<string> Opposition;        // 厌恶拥有这些特性的人
        [XmlArrayItem("li")] public List<string> Close;             // 亲近拥有这些特性的人
        [XmlArrayItem("li")] public List<MoodBranchData> MoodBranch; // 情绪替换

        /// <summary>
        /// Unlike the experience base, this sets only _Init, so Type takes the enum's default value
        /// and every list stays null.
        /// </summary>
        public static NpcFeatureDef _Base = new NpcFeatureDef { _Init = true };
    }
}
