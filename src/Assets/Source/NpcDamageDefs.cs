/*
 * Root of the damage list XML: a Damages element whose List holds Damage entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    [XmlRoot("Damages")]
    public class NpcDamageDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Damage")]
        public List<NpcDamageDef> Defs = new List<NpcDamageDef>();
    }
}
