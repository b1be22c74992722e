/*
 * Root of an experiences XML file: each Experience element inside List becomes one
 * NpcExperienceDef appended to Defs.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    [XmlRoot("Experiences")]
    public class NpcExperienceDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Experience")]
        public List<NpcExperienceDef> Defs = new List<NpcExperienceDef>();
    }
}
