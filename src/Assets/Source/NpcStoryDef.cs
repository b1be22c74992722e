/*
 * Describes one NPC story definition read from XML. Parent and Name are attributes, and Events
 * lists weighted story entries, each carrying its story text as element content.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    // Npc故事定义 Settings/NpcStories
    public class NpcStoryDef
    {
        public class StoryEvent
        {
            [XmlAttribute] public float Rate = 1;
            [XmlAttribute] public g_emNpcRank Rank;
            [XmlAttribute] public int JustHot;
            [XmlAttribute] public string MapStory;
            [XmlText] public string Story;
        }

        [XmlIgnore] public bool _Init;
        [XmlAttribute] public string Parent;
        [XmlAttribute] public string Name;

        /// <summary>
        /// Starts at float.MinValue rather than 0, so an XML value of 0 stays distinguishable from
        /// no value at all; _Base holds 1.
        /// </summary>
        public float Rate = float.MinValue;
        [XmlArrayItem("li")] public List<StoryEvent> Events;

        public static NpcStoryDef _Base = new NpcStoryDef
        {
            _Init = true,
            Rate = 1,
        };
    }
}
