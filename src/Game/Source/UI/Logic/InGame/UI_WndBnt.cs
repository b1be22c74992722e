/*
 * Wraps the InGame package component WndBnt as a typed FairyGUI button. CreateInstance builds it
 * from the package, and ConstructFromXML caches its first controller and four children by
 * position.
 */
using FairyGUI;
using FairyGUI.Utils;


namespace XiaWorld.UI.InGame
{
	public class UI_WndBnt : GButton
	{
		public Controller m_button;
		public GImage m_n1;
		public GImage m_n5;
		public GImage m_n3;
		public GTextField m_title;

		public const string URL = "ui://0xrxw6g7d8g51x";

		public static UI_WndBnt CreateInstance()
		{
			return (UI_WndBnt)UIPackage.CreateObject("InGame", "WndBnt");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n1 = (GImage)GetChildAt(0);
			m_n5 = (GImage)GetChildAt(1);
			m_n3 = (GImage)GetChildAt(2);
			m_title = (GTextField)GetChildAt(3);
		}
	}
}
