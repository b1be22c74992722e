/*
 * UIHelpDefs is the Helps root, whose List holds Help entries read as UIHelpDef, with Name and
 * Root as attributes and Title and Text as elements. MiniHelpDef is a plain record with no XML
 * attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld{ 
	// 界面帮助定义[提示信息]
	public class UIHelpDef
	{
		[XmlAttribute] public string Name;
		[XmlAttribute] public string Root;
		public string Title;
		public string Text;
	}
	[XmlRoot("Helps")]
	public class UIHelpDefs
	{
		[XmlArray("List"),XmlArrayItem("Help")]
		public List<UIHelpDef> Datas;
	}

	public class MiniHelpDef{
		public int ID;

		public string Txt;
		public string Link;
		public string Voice;
		public string Pic;
	}
}
