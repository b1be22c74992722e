/*
 * Flight parameters read as XML attributes of a skill's Missile element. Of these, MissileMgr
 * reads Speed and p2, and it scales p2 by 0.1 to get the arc height.
 */
using System.Xml.Serialization;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 投射物飞行参数：p1,p3,p4 横向偏移, p2 弧线高度
    /// </summary>
    public class MissileData
    {
        [XmlAttribute]
        public float p1;
        [XmlAttribute]
        public float p2;
        [XmlAttribute]
        public float p3;
        [XmlAttribute]
        public float p4;
        /// <summary>
        /// MissileMgr replaces a Speed of 0 or less with 15.
        /// </summary>
        [XmlAttribute]
        public float Speed = 15f;
    }
}
