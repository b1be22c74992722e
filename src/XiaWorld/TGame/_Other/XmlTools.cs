/*
 * XmlTexts is the Texts root, whose List holds Text entries. Each XmlText reads Name, nParam and
 * sParam from attributes and keeps every unmatched child element in Params, which starts as an
 * empty array.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace XiaWorld
{
	public class XmlText {
		[XmlAttribute]
		public  string Name;

		[XmlAttribute]
		public  int nParam;
		[XmlAttribute]
		public  string sParam;

		[XmlAnyElement] public XmlElement[] Params = new XmlElement[0];
	}

	[XmlRoot("Texts")]
	public class XmlTexts{
		[XmlArray("List"),XmlArrayItem("Text")] public List<XmlText> texts = new List<XmlText>();

	}
}
