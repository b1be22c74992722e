/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Button holding one controller, two images, an icon loader and two text fields, bound by
	/// position.
	/// </summary>
	public class UI_ThingCMDButton : GButton
    {
		public Controller m_button;
		public GImage m_n1;
		public GImage m_n7;
		public GLoader m_icon;
		public GTextField m_title;
		/// <summary>
		/// Second text field beside m_title, at child 4; this class never writes either text.
		/// </summary>
		public GTextField m_shift;
		
		public const string URL = "ui://0xrxw6g7s9299g";

		public static UI_ThingCMDButton CreateInstance()
        {
			return (UI_ThingCMDButton)UIPackage.CreateObject("InGame", "ThingCMDButton");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			// The order here mirrors the package's child list, so child 2 must stay a GLoader and
			// children 3 and 4 text fields.
			m_button = GetControllerAt(0);
			m_n1 = (GImage)GetChildAt(0);
			m_n7 = (GImage)GetChildAt(1);
			m_icon = (GLoader)GetChildAt(2);
			m_title = (GTextField)GetChildAt(3);
			m_shift = (GTextField)GetChildAt(4);
		}
	}
}
