/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Progress bar holding three controllers and eleven children, including two bar images and a
	/// nested UI_ElementProgressBar.
	/// </summary>
	public class UI_SkillProgressBarDouble : GProgressBar
    {
		/// <summary>
		/// Controllers 0 to 2 are fetched by index, apart from the child list.
		/// </summary>
		public Controller m_Love;
		public Controller m_Ban;
		public Controller m_G;
		public GLoader m_icon;
		public GTextField m_text;
		public GImage m_n6;
		public GImage m_n9;
		public UI_ElementProgressBar m_globle;
		public GImage m_n17;
		public GImage m_n18;
		/// <summary>
		/// m_bar and m_bar2 are separate images, and this class binds both but sets neither.
		/// </summary>
		public GImage m_bar;
		public GImage m_bar2;
		public GGroup m_n19;
		public GTextField m_level;
		
		public const string URL = "ui://0xrxw6g7iu2931";

		public static UI_SkillProgressBarDouble CreateInstance()
        {
			return (UI_SkillProgressBarDouble)UIPackage.CreateObject("InGame", "SkillProgressBarDouble");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			m_Love = GetControllerAt(0);
			m_Ban = GetControllerAt(1);
			m_G = GetControllerAt(2);
			m_icon = (GLoader)GetChildAt(0);
			m_text = (GTextField)GetChildAt(1);
			m_n6 = (GImage)GetChildAt(2);
			m_n9 = (GImage)GetChildAt(3);
			// Nested progress bar at child 4, whose cast requires that slot to hold a
			// UI_ElementProgressBar.
			m_globle = (UI_ElementProgressBar)GetChildAt(4);
			m_n17 = (GImage)GetChildAt(5);
			m_n18 = (GImage)GetChildAt(6);
			m_bar = (GImage)GetChildAt(7);
			m_bar2 = (GImage)GetChildAt(8);
			// The group at child 9 counts as a child slot, which puts m_level at index 10.
			m_n19 = (GGroup)GetChildAt(9);
			m_level = (GTextField)GetChildAt(10);
		}
	}
}
