/*
 * XML-bound named damage set. Name comes from an attribute, and each li element becomes one
 * NpcDamagePackUnit in Packs.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 战斗伤害包(FaBao,Skill,Jin,Mu,Shui,Huo,Tu)
    /// </summary>
    public class FightDamagesDef
    {
        [XmlAttribute]
        public string Name;

        [XmlArrayItem("li")]
        public List<NpcDamagePackUnit> Packs = new List<NpcDamagePackUnit>();
    }
}
