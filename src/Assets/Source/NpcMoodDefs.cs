/*
 * Root of the mood list XML: a Moods element whose List holds Mood entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    [XmlRoot("Moods")]
    public class NpcMoodDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Mood")]
        public List<NpcMoodDef> Defs = new List<NpcMoodDef>();
    }
}
