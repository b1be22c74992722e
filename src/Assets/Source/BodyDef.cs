/*
 * Maps a body definition from XML as a tree of named parts. Each part names its parent part and
 * carries an injury weight, a vital flag, the body function it affects, and that function's
 * weight. _Base is a ready default with _Init set and no parts.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    // 身体定义 Settings/Npc/Body: 部位树
    public class BodyDef
    {
        public class PartDef
        {
            [XmlAttribute] public string Name;
            [XmlAttribute] public string Parent;                     // 父部位
            [XmlAttribute] public g_emBodyPartKind Kind;
            [XmlAttribute] public string DisplayName;
            /// <summary>
            /// Weight and FunctionWeight default to 1 when the attribute is absent.
            /// </summary>
            [XmlAttribute] public float Weight = 1;                  // 受伤权重
            [XmlAttribute] public int Vital;                         // 损毁即死
            [XmlAttribute] public g_emNpcBasePropertyType Function = g_emNpcBasePropertyType._FUNCTIONBEGIN; // 影响的身体机能
            [XmlAttribute] public float FunctionWeight = 1;
        }

        [XmlIgnore] public bool _Init;
        [XmlAttribute] public string Parent;
        [XmlAttribute] public string Name;

        [XmlArrayItem("Part")] public List<PartDef> Parts;

        public static BodyDef _Base = new BodyDef { _Init = true };
    }
}
