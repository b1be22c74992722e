/*
 * Holds what a skill adds when it hits an NPC: damage units serialized as li items, plus an
 * optional Modifier name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 战斗技能命中NPC时的附加效果
    /// </summary>
    public class FightSkillEffect
    {
        [XmlArrayItem("li")]
        public List<NpcDamagePackUnit> AtkDamage;
        public string Modifier;
    }
}
