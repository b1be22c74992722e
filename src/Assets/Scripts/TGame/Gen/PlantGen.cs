/*
 * PlantData holds a plant definition read by XmlSerializer, with Kind taken from an attribute and
 * the other fields from child elements. Numeric fields begin at MinValue, so omitted ones keep
 * that value. _Base covers only NoDisappear, WindEffect, CanMakeRoom, DeciduousLeafInAutumn and
 * SnowRenderData.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld{ 
	// 植物定义
	public class PlantData
	{
		[XmlAttribute] public g_emPlantKind Kind; // 植物类型
		public string RipedTexPath;
		public string HarvestedTexPath;
		public string LeaflessTexPath;
		public string SnowedTexPath;
		public string GlowTexPath;


		public int CanMakeRoom = int.MinValue;

		// 播种需要的地点种类
		public g_emTerrainType SowPlaceKind;
		// 播种需要的标签
		public string SowPlaceTag;

		public string SowRenderTags;

		// 野生 簇周围范围
		public int WildClusterSizeRangemin= int.MinValue;
		public int WildClusterSizeRangemax= int.MinValue;
		public int WildClusterRadius= int.MinValue;
		/// <summary>
		/// SnowRenderData starts at Vector3.zero rather than at a MinValue. _Base gives (2.3, 3.0,
		/// 3.0) for plants, against (1.9, 3.0, 1.0) for buildings.
		/// </summary>
		public Vector3 SnowRenderData = Vector3.zero;


		public float VisualSizeMin = float.MinValue;
		public float VisualSizeMax = float.MinValue;

		public int SowWork = int.MinValue; // 播种时间
		public float LifespanFraction = float.MinValue; // 自然寿命

		public float GrowDays = float.MinValue; // 成熟

		public float HarvestDays = float.MinValue; // 采集重生周期 

		public int ReproduceRadius = int.MinValue; // 繁殖半径
		public int RestBegin = int.MinValue;
		public int RestEnd = int.MinValue;

		public int WitherAble = int.MinValue;
		public int WitherDestroy = int.MinValue;

		public int DeciduousLeafInAutumn = int.MinValue;


		public int NoDisappear = int.MinValue;

		/// <summary>
		/// TempMin, TempMax, LingMin and LingMax have no _Base fallback and read int.MinValue when
		/// the XML leaves them out.
		/// </summary>
		public int TempMin = int.MinValue;
		public int TempMax = int.MinValue;

		public int LingMin = int.MinValue;
		public int LingMax = int.MinValue;

		public float FertilityMin = float.MinValue;
		public float FertilityMax = float.MinValue;


		public int GrowGlowMin = int.MinValue;
		public int GrowGlowMax = int.MinValue;

		public float WindEffect = float.MinValue;


		// Static member
		public static PlantData	_Base	=	new PlantData(){ 
			NoDisappear 		= 0,
			WindEffect 		= 0,
			CanMakeRoom 		= 0,
			DeciduousLeafInAutumn 		= 1,
			SnowRenderData 		= new Vector3(2.3f,3.0f,3.0f),
		};
	}




}
