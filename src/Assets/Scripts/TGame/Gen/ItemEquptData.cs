/*
 * Holds one attribute bonus of a piece of equipment, read from XML attributes as a name and two
 * floats.
 */
using System.Xml.Serialization;

namespace XiaWorld
{
    // 装备附加的属性
    public class ItemEquptData
    {
        [XmlAttribute] public string name;
        [XmlAttribute] public float addv;
        [XmlAttribute] public float addp;
    }
}
