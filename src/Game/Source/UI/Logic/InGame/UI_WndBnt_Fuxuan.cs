/*
 * Typed wrapper for the InGame button WndBnt_Fuxuan, built by CreateInstance from the package.
 * After the base builds the children from XML, ConstructFromXML stores controller 0, three images,
 * the title and an icon loader by child position.
 */
using FairyGUI;
using FairyGUI.Utils;


namespace XiaWorld.UI.InGame
{
	public class UI_WndBnt_Fuxuan : GButton
	{
		public Controller m_button;
		public GImage m_n6;
		public GImage m_n1;
		public GImage m_n7;
		public GTextField m_title;
		public GLoader m_icon;

		public const string URL = "ui://0xrxw6g7jj174z";

		public static UI_WndBnt_Fuxuan CreateInstance()
		{
			return (UI_WndBnt_Fuxuan)UIPackage.CreateObject("InGame", "WndBnt_Fuxuan");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n6 = (GImage)GetChildAt(0);
			m_n1 = (GImage)GetChildAt(1);
			m_n7 = (GImage)GetChildAt(2);
			m_title = (GTextField)GetChildAt(3);
			m_icon = (GLoader)GetChildAt(4);
		}
	}
}
