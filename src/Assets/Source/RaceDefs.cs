/*
 * Deserialization root for a Races XML document, whose List element holds Race entries read into
 * Defs.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    [XmlRoot("Races")]
    public class RaceDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Race")]
        public List<RaceDef> Defs = new List<RaceDef>();
    }
}
