/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Horizontal GSlider whose grip is a UI_Button_iconOnly button. The fields are set only when
	/// ConstructFromXML runs.
	/// </summary>
	public class UI_SliderH : GSlider
    {
		public Controller m_Mode;
		public GImage m_n1;
		public GImage m_bar;
		public UI_Button_iconOnly m_grip;
		
		public const string URL = "ui://0xrxw6g7hdhl1e";

		public static UI_SliderH CreateInstance()
        {
			return (UI_SliderH)UIPackage.CreateObject("InGame", "SliderH");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			// Controller 0 is counted apart from children, which start again at index 0 with m_n1.
			m_Mode = GetControllerAt(0);
			m_n1 = (GImage)GetChildAt(0);
			m_bar = (GImage)GetChildAt(1);
			m_grip = (UI_Button_iconOnly)GetChildAt(2);
		}
	}
}
