/*
 * Builds, from the mods' "Settings/Display/SpecialName" XML, a table that maps a food name and an
 * ingredient name to a pool of special names, plus a description per special name. Init clears
 * both tables and rebuilds them from the loader's callback, merging every delivered file into the
 * same maps. GetRandomName draws one name from a pool, and GetDesc looks up the description of a
 * name it returned. Both return null for unknown keys, so Init must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
namespace XiaWorld
{
    public class SpecialNameDef
    {
        [XmlAttribute]
        public string Name;
        /// <summary>
        /// Collects every child element of "SpecialItem" whatever its tag, since each tag names an
        /// ingredient and so is not fixed in advance.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Items = new XmlElement[0];
    }

	[XmlRoot("SpecialNames")]
    public class SpecialNamesDefs
    {
        [XmlArray("List")]
		[XmlArrayItem("SpecialItem")]
        public List<SpecialNameDef> Foods = new List<SpecialNameDef>();
    }

    /// <summary>
    /// 怪名数据
    /// </summary>
    public class SpecialNamesDatas
    {
        /// <summary>
        /// Food name, then ingredient element name, then the list of special names for that pair.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<string>>> m_mapNames
            = new Dictionary<string, Dictionary<string, List<string>>>();
        /// <summary>
        /// Keyed by special name alone, so one name listed under two foods or ingredients shares a
        /// single description, and the last one loaded wins.
        /// </summary>
        private Dictionary<string, string> m_mapDesc = new Dictionary<string, string>();
        public void Init()
        {
            // Clearing first lets Init be called again to reload without keeping stale names.
            m_mapNames.Clear();
            m_mapDesc.Clear();
            ModsMgr.Instance.LoadXmlDefsLanguageOveride<SpecialNamesDefs>
            ("Settings/Display/SpecialName", (SpecialNamesDefs defs, int flag) =>
            {
                for (int i = 0; i < defs.Foods.Count; i++)
                {
                    SpecialNameDef def = defs.Foods[i];
                    Dictionary<string, List<string>> stuffs = null;
                    // A food seen again in a later file or entry reuses its existing table, so
                    // pools merge across files.
                    if (!m_mapNames.TryGetValue(def.Name, out stuffs))
                    {
                        stuffs = new Dictionary<string, List<string>>();
                        m_mapNames[def.Name] = stuffs;
                    }
                    for (int j = 0; j < def.Items.Length; j++)
                    {
                        XmlElement doc = def.Items[j];
                        // The element's tag is taken as the ingredient name.
                        string stuff = doc.Name;
                        // Enumerates the element's child nodes, each expected to carry Name and
                        // Desc attributes.
                        var ie = doc.GetEnumerator();
                        List<string> names = null;
                        if (!stuffs.TryGetValue(stuff, out names))
                        {
                            names = new List<string>();
                            stuffs[stuff] = names;
                        }

                        while (ie.MoveNext())
                        {
                            // Text or comment nodes are skipped by the cast to XmlElement.
                            XmlElement ie2 = ie.Current as XmlElement;
                            if (ie2 == null)
                                continue;
                            // A missing attribute reads as an empty string, not null.
                            string name = ie2.GetAttribute("Name");
                            string desc = ie2.GetAttribute("Desc");
                            // Keeps the pool free of duplicates so a repeated name is not drawn
                            // more often.
                            if (!names.Contains(name))
                            {
                                names.Add(name);
                            }
                            // Updated even for duplicates, so a later file can override a
                            // description.
                            m_mapDesc[name] = desc;
                        }
                    }
                }
            }, "*.xml");
        }
        public string GetDesc(string name)
        {
            string desc;
            if (!this.m_mapDesc.TryGetValue(name, out desc))
                return null;
            return desc;
        }

        /// <summary>
        /// 随机获得原料怪名
        /// </summary>
        /// <param name="foodname">食物物品名</param>
        /// <param name="stuffname">原料物品名</param>
        public string GetRandomName(string foodname, string stuffname)
        {
            Dictionary<string, List<string>> stuffs = null;
            if (!m_mapNames.TryGetValue(foodname, out stuffs))
            {
                return null;
            }
            List<string> names = null;
            if (!stuffs.TryGetValue(stuffname, out names))
            {
                return null;
            }
            // A pool can exist yet be empty when the ingredient element had no named children.
            if (names.Count == 0)
                return null;
            //随机
            int rtint = World.RandomRange(0, names.Count);
            return names[rtint];
        }
    }
}
