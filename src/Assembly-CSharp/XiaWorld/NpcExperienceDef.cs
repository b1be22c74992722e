/*
 * Describes one experience for XML loading: Parent and Name come from attributes, the other fields
 * from child elements, and every list reads its entries from li elements. _Init is skipped by the
 * serializer; _Base starts with it set to true.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    // 经历定义 Settings/Npc/Experience
    public class NpcExperienceDef
    {
        [XmlIgnore] public bool _Init;
        [XmlAttribute] public string Parent;
        [XmlAttribute] public string Name;

        public string DisplayName;
        public string Desc;
        public string Group;
        /// <summary>
        /// int.MinValue marks an absent element, because the serializer keeps the initializer in
        /// that case; an explicit 0 in the XML therefore stays distinguishable from a missing
        /// value.
        /// </summary>
        public int Point = int.MinValue;                            // 消耗点数
        public int Hide = int.MinValue;
        public ModifierDef ModifierDef;                             // 拥有经历时附加的效果
        [XmlArrayItem("li")] public List<string> Mutex;             // 互斥经历
        [XmlArrayItem("li")] public List<ItemGroup> Equips;         // 开局装备
        [XmlArrayItem("li")] public List<ItemGroup> Items;          // 开局物品
        [XmlArrayItem("li")] public List<string> Gongs;             // 解锁功法
        [XmlArrayItem("li")] public List<string> Esoterics;         // 秘籍

        public static NpcExperienceDef _Base = new NpcExperienceDef
        {
            _Init = true,
            Point = 0,
            Hide = 0,
        };
    }
}
