/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Component with two controllers and twenty children, each field cached from the display list
	/// after the base build.
	/// </summary>
	public class UI_SchoolJiegouUnit : GComponent
    {
		/// <summary>
		/// Controllers are numbered apart from children, so m_Mode is controller 0 while child 0 is
		/// m_n126.
		/// </summary>
		public Controller m_Mode;
		public Controller m_Active;
		public GImage m_n126;
		public GImage m_n127;
		public GImage m_n128;
		public GImage m_n136;
		public GImage m_n152;
		/// <summary>
		/// Nested component typed as UI_SchoolJiagouNpc, whose own ConstructFromXML binds a list
		/// and a layer child.
		/// </summary>
		public UI_SchoolJiagouNpc m_n132;
		public GGraph m_n185;
		public GImage m_n134;
		public GImage m_n169;
		public GImage m_n145;
		public UI_bnt_kicknpc m_n159;
		public GImage m_n165;
		public UI_Button_iconOnly m_n144;
		public UI_ItemTextOnly_help m_n168;
		public UI_ItemTextOnly_help m_n170;
		public UI_GongNameLableBak m_n177;
		/// <summary>
		/// A GGroup occupies a display-list slot like any other object, which is why it sits at
		/// index 16 between ordinary children.
		/// </summary>
		public GGroup m_n154;
		public UI_EnterBnt m_n155;
		public UI_Button_iconOnly m_n179;
		public UI_Button_iconOnly m_n180;
		
		public const string URL = "ui://0xrxw6g7golkke";

		public static UI_SchoolJiegouUnit CreateInstance()
        {
			return (UI_SchoolJiegouUnit)UIPackage.CreateObject("InGame", "SchoolJiegouUnit");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			// Indices here must match the package order exactly. Inserting a child before index 19
			// shifts every later binding, and a type mismatch makes the cast throw instead of
			// binding the wrong object.
			m_Mode = GetControllerAt(0);
			m_Active = GetControllerAt(1);
			m_n126 = (GImage)GetChildAt(0);
			m_n127 = (GImage)GetChildAt(1);
			m_n128 = (GImage)GetChildAt(2);
			m_n136 = (GImage)GetChildAt(3);
			m_n152 = (GImage)GetChildAt(4);
			m_n132 = (UI_SchoolJiagouNpc)GetChildAt(5);
			m_n185 = (GGraph)GetChildAt(6);
			m_n134 = (GImage)GetChildAt(7);
			m_n169 = (GImage)GetChildAt(8);
			m_n145 = (GImage)GetChildAt(9);
			m_n159 = (UI_bnt_kicknpc)GetChildAt(10);
			m_n165 = (GImage)GetChildAt(11);
			m_n144 = (UI_Button_iconOnly)GetChildAt(12);
			m_n168 = (UI_ItemTextOnly_help)GetChildAt(13);
			m_n170 = (UI_ItemTextOnly_help)GetChildAt(14);
			m_n177 = (UI_GongNameLableBak)GetChildAt(15);
			m_n154 = (GGroup)GetChildAt(16);
			m_n155 = (UI_EnterBnt)GetChildAt(17);
			m_n179 = (UI_Button_iconOnly)GetChildAt(18);
			m_n180 = (UI_Button_iconOnly)GetChildAt(19);
		}
	}
}
