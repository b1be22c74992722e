/*
 * ElixirData holds an elixir's effect values read by XmlSerializer. Its _Base sets Fesistance to
 * 1.0 and the other fields it lists to 0. Fields it omits, RecoveryValue and RecoveryDuration
 * among them, stay at MinValue.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld{ 
	// 仙丹
	public class ElixirData 
	{
		// 恢复描述词
		public string Modifier;

		
		public float Ling = float.MinValue;
		public float ZhuJi = float.MinValue;


		public float Fesistance = float.MinValue;

		public int BodyType = int.MinValue;

		// 触发剧情
		public string Script;

		
		public int TreeExp = int.MinValue;

		public int DiscipleOnly = int.MinValue;
		public int Lingering = int.MinValue;
		public int Reborn = int.MinValue;


		[XmlArrayItem("li")] public List<g_emDamageLable> RecoveryLable;
		public float RecoveryValue = float.MinValue;
		public float RecoveryDuration = float.MinValue;


		// Static member
		public static ElixirData	_Base	=	new ElixirData(){ 
			Lingering 		= 0,
			Reborn 		= 0,
			DiscipleOnly 		= 0,
			ZhuJi 		= 0,
			Fesistance 		= 1.0f,
			Ling 		= 0,
			BodyType 		= 0,
			TreeExp 		= 0,
		};
	}
}
