/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_ScrollBar_grip : GButton
    {
		public Controller m_button;
		public GImage m_icon;
		
		public const string URL = "ui://0xrxw6g7hdhl6";

		public static UI_ScrollBar_grip CreateInstance()
        {
			return (UI_ScrollBar_grip)UIPackage.CreateObject("InGame", "ScrollBar_grip");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_icon = (GImage)GetChildAt(0);
		}
	}
}
