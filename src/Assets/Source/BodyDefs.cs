/*
 * Root of the body list XML: a Bodys element whose List holds Body entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    [XmlRoot("Bodys")]
    public class BodyDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Body")]
        public List<BodyDef> Defs = new List<BodyDef>();
    }
}
