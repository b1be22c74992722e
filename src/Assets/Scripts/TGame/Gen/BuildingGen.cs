/*
 * Holds the data classes that XmlSerializer fills from building definitions. BuildingData carries
 * the per-building settings and nests a produce menu, a BuildingDriveData and a ThingBeMadeData.
 * Numeric fields start at their type's MinValue, so any value the XML leaves out keeps that value
 * after reading. Each class's static _Base instance holds fallback values for part of those
 * fields. Fields that _Base does not list, such as BuildingDriveData.CostStuffCount, stay at
 * MinValue in _Base as well.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
namespace XiaWorld{ 
	// 生产实体的菜单
	public class BuildingProduceMenuData 
	{
		public string ThingDef;
		/// <summary>
		/// Count is 1 when the Produce entry has no Count element.
		/// </summary>
		public int Count =1;
	}

	// 建筑驱动
	public class BuildingDriveData 
	{
		/// <summary>
		/// XmlArray names the wrapper and XmlArrayItem names each entry. The XML is therefore a
		/// StuffCategories element holding Stuff children, and each child is read as a StuffData
		/// from its name attribute.
		/// </summary>
		[XmlArray("StuffCategories"),XmlArrayItem("Stuff")]
		public List<StuffData> StuffCategories;

		[XmlArray("CostItems"),XmlArrayItem("Item")]
		public List<ItemCostData> CostItems;

		public string DrivingTexPath;
		public int CostStuffCount = int.MinValue;

		// Number Section
		public float Duration = float.MinValue;
		public int DriveJustProdece = int.MinValue;
		/// <summary>
		/// An unset RateMin or RateMax reads int.MinValue. _Base lists 0 and 9999 for them.
		/// </summary>
		public int RateMin = int.MinValue;
		public int RateMax = int.MinValue;


		// Static member
		public static BuildingDriveData _Base = new BuildingDriveData(){
			Duration = 10,
			DriveJustProdece = 0,
			RateMin = 0,
			RateMax = 9999,
		};

	}

	// 建筑的信息
	public class BuildingData 
	{

		public string 	Perfab; // 对应预设体名称
		public string 	HelperClass;
		public g_emSelectMode 		BuildMode;
		/// <summary>
		/// Flag-like fields such as AutoUnLock and IsDoor are ints, not bools. An omitted one reads
		/// int.MinValue, which differs from an explicit 0 or 1. _Base gives 1 for AutoUnLock and 0
		/// for most of the others.
		/// </summary>
		public int 		AutoUnLock = int.MinValue;
		public int 		MaxCount = int.MinValue;
		public int 		ShowFree = int.MinValue;
		public g_emTerrainType 		TerrainAffordanceNeeded; // 地形要求
		public int 		OwnerCount = int.MinValue;
		public int 		IsDoor = int.MinValue;
		public int 		IsBed = int.MinValue;
		public int 		CanMakeRoom = int.MinValue;
		public int 		LeaveResourcesWhenKilled = int.MinValue;
		public float 	RemovePriceFactor 	= float.MinValue;
		public int 		BePackage 	= int.MinValue;
		public int 		IsVirtualBuilding 	= int.MinValue;
		public int 		DontRemoveVirtual 	= int.MinValue;
		public int 		IsRoof = int.MinValue;
		public int 		NoColour 	= int.MinValue;
		public int 		SpringFlag 	= int.MinValue;
		public int 		IsFloor = int.MinValue;
		public string 	FloorDefName;
		public int 		MaxWorker 	= int.MinValue;
		public float 	RestEffectiveness 		 = float.MinValue;
		public float 	BasePracticeEffectiveness 	= float.MinValue;
		public float 	PracticeEffectiveness 	 	= float.MinValue;
		public int 		NoFight 	= int.MinValue;
		public int 		NoFengshui 	= int.MinValue;
		public string 	FillTarrain;

		public string WorkTexPath;
		public string WorkAnimation;
		public int   BagDrop 		 = int.MinValue;
		public int   ProducePriority = int.MinValue;

		/// <summary>
		/// Produces is read from a Produces element holding Produce children. It stays null when
		/// that element is absent.
		/// </summary>
		[XmlArray("Produces"),XmlArrayItem("Produce")]
		public List<BuildingProduceMenuData> Produces;
		public g_emProduceKind 			ProduceKind;

		public int SelectProduceStuff = int.MinValue;

		// 建筑生产
		public ThingBeMadeData 			BeMade;

		// 建筑驱动
		public BuildingDriveData 	   Drive;

		// 建筑积雪
		public Vector3 SnowRenderData 	= Vector3.zero;

		public string WoodTexPath;

		// 房间类型
		public g_emRoomKind 		RoomKind;



		// Static member
		public static BuildingData	_Base	=	new BuildingData(){ 
			DontRemoveVirtual 	= 0,
			SpringFlag 			= 0,
			MaxCount 			= 9999999,
			ShowFree 			= 0,
			NoFengshui 			= 0,
			MaxWorker 			= 0,
			ProducePriority     = 0,
			NoColour 			= 0,
			NoFight 			= 0,
			AutoUnLock 		 	 = 1,
			BasePracticeEffectiveness 		 = 1.0f,
			PracticeEffectiveness 		 = 1.0f,
			IsFloor 			= 0,
			CanMakeRoom 		= 0,
			LeaveResourcesWhenKilled = 0,
			TerrainAffordanceNeeded = g_emTerrainType.Ground,
			RemovePriceFactor 		= 0.7f,
			BePackage 				= 0,
			RestEffectiveness 		= 1.0f,
			BuildMode 				= g_emSelectMode.Single,
			IsDoor 					= 0,
			IsRoof 					= 0,
			IsBed 					= 0,
			SelectProduceStuff 		= 1,
			BagDrop 				= 1,
			OwnerCount 				= 0,
			IsVirtualBuilding 		= 0,
			SnowRenderData 			= new Vector3(1.9f,3.0f,1.0f),
		
		};
	}
}
