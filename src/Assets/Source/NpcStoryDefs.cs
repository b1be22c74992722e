/*
 * Deserialization root for an NpcStories XML document, whose List element holds NpcStory entries
 * read into Defs.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    [XmlRoot("NpcStories")]
    public class NpcStoryDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("NpcStory")]
        public List<NpcStoryDef> Defs = new List<NpcStoryDef>();
    }
}
