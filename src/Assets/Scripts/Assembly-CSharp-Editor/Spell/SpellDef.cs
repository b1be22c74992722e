/*
 * XML-mapped spell definitions: SpellDefs maps the Spells root, whose List element holds Spell
 * items, each read into a SpellDef.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld
{
    public class SpellDef
    {
        [XmlIgnore] public bool _Init = false;
        [XmlAttribute] public string Parent;
        [XmlAttribute] public string Name;
        [XmlIgnore] public Texture2D Simple;
        public string DisplayName;
        public string Desc;
        public string Template;
        /// <summary>
        /// Stays int.MinValue whenever the XML omits it; the shared _Base instance sets it to 1
        /// instead.
        /// </summary>
        public int UnLock = int.MinValue;
        [XmlArray("Effects"), XmlArrayItem("li")] public List<ModifierPropertyData> Effects;

        public static SpellDef _Base = new SpellDef()
        {
            UnLock = 1
        };
    }

    [XmlRoot("Spells")]
    public class SpellDefs
    {
        [XmlArray("List"), XmlArrayItem("Spell")]
        public List<SpellDef> Spells = new List<SpellDef>();
    }
}
