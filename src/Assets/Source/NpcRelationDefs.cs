/*
 * Deserialization root for a Relations XML document, whose List element holds Relation entries
 * read into Defs.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    [XmlRoot("Relations")]
    public class NpcRelationDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Relation")]
        public List<NpcRelationDef> Defs = new List<NpcRelationDef>();
    }
}
