// Stand-in for Unity's UnityEngine.ColorUtility (the engine is not rebuilt): HTML colour strings.
using System.Globalization;

namespace UnityEngine
{
	public static class ColorUtility
	{
		// "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name.
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = new Color(0f, 0f, 0f, 1f);
			if (string.IsNullOrEmpty(htmlString))
				return false;
			string s = htmlString.Trim();
			if (!s.StartsWith("#"))
				return TryName(s.ToLowerInvariant(), out color);
			s = s.Substring(1);
			if (s.Length == 3 || s.Length == 4)
			{
				string expanded = "";
				foreach (char c in s)
					expanded += new string(c, 2);
				s = expanded;
			}
			if (s.Length != 6 && s.Length != 8)
				return false;
			uint v;
			if (!uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
				return false;
			if (s.Length == 6)
				v = (v << 8) | 0xFF;
			color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
			return true;
		}

		public static string ToHtmlStringRGB(Color color)
		{
			Color32 c = color;
			return string.Format("{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
		}

		private static bool TryName(string name, out Color color)
		{
			switch (name)
			{
				case "red": color = new Color32(255, 0, 0, 255); return true;
				case "cyan": case "aqua": color = new Color32(0, 255, 255, 255); return true;
				case "blue": color = new Color32(0, 0, 255, 255); return true;
				case "darkblue": color = new Color32(0, 0, 160, 255); return true;
				case "lightblue": color = new Color32(173, 216, 230, 255); return true;
				case "purple": color = new Color32(128, 0, 128, 255); return true;
				case "yellow": color = new Color32(255, 255, 0, 255); return true;
				case "lime": color = new Color32(0, 255, 0, 255); return true;
				case "fuchsia": case "magenta": color = new Color32(255, 0, 255, 255); return true;
				case "white": color = new Color32(255, 255, 255, 255); return true;
				case "silver": color = new Color32(192, 192, 192, 255); return true;
				case "grey": case "gray": color = new Color32(128, 128, 128, 255); return true;
				case "black": color = new Color32(0, 0, 0, 255); return true;
				case "orange": color = new Color32(255, 165, 0, 255); return true;
				case "brown": color = new Color32(165, 42, 42, 255); return true;
				case "maroon": color = new Color32(128, 0, 0, 255); return true;
				case "green": color = new Color32(0, 128, 0, 255); return true;
				case "olive": color = new Color32(128, 128, 0, 255); return true;
				case "navy": color = new Color32(0, 0, 128, 255); return true;
				case "teal": color = new Color32(0, 128, 128, 255); return true;
			}
			color = new Color(0f, 0f, 0f, 1f);
			return false;
		}
	}
}
