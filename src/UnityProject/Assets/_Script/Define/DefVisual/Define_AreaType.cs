/*
 * Declares the XML shape of area-type definitions: AreaTypeDefs reads a List element of AreaType
 * items, each with attribute fields and integer flags. A flag keeps int.MinValue when the XML
 * omits it, and _Base holds IsSingle 1 and IsStorage 0.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using i32 = System.Int32;

namespace XiaWorld
{
    public class AreaTypeDef
    {
        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string Class;
        public i32 IsStorage = i32.MinValue;
        public i32 IsPlant = i32.MinValue;
        public i32 IsSingle = i32.MinValue;
        public string AreaType;

        public static AreaTypeDef _Base = new AreaTypeDef()
        {
            IsSingle = 1,
            IsStorage = 0,
        };
        [XmlIgnore]
        public bool _Init = false;
    }

    public class AreaTypeDefs
    {
        [XmlArray("List")]
		[XmlArrayItem("AreaType")]
        public List<AreaTypeDef> types = new List<AreaTypeDef>();
    }
}
