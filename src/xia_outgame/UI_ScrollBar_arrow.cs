/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_ScrollBar_arrow : GButton
    {
		public Controller m_button;
		public GLoader m_icon;
		
		public const string URL = "ui://0xrxw6g7hdhl3";

		public static UI_ScrollBar_arrow CreateInstance()
        {
			return (UI_ScrollBar_arrow)UIPackage.CreateObject("InGame", "ScrollBar_arrow");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_icon = (GLoader)GetChildAt(0);
		}
	}
}
