/*
 * Defines one node of a skill route read from XML: its level row and position in the row, link
 * directions, prerequisite and mutually exclusive nodes, and granted skills. GetFiveBaseNeed turns
 * the comma-separated FiveBase text into five integers on first use and caches them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    // 功法路线节点 Settings/Practice/Tree
    public class NpcSkillTreeDef
    {
        [XmlIgnore] public bool _Init;
        [XmlAttribute] public string Parent;
        [XmlAttribute] public string Name;

        public string DisplayName;
        public string Gong;                                         // 所属功法
        public g_emGongStageLevel Level;                            // 所需境界,也是所在行
        /// <summary>
        /// MinValue marks the field as unset; _Base holds 0.
        /// </summary>
        public int Index = int.MinValue;                            // 行内位置
        public string Line;                                         // 连线 "0,1,2,..." 各方向
        public string Esoteriac;                                    // 学会的秘籍
        public string FiveBase;                                     // 五系需求 "a,b,c,d,e"
        public int GoldLevel = int.MinValue;
        public float LingMax = float.MinValue;
        public int GodCount = int.MinValue;
        [XmlArrayItem("li")] public List<string> PreUnit;
        [XmlArrayItem("li")] public List<string> MutexUnit;
        [XmlArrayItem("li")] public List<ModifierSkillData> Skills;

        [XmlIgnore] private int[] FiveBaseNeed;

        /// <summary>
        /// The result is cached after the first call, so later changes to FiveBase are not seen.
        /// Missing values stay 0: "3,2" gives {3,2,0,0,0}, and pieces past the fifth are ignored.
        /// An empty FiveBase gives all zeros.
        /// </summary>
        public int[] GetFiveBaseNeed()
        {
            if (FiveBaseNeed != null) return FiveBaseNeed;
            FiveBaseNeed = new int[5];
            if (!string.IsNullOrEmpty(FiveBase))
            {
                string[] ss = FiveBase.Split(',');
                for (int i = 0; i < ss.Length && i < 5; i++)
                {
                    // int.Parse tolerates surrounding spaces, as in "1, 2", but throws on an empty
                    // or non-numeric piece, such as the empty one in "1,,2".
                    FiveBaseNeed[i] = int.Parse(ss[i]);
                }
            }
            return FiveBaseNeed;
        }

        /// <summary>
        /// Holds 0 for Index, GoldLevel, LingMax and GodCount, where a fresh instance has MinValue.
        /// </summary>
        public static NpcSkillTreeDef _Base = new NpcSkillTreeDef
        {
            _Init = true,
            Index = 0,
            GoldLevel = 0,
            LingMax = 0,
            GodCount = 0,
        };
    }
}
