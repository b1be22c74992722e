/*
 * UIMainMenuListDefs is the MainList root, whose List holds Data entries. Each entry is a
 * UIMainMenuListDef_Data read from attributes. Def is XmlIgnore, so it is not read and starts
 * null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld{ 
	public class UIMainMenuListDef_Data
	{
		[XmlAttribute] public string Kind;
		[XmlAttribute] public int Unlock;
		[XmlAttribute] public int BuildMode;
		[XmlAttribute] public string Type;


		[XmlAttribute] public string Name;
		[XmlAttribute] public string ExName;

		[XmlAttribute] public string CMDType;
		[XmlAttribute] public string Display;

		[XmlAttribute] public string Desc;

		[XmlAttribute] public string Icon;

		[XmlIgnore]	public ThingDef Def;

		// 未解锁时是否显示
		[XmlAttribute] public bool UnLockShow = true;

		/// <summary>
		/// Returns ExName only when GameWatch.Instance.WG_P is true and ExName is non-empty;
		/// otherwise it returns Name. An entry without ExName therefore always gives Name.
		/// </summary>
		[XmlIgnore]public string ObjName => GameWatch.Instance.WG_P && !string.IsNullOrEmpty(ExName) ? ExName : Name;
	}

	[XmlRoot("MainList")]
	public class UIMainMenuListDefs{
		[XmlArray("List"),XmlArrayItem("Data")] public List<UIMainMenuListDef_Data> Datas;
	}
}
