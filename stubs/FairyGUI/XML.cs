// Stand-in for FairyGUI (a UI library no registry serves): FairyGUI.Utils.XML, an element of a view file.
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace FairyGUI.Utils
{
	/// <summary>One element of a view file (Data/UI/*.xml): its name, attributes and child elements.</summary>
	public class XML
	{
		readonly XElement _e;

		internal static readonly XML Empty = new XML(new XElement("component"));

		internal XML(XElement e)
		{
			_e = e;
		}

		public string name { get { return _e.Name.LocalName; } }

		public string GetAttribute(string attrName)
		{
			return GetAttribute(attrName, null);
		}

		public string GetAttribute(string attrName, string defValue)
		{
			XAttribute a = _e.Attribute(attrName);
			return a != null ? a.Value : defValue;
		}

		public int GetAttributeInt(string attrName, int defValue = 0)
		{
			int v;
			string s = GetAttribute(attrName);
			return s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defValue;
		}

		public float GetAttributeFloat(string attrName, float defValue = 0)
		{
			float v;
			string s = GetAttribute(attrName);
			return s != null && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defValue;
		}

		public bool GetAttributeBool(string attrName, bool defValue = false)
		{
			string s = GetAttribute(attrName);
			return s != null ? s == "true" : defValue;
		}

		/// <summary>"a,b" as two numbers (positions, sizes); null when absent.</summary>
		internal float[] GetAttributeFloats(string attrName)
		{
			string s = GetAttribute(attrName);
			if (s == null)
				return null;
			string[] parts = s.Split(',');
			float[] ret = new float[parts.Length];
			for (int i = 0; i < parts.Length; i++)
				ret[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
			return ret.Length >= 2 ? ret : null;
		}

		public IEnumerable<XML> Elements()
		{
			foreach (XElement c in _e.Elements())
				yield return new XML(c);
		}

		public IEnumerable<XML> Elements(string selector)
		{
			foreach (XElement c in _e.Elements(selector))
				yield return new XML(c);
		}

		public override string ToString()
		{
			return _e.ToString();
		}
	}
}
