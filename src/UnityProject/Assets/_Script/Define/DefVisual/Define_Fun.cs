/*
 * Holds fun activity definitions from a Funs root with a List of Fun elements. Parent, Name, Class
 * and FunType are attributes and the rest are child elements. Duration, Efficiency and AddExp
 * begin at float.MinValue, and _Base supplies AddExp 0 with _Init true.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using f32 = System.Single;
namespace XiaWorld
{
    public class FunDef
    {
        public static FunDef _Base = new FunDef()
        {
            _Init = true,
            AddExp = 0
        };

        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string Class;
        [XmlAttribute]
        public string FunType;

        public g_emNpcSex SexNeed;
        public string NeedBuilding;
        public string Desc;
        public g_emNpcSkillType AddExpSkill;
        public g_emFunProduceType Produce;

        public string Animation;
        public f32 Duration = f32.MinValue;
        public f32 Efficiency = f32.MinValue;

        public f32 AddExp = f32.MinValue;

        [XmlIgnore]
        public bool _Init = false;
    }

    [XmlRoot("Funs")]
    public class FunDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Fun")]
        public List<FunDef> Funs = new List<FunDef>();
    }
}
