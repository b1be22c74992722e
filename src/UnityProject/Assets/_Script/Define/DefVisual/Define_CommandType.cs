/*
 * Maps command-type XML into objects: a CommandTypes root holds a List of CommandType entries with
 * fixed fields plus any extra child elements. GetParam looks up those extras by tag name, using
 * the same lookup as the biome render layers.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
namespace XiaWorld
{
    public class CommandTypeDef
    {
        [XmlAttribute]
        public string Class;
        [XmlAttribute]
        public string Name;
        public string Icon;
        public float IconScale = 1f;
        public g_emBehaviourWorkKind Kind;
        public int Single = 1;
        public int SingleInKind = 0;
        public int Param = 0;
        [XmlAnyElement]
        public XmlElement[] Params = new XmlElement[0];
        /// <summary>
        /// Returns def when there are no Params or no tag matches. Otherwise the first matching
        /// element's text goes through String2Value with def.
        /// </summary>
        public T GetParam<T>(string name, T def = default(T))
        {
            if (Params == null || Params.Length == 0)
                return def;
            for (int i = 0; i < Params.Length; i++)
            {
                if (Params[i].Name == name)
                {
                    string val = Params[i].InnerText;
                    return val.String2Value<T>(def);
                }
            }
            return def;
        }
    }

	[XmlRoot("CommandTypes")]
    public class CommandTypeDefs
    {
        [XmlArray("List")]
		[XmlArrayItem("CommandType")]
        public List<CommandTypeDef> types = new List<CommandTypeDef>();
    }
}
