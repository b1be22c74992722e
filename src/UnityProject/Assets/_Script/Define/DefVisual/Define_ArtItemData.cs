/*
 * Loads art item variant definitions from the mods' "Settings/Display/ArtItem" XML files into a
 * lookup keyed by item name, then hands back one variant either by index or at random. ArtItemDefs
 * is the deserialized file root, each ArtItemDef holds an ordered list of ArtItemData variants,
 * and ArtItemDatas indexes them. Init must run before GetData or RandomData, which return null
 * until then.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
namespace XiaWorld
{

    /// <summary>
    /// Holds the variant entries for one item, read from an "ArtItem" element.
    /// </summary>
    public class ArtItemDef
    {
        public class ArtItemData
        {
            [XmlAttribute]
            public string Name;
            [XmlAttribute]
            public string Desc;
            [XmlAttribute]
            public string Mod;
            [XmlAttribute]
            public string NewItem;
        }
        [XmlAttribute]
        public string Name;
        /// <summary>
        /// Each "li" child becomes one variant, and its position here is the index GetData expects.
        /// </summary>
        [XmlArrayItem("li")]
        public List<ArtItemData> List = new List<ArtItemData>();
    }

    [XmlRoot("ArtItems")]
    public class ArtItemDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("ArtItem")]
        public List<ArtItemDef> Arts = new List<ArtItemDef>();
    }


    public class ArtItemDatas
    {
        /// <summary>
        /// Keyed by ArtItemDef.Name and filled by Init.
        /// </summary>
        private Dictionary<string, ArtItemDef> m_mapArts = new Dictionary<string, ArtItemDef>();
        public void Init()
        {
            ModsMgr.Instance.LoadXmlDefs<ArtItemDefs>("Settings/Display/ArtItem", (ArtItemDefs defs, int f) =>
             {
                 for (int i = 0; i < defs.Arts.Count; i++)
                 {
                     var art = defs.Arts[i];
                     // A later definition with the same name replaces the earlier one in place of
                     // merging their lists.
                     m_mapArts[art.Name] = art;
                 }
             }, "*.xml");
            // Runs after the load so it works on the completed map.
            ModsMgr.Instance.DoXmlDefsLanguage("Settings/Display/ArtItem", m_mapArts);
        }
        public ArtItemDef.ArtItemData GetData(string itemname, int index)
        {
            ArtItemDef def;
            if (!m_mapArts.TryGetValue(itemname, out def))
            {
                return null;
            }
            // Out-of-range indexes give null rather than throwing: for a list of 3, index 3 or -1
            // returns null.
            if (def.List == null || def.List.Count == 0 || index < 0 || index >= def.List.Count)
            {
                return null;
            }
            return def.List[index];
        }
        /// <summary>
        /// 随机物品数据
        /// </summary>
        public ArtItemDef.ArtItemData RandomData(string itemname)
        {
            ArtItemDef def;
            if (!m_mapArts.TryGetValue(itemname, out def))
            {
                return null;
            }
            if (def.List == null || def.List.Count == 0)
            {
                return null;
            }
            // The result indexes the list directly, so every variant can be picked.
            int rt = World.RandomRange(0, def.List.Count);
            return def.List[rt];
        }
    }
}
