/*
 * Root of a features XML file: each Feature element inside List becomes one NpcFeatureDef in Defs.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    [XmlRoot("Features")]
    public class NpcFeatureDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Feature")]
        public List<NpcFeatureDef> Defs = new List<NpcFeatureDef>();
    }
}
