/*
 * Root of the skill XML: a FightSkills element whose List child holds one FightSkill element for
 * each FightSkillDef.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld.Fight
{
    [XmlRoot("FightSkills")]
    public class FightSkillDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("FightSkill")]
        public List<FightSkillDef> Defs = new List<FightSkillDef>();
    }
}
