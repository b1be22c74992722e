/*
 * Describes dan formula entries read from a DanFormulas root holding a List of Dan elements.
 * Numeric fields start at MinValue when absent, and _Base supplies Normal 1, Level 0, SuccessRate
 * 1 and Count 1, with _Init set. _Init itself is never read from XML.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using i32 = System.Int32;
namespace XiaWorld
{
    public class DanFormulaDef
    {
        public static DanFormulaDef _Base = new DanFormulaDef()
        {
            _Init = true,
            Normal = 1,
            Level = 0,
            SuccessRate = 1f,
            Count = 1
        };
        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;

        public string ItemName;                             //名称
        public i32 Normal = i32.MinValue;                         //服用丹药次数
        public i32 Level = i32.MinValue;                          //服用丹药等级提升
        public float SuccessRate = float.MinValue;        //成功率
        public float Count = float.MinValue;              //品质
        [XmlIgnore]
        public bool _Init = false;
    }
    [XmlRoot("DanFormulas")]
    public class DanFormulaDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Dan")]
        public List<DanFormulaDef> DanFormulas = new List<DanFormulaDef>();
    }
}
