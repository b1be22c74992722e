/*
 * Typed wrapper for the InGame button WndBnt_Menu. CreateInstance builds it from the package, and
 * ConstructFromXML stores two controllers by index, m_button and m_MsgIcon, then the icon loader,
 * the title and an image.
 */
using FairyGUI;
using FairyGUI.Utils;


namespace XiaWorld.UI.InGame
{
	public class UI_WndBnt_Menu : GButton
	{
		public Controller m_button;
		public Controller m_MsgIcon;
		public GLoader m_icon;
		public GTextField m_title;
		public GImage m_n7;

		public const string URL = "ui://0xrxw6g7nele25";

		public static UI_WndBnt_Menu CreateInstance()
		{
			return (UI_WndBnt_Menu)UIPackage.CreateObject("InGame", "WndBnt_Menu");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_MsgIcon = GetControllerAt(1);
			m_icon = (GLoader)GetChildAt(0);
			m_title = (GTextField)GetChildAt(1);
			m_n7 = (GImage)GetChildAt(2);
		}
	}
}
