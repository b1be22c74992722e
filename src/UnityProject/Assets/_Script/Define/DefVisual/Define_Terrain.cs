/*
 * Declares terrain definitions read from a TerrainDefs root (List of TerrainDef) and physical
 * label definitions from a PhysicalLables root (List of Lable). TerrainDef mixes XML fields,
 * MinValue-initialised numbers that _Base fills with concrete values, and derived members. Color
 * and MiniColor parse the stored text, GetLayer groups RenderLayer by tens, and IsWater and
 * CheckVaild test bits of the TerrainType flags. TerrainMineHelper extends TerrainDef with a Mine
 * name and a Ground terrain, and marks itself Abstract with RenderLayer 0.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.Fight;
using i32 = System.Int32;
using f32 = System.Single;

namespace XiaWorld
{
    public class TerrainMineHelper : TerrainDef
    {
        public string Mine;
        public TerrainDef Ground;

        /// <summary>
        /// Sets these values in the constructor, so every helper starts with RenderLayer 0 and
        /// Abstract true before the caller assigns anything.
        /// </summary>
        public TerrainMineHelper()
        {
            this.RenderLayer = 0;
            this.Abstract = true;
        }
    }

    public class TerrainDef
    {
        public class TerrainElement
        {
            [XmlAttribute]
            public g_emElementKind Kind;
            [XmlAttribute]
            public f32 Power;
        }

        public static TerrainDef _Base = new TerrainDef()
        {
            DustPower = 0,
            AddionLing = 0f,
            Attenuation = 0f,
            OverLayer = 0,
            RenderLayer = 0,
            PathCost = 1,
            NextBase = 0,
            TiledID = 0,
            IsFloor = 0,
            IsSnowed = 1,
            BasePracticeEffectiveness = 1,
            PracticeEffectiveness = 0.6f,

            ColorTxt = "FFFFFFFF",
            MiniColorTxt = "FFFFFFFF",
        };
        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;

        [XmlArray("Tags")]
        [XmlArrayItem("Tag")]
        public List<TagDef> Tags;

        public string DisplayName;
        public string OutFix;

        /// <summary>
        /// The XML element is Color while the field is ColorTxt, which leaves the name Color for
        /// the parsed property below.
        /// </summary>
        [XmlElement("Color")]
        public string ColorTxt;
        [XmlElement("MiniColor")]
        public string MiniColorTxt;
        public g_emTerrainType TerrainType;

        [XmlIgnore]
        public TagData TagData;

        public i32 OverLayer = i32.MinValue;
        public i32 RenderLayer = i32.MinValue;                //分层渲染
        public i32 TiledID = i32.MinValue;                    //贴图ID
        public i32 IsFloor = i32.MinValue;
        public i32 NextBase = i32.MinValue;                   //连面性
        public i32 PathCost = i32.MinValue;                   //移动消耗
        public f32 Fertility = f32.MinValue;                  //肥力
        public i32 DustPower = i32.MinValue;                  //阻尘力
        public f32 IsSnowed = f32.MinValue;                    //结霜
        public string StoryDesc;

        public f32 BasePracticeEffectiveness = f32.MinValue;  //基础修炼效率
        public f32 PracticeEffectiveness = f32.MinValue;      //修炼效率
        public i32 Beauty = i32.MinValue;                      //美化度
        public f32 AddionLing = f32.MinValue;                 //灵力加成,空气流通

        [XmlArrayItem("li")]
        public List<TerrainElement> Elements;
        public f32 Attenuation = f32.MinValue;                //元素衰减

        [XmlIgnore]
        public Color Color
        {
            // Parses ColorTxt through GameUlt.HtmlString2Color on every access; nothing is cached.
            get
            {
                return GameUlt.HtmlString2Color(this.ColorTxt);
            }
        }
        [XmlIgnore]
        public Color MiniColor
        {
            get
            {
                return GameUlt.HtmlString2Color(this.MiniColorTxt);
            }
        }
        [XmlIgnore]
        public bool _Init = false;
        /// <summary>
        /// Not part of the XML; TerrainMineHelper sets it true, while parsed TerrainDef entries
        /// start false.
        /// </summary>
        [XmlIgnore]
        public bool Abstract;


        /// <summary>
        /// 渲染层
        /// </summary>
        public i32 GetLayer()
        {
            // Integer division: RenderLayer 25 gives layer 2, and 9 gives 0.
            return this.RenderLayer / 10;
        }

        /// <summary>
        /// True when TerrainType shares any bit with Courier, Ter or Water.
        /// </summary>
        public bool IsWater
        {
            get
            {
                //水地形也是载体
                return (this.TerrainType & (g_emTerrainType.Courier | g_emTerrainType.Ter | g_emTerrainType.Water)) > 0;
            }
        }

        /// <summary>
        /// Any shared bit is enough. With TerrainType Courier|Water, asking for Water returns true
        /// even though Courier is also set, and a type with no common bit returns false.
        /// </summary>
        public bool CheckVaild(g_emTerrainType t)
        {
            return (t & this.TerrainType) > 0;
        }
    }

    [XmlRoot("TerrainDefs")]
    public class TerrainDefs
    {
        [XmlArray("List")]
		[XmlArrayItem("TerrainDef")]
        public List<TerrainDef> Terrains = new List<TerrainDef>();
    }

    public class PhysicalLableDef
    {
        /// <summary>
        /// One effect per li element, with Kind, Addv and Addp all given as attributes.
        /// </summary>
        public class LableEffect
        {
            [XmlAttribute]
            public g_emFaBaoP Kind;
            [XmlAttribute]
            public f32 Addv;
            [XmlAttribute]
            public f32 Addp;
        }
        [XmlAttribute]
        public string Name;

        [XmlArrayItem("li")]
        public List<LableEffect> Effects;

        [XmlArrayItem("li")]
        public List<NpcDamagePackUnit> Damages;
    }

    [XmlRoot("PhysicalLables")]
    public class PhysicalLableDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Lable")]
        public List<PhysicalLableDef> Lables = new List<PhysicalLableDef>();
    }
}
