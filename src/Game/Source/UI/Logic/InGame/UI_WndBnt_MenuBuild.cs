/*
 * Typed wrapper for the InGame button WndBnt_MenuBuild, created through UIPackage.
 * ConstructFromXML runs the base build first so the children exist, then stores controller 0, two
 * images, the icon loader and the title by index.
 */
using FairyGUI;
using FairyGUI.Utils;


namespace XiaWorld.UI.InGame
{
	public class UI_WndBnt_MenuBuild : GButton
	{
		public Controller m_button;
		public GImage m_n9;
		public GImage m_n8;
		public GLoader m_icon;
		public GTextField m_title;

		public const string URL = "ui://0xrxw6g7qah58v";

		public static UI_WndBnt_MenuBuild CreateInstance()
		{
			return (UI_WndBnt_MenuBuild)UIPackage.CreateObject("InGame", "WndBnt_MenuBuild");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n9 = (GImage)GetChildAt(0);
			m_n8 = (GImage)GetChildAt(1);
			m_icon = (GLoader)GetChildAt(2);
			m_title = (GTextField)GetChildAt(3);
		}
	}
}
