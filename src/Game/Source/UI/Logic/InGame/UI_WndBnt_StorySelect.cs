/*
 * Typed wrapper for the InGame button WndBnt_StorySelect. CreateInstance builds it from the
 * package, and ConstructFromXML stores controller 0, two images, a rich text title and a UI_Bntkey
 * child by position.
 */
using FairyGUI;
using FairyGUI.Utils;


namespace XiaWorld.UI.InGame
{
	public class UI_WndBnt_StorySelect : GButton
	{
		public Controller m_button;
		public GImage m_n6;
		public GImage m_n12;
		public GRichTextField m_title;
		public UI_Bntkey m_n11;

		public const string URL = "ui://0xrxw6g7nd594m";

		public static UI_WndBnt_StorySelect CreateInstance()
		{
			return (UI_WndBnt_StorySelect)UIPackage.CreateObject("InGame", "WndBnt_StorySelect");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n6 = (GImage)GetChildAt(0);
			m_n12 = (GImage)GetChildAt(1);
			m_title = (GRichTextField)GetChildAt(2);
			m_n11 = (UI_Bntkey)GetChildAt(3);
		}
	}
}
