/*
 * FoodData holds a food's eating values read by XmlSerializer. _Base sets EatDirectable to 1 and
 * every other numeric field to 0. Moods and Damages are read as li lists under their own element
 * names.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld{ 
	// 吃的
	public class FoodData 
	{
		// 恢复描述词
		public string Modifier;



		public int EatDirectable = int.MinValue;
		public int Nutrition = int.MinValue;
		public int Water = int.MinValue;
		public int PracticeNutrition = int.MinValue;
		public int FunAddion = int.MinValue;


		[XmlArrayItem("li")] public List<string> Moods;
		[XmlArrayItem("li")] public List<NpcDamagePackUnit> Damages;



		// Static member
		public static FoodData	_Base	=	new FoodData(){ 
			PracticeNutrition 		= 0,
			EatDirectable 		= 1,
			Nutrition 		= 0,
			FunAddion 		= 0,
			Water 		= 0,
		};
	}
}
