/*
 * Root of the favour list XML: a Favours element whose List holds Favour entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    [XmlRoot("Favours")]
    public class NpcFavourDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Favour")]
        public List<NpcFavourDef> Defs = new List<NpcFavourDef>();
    }
}
