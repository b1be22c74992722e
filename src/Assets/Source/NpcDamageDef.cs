/*
 * Maps an injury or illness definition from XML. Numeric fields default to float.MinValue when
 * absent from the XML. _Base holds concrete values: treat factor 1, damage 0.5, pain 0.2,
 * self-healing 0.0005 per second, no worsening, and any medicine label.
 */
using System.Xml.Serialization;

namespace XiaWorld
{
    // 伤病定义 Settings/Npc/Damages
    public class NpcDamageDef
    {
        [XmlIgnore] public bool _Init;
        [XmlAttribute] public string Parent;
        [XmlAttribute] public string Name;

        public string DisplayName;
        public string Desc;
        public g_emItemLable Lable;                       // 治疗所需的药物标签
        public g_emDamageLable DamageLable;               // 丹药按此标签恢复
        public float TreatConstant = float.MinValue;      // 可治疗系数,0不可治疗
        public float Damage = float.MinValue;             // 满程度时部位损伤
        public float Pain = float.MinValue;               // 满程度时疼痛
        public float HealSpeed = float.MinValue;          // 每秒自愈程度
        public float Deteriorate = float.MinValue;        // 每秒恶化程度(未治疗)
        public string Mood;                               // 受伤时的心情

        /// <summary>
        /// _Base leaves DisplayName, Desc and Mood null.
        /// </summary>
        public static NpcDamageDef _Base = new NpcDamageDef
        {
            _Init = true,
            Lable = g_emItemLable.Any,
            TreatConstant = 1,
            Damage = 0.5f,
            Pain = 0.2f,
            HealSpeed = 0.0005f,
            Deteriorate = 0,
        };
    }
}
