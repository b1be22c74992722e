/*
 * Typed wrapper for the InGame component WndBnt2. CreateInstance builds it from the package, and
 * ConstructFromXML caches controller 0, an image and the title text field by child index.
 */
using FairyGUI;
using FairyGUI.Utils;


namespace XiaWorld.UI.InGame
{
	public class UI_WndBnt2 : GButton
	{
		public Controller m_button;
		public GImage m_n1;
		public GTextField m_title;

		public const string URL = "ui://0xrxw6g7g14xgc";

		public static UI_WndBnt2 CreateInstance()
		{
			return (UI_WndBnt2)UIPackage.CreateObject("InGame", "WndBnt2");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n1 = (GImage)GetChildAt(0);
			m_title = (GTextField)GetChildAt(1);
		}
	}
}
