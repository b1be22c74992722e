using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    [XmlRoot("Trees")]
    public class NpcSkillTreeDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Tree")]
        public List<NpcSkillTreeDef> Defs = new List<NpcSkillTreeDef>();
    }
}
