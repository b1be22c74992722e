/*
 * XML root that collects every FightDamages element under List into a single list of
 * FightDamagesDef.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld.Fight
{
    /// <summary>
    /// Settings/Fight/FightDef.xml
    /// </summary>
    [XmlRoot("FightDamagesDefs")]
    public class FightDamagesDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("FightDamages")]
        public List<FightDamagesDef> FightDamages = new List<FightDamagesDef>();
    }
}
