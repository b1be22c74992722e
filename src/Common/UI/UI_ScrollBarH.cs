/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Horizontal scroll bar built by the GScrollBar base from package data. The five fields point
	/// into its display list once ConstructFromXML has run, and they stay null before that.
	/// </summary>
	public class UI_ScrollBarH : GScrollBar
    {
		public GImage m_n1;
		public GGraph m_bar;
		public UI_ScrollBar_arrow m_arrow1;
		public UI_ScrollBar_arrow m_arrow2;
		public UI_ScrollBar_grip m_grip;
		
		public const string URL = "ui://0xrxw6g7hdhl1m";

		public static UI_ScrollBarH CreateInstance()
        {
			return (UI_ScrollBarH)UIPackage.CreateObject("InGame", "ScrollBarH");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			// Children are bound by position, so reordering them in the package shifts these
			// indices, and a cast here then throws InvalidCastException.
			m_n1 = (GImage)GetChildAt(0);
			m_bar = (GGraph)GetChildAt(1);
			m_arrow1 = (UI_ScrollBar_arrow)GetChildAt(2);
			m_arrow2 = (UI_ScrollBar_arrow)GetChildAt(3);
			m_grip = (UI_ScrollBar_grip)GetChildAt(4);
		}
	}
}
