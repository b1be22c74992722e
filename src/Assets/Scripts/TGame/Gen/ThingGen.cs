/*
 * Defines the core definition schema read by XmlSerializer. A ThingDefs root holds a List of
 * ThingDef entries. Each ThingDef nests optional blocks for plant, building, item, harvest, Ling,
 * light, heat, flammability and element data, and each block is null when absent. Numeric fields
 * start at MinValue, and each class's static _Base holds fallbacks for part of them. ThingDef
 * keeps unmatched child elements in Params, which GetParam searches by name, and it derives Color
 * and ThingName from stored text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using UnityEngine;
namespace XiaWorld{ 
	// Def总体结构
	[XmlRoot("ThingDefs")]
	public class ThingDefs
	{
		/// <summary>
		/// The document nests as ThingDefs, then List, then ThingDef. Defs starts as an empty list,
		/// so input with no List element still yields a non-null Defs.
		/// </summary>
		[XmlArray("List"),XmlArrayItem("ThingDef")]
		public  List<ThingDef> Defs = new List<ThingDef>();
	}



	// 物体一级标签
	public class TagDef
	{
		[XmlAttribute] public  string Name;
		// 标签强度
		[XmlAttribute] public  int Level;
	}

	/// <summary>
	/// ItemGroup is read only from attributes. When absent, MinRate is 0, MaxRate 12 and Quality
	/// -1, while Name and Stuff stay null and Count is 0.
	/// </summary>
	public class ItemGroup
	{
		[XmlAttribute] public string Name;
		// 需求数量
		[XmlAttribute] public int Count;
		// 材料信息
		[XmlAttribute] public string Stuff;

		// 最小值
		[XmlAttribute] public int MinRate = 0;

		// 最大值
		[XmlAttribute] public int MaxRate = 12;

		// 品质
		[XmlAttribute] public  float Quality = -1;
	}

	// 掉落的物品类型
	public class DropItemData
	{
		/// <summary>
		/// When its elements are absent, DropItemData has Count 1 and Rate 1, and Condition stays
		/// null.
		/// </summary>
		public string ThingDef;
		public string Stuff;

		// 数量
		public int Count = 1;
		// 掉落概率
		public float Rate = 1;
		// 掉落所需要的条件
		public ActionCondition Condition;
	}



	// 采集的基础数据
	public class HarvestData
	{

		/// <summary>
		/// Each of the four drop lists has its own wrapper element with li children, and each list
		/// stays null when its wrapper is missing.
		/// </summary>
		[XmlArray("HarvestItems"),XmlArrayItem("li")]
		public  List<DropItemData>  HarvestItems;

		[XmlArray("DropItems"),XmlArrayItem("li")]
		public  List<DropItemData>  DropItems;

		[XmlArray("HighHarvestItems"),XmlArrayItem("li")]
		public  List<DropItemData>  HighHarvestItems;

		[XmlArray("HighDropItems"),XmlArrayItem("li")]
		public  List<DropItemData>  HighDropItems;

		public int HarvestWork = int.MinValue;
		public int DropWork = int.MinValue;

		public string LinkStory;
		[XmlArray("HarvestTag"),XmlArrayItem("li")]
		public List<g_emHarvestTag> HarvestTag;
		public float HarvestValueMin = float.MinValue;
		public float LogValueMin = float.MinValue;
		public int HarvestFailable = int.MinValue;

		/// <summary>
		/// Returns false when no HarvestTag list was read; otherwise reports whether the list
		/// contains the tag. A tag listed twice still gives true.
		/// </summary>
		public bool CheckHarvestTag(g_emHarvestTag tag){
			if(HarvestTag == null){
				return false;
			}
			return HarvestTag.Contains(tag);
		}


		// Static member
		public static HarvestData	_Base	=	new HarvestData(){ 
			HarvestWork 			= 1,
			DropWork 				= 1,
			LogValueMin 			= 0,
		};
	}

	/// <summary>
	/// ElementData._Base sets Value 0, Radius 1, Failing 1 and FailRadius 0. Kind has no MinValue
	/// marker and defaults to the enum's zero value.
	/// </summary>
	public class ElementData
	{
		// 增加的种类
		public g_emElementKind Kind;
		// 影响基础五行的强度
		public float Value = float.MinValue;
		// 半径
		public int Radius = int.MinValue;

		// 衰减
		public float Failing = float.MinValue;
		// 衰减半径
		public int FailRadius = int.MinValue;



		// Static member
		public static ElementData	_Base	=	new ElementData(){ 
			Value 			= 0,
			Radius 			= 1,
			Failing 			= 1f,
			FailRadius 		= 0,
		};
	}

	/// <summary>
	/// LingData._Base covers every numeric field except LvUpNeedLing, which stays int.MinValue when
	/// omitted.
	/// </summary>
	public class LingData
	{

		public float AddionLing = float.MinValue;
		// 半径
		public int AddionRadius = int.MinValue;

		// 衰减
		public float AddionFailing = float.MinValue;
		// 衰减半径
		public int AddionFailRadius = int.MinValue;


		public float Attenuation = float.MinValue;
		// 吸收能力
		public float Absorption = float.MinValue;
		// 容纳能力
		public float Accommodate = float.MinValue;
		// 产生器
		public float LingSource = float.MinValue;
		// 产生器一次产生值
		public int LingNum = int.MinValue;



		public int LvUpNeedLing = int.MinValue;



		// Static member
		public static LingData	_Base	=	new LingData(){ 
			LingSource 			= 0,
			LingNum 			= 0,
			AddionLing 		= 0,
			Attenuation 		= 0,
			Absorption 		= 0,
			Accommodate 		= 1.0f,
			AddionRadius 	= 1,
			AddionFailing 		= 1.0f,
			AddionFailRadius 	= 0,
		};
	}


	public class BaseSkillData
	{
		[XmlAttribute]
		public  string name;
		[XmlAttribute]
		public  int level;
	}
	public class StuffData
	{
		[XmlAttribute]
		public  g_emItemLable name;
	}

	/// <summary>
	/// ItemCostData is read from attributes. A missing attribute leaves minlevel 0, maxlevel 9999
	/// or count 1.
	/// </summary>
	public class ItemCostData
	{
		[XmlAttribute]		public  string name;
		[XmlAttribute]		public  string tag;
		[XmlAttribute]		public  int minlevel = 0;
		[XmlAttribute]		public  int maxlevel = 9999;
		[XmlAttribute]		public  int count = 1;
	}

	/// <summary>
	/// Skills and Researchs wrap Skill and Research elements, each read as a BaseSkillData with
	/// name and level attributes. Either list is null when its wrapper is missing.
	/// </summary>
	public class ActionCondition
	{
		[XmlArray("Skills"),XmlArrayItem("Skill")]
		public  List<BaseSkillData> SkillRequirements;

		[XmlArray("Researchs"),XmlArrayItem("Research")]
		public  List<BaseSkillData> ResearchRequirements;

	}

	// 生产实体的基因
	public class ThingBeMadeData 
	{

		/// <summary>
		/// ThingBeMadeData._Base sets only Quality and InheritStuffTileID, both to 0. WorkToMake
		/// and CostStuffCount keep their MinValue when omitted.
		/// </summary>
		public string ArtDesc;

		// 生产的条件
		public ActionCondition Condition;

		// 材料分类特性
		[XmlArray("StuffCategories"),XmlArrayItem("Stuff")]
		public List<StuffData> StuffCategories;

		// 造物Cost
		[XmlArray("CostItems"),XmlArrayItem("Item")]
		public List<ItemCostData> CostItems;

		// 生产需要的时间
		public float WorkToMake 			 = float.MinValue;
		// 生产的品质
		public float Quality 				 = float.MinValue;
		// 生产的材料贴图是否继承材料的贴图
		public int InheritStuffTileID 	 = int.MinValue;
		// 生产需要的材料数量
		public int CostStuffCount 		 = int.MinValue;


		// Static member
		public static ThingBeMadeData	_Base	=	new ThingBeMadeData(){ 
			Quality 				= 0,
			InheritStuffTileID 		= 0,
		};
	}





	// 燃烧
	public class FlammabilityData
	{
		// 产生的燃烧体
		public string FlameSpawnThingDef;

		// 燃烧要素
		public float Flammability = float.MinValue;
		// 燃烧体生成机率
		public float FlameSpawnChance = float.MinValue;
		// 燃点
		public float BurningPoint = float.MinValue;



		// Static member
		public static FlammabilityData	_Base	=	new FlammabilityData(){ 
			Flammability 		= 0,
			FlameSpawnChance 	= 0,
			BurningPoint 		= 100,
		};
	}

	// 光照
	public class LightData 
	{
		/// <summary>
		/// LightData._Base gives Value 0, Radius 9999, Failing 0.8, FailRadius 1 and Color
		/// FFFFFFFF.
		/// </summary>
		public float Value = float.MinValue;
		// 半径
		public int Radius = int.MinValue;

		// 衰减
		public float Failing = float.MinValue;
		// 衰减半径
		public int FailRadius = int.MinValue;

		// 颜色
		public string Color;



		// Static member
		public static LightData	_Base	=	new LightData(){ 
			Value 			= 0,
			Radius 			= 9999,
			FailRadius 		= 1,
			Failing 			= 0.8f,
			Color 			= "FFFFFFFF",
		};
	}

	// 热量
	public class HeatData 
	{
		/// <summary>
		/// HeatData adds RoomValue to the light-style fields. Its _Base uses Failing 0.7.
		/// </summary>
		public float Value = float.MinValue;
		public float RoomValue = float.MinValue;
		// 半径
		public int Radius = int.MinValue;
		// 衰减
		public float Failing = float.MinValue;
		// 衰减半径
		public int FailRadius = int.MinValue;



		// Static member
		public static HeatData	_Base	=	new HeatData(){ 
			Value 			= 0,
			Radius 			= 9999,
			RoomValue 		= 0,
			Failing 			= 0.7f,
			FailRadius 		= 1,
		};
	}

	// 交互菜单
	public class MenuData 
	{
		/// <summary>
		/// Every MenuData field is an attribute. Name and Desc get their defaults from TFMgr.Get
		/// each time an instance is built. Story and Cost fall back to sys_noreaction and 5. An
		/// attribute present in the XML replaces the default after construction.
		/// </summary>
		[XmlAttribute] public string Ani;
		[XmlAttribute] public string Place;
		[XmlAttribute] public string Icon;
		[XmlAttribute] public int Appoint;
		[XmlAttribute] public string Script;

		// 显示名称，默认为交互
		[XmlAttribute] public string Name = TFMgr.Get("交互");
		// 显示说明，默认为 与这个物体交互
		[XmlAttribute] public string Desc = TFMgr.Get("与这个物体交互");
		// 故事链目标，默认 sys_noreaction
		[XmlAttribute] public string Story = "sys_noreaction"; 
		// 交互费用
		[XmlAttribute] public float Cost	= 5;
	}

	// 物体的定义
	public class ThingDef
	{
		[XmlAttribute] public  string Name; // 在实体包中存放的名称，唯一，不显示给玩家
		[XmlAttribute] public  string Parent; // 父类ID

		[XmlAttribute] public  g_emThingType Type;
		public string ClassName;
		[XmlArray("Tags"),XmlArrayItem("Tag")] public List<TagDef> Tags;
		[XmlIgnore] public bool _Init;
		[XmlElement("Color")]		public  string ColorTxt;                          // 颜色
		[XmlElement("ThingName")]		public  string _ThingName;
		public string TexPath;
		public string ModPath;
		public string Desc;
		public int NoElementKind = int.MinValue;

		public int SelectAble = int.MinValue;


		public int VisualAble = int.MinValue;
		public int CastShadow = int.MinValue;
		/// <summary>
		/// ShadowSize starts at Vector2.zero, and _Base gives (1, 2).
		/// </summary>
		public Vector2 ShadowSize = Vector2.zero;

		public float VisionRadius = float.MinValue;
		public int Beauty = int.MinValue;


		public g_emColliderKind ColliderKind;
		public ThingColliderData Collider; // 碰撞体
		// 额外参数
		[XmlAnyElement] public XmlElement[] Params = new XmlElement[0];

		public int MaxHitPoints = int.MinValue; // 最大耐久度，默认100

		public int GrowAble = int.MinValue;
		// 开放五行类型
		public g_emElementKind ElementKind;
		// 注入五行强度
		public  ElementData Element;
		// 参与注灵的最大值
		public float LingMax = float.MinValue;

		public int BlockLight = int.MinValue;
		public int BlockMissile = int.MinValue;

		public string FilthLeaving; // 离开时留下的污渍

		// 绑定的天气模块

		public string BindWeather;
		public string BindModifier;

		// 能燃烧的物体
		public FlammabilityData Flammability;
		// 光源
		public LightData Light;
		// 热源
		public HeatData Heat;

		// 物品属性
		public ItemData Item;

		/// <summary>
		/// Parsed from ColorTxt on each access through GameUlt.HtmlString2Color. _Base provides
		/// FFFFFFFF as the fallback text.
		/// </summary>
		[XmlIgnore]
		public Color Color => GameUlt.HtmlString2Color(ColorTxt);

		/// <summary>
		/// Falls back to Name when no ThingName element was read or it is empty. The setter stores
		/// the raw value, so setting null or an empty string brings the fallback back.
		/// </summary>
		[XmlIgnore]
		public string ThingName { get => string.IsNullOrEmpty(_ThingName) ? Name : _ThingName; set => _ThingName = value; }

		
		
		/// <summary>
		/// 取得预留信息
		/// </summary>
		public T GetParam<T>(string name,T def = default(T)){
			// XmlAnyElement fills Params with each child element that no other field matched. For
			// example, an element <Foo>5</Foo> passes "5" and def to GameUlt.String2Value. With no
			// such elements, def is returned.
			if(this.Params == null || this.Params.Length == 0){
				return def;
			}

			// Scans in document order and converts only the first element whose Name matches
			// exactly, so a later duplicate is ignored. If nothing matches, def is returned.
			for(int i = 0 ;i < this.Params.Length;i++){
				if(this.Params[i].Name == name){
					string str = this.Params[i].InnerText;
					return GameUlt.String2Value<T>(str,def);
				}
			}

			return def;
		}

		/// <summary>
		/// Forwards TexPath and index unchanged to GameDefine.GetFixedPath, including the default
		/// of -1.
		/// </summary>
		public string GetTexPath(int index = -1){
			return GameDefine.GetFixedPath(TexPath,index);
		}


		/// <summary>
		/// _Base gives Rate, MaxStack and TexScale 1 and TileID 0.
		/// </summary>
		public int Rate = int.MinValue;
		// 最大存储量
		public int MaxStack = int.MinValue;
		// 蒙版贴图值
		public int TileID = int.MinValue;
		// 缩放比例
		public float TexScale = float.MinValue;
		// 动作
		[XmlArrayItem("li")] public List<MenuData> StoryBnts;


		public int UseHitPoints = int.MinValue;



		// 不同种类物种的数据
		public PlantData Plant;
		public BuildingData Building;
		public NpcData Npc;

		/// <summary>
		/// Disable is read from an attribute, not an element. _Base gives 0.
		/// </summary>
		[XmlAttribute]
		public int Disable = int.MinValue;

		public HarvestData Harvest;
		// 吸灵容器
		public LingData Ling;



		// Static member
		public static ThingDef	_Base	=	new ThingDef(){ 
			Type 			= g_emThingType.None,
			Disable 			= 0,
			Rate 				= 1,
			TexScale 		= 1,
			NoElementKind 	= 0,
			MaxStack 		= 1,
			TileID 			= 0,
			SelectAble 		= 1,
			VisualAble 		= 1,
			GrowAble 		= 0,
			CastShadow 		= 0,
			Beauty 			= 0,
			LingMax 			= 0,
			MaxHitPoints 	= 100,
			ColorTxt 		= "FFFFFFFF",
			BlockLight 		= 0,
			VisionRadius 	= 0,
			BlockMissile 	= 0,
			ShadowSize 		= new Vector2(1.0f,2.0f),
			
		};


	}




}
