/*
 * Holds the item-side definition data that XmlSerializer reads. ItemData groups optional
 * sub-blocks for material, food, drug, elixir, equipment and rot, and each block is null when its
 * XML element is absent. ItemDataBeMaterial also turns its stored color text into Unity Colors on
 * access, and it scales a base cost or work time by its multipliers. Numeric fields start at
 * MinValue, and the static _Base instances hold fallbacks for some of them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld{ 
	// 物体的特性
	public class ItemData 
	{
		// 物品类型
		[XmlAttribute]      public g_emItemKind Kind;
		// 物品品类
		[XmlAttribute]      public g_emItemLable Lable;
		// 作为原材料的信息
		public ItemDataBeMaterial BeMaterial;
		public ThingBeMadeData BeMade;
		public int NotRandom = int.MinValue;

		// 物品朽坏
		public RotData Rot;

		// 吃
		public FoodData Food;

		// 喝
		public DrugData Drug;

		// 仙丹
		public ElixirData Elixir;

		// 装备
		public EquipData Equip;

		// 法宝名称
		public string FabaoSuffix;

		// 能量来源
		public float FuelMultiplier = float.MinValue;

		/// <summary>
		/// PhysicalLables is read from a PhysicalLables element whose li children are each one
		/// string.
		/// </summary>
		[XmlArrayItem("li")] public List<string> PhysicalLables;
		// 水源
		public int IsWater = int.MinValue;



		// Static member
		public static ItemData	_Base	=	new ItemData(){ 
			NotRandom 		= 0,
			FabaoSuffix 		= TFMgr.Get("法宝"),
			FuelMultiplier 	= 1.0f,
			IsWater 			= 0,
		};
	}

	// 装备
	public class EquipData
	{
		/// <summary>
		/// With XmlArrayItem alone, the wrapper takes the field's name. AtkDamage is therefore read
		/// from an AtkDamage element holding li entries, and EquptData follows the same pattern.
		/// </summary>
		[XmlArrayItem("li")]		public List<NpcDamagePackUnit> AtkDamage;
		[XmlArrayItem("li")]		public List<ItemEquptData> EquptData;



		// 攻击技能
		public string AttackSkill;
		[XmlArrayItem("li")] public List<AtkAniData> AtkAnis;

		// 材料依随倍率
		public float PropertyScaleFromStuff = float.MinValue;
		// 最大温度
		public float TemperatureMaxAdd = float.MinValue;
		// 最低温度
		public float TemperatureMinAdd = float.MinValue;
		public string ToolModifier;
		// 装备修饰词
		public string Modifier;
		// 武器类型
		public g_emWeaponKind WeaponKind;
		public string ModPath;
		public int ModelID = int.MinValue;

		public float ArmorLingShield = float.MinValue;


		public float AttackSpeed = float.MinValue;
		public float AttackRange = float.MinValue;
		public float Damage = float.MinValue;


		/// <summary>
		/// AtkAniData is read only from attributes, for example a li with Name and HitPoint
		/// attributes. A missing HitPoint attribute leaves 0.
		/// </summary>
		public class AtkAniData{

			[XmlAttribute]
			public  string Name;

			// 攻击打击点
			[XmlAttribute]
			public int HitPoint;
		}


		// Static member
		public static EquipData	_Base	=	new EquipData(){ 
			AttackSkill 		= "NormalAttack",
			PropertyScaleFromStuff 		= 0,
			TemperatureMaxAdd 		= 0,
			TemperatureMinAdd 		= 0,
			ArmorLingShield 		= 0,
			Damage 		= 0,
			AttackSpeed 		= 0,
			AttackRange 		= 1.5f,
			ModelID 		= 0,
		};
	}


	// 材质信息
	public class ItemDataBeMaterial
	{

		public float CostMultiplier = float.MinValue;

		public string NamePrefix;

		// 材料颜色
		[XmlElement("ColorWhenBeMain")] public string ColorWhenBeMainTxt;
		[XmlElement("ColorWhenBeFloor")] public string ColorWhenBeFloorTxt;
		[XmlElement("ColorWhenBeRoof")] public string ColorWhenBeRoofTxt;

		public float AttackSpeedWhenBeMain = float.MinValue;
		public float LingShieldWhenBeMain = float.MinValue;
		public float BurningPointWhenBeMain = float.MinValue;
		public int ClothesColorID = int.MinValue;
		public float TemperatureMaxAddWhenBeMain = float.MinValue;
		public float TemperatureMinAddWhenBeMain = float.MinValue;
		public float WorkSpeedCoefficientWhenBeMain = float.MinValue;

		public float MaxHitPointsPerNum = float.MinValue;
		public float LingNumberRate = float.MinValue;

		// 材料贴图路径
		public string StuffTexPath;
		public float FlammabilityWhenBeMain = float.MinValue;
		public int BeautyWhenBeMain = int.MinValue;


		public float WorktoMakeRate = float.MinValue;
		public float WorktoBuildRate = float.MinValue;
		public int RateWhenBeMain = int.MinValue;
		public int BuildingTileIDWhenBeMain = int.MinValue;

		// 配色
		public float StuffColorWeight = float.MinValue;

		// 修行倍率
		public float PracticeEffectivenessWhenBeMain = float.MinValue;
		// 恢复倍率
		public float RestEffectivenessWhenBeMain = float.MinValue;

		public float ElementPowerWhenBeMain = float.MinValue;

		/// <summary>
		/// Each access parses the stored text again through GameUlt.HtmlString2Color, so a changed
		/// text takes effect on the next read. _Base sets only ColorWhenBeMainTxt, to FFFFFFFF. The
		/// floor and roof texts have no fallback there.
		/// </summary>
		[XmlIgnore]		public Color ColorWhenBeMain => GameUlt.HtmlString2Color(ColorWhenBeMainTxt);
		[XmlIgnore]		public Color ColorWhenBeFloor => GameUlt.HtmlString2Color(ColorWhenBeFloorTxt);
		[XmlIgnore]		public Color ColorWhenBeRoof => GameUlt.HtmlString2Color(ColorWhenBeRoofTxt);


		// 取得需要的数目
		public int GetCostCount(float bcost){
			// Multiplies the base cost by CostMultiplier and rounds up. For example, bcost 10 with
			// a multiplier of 1.25 gives 12.5, which is returned as 13. With the _Base multiplier
			// of 1.0 the result is 10.
			return Mathf.CeilToInt( bcost *this.CostMultiplier );
		}
		/// <summary>
		/// isitem selects the rate: true scales by WorktoMakeRate and false by WorktoBuildRate. For
		/// example, GetMakeTime(30, false) with a build rate of 1.5 returns 45.
		/// </summary>
		public float GetMakeTime(float btime,bool isitem = true){
			if(isitem){
				return btime * this.WorktoMakeRate; 
			}else{
				return btime * this.WorktoBuildRate; 
			}
		}



		public static ItemDataBeMaterial	_Base	=	new ItemDataBeMaterial(){ 
			WorkSpeedCoefficientWhenBeMain 		= 1.0f,
			TemperatureMaxAddWhenBeMain 		= 0,
			TemperatureMinAddWhenBeMain 		= 0,
			ElementPowerWhenBeMain 		= 0,
			StuffColorWeight 		= 0,
			ClothesColorID 		= 1,
			BurningPointWhenBeMain 		= 0,
			MaxHitPointsPerNum 		= 1.0f,
			FlammabilityWhenBeMain 		= 1,
			BeautyWhenBeMain 		= 0,
			AttackSpeedWhenBeMain 		= 0,
			WorktoMakeRate 		= 1.0f,
			WorktoBuildRate 		= 1.0f,
			ColorWhenBeMainTxt 		= "FFFFFFFF",
			CostMultiplier 		= 1.0f,
			RateWhenBeMain 		= 0,
			PracticeEffectivenessWhenBeMain 		= 0,
			RestEffectivenessWhenBeMain 		= 0,
			LingShieldWhenBeMain 		= 0,
		};

	}


	public class RotData 
	{
		public string DestroyThing;
		/// <summary>
		/// RotData._Base sets RotSpeed 0, TempMin 10 and LingMax 0. DaysToRotStart has no fallback
		/// there and stays float.MinValue when omitted.
		/// </summary>
		public float RotSpeed = float.MinValue;
		public float DaysToRotStart = float.MinValue;
		public float TempMin = float.MinValue;

		public float LingMax = float.MinValue;



		// Static member
		public static RotData	_Base	=	new RotData(){ 
			RotSpeed 		= 0,
			TempMin 		= 10,
			LingMax 		= 0,
		};
	}


	public class DrugData 
	{
		/// <summary>
		/// DrugData has no _Base, so Value and Duration keep float.MinValue when omitted. Parts
		/// lists body-part kinds as li children.
		/// </summary>
		[XmlArrayItem("li")] public List<g_emBodyPartKind> Parts;
		public float Value = float.MinValue;

		public float Duration = float.MinValue;
	}
}
