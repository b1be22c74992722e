/*
 * Reads job definitions from a JobDefs root with a List of JobDef entries, each naming a
 * DriverClass and an li list of damage units.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
namespace XiaWorld
{
    public class JobDef
    {
        [XmlAttribute]
        public string Name;
        public string DriverClass;
        public string DisplayName;
        public string Desc;

        [XmlArrayItem("li")]
        public List<NpcDamagePackUnit> Damages;
    }

	[XmlRoot("JobDefs")]
    public class JobDefs
    {
        [XmlArray("List")]
		[XmlArrayItem("JobDef")]
        public List<JobDef> Defs = new List<JobDef>();
    }
}
