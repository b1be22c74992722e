/*
 * Holds one XML-loaded entry of a damage pack as plain data, with no selection logic of its own.
 */
using System.Xml.Serialization;

namespace XiaWorld
{
    /// <summary>
    /// 伤害包中的一项：按Rate的权重抽中后,在指定类型(或指定名字)的部位造成Name伤害
    /// </summary>
    public class NpcDamagePackUnit
    {
        [XmlAttribute]
        public string Name;             //伤害名,为空表示没有伤害
        /// <summary>
        /// When the attributes are missing, PartKind defaults to Any and Rate to 1, so an entry
        /// with no Rate gets weight 1.
        /// </summary>
        [XmlAttribute]
        public g_emBodyPartKind PartKind = g_emBodyPartKind.Any;
        [XmlAttribute]
        public string PartName;         //PartKind为Any时指定部位名
        [XmlAttribute]
        public float Rate = 1f;         //权重
        [XmlAttribute]
        public string DescTags;         //伤害来源描述,逗号分隔随机取一
    }
}
